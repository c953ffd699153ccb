/*
 * Carries only an activity's string Id.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class FacebookActivity
{
    public String Id { get; set; }
}
