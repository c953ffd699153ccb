/*
 * Sends HTTP requests to a game backend as Unity coroutines and reports each outcome to a callback
 * as a BackendResult. Init must run first: it supplies the MonoBehaviour that runs the coroutines,
 * plus the user id, item id, access token and timeout used by every request. Each
 * MakeBackendRequest overload starts SendBackendRequest. That coroutine builds the request through
 * createWWW2, polls it once per frame until it is done or times out, and fills in the result.
 * BackendURL builds endpoint URLs from a host name that is set once.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using System.Net;

public class BackendHandler : IBackendHandler
{
	private MonoBehaviour engine = null;
	private string userId = null;
	private string userItemId = null;
	private string accessToken = null;
	private float timeout;

	/// <summary>
	/// When true, SendBackendRequest changes the URL's host so that the request fails.
	/// </summary>
	private bool simulateFailure = false;
	
	public BackendHandler(){}
	
	public bool SimulateFailure
	{
		set{simulateFailure = value;}
		get{return simulateFailure;}
	}

	// save neccessry data for backend transaction
	public void Init(MonoBehaviour engine, string userId = null, string userItemId = null, string accessToken = null, float timeout = 20f)
	{
		this.userId = userId;
		this.userItemId = userItemId;
		this.accessToken = accessToken;
		
		// Every MakeBackendRequest call starts its coroutine on this engine, so Init must run
		// before any request.
		this.engine = engine;
		this.timeout = timeout;
	}
	
	public void MakeBackendRequest(string url, BackendCallback callback)
	{
		engine.StartCoroutine(SendBackendRequest(url, callback));
	}
	
	public void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO)
	{
		engine.StartCoroutine(SendBackendRequest(url, callback, body, httpMethod));
	}
	
	public void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO)
	{
		// A null body object sends no payload.
		engine.StartCoroutine(SendBackendRequest(url, callback, body != null ? body.ToJson() : null, httpMethod));
	}

	// http request 
	private IEnumerator SendBackendRequest(string url, BackendCallback callback, string body = null, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO)
	{
		if(simulateFailure)
		{
			url = url.Replace(".com", "pooblimau.com");
		}
		
		float timeElapsed = 0;
		IWWW2 www = null;
		BackendResult result = new BackendResult();

		// Only a FormatException from building the request is caught here. It is reported through
		// the callback, with the message as Body, and the coroutine ends without sending anything.
		try
		{
			// create request
			byte[] payload = body != null ? Encoding.UTF8.GetBytes(body) : null;
			www = createWWW2(url, payload, httpMethod);
		}
		catch(FormatException e)
		{
			result.Success = false;
			result.Body = e.Message;
			
			if(callback != null)
				callback(result);
			
			yield break;
		}
		
		www.Execute();
		// waiting for request to finish
		while(!www.IsDone && timeElapsed < timeout)
		{
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		
		if(www.IsDone)
		{
			result.StatusCode = www.StatusCode;
			// Success needs both non-empty text and no error, so an empty reply counts as a
			// failure even when no error is set.
			if(!string.IsNullOrEmpty(www.Text) && string.IsNullOrEmpty(www.Error))
			{
				result.Success = true;
				result.Body = www.Text;
			}
			else
			{
				// A relogin is started through ServerUserManager, but this request is still
				// reported as failed.
				if(isReloginNeeded(www))
				{
					Debug.LogError("Token Error Code:" + www.XErrorCode + " Relogin");
					
					ServerUserManager.inst.Login(null);
				}

				result.Success = false;
				result.Body = "StatusCode:" + result.StatusCode + " ErrorMessage:" + www.Error + " TextMessage:" + (string.IsNullOrEmpty(www.Text) ? string.Empty : www.Text);
				Debug.Log("Request Error " + url + " : " + result.Body);
			}
		}
		else
		{
			// On timeout the status is RequestTimeout and Body stays null.
			result.StatusCode = HttpStatusCode.RequestTimeout;
			result.Success = false;
		}

		if(callback != null)
			callback(result);
	}
	
	// create WWW2 instance			
	public virtual IWWW2 createWWW2(string url, byte[] payload, IWWW2_HttpMethod httpMethod)
	{
		url = addUserIdToUrl(url);

		if(!string.IsNullOrEmpty(accessToken))
		{
			Hashtable headers = new Hashtable();
			string value = "Token token=\"" + accessToken + "\"";
			Debug.Log("Auth header set");
			
			Debug.Log("Url " + url);
			if(payload != null)
				Debug.Log("Body " + Encoding.UTF8.GetString(payload));
			
			headers.Add("Authorization", value);
			headers.Add("X-Game-Id", "GAME_ID_PLACEHOLDER");
			headers.Add("X-Game-Token", "GAME_TOKEN_PLACEHOLDER");
			headers.Add("X-Game-Platform", "google_play");
			
			if(httpMethod == IWWW2_HttpMethod.PUT)
			{
				headers.Add("X-Facebook-AppId", FB.AppId);
			}
			
			return new WWWLegacy(url, payload, headers, httpMethod, (httpMethod == IWWW2_HttpMethod.GET || httpMethod == IWWW2_HttpMethod.DELETE) ? "application/text" : "application/json");
		}
		else
		{
			return new WWWLegacy(url, payload, httpMethod, "application/json");
		}
	}

	public string GetUserID()
	{
		return userId;
	}

	public string GetUserItemID()
	{
		return userItemId;
	}

	private bool isReloginNeeded(IWWW2 www)
	{
		// Only a 401 with one of these three error codes asks for a relogin; any other error
		// simply fails.
		return (www.StatusCode == HttpStatusCode.Unauthorized && (www.XErrorCode == 4011 || www.XErrorCode == 4012 || www.XErrorCode == 4013));
	}

	private string addUserIdToUrl(string url)
	{
		// Any {0} in the URL, whatever the endpoint, is replaced with userId. For example,
		// /api/v2/users/{0}/messages with user 42 becomes /api/v2/users/42/messages.
		if(url.Contains("{0}"))
			url = url.Replace("{0}", userId);
		
		return url;
	}
}

/// <summary>
/// Filled in by SendBackendRequest and passed to the callback. Body holds the reply text on success
/// and an error description on failure.
/// </summary>
public class BackendResult
{
	public bool Success { get; set;}
	public HttpStatusCode StatusCode { get; set;}
	public string Body { get; set;}
}

public class BackendURL
{
	/// <summary>
	/// Prefix for every endpoint URL. It stays empty until SetHostName is called, so URLs read
	/// before then are bare paths.
	/// </summary>
	private static string hostName = string.Empty;

	public static string LoginUrl
	{
		get{ return createFullUrl("/api/v2/login/facebook");	}
	}

	public static string GameProgress
	{
		get{ return createFullUrl("/api/v2/users/{0}/game_progress");	}
	}

	public static string Messages
	{
		get{ return createFullUrl("/api/v2/users/{0}/messages");	}
	}

	public static string MessagesCount
	{
		get{ return createFullUrl("/api/v2/users/{0}/message_count");	}
	}

	public static string FriendProgress
	{
		get{ return createFullUrl("/api/v2/users/{0}/facebook_friends/level_progress");	}
	}

	public static string FriendScore
	{
		get{ return createFullUrl("/api/v2/users/{0}/facebook_friends/game_score");	}
	}

	public static string MapLottery
	{
		get{ return createFullUrl("/api/v2/users/{0}/map_piece_lottery");	}
	}

	public static string DeviceRegistration
	{
		get{ return createFullUrl("/api/v2/users/{0}/devices");	}
	}

	public static string UserItem
	{
		get{ return createFullUrl("/api/v2/user_items/{0}");	}
	}

	public static string StartLevel
	{
		get{ return createFullUrl("/api/v2/user_items/{0}/start_level");	}
	}

	public static string Gifts
	{
		get{ return createFullUrl("/api/v2/user_items/{0}/gifts");	}
	}

	public static string Buy
	{
		get{ return createFullUrl("/api/v2/user_items/{0}/buy");	}
	}

	public static string Ticket
	{
		get{ return createFullUrl("/api/v2/user_items/{0}/ticket");	}
	}

	public static string SystemMessage
	{
		get{ return createFullUrl("/api/v2/user_items/{0}/system_message");	}
	}

	public static string RequestID
	{
		get{ return createFullUrl("/api/v2/stores/facebook/payments");	}
	}

	public static string OrderFulfillment
	{
		get{ return createFullUrl("/api/v2/stores/facebook/payments/{0}");	}
	}
	
	public static string GoogleVerify
	{
		get{ return createFullUrl("/api/v2/stores/google-play/verify");	}
	}
	
	public static string AmazonVerify
	{
		get{ return createFullUrl("/api/v2/stores/amazon-appstore/verify");	}
	}

	public static string AppleVerify
	{
		get{ return createFullUrl("/api/v2/stores/apple-appstore/verify");	}
	}


	public static void SetHostName(string hostName)
	{
		// Only the first non-empty host name is kept; later calls are ignored.
		if(string.IsNullOrEmpty(BackendURL.hostName))
		{
			BackendURL.hostName = hostName;
		}
	}

	private static string createFullUrl(string methodUrl)
	{
		// Plain concatenation: host "h" and path "/api/v2/login/facebook" give
		// "h/api/v2/login/facebook".
		return hostName + methodUrl; 
	}
}
