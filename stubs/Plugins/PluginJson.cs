// Stand-in of the JSON parsing inside the outside plug-ins (Prime31.Json, Facebook.MiniJSON, JsonFx), handing
// on to Newtonsoft.Json and giving back each library's own kind of objects. Plumbing of stubs/Plugins.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class PluginJson
{
	public static JToken Parse(string json)
	{
		if (string.IsNullOrEmpty(json) || json.Trim().Length == 0) return null;
		using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
		{
			reader.DateParseHandling = DateParseHandling.None;
			reader.FloatParseHandling = FloatParseHandling.Double;
			return JToken.ReadFrom(reader);
		}
	}

	// MiniJSON's kind (Facebook.MiniJSON, Prime31.Json): Dictionary<string, object>, List<object>, long, double, bool, string
	public static object ToMiniJson(JToken t)
	{
		if (t == null) return null;
		switch (t.Type)
		{
			case JTokenType.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)t).Properties()) d[p.Name] = ToMiniJson(p.Value);
				return d;
			case JTokenType.Array:
				List<object> l = new List<object>();
				foreach (JToken e in (JArray)t) l.Add(ToMiniJson(e));
				return l;
			case JTokenType.Integer:
				object v = ((JValue)t).Value;
				return v is long ? v : (object)Convert.ToDouble(v);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)t).Value;
		}
	}

	// JsonFx's kind: Dictionary<string, object>; an array is typed when its items share one type (string[],
	// Dictionary<string, object>[], int[]...), else object[]; a whole number is an int when it fits, else a long
	public static object ToJsonFx(JToken t)
	{
		if (t == null) return null;
		switch (t.Type)
		{
			case JTokenType.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)t).Properties()) d[p.Name] = ToJsonFx(p.Value);
				return d;
			case JTokenType.Array:
				List<object> items = new List<object>();
				Type itemType = null;
				foreach (JToken e in (JArray)t)
				{
					object o = ToJsonFx(e);
					Type ot = o == null ? typeof(object) : o.GetType();
					itemType = itemType == null || itemType == ot ? ot : typeof(object);
					items.Add(o);
				}
				Array a = Array.CreateInstance(itemType ?? typeof(object), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				return a;
			case JTokenType.Integer:
				object v = ((JValue)t).Value;
				if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) return (int)(long)v;
				return v is long ? v : (object)Convert.ToDouble(v);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)t).Value;
		}
	}
}
