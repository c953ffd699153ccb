/*
 * Static helpers over the Facebook Unity SDK for login, Graph and FQL queries, app requests, feed
 * sharing and logout. login initializes the SDK on each call and asks for the email and
 * publish_actions scopes only when no user is logged in. The query and post helpers act only when
 * isSessionValid holds; they decode the response text with Prime31.Json and pass it to the
 * callback with a null error. Without a session they do nothing and never call back. The request
 * dialog helpers instead log in first and then retry, and permissions read from the Graph API
 * collect in the shared static permission list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook;

public class FacebookUtility:MonoBehaviour
{
	public delegate void ResultCallbackDelegate(string error, object result);
	
	public static Dictionary<string, string> parameters;

	public static bool isToShowDialog = false;

	/// <summary>
	/// SetSessionPermissions appends to this list on each call and this class never removes
	/// entries; getSessionPermissions returns this same list object.
	/// </summary>
	public static List<object> permission = new List<object>();
	public static void initialize()
	{
	}

	public static bool isSessionValid()
	{
		// The query, post and request helpers use this check to decide whether to act.
		return FB.IsLoggedIn && FB.AccessToken != null;
	}

	public static void GraphGetSessionPermissions(ResultCallbackDelegate callback)
	{
		FB.API("me/permissions", HttpMethod.GET, result => 
		       {
			SetSessionPermissions(result.Text, callback);
		});
	}
	
	/// <summary>
	/// Expects JSON shaped as a data array and reads only its first object, keeping each key whose
	/// value prints as 1; for example {"data":[{"email":1,"publish_actions":0}]} adds only email.
	/// The callback gets an empty error and a null result whether or not anything was parsed.
	/// </summary>
	public static void SetSessionPermissions(string result, ResultCallbackDelegate callback)
	{
		if (result != String.Empty)
		{
			var dict = Prime31.Json.decode(result) as Dictionary<string, object>;
			Prime31.Utils.logObject(dict);
			object data;
			if(dict != null && dict.TryGetValue("data", out data))
			{
				Prime31.Utils.logObject(data);
				Debug.Log(data);
				var dataList=(List<object>)data;
				var permissions=(Dictionary<string, object>)dataList[0];
				foreach(KeyValuePair<string,object> pair in permissions)
				{
					if(pair.Value.ToString()=="1")
					{
						permission.Add(pair.Key);
					}
				}
			}
		}
		if (callback != null)
			callback(string.Empty, null);
	}

	public static List<object> getSessionPermissions()
	{

		return permission;
	}



	public static void login(FacebookDelegate callback = null)
	{
		// FB.Init runs on every login call, and the login decision waits for its completion
		// callback.
		FB.Init(()=> onInitCallback(callback), null);
	}

	public static void onInitCallback(FacebookDelegate callback)
	{
		Debug.Log ("onInitCallback");
		Debug.Log ("User" + FB.UserId);
		// A user who is already logged in gets the callback at once with a null result instead of
		// a login result.
		if(FB.IsLoggedIn)
		{
			if (callback != null)
				callback(null);
		}
		else
		{
			FB.Login("email,publish_actions",callback);
		}
	}

	
	//Get user detail using me
	public static void graphRequestMe(ResultCallbackDelegate socialManagerMethod)
	{
		if(isSessionValid())
		{
			string query = "SELECT uid, name, first_name, last_name, username,email, timezone, locale, devices, friend_count, sex, profile_url, hometown_location FROM user WHERE uid = me()";
			// The FQL text is URL-escaped and sent as the q parameter of the fql endpoint.
			string encodedURL = "fql?q=" + WWW.EscapeURL(query);
			Debug.Log("encoded URL - " + encodedURL);
			
			//Call to API
			FB.API (encodedURL, Facebook.HttpMethod.GET, result =>
			        {
				socialManagerMethod(null,Prime31.Json.jsonDecode(result.Text));
			}
			        );
		}
		else
		{
		}
		
	}
	
	//Get list friends installed app
	public static void graphRequestFriendsInstalledApp(ResultCallbackDelegate socialManagerMethod)
	{
		Utils.LogWarning("FacebookUtility.graphRequestFriendsInstalledApp()");
		if(isSessionValid())
		{
			Utils.LogWarning("FacebookUtility.graphRequestFriendsInstalledApp() : IsSessionIsValid");
			// The FQL here is already encoded, with + for spaces and %3D for =, and selects
			// friends of the current user whose is_app_user flag is 1.
			FB.API (	"fql?q=SELECT+uid,name+from+user+where+uid+IN+(SELECT+uid2+FROM+friend+WHERE+uid1%3Dme())+and+is_app_user%3D1" , Facebook.HttpMethod.GET, result =>
			        {
				socialManagerMethod(null,Prime31.Json.jsonDecode(result.Text));
			}
			        );
		}
		else
		{
		}
	}

	public static void graphRequestFriendsNotInstallApp(ResultCallbackDelegate socialManagerMethod)
	{
		Utils.LogWarning("FacebookUtility.graphRequestFriendsInstalledApp()");
		if(isSessionValid())
		{
			Utils.LogWarning("FacebookUtility.graphRequestFriendsInstalledApp() : IsSessionIsValid");
			// Same query as the installed-friends helper, but with is_app_user equal to 0.
			FB.API (	"fql?q=SELECT+uid,name+from+user+where+uid+IN+(SELECT+uid2+FROM+friend+WHERE+uid1%3Dme())+and+is_app_user%3D0" , Facebook.HttpMethod.GET, result =>
			        {
				socialManagerMethod(null,Prime31.Json.jsonDecode(result.Text));
			}
			        );
		}
		else
		{
		}
	}

	public static void postActivity(string actionType,Dictionary<string, object> param,ResultCallbackDelegate socialManagerMethod)
	{
		Utils.LogWarning("FacebookUtility.postActivity() ActionType : " + actionType);
		if(isSessionValid())
		{
			Dictionary<string, string> parameter = new Dictionary<string, string>();
			foreach(KeyValuePair<string,object> possibleObject in param)
			{
				// The Graph call takes string parameters, so each value is flattened with
				// ToString.
				parameter.Add(possibleObject.Key,possibleObject.Value.ToString());
			}
			Utils.LogWarning("FacebookUtility.postActivity() : IsSessionIsValid");
            string appName = "juicecubes";
            // When the configured app ID equals this fixed staging ID, the action namespace gets a
            // staging suffix, so the path becomes me/<namespace>staging:<actionType>.
            if (FBSettings.AppId == "YOUR_STAGING_FACEBOOK_APP_ID")
                appName += "staging";
            FB.API( string.Format("me/" + appName + ":{0}", actionType), Facebook.HttpMethod.POST, result =>
			{
				socialManagerMethod(null,Prime31.Json.jsonDecode(result.Text));
			}
			        ,parameter);
			
		}
		else
		{
		}
	}

	public static void deleteRequest(string requestId)
	{
		if(isSessionValid())
		{
			Dictionary<string, string> parameter = new Dictionary<string, string>();
			// The request is deleted through a POST that carries method=delete, and the response
			// is ignored.
			parameter.Add("method","delete");
			Utils.LogWarning("FacebookUtility.deleteRequest()");
			FB.API ( requestId , Facebook.HttpMethod.POST, result =>
			        {
			}
			        ,parameter);
			
		}
		else
		{
		}
	}
	
	public static void sendRequestsToFriends(Dictionary<string, string> param, FacebookDelegate callback)
	{
		Utils.LogWarning("FacebookUtility.sendRequestsToFriends() ");
		// Without a session this logs in first and then opens the dialog; showDialog checks the
		// session again after login.
		if(isSessionValid())
		{
			Utils.LogWarning("FacebookUtility.sendRequestsToFriends() : IsSessionIsValid");
			showDialog("apprequests",param,callback);
		}
		else
		{
			Utils.LogWarning("FacebookUtility.sendRequestsToFriends() : IsSessionIsValid == False");
			login(result => 
			      {
				Utils.LogWarning("FacebookUtility.sendRequestsToFriends() : IsSessionIsValid");
				showDialog("apprequests",param,callback);
			}
			      );
		}
	}
	
	public static void showDialog(string dialogType,Dictionary<string, string> param, FacebookDelegate callback )
	{
		Utils.LogWarning("FacebookUtility.showDialog() DialogType : " + dialogType);
		if(isSessionValid())
		{
			Utils.LogWarning("FacebookUtility.showDialog() : IsSessionIsValid");
			string[] excludeIds=null;
			string[] toIds = null;
			if(param.ContainsKey("exclude_ids"))
			{
				// exclude_ids arrives as a bracketed comma list, so [12,34] becomes the
				// two-element array 12 and 34.
				excludeIds = param["exclude_ids"].Replace("[","").Replace("]","").Split(',');
			}
			if(param.ContainsKey("to"))
			{
				// to holds a single recipient ID, which is wrapped into a one-element array.
				toIds = new string[1];
				toIds[0] = param["to"];
			}
			if(param.ContainsKey("frictionless"))
			{
				// Frictionless mode is a global SDK setting, so each call sets it: on only for the
				// value 1, and off for any other value or when the key is absent.
				FBSettings.FrictionlessRequests = param["frictionless"] == "1"?true:false;
			}
			else
			{
				FBSettings.FrictionlessRequests = false;
			}
			// Message and title default to empty strings, and absent to and exclude lists are
			// passed as null.
			FB.AppRequest( param.ContainsKey("message")?param["message"]:string.Empty, 
			              toIds != null?toIds:null,
			              null, 
			              excludeIds != null?excludeIds:null, 
			              null, 
			              string.Empty, 
			              param.ContainsKey("title")?param["title"]:string.Empty, 
			              callback);
		}
		else
		{
			Utils.LogWarning("FacebookUtility.showDialog() : IsSessionIsValid == False");
			login(result =>
			      {
				Utils.LogWarning("FacebookUtility.sendRequestsToFriends() : IsSessionIsValid");
				// After login the dialog reopens as an apprequests dialog only if a session now
				// exists; otherwise the login result goes to the caller's callback.
				if(isSessionValid())
					showDialog("apprequests",param,callback);
				else if(callback != null)
					callback(result);
			}
			      );
		}
	}

	public static void showShareDialog(Dictionary<string, object> param, FacebookDelegate callback )
	{
		{
		// Feed sharing runs without a session check; each missing key becomes an empty string, and
		// the remaining feed fields are left empty.
		String link = param.ContainsKey("link") ? param["link"].ToString() : string.Empty;
		FB.Feed(
			string.Empty,
			link,
			param.ContainsKey("linkName") ? param["linkName"].ToString() : string.Empty,
			param.ContainsKey("linkCaption") ? param["linkCaption"].ToString() : string.Empty,
			param.ContainsKey("linkDescription") ? param["linkDescription"].ToString() : string.Empty,
			param.ContainsKey("picture") ? param["picture"].ToString() : string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			null,
			callback != null ? callback : null);
		}
	}

	
	//Logg Out
	
	public static void logout()
	{
		if(FB.IsLoggedIn)
			FB.Logout();
	}


}
