// Stand-in of JsonFx (the JsonFx.Json library, and the copy of it that the A* Pathfinding package ships as
// Pathfinding.Serialization.JsonFx), handing on to Newtonsoft.Json. Like JsonFx, Deserialize(string) gives
// Dictionary<string, object>, typed arrays, int/long/double/bool/string, and Serialize writes enums by name.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		internal static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			Converters = { new StringEnumConverter() },
		});

		public static object Deserialize(string value)
		{
			return PluginJson.ToJsonFx(PluginJson.Parse(value));
		}

		public static T Deserialize<T>(string value)
		{
			JToken token = PluginJson.Parse(value);
			if (token == null) return default(T);
			if (typeof(T) == typeof(object) || typeof(T) == typeof(Dictionary<string, object>))
				return (T)PluginJson.ToJsonFx(token);
			return token.ToObject<T>(serializer);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, new StringEnumConverter());
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		public static object Deserialize(string value) { return global::JsonFx.Json.JsonReader.Deserialize(value); }
		public static T Deserialize<T>(string value) { return global::JsonFx.Json.JsonReader.Deserialize<T>(value); }
	}

	public class JsonWriter
	{
		public static string Serialize(object value) { return global::JsonFx.Json.JsonWriter.Serialize(value); }

		// a dictionary of plain values written as one JSON object
		public static string SerializeDictionaryStrict(IDictionary value) { return Serialize(value); }
	}
}
