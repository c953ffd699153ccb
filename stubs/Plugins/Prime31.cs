// Stand-in of the Prime31 plug-ins' shared core (namespace Prime31): its JSON reader, its object logger and its
// error type. JSON is read with Newtonsoft.Json into Dictionary<string, object> and List<object>.
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
	public static class Json
	{
		public static object decode(string json) { return PluginJson.ToMiniJson(PluginJson.Parse(json)); }
		public static object jsonDecode(string json) { return decode(json); }
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			string text;
			try { text = JsonConvert.SerializeObject(obj, Formatting.Indented); }
			catch (JsonException) { text = obj == null ? "null" : obj.ToString(); }
			Debug.Log(text);
		}
	}

	public class P31Error
	{
		public string message;
	}
}
