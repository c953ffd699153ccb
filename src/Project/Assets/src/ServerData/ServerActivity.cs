/*
 * Collects typed activity events, each with string attributes, and serializes the whole batch to
 * JSON with JsonFx.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerActivity : IJsonSerializable {
	public List<Activity> events;
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class Activity {
	public ActivityType eventType;
	public string[] attr;
}
