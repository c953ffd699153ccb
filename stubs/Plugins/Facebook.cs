// Stand-in of the Facebook SDK for Unity (FB, FBSettings, FBResult, namespace Facebook with FacebookDelegate,
// HttpMethod and MiniJSON, OGActionType): a sign-in service with one user and that user's friends, read from
// FacebookUsers.json beside this file. Login signs that user in (unless FB.userCancelsLogin, the user's answer
// to the login dialog) and, as the SDK does on the device, keeps the session (FacebookSession.txt in
// persistentDataPath) for Init on the next start, until Logout; API answers Graph and FQL queries with JSON built from that state; requests and posts
// are kept. Answers arrive on the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET, POST }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return PluginJson.ToMiniJson(PluginJson.Parse(json)); }
	}
}

public enum OGActionType { Send, AskFor }

public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }

	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture2D Texture { get; private set; }
}

public class FBSettings
{
	public static string AppId { get { return (string)FB.Users["appId"]; } }
	public static bool FrictionlessRequests { get; set; }
}

public sealed class FB
{
	// an app request as the game sent it
	public class Request
	{
		public string id, message, objectId, data, title;
		public OGActionType? actionType;
		public string[] to;
	}

	// the user's answer to the login dialog: true cancels it
	public static bool userCancelsLogin;
	public static readonly List<Request> requests = new List<Request>();
	// the feed stories and Open Graph actions published
	public static readonly List<string> posts = new List<string>();
	// where the users' pictures are (the host points it at its stand-in)
	public static string pictureUrl = "https://graph.facebook.com/";

