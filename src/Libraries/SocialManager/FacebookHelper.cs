/*
 * Wraps the Unity Facebook SDK's static FB class for the game: start-up, login, Graph queries for
 * friends and permissions, app requests, the feed dialog, Open Graph activity posts and profile
 * pictures. Most public calls store the caller's callback in a field and give the SDK a private
 * handler that reads that field later, so each kind of operation keeps only its most recent
 * callback. Profile pictures are looked up in an in-memory dictionary first, then on disk through
 * UserProfilePicManager, then downloaded in a coroutine on Main.inst, which writes the result back
 * to memory and disk. Init has to run before the other calls, since they all go through FB.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class FacebookHelper : ISocialHelper
{
	/// <summary>
	/// Permission names ParsePermissions looks for in the me/permissions reply; only these are ever
	/// written into permissionsCache.
	/// </summary>
	private static string[] permissions = { "email", "publish_actions", "user_friends" };
	// where the profile pictures are asked (a setting, as BackendURL's host is)
	public static string GraphUrl = "https://graph.facebook.com/";
	
	public delegate void FacebookHelperDelegate(FBHResult result);
	/// <summary>
	/// Callback of the latest Login call; onLoginComplete reports to it and skips it when null.
	/// </summary>
	private System.Action<bool, string> loginDelegate;
	
	/// <summary>
	/// Shared by SendItem, AskItem, Invite and SendRequest, so a later call replaces the callback
	/// of an earlier one still waiting, and onSendRequestCallback answers only the one stored.
	/// </summary>
	private System.Action<bool, string, string[]> sendRequestDelegate;
	
	private System.Action<bool, string> shareEventDelegate;

	/// <summary>
	/// Downloaded textures keyed by ConvertUrlToKey(url); filled by LoadPictureRoutine, read by
	/// CachePicture, and kept for the life of this instance.
	/// </summary>
	private Dictionary<string, Texture> pictureProfileDics = new Dictionary<string, Texture>();
	/// <summary>
	/// Permission name to granted flag, written only by ParsePermissions; a missing name counts as
	/// not granted.
	/// </summary>
	private Dictionary<string, bool> permissionsCache = new Dictionary<string, bool>();
	
	private System.Action initCallBack;

	/// <summary>
	/// Run by onPermissionsCallback after every permissions reply, error or not; PostActivityFeed
	/// uses it to call itself again.
	/// </summary>
	private System.Action cachePermissionCallback;
	/// <summary>
	/// Set before the first permissions fetch and never reset here, so permissions are fetched only
	/// on the first PostActivityFeed and later calls use the cache as it stands.
	/// </summary>
	private bool permissionsCacheFlag = false;
	
	public void Init(System.Action callback)
	{
		// Stored before FB.Init so onInitComplete can find it; onHideUnity is registered at the
		// same time.
		initCallBack = callback;
		FB.Init(this.onInitComplete, this.onHideUnity);
	}
	
	public bool IsLoggedIn {
		get {
			return FB.IsLoggedIn;
		}
	}
	
	/// <summary>
	/// Login operation.
	/// </summary>
	public void Login(System.Action<bool, string> callBack)
	{
		Debug.Log("login " + callBack + " ::" + FB.IsLoggedIn);

		loginDelegate = callBack;

		// With a live session no SDK dialog is opened; a locally built result goes to
		// onLoginComplete, which reports through loginDelegate.
		if (FB.IsLoggedIn)
		{
			this.onLoginComplete(new FBResult("Already Logged In"));
		}
		else
		{
			// The SDK answer goes through facebookDelegateForLogin, which logs it and forwards to
			// onLoginComplete.
			FB.Login("email,publish_actions", this.facebookDelegateForLogin);
		}
	}
	
	public void ValidateSession(System.Action<bool> callback)
	{
		// Queries "me" directly, without the version prefix APICall adds. No error means valid; an
		// error naming an unknown-host exception also counts as valid, so a failed network name
		// lookup does not report the session as invalid, while any other error gives false.
		FB.API("me", HttpMethod.GET, delegate(FBResult result){

			Debug.Log("[FacebookHelper] ValidateSession Error " + result.Error);
			bool isValidSession = string.IsNullOrEmpty(result.Error) || result.Error.Contains("java.net.UnknownHostException");
			
			callback(isValidSession);
			
		}, null);
	}
	
	private void APICall(string query, HttpMethod method,
	                                FacebookDelegate callback = null,
	                                Dictionary<string, string> formData = null)
	{
		// Every query sent through here gets the version path prefix, e.g. "me/friends" becomes
		// "v2.0/me/friends"; callback and form data pass through unchanged, and a null callback
		// leaves the reply unhandled.
		string queryWithVersion = "v2.0/" + query;
		FB.API(queryWithVersion, method, callback, formData);
	}

	#region Friends manipulation
	public void GetFriends(System.Action<bool, FriendDataList> callback)
	{
		APICall("me/friends", HttpMethod.GET, 
			delegate(FBResult result){
			
			// Success needs a non-empty body and an empty error; anything else reports (false,
			// null) and stops.
			bool isSuccess = !string.IsNullOrEmpty(result.Text) && string.IsNullOrEmpty(result.Error);
			
			if (!isSuccess)
			{
				callback(false, null);
				return;
			}
			
			object obj = Json.Deserialize(result.Text);
			var dictionaryResult = obj as Dictionary<string, object>;
			FriendDataList friends = new FriendDataList();
			
			// Expects a top-level "data" list whose entries carry "id" and "name"; a missing key
			// throws inside the SDK callback, and then callback is never called.
			foreach(Dictionary<string,object> record in (List<object>)dictionaryResult["data"])
			{
				friends.Add(new FriendData{
					SocialId = record["id"].ToString(), 
					Name = record["name"].ToString()});
			}

			// isSuccess is always true at this point.
			callback(isSuccess, friends);
		}, null);
	}
	
	public void GetInviatableFriends(System.Action<bool, InvitableFriendList> callback)
	{
		int pictureSize = 150; // maximum size of social network profile is 200 (FB)
		// Asks for 150 by 150 pictures plus names, giving the query
		// "me/invitable_friends?fields=picture.width(150).height(150),name" before APICall adds
		// its prefix.
		APICall("me/invitable_friends" +
			"?fields=picture.width(" + pictureSize + ").height(" + pictureSize + "),name"
			, HttpMethod.GET, 
			delegate(FBResult result){
			
			bool isSuccess = !string.IsNullOrEmpty(result.Text) && string.IsNullOrEmpty(result.Error);
			
			
			if (!isSuccess)
			{
				callback(false, null);
				return;
			}
			
			object obj = Json.Deserialize(result.Text);
			var dictionaryResult = obj as Dictionary<string, object>;
			InvitableFriendList friends = new InvitableFriendList();
			
			// Each entry's "id" becomes InvitationId, and the picture URL is read from the nested
			// picture.data.url objects.
			foreach(Dictionary<string,object> record in (List<object>)dictionaryResult["data"])
			{
				friends.Add(new InvitableFriendData{
					InvitationId = record["id"].ToString(), 
					Name = record["name"].ToString(),
					ProfilePictureUrl = ((record["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"].ToString()});
			}
			
			callback(isSuccess, friends);
		}, null);
	}
	#endregion

	/// <summary>
	/// Logout operation.
	/// </summary>
	public void Logout()
	{
		FB.Logout();
	}
	
	/// <summary>
	/// Gets the social user id.
	/// </summary>
	/// <value>The social user id.</value>
	public string SocialUserId
	{
		get {
			return FB.UserId;
		}
	}
	
	/// <summary>
	/// Gets the access token.
	/// </summary>
	/// <value>The access token.</value>
	public string AccessToken
	{
		get {
			return FB.AccessToken;
		}
	}
	
	/// <summary>
	/// Call this on any important events within the game, i.e. tap, login, first game launch 
	/// etc... then this function will log activity and analytics on Facebook using thier
	/// SDK HTTP request based approach.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, object> parameters = null, float sum = 0)
	{
		// Events are dropped without notice when no one is logged in; note the SDK takes sum
		// before parameters.
		if (FB.IsLoggedIn)
		{
			FB.AppEvents.LogEvent(eventName, sum, parameters);
		}
	}
	
	public void SendItem(string message, string itemId, string[] to, System.Action<bool, string, string[]> callback, string title = "")
	{
		sendRequestDelegate = callback;
		// Sends an item request of type Send for itemId to the listed recipients; the reply is
		// handled by onSendRequestCallback.
		FB.AppRequest(
			message,
			OGActionType.Send,
			itemId,
			to,
			string.Empty,
			title,
			this.onSendRequestCallback);
	}
	
	public void AskItem(string message, string itemId, System.Action<bool, string, string[]> callback, string title = "")
	{
		sendRequestDelegate = callback;
		// Same as SendItem but of type AskFor and with no recipient list passed.
		FB.AppRequest(
			message,
			OGActionType.AskFor,
			itemId,
			null,
			string.Empty,
			title,
			this.onSendRequestCallback);
	}
	
	public void Invite(string message, string[] to, System.Action<bool, string, string[]> callback, string title) 
	{
		sendRequestDelegate = callback;
		FB.AppRequest(
			message,
			to,
			null,
			null,
			null,
			string.Empty,
			title,
			this.onSendRequestCallback);
	}
	
	public void SendRequest(string message, System.Action<bool, string, string[]> callback, string title = "", string[] to = null, string filters = "", string[] excludesIds = null)
	{
		sendRequestDelegate = callback;
		// Recipients and excluded ids go to the SDK as given; the answer arrives through
		// onSendRequestCallback like the other requests.
		FB.AppRequest( message, to ,null , excludesIds, null, string.Empty, title, this.onSendRequestCallback );
	}
	
	public void PostActivity(string actionType, Dictionary<string, string> param)
	{
		// Builds "me/<AppName>:<actionType>", e.g. actionType "complete" gives
		// "me/<AppName>:complete"; it skips APICall's prefix and passes no callback, so the reply
		// is discarded.
		FB.API(string.Format("me/" + FacebookURL.AppName() + ":{0}", actionType), HttpMethod.POST, null, param);
	}
	
	public void DeleteRequest(string requestId)
	{
		// A form field "method" set to "delete", sent by POST, asks the Graph API to delete the
		// request id; the empty delegate ignores the outcome.
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("method", "delete");
		
		Utils.LogWarning("FacebookUtility.deleteRequest()");
		FB.API (requestId, HttpMethod.POST, delegate(FBResult result){}, param);
	}
	
	private bool CheckCancelled(IDictionary dictionaryResult)
	{
		// True only when "cancelled" is present and its text parses as true; a value that is not a
		// boolean makes bool.Parse throw.
		return dictionaryResult.Contains("cancelled") && bool.Parse(dictionaryResult["cancelled"].ToString());
	}
	
	//This should use CachePermissions before invoking
	private bool CheckPermission(string permissionId)
	{
		return permissionsCache.ContainsKey(permissionId) && permissionsCache[permissionId];
	}

	public void PostActivityFeed(string actionString, Dictionary<string,string> parameters)
	{
		// First call only: sets the flag, fetches permissions and re-enters through the callback,
		// landing in the else branch. If the fetch fails the cache stays without publish_actions,
		// so the post is skipped. Calls made while the first fetch is pending go straight to the
		// else branch and see the cache as it is then.
		if (!permissionsCacheFlag)
		{
			permissionsCacheFlag = true;
			System.Action callback =  delegate{
				this.PostActivityFeed(actionString, parameters);
			};			
			CachePermissions(callback);
		} 
		else 
		{
			if (CheckPermission("publish_actions"))
			{
				// Versioned POST to "me/<actionString>" with no callback, so the outcome is not
				// reported.
				APICall("me/" + actionString, HttpMethod.POST, null, parameters);
			}
			else
			{
				Debug.Log("<color=\"red\">publish_actions not permitted</color>");
			}
		}
	}
	
	/// <summary>
	/// Facebooks the share dialog.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="caption">Caption.</param>
	/// <param name="description">Description.</param>
	public void FacebookShareDialog(string name, string caption, string description, System.Action<bool, string> callback){
		// All five keys are set here, so the ContainsKey checks below always find them; the link
		// comes from GameConfig.inst.
		Dictionary<string, object> args = new Dictionary<string, object>() {
			{"link", GameConfig.inst.FacebookUrl},
			{"linkName", name},
			{"picture", "http://assets.lorririx.com/juicecubes/images/ios152.png"},
			{"linkCaption", caption},
			{"linkDescription", description}
		};
		
		shareEventDelegate = callback;
		
		var link = args.ContainsKey("link") ? args["link"].ToString() : string.Empty;
		var linkName = args.ContainsKey("linkName") ? args["linkName"].ToString() : string.Empty;
		var linkCaption = args.ContainsKey("linkCaption") ? args["linkCaption"].ToString() : string.Empty;
		var linkDescription = args.ContainsKey("linkDescription") ? args["linkDescription"].ToString() : string.Empty;
		var picture = args.ContainsKey("picture") ? args["picture"].ToString() : string.Empty;
		
		// The first argument and the trailing optional strings are empty and no extra properties
		// are sent; the dialog result goes to onShareEventCallback.
		FB.Feed(string.Empty, link, linkName, linkCaption, linkDescription, picture, 
		        string.Empty, string.Empty, string.Empty, string.Empty, null, onShareEventCallback);
	}
	
	void onSendRequestCallback(FBResult result) {
		if(sendRequestDelegate != null) {
			// Reads the dialog reply as JSON; a reply that is not an object or lacks "request"
			// reports (false, null, null). For {"request":"9","to":["a","b"]} the callback gets
			// (true, "9", ["a","b"]).
			object obj = Json.Deserialize(result.Text);
			var dictionaryResult = obj as Dictionary<string, object>;
			if(dictionaryResult == null || !dictionaryResult.ContainsKey("request")) {
				sendRequestDelegate(false, null, null);
				return;
			}
			string requestId = dictionaryResult["request"].ToString();
			
			// Each recipient id in the "to" list is turned into a string in the same order.
			IList friendIds = dictionaryResult["to"] as IList;
			string[] friends = new string[friendIds.Count];
			for(int i = 0; i < friendIds.Count; i++)
				friends[i] = friendIds[i].ToString();
			
			sendRequestDelegate(true, requestId, friends);
		}
	}
	
	private void onShareEventCallback(FBResult result){
		if(shareEventDelegate != null) {
			// Null or empty error counts as success, and the reply text is passed on.
			if(result.Error != null && result.Error != string.Empty){
				shareEventDelegate(false, result.Error);
			}else{
				shareEventDelegate(true, result.Text);
			}
		}
	}

	public void LoadProfilePicture(string socialId, Transform target)
	{
		// Passing target means a downloaded picture is attached by LoadPictureRoutine itself,
		// while a memory or disk hit comes back through this delegate and is attached here.
		CachePicture(GetImageUrlBySocialId(socialId), delegate(Texture texture){
			attachPicture(target ,texture);
		}, target);
		
	}
	
	public void GetProfilePictureBySocialId(string socialId, System.Action<Texture> textureCallback)
	{
		// No target is passed, so every path, download included, hands the texture to
		// textureCallback.
		CachePicture(GetImageUrlBySocialId(socialId), delegate(Texture texture){
			textureCallback(texture);
		});
	}
	
	public void GetProfilePictureByUrl(string url, System.Action<Texture> textureCallback)
	{
		CachePicture(url, delegate(Texture texture){
			textureCallback(texture);
		});
	}
	
	#region profile picture manipulation
	public string GetImageUrlBySocialId(string socialId){
		
		int pictureSize = 150; // maximum size of social network profile is 200 (FB)
		// For socialId "42" this gives GraphUrl + "42/picture?width=150&height=150".
		string url = GraphUrl +
			socialId + "/picture" +
				"?width=" + pictureSize + "&height=" + pictureSize;
		return url;
	}
	
	string ConvertUrlToKey(string url){
		string key =  url.Replace("://", "_");
		key = key.Replace('/','_');
		return key;
	}
	
	private void CachePicture(string key, System.Action<Texture> textureCallback, Transform target = null)
	{
		// The parameter holds a URL, not a key; it is converted once and the raw URL is kept for
		// downloading.
		string dictKey = ConvertUrlToKey(key);
		Texture pic = pictureProfileDics.ContainsKey(dictKey) ? pictureProfileDics[dictKey] : null;
		// A disk copy is thrown away and downloaded again when UserProfilePicManager calls it
		// stale or it is 50 pixels wide or less, the same limit attachPicture uses to reject blank
		// pictures; a disk hit is not put into pictureProfileDics, so the next call reads the disk
		// again.
		if (pic == null){
			//Try loading from harddisk
			pic = UserProfilePicManager.LoadPicture(dictKey + ".jpg");
			
			// Also check if the file is too old.
			if ( pic == null 
			    || UserProfilePicManager.IsFBImageNeededUpdate(dictKey + ".jpg")
			    || pic.width <= 50 ) 
			{
				
				//Picture do not exist in the current app session, load from web and cache the picture
				loadImageByUrlKey(key, target, delegate(Texture texture){
					// A failed download calls nothing, and a null texture is not passed on.
					if (texture != null)
					{
						textureCallback(texture);
					}
				});
			}
			else
			{
				// Turns off anisotropic filtering on the texture loaded from disk before handing
				// it out.
				pic.anisoLevel = 0;

				if (textureCallback != null)
					textureCallback(pic);
			}
		}
		else
		{
			if (textureCallback != null)
				textureCallback(pic);
		}
	}
	
	private void attachPicture(Transform target, Texture pic)
	{
		if( target != null) {
			
			// Any earlier child named "image" is destroyed first so repeated loads replace the
			// picture instead of stacking; Unity destroys the object at the end of the frame.
			Transform pictureTransform = target.FindChild("image");
			if(pictureTransform != null) {
				UnityEngine.Object.Destroy(pictureTransform.gameObject);
				// be sure to nullify the ref (Unity does not).
				pictureTransform = null;
			}
			
			// clean up blank textures that are too small
			if(pic != null && pic.width > 50) { 
				// Pictures 50 pixels wide or less are not shown, which leaves target with no
				// "image" child.
				GameObject image = new GameObject("image");
				SpriteRenderer sr = image.AddComponent<SpriteRenderer>();

				// One pixel per unit with a centred pivot, so the sprite is as many units tall as
				// the texture has pixels.
				sr.sprite = Sprite.Create(pic as Texture2D, new Rect(0, 0, pic.width, pic.height), new Vector2(0.5f, 0.5f), 1f);
				sr.sprite.name = "image";

				image.transform.parent = target.transform;
				// Scaling by 100 / height makes the picture 100 units tall in target space
				// whatever its size, e.g. a 150 pixel picture gets scale 0.667.
				image.transform.localScale = Vector3.one * 100 / pic.height;
				image.transform.localPosition = Vector3.zero;
				image.transform.localRotation = Quaternion.identity;
				
				// Copies target's layer so cameras that cull by layer draw the picture with its
				// parent.
				image.layer = target.gameObject.layer; // Don't move this line

			}
		}
	}
	
	
	private void loadImageByUrlKey(string url, Transform target, System.Action<Texture> textureCallback)
	{
		// The coroutine is hosted by Main.inst, so it stops if that object is disabled or
		// destroyed.
		Main.inst.StartCoroutine(LoadPictureRoutine(url, target, textureCallback));
	}
	
	private IEnumerator LoadPictureRoutine(string url, Transform target, System.Action<Texture> loadedTextureCallback) {
		
		var link = new WWW(url);
		yield return link;
		
		// A download error only logs a warning; no callback runs and nothing is cached.
		if(link.error != null) {

			Debug.LogWarning("WWW error: " + link.error);

		} else if(link.isDone) {
			
			var pic = link.texture;
			// Same conversion as CachePicture, so the key matches the one it looks up.
			string dictKey = ConvertUrlToKey(url);
			
			// since the reference to the sprite is gone we cannot change the graphic in a different scene
			if(pictureProfileDics.ContainsKey(dictKey))
				pictureProfileDics[dictKey] = pic;
			else
				pictureProfileDics.Add(dictKey, pic);
			
			// With a target the picture is attached directly and loadedTextureCallback is not
			// called; without one the callback gets it.
			if( target != null)
				attachPicture(target, pic);
			else //For test only
				loadedTextureCallback(pic);
			
			// Saving runs as its own coroutine on Main.inst, after the texture has already been
			// handed out.
			Main.inst.StartCoroutine(UserProfilePicManager.SavePicture(dictKey  + ".jpg", pic));
		}
	}
	#endregion
	
	Dictionary<string, object> parseString( string jsonString)
	{
		// Returns null when the top level of the JSON is not an object.
		object obj = Facebook.MiniJSON.Json.Deserialize(jsonString);
		var dictionaryResult = obj as Dictionary<string, object>;
		return dictionaryResult;
	}
	
	/// <summary>
	/// Generate FBHResult the copy input Someobject to result.m_SomeObject
	/// </summary>
	/// <returns>The F bh result.</returns>
	/// <param name="result">Result.</param>
	/// <param name="someObject">Some object.</param>
	private FBHResult createFBHResult(FBResult result, System.Object someObject){
		
		// Copies text, texture and error from the SDK result and adds someObject.
		FBHResult fbhResult = new FBHResult(result.Text, result.Texture, result.Error, someObject);
		return fbhResult;
	}
	
	#region Callbacks From FB
	private void facebookDelegateForLogin(FBResult result)
	{
		Debug.Log("facebookDelegateForLogin :" + result.Text);
		
		this.onLoginComplete(result);

	}
	
	public enum IMAGE_SIZE {
		small = 0, 
		normal = 1,
		large = 2,
		square = 3
	};
	
	private void onPermissionsCallback(FBResult response)
	{
		// Errors are only logged, and the cache keeps whatever it held before.
		if (string.IsNullOrEmpty(response.Error))
		{
			ParsePermissions(response);
		}
		else
		{
			Debug.LogError(response.Text);
		}
		
		// Runs even after an error, so PostActivityFeed's second pass always happens.
		if (cachePermissionCallback != null)
		{
			cachePermissionCallback();
		}
	}

	void ParsePermissions (FBResult response)
	{
		Dictionary<string, object> dict = parseString(response.Text);
		// Expects {"data":[{"permission":..., "status":...}]}; only the status "granted" gives
		// true, so {"permission":"email","status":"declined"} stores email as false. Names outside
		// the permissions array are ignored, and names absent from the reply keep their earlier
		// value.
		List<object> permissions = (List<object>)dict["data"];
		foreach (object record in permissions)
		{
			Dictionary<string,object> item = (Dictionary<string,object>)record;
			
			foreach (string permissionId in FacebookHelper.permissions)
			{
				if (item.ContainsKey("permission") && item["permission"].ToString() == permissionId) 
				{
					bool status = item["status"].ToString() == "granted";
					
					if (!permissionsCache.ContainsKey(permissionId))
					{
						permissionsCache.Add(permissionId, status);
					}
					else
					{
						permissionsCache[permissionId] = status;
					}
				}
			}
		}
	}

	private void onLoginComplete(FBResult result)
	{
		// An error takes precedence; with no error, whether a session exists decides between
		// success and cancel.
		if (result.Error != null) {
			Debug.Log("FacebookHelper - Error Text " + result.Error);
			if(loginDelegate != null)
			{
				loginDelegate(false, "Error Response:\n" + result.Error);
			}
		} 
		else 
		{
			if(!FB.IsLoggedIn) {	
				if(loginDelegate != null)
				{
					loginDelegate(false, "Login cancelled by Player");
				}
			}
			else 
			{
				// don't do FB.API("me", HttpMethod.GET, this.dealWithUserInfo) here as it is the same as Init 
				// because of calling FB.IsLoggedIn, which do side effect to update access token
				// to avoid url loop                            <---||
				// FB.GetAppLink() - FB.API("me") - FB.Login() -|     |->FB.OnLogin
				//                                             |<--|
				
				if(loginDelegate != null)
				{
					loginDelegate(true, "Login was successful!");
				}
			}
		}
	}
	
	//Updates the cache of permissions to the current state of permissions
	//permissions do NOT function like achievements, IE they will not automatically be added and 
	//  removed without you grabbing them from FB again so check them frequently
	private void CachePermissions(System.Action callback = null)
	{
		
		// Only one pending callback is kept; a second call before the first reply replaces it.
		cachePermissionCallback = callback;
		APICall("me/permissions", HttpMethod.GET, onPermissionsCallback, null);
	}
	
	private string GetPermissionsCSV()
	{
		// Gives "email, publish_actions, user_friends" for the current array.
		return string.Join(", ", permissions);
	}
	
	private void onInitComplete()
	{
		// Logs only whether a token exists, not the token.
		Debug.Log("[FacebookHelper] UserId:" + FB.UserId + " HasAccessToken:" + !string.IsNullOrEmpty(FB.AccessToken) + " IsLoggedIn:" + FB.IsLoggedIn);
		
		if (initCallBack != null)
		{	
			initCallBack();
		}
	}
	
	private void onHideUnity(bool isGameShown)
	{
		// Freezes game time while the SDK hides the game and sets it to 1 when shown, overwriting
		// any other time scale in use.
		if (!isGameShown)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}
	#endregion

	#region Log Events
	
	public void FacebookPostCompletedLevel(int levelNo, int starGained, int scoreGained, string name)
	{
		// Fills the template's placeholders, e.g. levelNo 12 turns "[LevelNo]" into "12"; unlike
		// most posts here, spaces are not changed to '+'.
		string completedLevelMessage = FacebookURL.FacebookCompletedLevelMessage["level"];
		completedLevelMessage = completedLevelMessage.Replace("[LevelNo]", levelNo.ToString());
		completedLevelMessage = completedLevelMessage.Replace("[StarGained]", starGained.ToString());
		completedLevelMessage = completedLevelMessage.Replace("[ScoreGained]", scoreGained.ToString());
		completedLevelMessage = completedLevelMessage.Replace("[Name]", name.ToString());
		
		Dictionary<string, string> facebookCompletedLevelMessage = new Dictionary<string, string>()
		{
			{"level", completedLevelMessage},
		};
		
		PostActivity("complete", facebookCompletedLevelMessage);
		Debug.Log("FacebookHelper: FacebookPostCompletedLevelDialog: " + facebookCompletedLevelMessage["level"]);
	}
	
	public void FacebookPostCombineBomb(CubeType bombType, string name)
	{
		string bombMessage = string.Empty;
		
		// Only these three cube types have a message; any other leaves bombMessage empty and
		// nothing is posted.
		switch(bombType)
		{
			case CubeType.CrossColor:
				bombMessage = FacebookURL.FacebookCombineMultiFruitBombAndDynamiteMessage["bomb"];
				break;
			case CubeType.DoubleColor:
				bombMessage = FacebookURL.FacebookCombineMultiFruitBombAndBombMessage["bomb"];
				break;
			case CubeType.ScreenBomb:
				bombMessage = FacebookURL.FacebookCombineMultiFruitBombAndMultiFruitBombMessage["bomb"];
				break;
		}
		
		if(bombMessage != string.Empty)
		{
			bombMessage = bombMessage.Replace("[Name]", name.ToString());
			// Spaces become '+' before the text is sent as a form value.
			bombMessage = bombMessage.Replace(" ", "+");
			
			Dictionary<string, string> facebookCombineBombMessage = new Dictionary<string, string>()
			{
				{"bomb", bombMessage},
			};
			
			Debug.Log("FacebookHelper: FacebookPostPassFriend: " + facebookCombineBombMessage["bomb"]);
			PostActivity("combine", facebookCombineBombMessage);
		}
	}
	
	public void FacebookPostUnlockBooster(string name, BoosterTypeDef type)
	{
		string boosterMessage = FacebookURL.FacebookUnlockBoosterMessage["booster"];
		boosterMessage = boosterMessage.Replace("[Name]", name.ToString());
		// "[type]" gets the enum name, while "[title]" gets the localized title with spaces
		// changed to '+'.
		boosterMessage = boosterMessage.Replace("[type]", type.ToString());
		
		string title = string.Empty;
		// A type outside these six leaves the title empty, so "[title]" is simply removed.
		switch(type)
		{
			case BoosterTypeDef.FreezeTime:
				title = Localization.res.ShopFreezeTime;
				break;
			case BoosterTypeDef.ShuffleGameBoard:
				title = Localization.res.ShuffleGameBoardTitleText;
				break;
			case BoosterTypeDef.RemoveOneFruit:
				title = Localization.res.RemoveOneFruitTitleText;
				break;
			case BoosterTypeDef.SwitchTwoFruits:
				title = Localization.res.SwitchTwoFruitsTitleText;
				break;
			case BoosterTypeDef.MoreHeartSlots:
				title = Localization.res.ShopLife;
				break;
			case BoosterTypeDef.DestroyCastle:
				title = Localization.res.DestroyCastleTitleText;
				break;
		}
		
		title = title.Replace(" ", "+");
		boosterMessage = boosterMessage.Replace("[title]", title);
		
		Dictionary<string, string> facebookUnlockBoosterMessage = new Dictionary<string, string>()
		{
			{"booster", boosterMessage},
		};
		
		PostActivity("unlock", facebookUnlockBoosterMessage);
	}


	public void FacebookPostPassFriend(int levelNo, string name, List<FacebookFriend> friends)
	{
		// One post per friend with that friend's name and id filled in; an empty list posts
		// nothing.
		foreach(FacebookFriend friend in friends)
		{
			string passFriendMessage = FacebookURL.FacebookPassFriendMessage["profile"];
			passFriendMessage = passFriendMessage.Replace("[Name]", name.ToString());
			passFriendMessage = passFriendMessage.Replace("[FriendName]", friend.Name.ToString());
			passFriendMessage = passFriendMessage.Replace("[LevelNo]", levelNo.ToString());
			passFriendMessage = passFriendMessage.Replace("[FbId]", friend.Id.ToString());
			passFriendMessage = passFriendMessage.Replace(" ", "+");
					
			Dictionary<string, string> facebookPassFriendMessage = new Dictionary<string, string>()
			{
				{"profile", passFriendMessage},
			};
			
			Debug.Log("FacebookHelper: FacebookPostPassFriend: " + facebookPassFriendMessage["profile"]);
			PostActivity("pass", facebookPassFriendMessage);
		}		
	}
	
	public void FacebookPostUnlockIsland(string name)
	{
		string unlockMessage = FacebookURL.FacebookUnlockMessage["island"];
		// Only "[Name]" is filled, and spaces are left as they are.
		unlockMessage = unlockMessage.Replace("[Name]", name.ToString());
		
		Dictionary<string, string> facebookUnlockMessage = new Dictionary<string, string>()
		{
			{"island", unlockMessage},
		};
		
		Debug.Log("FacebookHelper: FacebookPostUnlockIsland: " + facebookUnlockMessage["island"]);
		PostActivity("unlock", facebookUnlockMessage);
	}
	
	public void FacebookPostGaveTicket(string name)
	{
		// The message is sent under the "give" action with "heart" as its key.
		string gaveTicketMessage = FacebookURL.FacebookGaveTicketMessage["heart"];
		gaveTicketMessage = gaveTicketMessage.Replace("[Name]", name.ToString());
		gaveTicketMessage = gaveTicketMessage.Replace(" ", "+");
		
		Dictionary<string, string> facebookGaveTicketMessage = new Dictionary<string, string>()
		{
			{"heart", gaveTicketMessage},
		};
		
		Debug.Log("FacebookHelper: FacebookPostGaveTicket: " + facebookGaveTicketMessage["heart"]);
		PostActivity("give", facebookGaveTicketMessage);			
	}
	
	public void FacebookPostGavePassport(string name)
	{
		// Same pattern as FacebookPostGaveTicket, but under the "map_piece" key.
		string gaveMapMessage = FacebookURL.FacebookGavePassportMessage["map_piece"];
		gaveMapMessage = gaveMapMessage.Replace("[Name]", name.ToString());
		gaveMapMessage = gaveMapMessage.Replace(" ", "+");
		
		Dictionary<string, string> facebookGaveMapMessage = new Dictionary<string, string>()
		{
			{"map_piece", gaveMapMessage},
		};
		
		Debug.Log("FacebookHelper: FacebookPostGavePassport: " + facebookGaveMapMessage["map_piece"]);
		PostActivity("give", facebookGaveMapMessage);			
	}
	#endregion
}
