/*
 * Static helpers: logging wrappers that append a newline, colors from 0–255 channels, a forced
 * garbage collection pass, a coroutine that posts a JSON log record to a remote endpoint, and
 * extraction of a picture URL from a JSON reply. LogToServer needs ServerUserManager.inst, which
 * hosts the coroutine and supplies the user Id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Contains various help functions and debugging functions
/// </summary>
public class Utils {
	// Helper function to create a Color using int r, g and b 0 .. 255
	private static float colorRatio = 1f/255f;
	
	// Helper function to use proper logging

	public static void Log(object message)
	{
		Debug.Log(message + "\n");
	}
	
	public static void LogWarning(object message)
	{
		Debug.LogWarning(message + "\n");
	}
	
	public static void LogError(object message)
	{
		Debug.LogError(message + "\n");
	}

	/// <summary>
	/// Create Unity Color : 0-255 / 0-255 / 0-255
	/// </summary>
	/// <param name="r">R.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	public static Color Color32(int r, int g, int b) {
		// Each channel is multiplied by 1/255, so (255, 128, 0) becomes (1, ≈0.502, 0) with alpha
		// left at 1; nothing here clamps values outside 0..255.
		return new Color(r*colorRatio, g*colorRatio, b*colorRatio);
	}

	/// <summary>
	/// Create Unity Color int : 0-255 / 0-255 / 0-255 / 0-255
	/// </summary>
	/// <param name="r">R.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	/// <param name="a">The alpha component.</param>
	public static Color Color32(int r, int g, int b, int a) {
		return new Color(r*colorRatio, g*colorRatio, b*colorRatio, a*colorRatio);
	}
	
	
	public static void GCCollect()
	{
		// The bound is exclusive, so with MaxGeneration = 2 this calls Collect(0) and then
		// Collect(1).
		for(int i = 0; i < System.GC.MaxGeneration; i++)
		{
			System.GC.Collect(i, System.GCCollectionMode.Forced);
		}	
	}
	
	// Send Log to the server
	public static void LogToServer(string logType, string logDetail){
		// Returns at once; the request runs as a coroutine on ServerUserManager.inst and stops if
		// that object is disabled or destroyed.
		ServerUserManager.inst.StartCoroutine(LogToServerCo(logType, logDetail));
	}
	/// <summary>
	/// Nests the fields under a top-level "log" key in the serialized JSON.
	/// </summary>
	private class ServerLogWrapper {
		public ServerLog log= new ServerLog();
	}
	private class ServerLog {
		public string udid;
		public string facebookID;
		public string device;
		public string logDetail;
		public string logType;
		public string gameVersion;			
	}
	
	private static IEnumerator LogToServerCo(string logType, string logDetail){
		ServerLogWrapper wrap = new ServerLogWrapper(); 
		wrap.log.udid = SystemInfo.deviceUniqueIdentifier;
		wrap.log.device = SystemInfo.deviceModel;
		wrap.log.facebookID = ServerUserManager.inst.fbUser == null ? string.Empty : ServerUserManager.inst.fbUser.Id;
		wrap.log.logDetail = logDetail;
		wrap.log.logType = logType;
		wrap.log.gameVersion = GameConfig.currentVersion;
		string postJson = JsonWriter.Serialize(wrap);
		
		Debug.Log("LogToServer "+postJson);
		
		byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(postJson);
		Hashtable postHeader = new Hashtable();
		postHeader.Add("Content-Type","application/json");
		postHeader.Add("Content-Length",postBytes.Length);
		string url = "https://services.game-backend.example/logs/juice_cubes/save_log";
		
		// The budget shrinks by each frame's deltaTime; for example, 10 seconds at 60 fps lasts
		// about 600 frames before the loop gives up with timeout below zero.
		float timeout = GameConfig.inst.Timeout;
		WWW www = new WWW(url, postBytes, postHeader);
		while (!www.isDone){
			timeout -= Time.deltaTime;
			if (timeout < 0) break;
			yield return null;
		}
		// Success needs time left, a finished request, no error and a non-empty body; after a
		// timeout the logged error may be null.
		if ( timeout >= 0 && www != null && www.isDone && string.IsNullOrEmpty(www.error) && www.text != string.Empty ){
			ServerResponse response = JsonReader.Deserialize<ServerResponse>(www.text);
			if (response.success){
			}
		}else{
			string errorMessage = (www == null ? null : www.error);
			Debug.Log(errorMessage); 
		}
	}
	
	public static string DeserializePictureURLString(string response)
	{
		object pictureObj = JsonReader.Deserialize(response);
		return DeserializePictureURLObject(pictureObj);
	}
	
	public static string DeserializePictureURLObject(object pictureObj) 
	{
		// Expects a "data" dictionary inside the parsed object; any other shape throws, and a
		// missing "url" key returns null.
		Dictionary< string, object > dataDict = (Dictionary< string, object >)((Dictionary< string, object >)pictureObj)[ "data" ];
		object urlObj = null; 
		if ( dataDict.TryGetValue( "url", out urlObj ) )
			return (string)urlObj; 
		else 
			return null; 
	}
}