	static JObject users;
	static bool loggedIn;
	static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "FacebookSession.txt"); } }
	static int lastId = 7000;

	internal static JObject Users
	{
		get
		{
			if (users == null)
			{
				string file = FindDataFile("FacebookUsers.json");
				users = file != null ? JObject.Parse(File.ReadAllText(file)) : new JObject { { "appId", "" }, { "accessToken", "" }, { "me", new JObject { { "id", "" } } }, { "friends", new JArray() } };
				if (file == null) Debug.LogError("FB: FacebookUsers.json not found: no user can sign in");
			}
			return users;
		}
	}

	// stubs/Plugins/<name> of the checkout whose data/ the host named
	static string FindDataFile(string name)
	{
		string f = Path.Combine(Application.dataRoot, "..", "stubs", "Plugins", name);
		return File.Exists(f) ? f : null;
	}

	static JObject Me { get { return (JObject)Users["me"]; } }
	static IEnumerable<JObject> Friends(bool installed) { return Users["friends"].Cast<JObject>().Where(f => (bool)f["installed"] == installed); }

	public static bool IsLoggedIn { get { return loggedIn; } }
	public static string UserId { get { return loggedIn ? (string)Me["id"] : string.Empty; } }
	public static string AccessToken { get { return loggedIn ? (string)Users["accessToken"] : string.Empty; } }
	public static string AppId { get { return FBSettings.AppId; } }

	static void Answer(Facebook.FacebookDelegate callback, string text, string error = null)
	{
		if (callback != null) PluginMessages.Send(() => callback(new FBResult(text, error)));
	}

	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		Debug.Log("FB.Init");
		loggedIn = File.Exists(SessionFile) && File.ReadAllText(SessionFile) == (string)Me["id"];
		if (onInitComplete != null) PluginMessages.Send(() => onInitComplete());
	}

	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("FB.Login " + scope + (userCancelsLogin ? " (cancelled by the user)" : ""));
		loggedIn = !userCancelsLogin && (string)Me["id"] != "";
		if (loggedIn) File.WriteAllText(SessionFile, UserId);
		Answer(callback, loggedIn
			? JsonConvert.SerializeObject(new { is_logged_in = true, user_id = UserId, access_token = AccessToken })
			: "{\"is_logged_in\":false,\"cancelled\":true}");
	}

	public static void Logout() { Debug.Log("FB.Logout"); loggedIn = false; File.Delete(SessionFile); }

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Debug.Log("FB.API " + method + " " + query);
		string error = null;
		string text = Graph(query, method, formData ?? new Dictionary<string, string>(), ref error);
		Answer(callback, text, error);
	}

	static string Graph(string query, Facebook.HttpMethod method, Dictionary<string, string> form, ref string error)
	{
		if (!loggedIn) return Fail("An active access token must be used to query information about the current user.", ref error);
		string path = query.TrimStart('/'), args = string.Empty;
		bool versioned = path.StartsWith("v2.");
		if (versioned) path = path.Substring(path.IndexOf('/') + 1);
		int q = path.IndexOf('?');
		if (q >= 0) { args = path.Substring(q + 1); path = path.Substring(0, q); }

		if (method == Facebook.HttpMethod.POST)
		{
			if (form.ContainsKey("method") && form["method"] == "delete")
				return requests.RemoveAll(r => path == r.id || path.StartsWith(r.id + "_")) > 0 ? "true" : Fail("Unsupported delete request.", ref error);
			if (path.StartsWith("me/") && path.Contains(":"))
			{
				posts.Add(path + " " + string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value).ToArray()));
				return JsonConvert.SerializeObject(new { id = (++lastId).ToString() });
			}
		}
		else if (path == "me")
			return Me.ToString(Formatting.None);
		else if (path == "me/friends")
			return Data(Friends(true).Select(f => new JObject { { "id", f["id"] }, { "name", f["name"] } }));
		else if (path == "me/invitable_friends")
			return Data(Friends(false).Select(f => new JObject { { "id", "invite-" + f["id"] }, { "name", f["name"] },
				{ "picture", new JObject { { "data", new JObject { { "url", pictureUrl + f["id"] + "/picture" } } } } } }));
		else if (path == "me/permissions")
			return versioned
				? Data(new[] { "installed", "email", "publish_actions", "user_friends" }.Select(p => new JObject { { "permission", p }, { "status", "granted" } }))
				: Data(new[] { new JObject { { "installed", 1 }, { "email", 1 }, { "publish_actions", 1 }, { "user_friends", 1 } } });
		else if (path == "fql")
		{
			string fql = Uri.UnescapeDataString(args.Replace('+', ' ')).Replace(" ", "");
			if (fql.Contains("uid=me()"))
			{
				JObject me = new JObject { { "uid", Me["id"] }, { "friend_count", Users["friends"].Count() } };
				foreach (JProperty p in Me.Properties()) if (p.Name != "id") me[p.Name] = p.Value;
				return Data(new[] { me });
			}
			if (fql.Contains("is_app_user=1") || fql.Contains("is_app_user=0"))
				return Data(Friends(fql.Contains("is_app_user=1")).Select(f => new JObject { { "uid", f["id"] }, { "name", f["name"] } }));
		}
		return Fail("Unknown path components: /" + path, ref error);
	}

	static string Data(IEnumerable<JObject> items) { return new JObject { { "data", new JArray(items) } }.ToString(Formatting.None); }

	static string Fail(string message, ref string error)
	{
		error = "400 Bad Request";
		return new JObject { { "error", new JObject { { "message", message }, { "type", "OAuthException" } } } }.ToString(Formatting.None);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
	{
		SendRequest(new Request { message = message, actionType = actionType, objectId = objectId, data = data, title = title, to = to }, null, callback);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
	{
		SendRequest(new Request { message = message, data = data, title = title, to = to }, excludeIds, callback);
	}

	// with no addressee the user picks, in the dialog, the friends (who play or not) less the excluded ones
	static void SendRequest(Request request, string[] excludeIds, Facebook.FacebookDelegate callback)
	{
		if (request.to == null || request.to.Length == 0)
			request.to = Users["friends"].Select(f => (string)f["id"]).Where(id => excludeIds == null || !excludeIds.Contains(id)).ToArray();
		request.to = request.to.Select(id => id.StartsWith("invite-") ? id.Substring(7) : id).ToArray();
		Debug.Log("FB.AppRequest " + request.title + ": " + request.message + " to " + string.Join(",", request.to));
		if (!loggedIn || request.to.Length == 0) { Answer(callback, "{\"cancelled\":true}"); return; }
		request.id = (++lastId).ToString();
		requests.Add(request);
		Answer(callback, JsonConvert.SerializeObject(new { request = request.id, to = request.to }));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "",
		string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("FB.Feed " + linkName + ": " + linkCaption);
		if (!loggedIn) { Answer(callback, "{\"cancelled\":true}"); return; }
		posts.Add("feed " + linkName + ": " + linkCaption + " - " + linkDescription + " " + link);
		Answer(callback, JsonConvert.SerializeObject(new { id = UserId + "_" + (++lastId) }));
	}

	public sealed class AppEvents
	{
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			string args = parameters == null ? "" : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value).ToArray());
			Debug.Log("FB.AppEvents.LogEvent " + logEvent + " " + valueToSum + " {" + args + "}");
		}
	}
}
