/*
 * Extends the shared user data with whether the friend has the app installed and a picture URL.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class FacebookFriend: FacebookBaseUser {
	public FacebookFriend() {
	}
	
	public Boolean Installed { 
		get; 
		set; 
	}
	public String PicUrl { 
		get; 
		set; 
	}
}
