/*
 * Wraps Facebook access for the game behind static methods and static events: callers start login,
 * graph queries, activity posts, request dialogs and share dialogs, and the matching callbacks
 * parse each reply and raise a success or failure event for listeners. Activity posts fill
 * bracketed placeholders in templates held in static dictionaries before handing them to
 * FacebookUtility. Profile pictures are cached as files under a platform-dependent folder, written
 * by a coroutine on the component instance and read back only while younger than a configured
 * number of hours. Helpers also decode a request dialog's JSON reply and read a JPEG's size from
 * its header bytes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Linq;

public class SocialManager : MonoBehaviour {

	/// <summary>
	/// Set in Start, so it is only usable after this component has started; SavePicture is the one
	/// instance method and needs it to run its coroutine.
	/// </summary>
	public static SocialManager inst;
	/// <summary>
	/// Static events raised by the callbacks below; listeners subscribe once and receive results of
	/// calls made by any caller. Each Success event carries the parsed result and each Failed event
	/// carries an error text.
	/// </summary>
	public static event SessionOpenSuccessEvent SessionOpenSuccess;
	public static event SessionOpenFailEvent SessionOpenFailed;
	public static event GraphMeRequestSuccessEvent GraphMeRequestSuccess;
	public static event GraphMeRequestFailEvent GraphMeRequestFailed;
	public static event GraphFriendsRequestSuccessEvent GraphFriendsRequestSuccess;
	public static event GraphFriendsRequestFailEvent GraphFriendsRequestFailed;
	public static event GraphFriendsNotInstallRequestSuccessEvent GraphFriendsNotInstallRequestSuccess;
	public static event GraphFriendsNotInstallRequestFailEvent GraphFriendsNotInstallRequestFailed;
	
	public static event PostCompletedLevelSuccessEvent PostCompletedLevelSuccess;
	public static event PostCompletedLevelFailEvent PostCompletedLevelFailed;
	public static event PostGaveTicketSuccessEvent PostGaveTicketSuccess;
	public static event PostGaveTicketFailEvent PostGaveTicketFailed;
	public static event PostGavePassportSuccessEvent PostGavePassportSuccess;
	public static event PostGavePassportFailEvent PostGavePassportFailed;
	
	public static event DialogRequestSuccessEvent DialogRequestSuccess;
	public static event DialogRequestFailEvent DialogRequestFailed;
	public static event ShareDialogSuccessEvent ShareDialogSuccess;
	public static event ShareDialogFailEvent ShareDialogFailed;
	
	/// <summary>
	/// Static and shared by all callers.
	/// </summary>
	public static Dictionary<string, object> StackOfPostCompleteLevel;
	
	/// <summary>
	/// Activity templates: the key is the object name later sent with the post, and the value is a
	/// template whose bracketed tokens the FacebookPost methods replace with real values.
	/// </summary>
	static Dictionary<string, string> facebookCompletedLevelMessage = new Dictionary<string, string>() {
		{"level", "http://www.game-studio.example/RequestService/CompleteLevel/?levelNo=[LevelNo]&starGained=[StarGained]&scoreGained=[ScoreGained]&name=[Name]"},
	};
	
	static Dictionary<string, string> facebookGaveTicketMessage = new Dictionary<string, string>() {
		{"heart", "http://www.game-studio.example/RequestService/GaveHeart/?name=[Name]"},
	};
	
	static Dictionary<string, string> facebookGavePassportMessage = new Dictionary<string, string>() {
		{"map_piece", "http://www.game-studio.example/RequestService/GaveMapPiece/?name=[Name]"},
	};
	
	/// <summary>
	/// The three combine templates share the key "bomb"; FacebookPostCombineBomb picks one of them
	/// by bomb type.
	/// </summary>
	static Dictionary<string, string> facebookCombineMultiFruitBombAndDynamiteMessage = new Dictionary<string, string>() {
		{"bomb", "http://www.game-studio.example/RequestService/CombineMultiFruitBombAndDynamite/?name=[Name]"},
	};
	
	static Dictionary<string, string> facebookCombineMultiFruitBombAndBombMessage = new Dictionary<string, string>() {
		{"bomb", "http://www.game-studio.example/RequestService/CombineMultiFruitBombAndBomb/?name=[Name]"},
	};
	
	static Dictionary<string, string> facebookCombineMultiFruitBombAndMultiFruitBombMessage = new Dictionary<string, string>() {
		{"bomb", "http://www.game-studio.example/RequestService/CombineMultiFruitBombAndMultiFruitBomb/?name=[Name]"},
	};
	
	static Dictionary<string, string> facebookPassFriendMessage = new Dictionary<string, string>() {
		{"profile", "http://www.game-studio.example/RequestService/PassFriend/?name=[Name]&friendName=[FriendName]&levelNo=[LevelNo]&facebookId=[FbId]"},
	};
	
	static Dictionary<string, string> facebookUnlockMessage = new Dictionary<string, string>() {
		{"island", "http://www.game-studio.example/RequestService/UnlockNewIsland/?name=[Name]"},
	};
	
	static Dictionary<string, string> facebookUnlockBoosterMessage = new Dictionary<string, string>() {
		{"booster", "http://www.game-studio.example/RequestService/UnlockBooster/?name=[Name]&boosterType=[id]"},
	};
	
	/// <summary>
	/// Request dialog texts keyed by the dialog parameters "message", "title" and "to"; the
	/// single-friend versions hold a [FriendId] token for the recipient.
	/// </summary>
	static Dictionary<string, string> facebookSendTicketToHelpFriendMessage = new Dictionary<string, string>() {
		{"message", "Here is a ticket!"},
		{"title", "Give a ticket to your friend!"},
		{"to", "[FriendId]"}
	};
	
	static Dictionary<string, string> facebookSendPassportToHelpFriendMessage = new Dictionary<string, string>() {
		{"message", "I will help you unlock the next episode!"},
		{"title", "Here is your passport!"},
		{"to", "[FriendId]"}
	};
	
	static Dictionary<string, string> facebookSendTicketRequestToFriendMessage = new Dictionary<string, string>() {
		{"message", "I'm out of tickets could you please send me one?"},
		{"title", "This friend can help you out!"},
		{"to", "[FriendId]"}
	};
	
	static Dictionary<string, string> facebookSendPassportRequestToFriendMessage = new Dictionary<string, string>() {
		{"message", "I need to unlock the next episode! Can you please help me out?"},
		{"title", "This friend can help you out!"},
		{"to", "[FriendId]"}
	};
	
	/// <summary>
	/// Multi-friend variants carry no "to" entry, so the dialog lets the player choose recipients.
	/// </summary>
	static Dictionary<string, string> facebookSendTicketRequestsToFriendsMessage = new Dictionary<string, string>() {
		{"message", "I'm out of tickets could you please send me one?"},
		{"title", "These friends can help you out!"}
	};
	
	static Dictionary<string, string> facebookSendPassportRequestsToFriendsMessage = new Dictionary<string, string>() {
		{"message", "I need to unlock the next episode! Can you please help me out?"},
		{"title", "These friends can help you out!"}
	};
	
	public delegate void SessionOpenSuccessEvent();
	public delegate void SessionOpenFailEvent(string error);
	public delegate void GraphMeRequestSuccessEvent(FacebookUser fbUser);
	public delegate void GraphMeRequestFailEvent(string error);
	public delegate void GraphFriendsRequestSuccessEvent(FacebookFriendList fbFriendList);
	public delegate void GraphFriendsRequestFailEvent(string error);
	public delegate void GraphFriendsNotInstallRequestSuccessEvent(FacebookFriendList fbFriendList);
	public delegate void GraphFriendsNotInstallRequestFailEvent(string error);
	
	public delegate void PostCompletedLevelSuccessEvent(FacebookActivity fbActivity);
	public delegate void PostCompletedLevelFailEvent(string error);
	public delegate void PostGaveTicketSuccessEvent(FacebookActivity fbActivity);
	public delegate void PostGaveTicketFailEvent(string error);
	public delegate void PostGavePassportSuccessEvent(FacebookActivity fbActivity);
	public delegate void PostGavePassportFailEvent(string error);
	
	public delegate void DialogRequestSuccessEvent(string url);
	public delegate void DialogRequestFailEvent(string error);
	public delegate void ShareDialogSuccessEvent(string result);
	public delegate void ShareDialogFailEvent(string error);

	/// <summary>
	/// Publishes this component as inst when Unity starts it.
	/// </summary>
	public void Start(){
		inst = this;
	}

	/// <summary>
	/// Entry point for game start-up; only initializes the Facebook utility, and login must be
	/// requested separately.
	/// </summary>
	public static void Init() {
		InitializeFacebook();
	}

	#region Facebook
	public static void InitializeFacebook() {
		FacebookUtility.initialize();
		Debug.Log("SocialManager: Initialize Facebook");
	}


	public static void FacebookLogin() {

		Debug.Log("SocialManager: FacebookLogin()");
		FacebookUtility.login(LoginCallback);
	}
	
	/// <summary>
	/// Maps the login result to exactly one of SessionOpenSuccess or SessionOpenFailed when the
	/// result is not null. A non-null result with no error but no session is treated as a player
	/// cancel. A null result raises success only if a session is already open, and otherwise raises
	/// nothing at all.
	/// </summary>
	static void LoginCallback(FBResult result) {
		Debug.Log("SocialManager: LoginCallback()");
		if (result != null) {
			if(result.Error != null) {
				Debug.Log("SocialManager: LoginCallback() Login Error : " + result.Error);
				SessionOpenFailed(result.Error);
			}else{
				if(FB.IsLoggedIn) {
					Debug.Log("SocialManager: LoginCallback() Login Successful");
					SessionOpenSuccess();
				}else{
					Debug.Log("SocialManager: LoginCallback() Login Error : Login cancelled by Player");
					SessionOpenFailed("Login cancelled by Player");
				}
			}
		}else{
			if(FB.IsLoggedIn) {
				Debug.Log("SocialManager: LoginCallback() Login Successful");
				SessionOpenSuccess();
			}
		}
	}


	public static void FacebookLogout() {
		FacebookUtility.logout();
		Debug.Log("SocialManager: FacebookLogout()");
	}

	public static void FacebookGraphRequestMe() {
		FacebookUtility.graphRequestMe(FacebookGraphRequestMeResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestMe()");
	}

	/// <summary>
	/// Parses the "me" reply: the result must be a dictionary whose "data" list holds one user
	/// dictionary. Required keys (uid, name, first_name, last_name, timezone, locale, friend_count)
	/// are read directly, so a missing one throws and the catch raises GraphMeRequestFailed;
	/// optional keys are checked with Contains and a null test first.
	/// </summary>
	public static void FacebookGraphRequestMeResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookGraphRequestMeResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookGraphRequestMeResultCallback: " + error);
			GraphMeRequestFailed(error);
		} else {
			Prime31.Utils.logObject(result);

			try {
				var dict = result as IDictionary;

				// get the data returned. In this case the user requested (me), will return only one user
				var user = (dict["data"] as IList)[0] as IDictionary;
				Debug.Log("hr :" + user);

				// FB user data
				FacebookUser fbUser = new FacebookUser();
				// New users start unsent; the flag is for code that uploads the user elsewhere.
				fbUser.IsPushedToServer = false;
				fbUser.Id = user["uid"].ToString();

				fbUser.Name = user["name"].ToString();
				fbUser.FirstName = user["first_name"].ToString();
				fbUser.LastName = user["last_name"].ToString();
				if(user.Contains("username") && user["username"] != null)
					fbUser.Username = user["username"].ToString();
				if(user.Contains("sex") && user["sex"] != null)
					fbUser.Gender = user["sex"].ToString();
				if(user.Contains("email") && user["email"] != null)
					fbUser.Email = user["email"].ToString();
				// Convert.ToInt32 accepts the numeric types a JSON decoder may produce, such as
				// long or double.
				fbUser.Timezone = Convert.ToInt32(user["timezone"]);
				fbUser.Locale = user["locale"].ToString();
				fbUser.TotalFriends = Convert.ToInt32(user["friend_count"]);
				Debug.Log("Into Home Town");
				if(user.Contains("hometown_location") && user["hometown_location"] != null){
					Prime31.Utils.logObject(user["hometown_location"]);
					var homeTownInfo = user["hometown_location"] as IDictionary;
					if(homeTownInfo.Contains("name"))
						fbUser.Location = homeTownInfo["name"].ToString();
				}
				
				Debug.Log("Into profile_url");
				if(user.Contains("profile_url") && user["profile_url"] != null)
					fbUser.Link = user["profile_url"].ToString();

				// Flattens the device list into one string with a "|" before each entry, for
				// example two entries give "|os:iOS hardware:iPhone|os:Android". Entries with
				// neither key add nothing.
				if(user.Contains("devices") && user["devices"] != null){
					Prime31.Utils.logObject(user["devices"]);
					fbUser.Devices = string.Empty;
					foreach (IDictionary entry in user["devices"] as IList){
						if(entry.Contains("os") || entry.Contains("hardware")){
							fbUser.Devices += "|";
							if(entry.Contains("os"))
								fbUser.Devices += "os:" + entry["os"].ToString();
							if(entry.Contains("hardware"))
								fbUser.Devices += " hardware:" + entry["hardware"].ToString();
						}
					} 
				}

				//  "request" log the users permissions from the session
				var permissions = FacebookUtility.getSessionPermissions();
				foreach (var p in permissions) {
					Debug.Log("Permission: " + p);
				}
				
				// Raised inside the try, so an exception thrown by a listener is caught here and
				// reported as GraphMeRequestFailed too.
				GraphMeRequestSuccess(fbUser);
				
			} catch (Exception e) {
				Debug.Log("Error " + e.StackTrace);
				GraphMeRequestFailed(error);
			}

		}
	}
	
	public static void FacebookGraphRequestFriendsInstalledApp() {
		Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledApp() init");
		FacebookUtility.graphRequestFriendsInstalledApp(FacebookGraphRequestFriendsInstalledAppResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledApp() done");
	}
	
	/// <summary>
	/// Turns each entry of the reply's "data" list into a friend using its "uid" and "name". Any
	/// malformed entry aborts the whole list and raises GraphFriendsRequestFailed with the
	/// exception text; an empty list still raises success with no friends.
	/// </summary>
	public static void FacebookGraphRequestFriendsInstalledAppResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledAppResultCallback");
		if (error != null) {
			Debug.LogError("SocialManager's FacebookGraphRequestFriendsInstalledAppResultCallback error: " + error);
			GraphFriendsRequestFailed(error);
		} else {
			try {
				
				Prime31.Utils.logObject(result);
				
				var dict = result as IDictionary;
				
				FacebookFriendList fbFriendList = new FacebookFriendList();
				
				foreach (IDictionary entry in ((IList) dict["data"])) {
					fbFriendList.Add(entry["uid"].ToString(),entry["name"].ToString(), true, string.Empty);
				}

				Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledAppResultCallback Finish");
				
				// Raised inside the try, so a listener's exception is reported through
				// GraphFriendsRequestFailed.
				GraphFriendsRequestSuccess(fbFriendList);
				
				Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledAppResultCallback Success");
			} catch (Exception e) {
				Debug.LogError("SocialManager's FacebookGraphRequestFriendsInstalledAppResultCallback error:" + e);
				GraphFriendsRequestFailed(e.ToString());
			}
		}
	}
	
	public static void FacebookGraphRequestFriendsNotInstallApp() {
		Debug.Log("SocialManager: FacebookGraphRequestFriendsNotInstallApp() init");
		FacebookUtility.graphRequestFriendsNotInstallApp(FacebookGraphRequestFriendsNotInstallAppResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestFriendsNotInstallApp() done");
	}
	
	/// <summary>
	/// Same parsing as the installed-app callback, but the list is reported through the
	/// not-installed events.
	/// </summary>
	public static void FacebookGraphRequestFriendsNotInstallAppResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookGraphRequestFriendsNotInstallAppResultCallback");
		if (error != null) {
			Debug.LogError("SocialManager's FacebookGraphRequestFriendsNotInstallAppResultCallback error: " + error);
			GraphFriendsNotInstallRequestFailed(error);
		} else {
			try {
				
				Prime31.Utils.logObject(result);
				
				var dict = result as IDictionary;
				
				FacebookFriendList fbFriendList = new FacebookFriendList();
				
				foreach (IDictionary entry in ((IList) dict["data"])) {
					fbFriendList.Add(entry["uid"].ToString(),entry["name"].ToString(), true, string.Empty);
				}
				
				Debug.Log("SocialManager: FacebookGraphRequestFriendsNotInstallAppResultCallback Finish");
				
				GraphFriendsNotInstallRequestSuccess(fbFriendList);
				
				Debug.Log("SocialManager: FacebookGraphRequestFriendsNotInstallAppResultCallback Success");
			} catch (Exception e) {
				Debug.LogError("SocialManager's FacebookGraphRequestFriendsNotInstallAppResultCallback error:" + e);
				GraphFriendsNotInstallRequestFailed(e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Fills the level template, for example levels 12 with 3 stars and score 4500 give
	/// "levelNo=12&amp;starGained=3&amp;scoreGained=4500", and posts it as a "complete" action on a
	/// "level" object. Unlike the give and pass posts, spaces in name are not replaced with "+".
	/// </summary>
	public static void FacebookPostCompletedLevel(int levelNo, int starGained, int scoreGained, string name){
		string completedMessage = facebookCompletedLevelMessage["level"];
		completedMessage = completedMessage.Replace("[LevelNo]", levelNo.ToString());
		completedMessage = completedMessage.Replace("[StarGained]", starGained.ToString());
		completedMessage = completedMessage.Replace("[ScoreGained]", scoreGained.ToString());
		completedMessage = completedMessage.Replace("[Name]", name.ToString());
		
		object replacedMessage = completedMessage;
		
		Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
			{"level", replacedMessage}
		};
		
		Debug.Log("SocialManager: FacebookPostCompletedLevelDialog: " + postActivityInfo["level"]);
		
		Debug.Log("SocialManager: XXX completed XXX in Fruit Crush");
		
		FacebookUtility.postActivity("complete", postActivityInfo, FacebookPostCompletedLevelResultCallback);
	}
	
	//  this is a result stub that is just logging the result to the Debug console
	public static void FacebookPostCompletedLevelResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostCompletedLevelResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostCompletedLevelResultCallback: " + error);
		} else {
			Debug.Log("SocialManager: FacebookPostCompletedLevelResultCallback result:" + result.ToString());
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Inserts the giver's name into the ticket template and turns spaces into "+", so "Ann Lee"
	/// becomes "Ann+Lee" in the query string, then posts a "give" action on a "heart" object.
	/// </summary>
	public static void FacebookPostGaveTicket(string name){
		string messagePath = facebookGaveTicketMessage["heart"];
		messagePath = messagePath.Replace("[Name]", name.ToString());
		messagePath = messagePath.Replace(" ", "+");
		object replacedMessage = messagePath;
		
		Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
			{"heart", replacedMessage}
		};
		
		Debug.Log("SocialManager: FacebookPostGaveTicket: " + postActivityInfo["heart"]);
		
		FacebookUtility.postActivity("give", postActivityInfo, FacebookPostGaveTicketResultCallback);
	}

	/// <summary>
	/// Only the error path raises an event; success is just logged.
	/// </summary>
	public static void FacebookPostGaveTicketResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostGaveTicketResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostGaveTicketResultCallback: " + error);
			PostGaveTicketFailed(error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Same steps as FacebookPostGaveTicket, with the "map_piece" template and object key.
	/// </summary>
	public static void FacebookPostGavePassport(string name){
		string messagePath = facebookGavePassportMessage["map_piece"];
		messagePath = messagePath.Replace("[Name]", name.ToString());
		messagePath = messagePath.Replace(" ", "+");
		object replacedMessage = messagePath;
		
		Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
			{"map_piece", replacedMessage}
		};
		
		Debug.Log("SocialManager: FacebookPostGavePassport: " + postActivityInfo["map_piece"]);
		
		FacebookUtility.postActivity("give", postActivityInfo, FacebookPostGavePassportResultCallback);
	}

	public static void FacebookPostGavePassportResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostGavePassportResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostGavePassportResultCallback: " + error);
			PostGavePassportFailed(error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Posts one separate "pass" activity per friend, each with its own filled template; an empty
	/// list posts nothing, and a null list throws. All posts report to the same callback, so
	/// results cannot be told apart by friend.
	/// </summary>
	public static void FacebookPostPassFriend(int levelNo, string name, List<FacebookFriend> friends){
		foreach(FacebookFriend friend in friends){
			string messagePath = facebookPassFriendMessage["profile"];
			messagePath = messagePath.Replace("[Name]", name.ToString());
			messagePath = messagePath.Replace("[FriendName]", friend.Name.ToString());
			messagePath = messagePath.Replace("[LevelNo]", levelNo.ToString());
			messagePath = messagePath.Replace("[FbId]", friend.Id.ToString());
			messagePath = messagePath.Replace(" ", "+");
			object replacedMessage = messagePath;
			
			Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
				{"profile", replacedMessage}
			};
			
			Debug.Log("SocialManager: FacebookPostPassFriend: " + postActivityInfo["profile"]);
			
			Debug.Log("SocialManager: XXX pass friend in Fruit Crush");
			
			FacebookUtility.postActivity("pass", postActivityInfo, FacebookPostPostPassFriendResultCallback);
		}
	}

	public static void FacebookPostPostPassFriendResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostPostPassFriendResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostPostPassFriendResultCallback: " + error);
		} else {
			Prime31.Utils.logObject(result);
			Debug.Log("SocialManager: FacebookPostPostPassFriendResultCallback: Success");
		}
	}

	/// <summary>
	/// Posts an "unlock" action on an "island" object; spaces in name are left as they are.
	/// </summary>
	public static void FacebookPostUnlockIsland(string name) {
		string messagePath = facebookUnlockMessage["island"];
		messagePath = messagePath.Replace("[Name]", name.ToString());
		object replacedMessage = messagePath;
		
		Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
			{"island", replacedMessage}
		};

		FacebookUtility.postActivity("unlock", postActivityInfo, FacebookPostPostUnlockIslandResultCallback);
		
		Debug.Log("SocialManager: XXX unlocked XXX in Fruit Crush");
	}

	public static void FacebookPostPostUnlockIslandResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostPostUnlockIslandResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostPostUnlockIslandResultCallback: " + error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Posts an "unlock" action on a "booster" object with the booster id written as a number, for
	/// example id 3 gives "boosterType=3".
	/// </summary>
	public static void FacebookPostUnlockBooster(string name, int id) {
		string messagePath = facebookUnlockBoosterMessage["booster"];
		messagePath = messagePath.Replace("[Name]", name.ToString());
		messagePath = messagePath.Replace("[id]", id.ToString());
		object replacedMessage = messagePath;
		
		Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
			{"booster", replacedMessage}
		};
		
		FacebookUtility.postActivity("unlock", postActivityInfo, FacebookPostPostUnlockBoosterResultCallback);
		
		Debug.Log("SocialManager: XXX just unlocked XXX in Fruit Crush");
	}

	public static void FacebookPostPostUnlockBoosterResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostPostUnlockBoosterResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostPostUnlockBoosterResultCallback: " + error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Chooses a combine template by bomb type: CrossColor, DoubleColor and ScreenBomb each map to
	/// one template. Any other type leaves messagePath empty, so the check below skips the post and
	/// nothing is sent.
	/// </summary>
	public static void FacebookPostCombineBomb(CubeType bombType, string name){
		string messagePath = string.Empty;
		
		switch(bombType){
		case CubeType.CrossColor:
			messagePath = facebookCombineMultiFruitBombAndDynamiteMessage["bomb"];
			break;
		case CubeType.DoubleColor:
			messagePath = facebookCombineMultiFruitBombAndBombMessage["bomb"];
			break;
		case CubeType.ScreenBomb:
			messagePath = facebookCombineMultiFruitBombAndMultiFruitBombMessage["bomb"];
			break;
		}
		
		if(messagePath != string.Empty){
			messagePath = messagePath.Replace("[Name]", name.ToString());
			messagePath = messagePath.Replace(" ", "+");
			
			object replacedMessage = messagePath;
			
			Dictionary<string, object> postActivityInfo = new Dictionary<string, object>() {
				{"bomb", replacedMessage}
			};
			
			Debug.Log("SocialManager: FacebookPostPassFriend: " + postActivityInfo["bomb"]);
			
			FacebookUtility.postActivity("combine", postActivityInfo, FacebookPostPostCombineBombResultCallback);
			
			Debug.Log("SocialManager: XXX combined BOMB_TYPE in Fruit Crush");
		}
	}
	
	public static void FacebookPostPostCombineBombResultCallback(string error, object result) {
		Debug.Log("SocialManager: FacebookPostPostCombineBombResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostPostCombineBombResultCallback: " + error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Forwards the request id to FacebookUtility with no callback, so its outcome is not reported
	/// here.
	/// </summary>
	public static void FacebookDeleteRequest(string requestId) {
		FacebookUtility.deleteRequest(requestId);
	}
	
	// Gifts
	public static void FacebookSendTicketRequestToFriendId(string title, string message, string friendId) {
		// "frictionless" set to "1" is passed to the request dialog along with the single
		// recipient in "to".
		Dictionary<string,string> dict = new Dictionary<string, string> {
			{ "message", message },
			{ "title", title },
			{ "to", friendId },
			{ "frictionless", "1"}
		};
		FacebookUtility.sendRequestsToFriends(dict, dialogEventCallback);
		Debug.Log("SocialManager: FacebookSendTicketRequestToFriendId(" + friendId + ")" + title);
	}
	
	/// <summary>
	/// Opens a request dialog for friends chosen by the player, minus any ids in exclude. The
	/// exclude ids are sent as a bracketed, comma-joined list, for example {"1","2"} becomes
	/// "[1,2]". The key is added only when the array has at least one id, so null and empty arrays
	/// behave the same.
	/// </summary>
	public static void FacebookSendTicketRequestsToFriends(string title, string message, string[] exclude=null) {
		Dictionary<string, string> dict = new Dictionary<string, string> {
			{ "message", message },
			{ "title", title },
			{ "frictionless", "1"}
		};
		
		// The null fallback keeps string.Join from receiving a null array when nothing is
		// excluded.
		string excludeString = "[" + string.Join(",", exclude ?? new string[0]) + "]";
		Debug.Log("Exclude : " + excludeString);
		if(exclude != null && exclude.Length > 0){
			dict.Add("exclude_ids", excludeString);
		}
		
		FacebookUtility.sendRequestsToFriends(dict, dialogEventCallback);
	}

	/// <summary>
	/// Same dialog as FacebookSendTicketRequestsToFriends, with the parameters also logged.
	/// </summary>
	public static void FacebookShowDialog(string title, string message, string[] exclude=null) {
		Dictionary<string, string> dict = new Dictionary<string, string> {
			{ "message", message },
			{ "title", title },
			{ "frictionless", "1"}
		};
		
		string excludeString = "[" + string.Join(",", exclude ?? new string[0]) + "]";
		Debug.Log("Exclude : " + excludeString);
		if(exclude != null && exclude.Length > 0){
			dict.Add("exclude_ids", excludeString);
		}
		Prime31.Utils.logObject(dict);
		FacebookUtility.sendRequestsToFriends(dict, dialogEventCallback);
	}
	
	/// <summary>
	/// Share dialog linking to the configured game URL with a fixed picture; GameConfig.inst must
	/// exist before this runs.
	/// </summary>
	public static void FacebookShareDialog(string name, string caption, string description) {
		Dictionary<string,object> dict = new Dictionary<string, object> {
			{ "link", GameConfig.inst.FacebookUrl },
			{ "linkName", name },
			{ "picture", "http://www.game-studio.example/Content/Request/ios152.png"},
			{ "linkCaption", caption },
			{ "linkDescription", description},
		};
		Prime31.Utils.logObject(dict);
		FacebookUtility.showShareDialog(dict, shareEventCallback);
	}

	/// <summary>
	/// Treats an error, or reply text containing "cancelled", as failure; in the cancel case the
	/// error passed on may be null. On success the raw reply text goes to listeners, who can pass
	/// it to SplitCallbackUrl to get the request id and recipients.
	/// </summary>
	private static void dialogEventCallback(FBResult result) {
		Debug.Log("SocialManager's Event: dialogEventCallback");
		if (result.Error != null || result.Text.Contains("cancelled")) {
			Debug.Log("SocialManager's Event: DialogRequestFailed" + result.Error);
			DialogRequestFailed(result.Error);
		} else {
			// in order to parse out the requestId and to parse out friends list, we need to parse result.Text
			Debug.Log("SocialManager's Event: DialogRequestSuccess " + result.Text);
			DialogRequestSuccess(result.Text); 
		}
	}

	/// <summary>
	/// Only logs the error message.
	/// </summary>
	void reauthorizationFailedEvent( Prime31.P31Error error ){
		Debug.Log("SocialManager's Event:\nreauthorizationFailedEvent: "+ error.message);
	}

	#endregion Facebook

	/// <summary>
	/// Same rule as dialogEventCallback: an error or "cancelled" in the text means failure,
	/// otherwise the raw text is passed on.
	/// </summary>
	private static void shareEventCallback(FBResult result) {
		Debug.Log("SocialManager's Event: shareEventCallback");
		if (result.Error != null || result.Text.Contains("cancelled")) {
			Debug.Log("SocialManager's Event: ShareDialogFailed" + result.Error);
			ShareDialogFailed(result.Error);
		} else {
			Debug.Log("SocialManager's Event: ShareDialogSuccess " + result.Text);
			ShareDialogSuccess(result.Text);
		}
	}

	#region Save Picture
	/// <summary>
	/// Needs this component to be active, since the encoding runs as a coroutine across frames.
	/// </summary>
	public void SavePicture(string fileName, Texture pic) {
		StartCoroutine(SavePictureRoutine(fileName, pic));
	}
	
	
	/// <summary>
	/// Only the Android branch writes a file; other platforms end without saving. The picture must
	/// be a Texture2D for the cast below, and the target path matches what GetPath gives on
	/// Android, so LoadPicture can read it back.
	/// </summary>
	IEnumerator SavePictureRoutine(string fileName, Texture pic)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if( Application.platform == RuntimePlatform.Android) 
		{
			FileInfo file = new FileInfo(Application.persistentDataPath + "/" + fileName);
			// An existing file is removed first so the new JPEG fully replaces it rather than
			// mixing with old bytes.
			if (!file.Exists) {
				file.Directory.Create(); // If the directory already exists, this method does nothing.
			} else {
				file.Delete();
			}
			
			JPGEncoder encoder = new JPGEncoder ((Texture2D)pic, 75);
			// The encoder works across frames; waiting one frame at a time until it is done keeps
			// the main thread responsive.
			while( !encoder.isDone )
				yield return null;
			
			BinaryWriter writer = new BinaryWriter(file.Create() );
			writer.Write( encoder.GetBytes() );
			writer.Close();
		} else {
			yield return null;
		}
	}
	
	/// <summary>
	/// Folder prefix for cached pictures: empty on iOS, persistentDataPath with a trailing slash on
	/// Android, and a fixed Documents folder two levels above dataPath elsewhere. Callers append a
	/// file or folder name directly.
	/// </summary>
	private static string GetPath()
	{
		string filePath = string.Empty;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			filePath = string.Empty;
		else if(Application.platform == RuntimePlatform.Android) {
			filePath = Application.persistentDataPath + "/";
		} else {
			filePath = Application.dataPath + "/../../Documents/FruitCrush/";
		}
		return filePath;
	}
	
	/// <summary>
	/// Deletes every file directly inside the folder but leaves the folder and any subfolders; a
	/// missing folder is ignored.
	/// </summary>
	public static void DeletePicture(string dirName)
	{
		string folderPath =  GetPath() + dirName;
		DirectoryInfo dir = new DirectoryInfo(folderPath);
		if (dir.Exists)
		{
			FileInfo[] fileInfo = dir.GetFiles();
			foreach( FileInfo info in fileInfo )
			{
				info.Delete();
			}
		}
	}
	#endregion
	
	
	#region Load Picture
	/// <summary>
	/// Returns null when the cached file is missing, too old or too small; see _ReadStream.
	/// </summary>
	public static Texture LoadPicture(string fileName) {
		return _ReadStream(GetPath() + fileName);
	}
	

	/// <summary>
	/// True when the file was written more than FacebookProfilePicUpdateInterval hours ago. For a
	/// missing file .NET reports a last write time of 1601, so the age is huge and this also
	/// returns true.
	/// </summary>
	public static bool IsFBImageUpdate(string fileName){
		string path = GetPath() + fileName;
		System.DateTime time = System.IO.File.GetLastWriteTimeUtc(path);
		double hourAgo = (System.DateTime.UtcNow - time).TotalHours;
		return hourAgo > GameConfig.inst.FacebookProfilePicUpdateInterval;
	}
	/// <summary>
	/// A file older than the update interval counts as absent, which lets callers fetch a fresh
	/// picture. At most 500000 bytes are read. LoadImage resizes the texture to the decoded image,
	/// so the configured size is only a starting size, and a result narrower than 50 pixels is
	/// rejected as null.
	/// </summary>
	private static Texture _ReadStream(string filePath){
		if (File.Exists(filePath)) {
			System.DateTime time = System.IO.File.GetLastWriteTimeUtc(filePath);
			double hourAgo = (System.DateTime.UtcNow - time).TotalHours;
			if(hourAgo > GameConfig.inst.FacebookProfilePicUpdateInterval){
				return null;
			}
			BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open));
			if (reader != null) {
				byte[] imageBytes = reader.ReadBytes(500000);
				reader.Close();
				
				int texSize = GameConfig.inst.FacebookProfileSize;
				Texture2D profilePic = new Texture2D( texSize, texSize, TextureFormat.ARGB32, false );
				profilePic.LoadImage( imageBytes );
				return profilePic.width < 50 ? null : profilePic;
			}
		} 
		
		return null;
	}
	#endregion
	
	#region Parse Request Info
	/// <summary>
	/// Parsed request dialog reply; either field stays null when its key is missing or parsing
	/// fails.
	/// </summary>
	public class RequestResult{
		public string requestId;
		public List<string> facebookIdList;
	}
	
	/// <summary>
	/// Despite the name, the argument is decoded as JSON, normally the reply text passed by
	/// DialogRequestSuccess. "request" gives the request id and the "to" list gives the recipient
	/// ids as strings. Any exception is sent to the server log and a partly filled result is
	/// returned instead of throwing.
	/// </summary>
	public static RequestResult SplitCallbackUrl(string url){
		RequestResult requestResult = new RequestResult();
		try{
			object info = Prime31.Json.decode(url);
			
			var dict = info as IDictionary;
			
			Prime31.Utils.logObject(dict);
			
			if(dict.Contains("request")){
				requestResult.requestId = dict["request"] as string;
			}
			
			if(dict.Contains("to")){
				requestResult.facebookIdList = new List<string>();
				foreach(var to in (List<object>)dict["to"]){
					requestResult.facebookIdList.Add(to.ToString());
				}
			}
		}catch(Exception e){
			Utils.LogToServer( "Cannot parse FB request callback url", "url: " + url + " | exception: " + e.ToString() );
		}
		return requestResult;
	}
	#endregion

	#region Decode IOS jpeg bug
	/// <summary>
	/// Reads width and height from a JFIF JPEG header and returns them as (width, height), or
	/// Vector2.zero when the stream is not JFIF or no baseline SOF segment is found. Reading starts
	/// at the stream's current position, which should be the file start.
	/// </summary>
	public static Vector2 GetJpegDimensions(Stream fs) { 
		if (!fs.CanSeek) {  
			throw new ArgumentException("Stream must be seekable");  
		} 

		byte[] buffer = new byte[4];
		fs.Read(buffer, 0, 4); 

		//Check to see if a JPEG SOI + APP0 
		if(buffer.SequenceEqual(new byte[] {0xFF, 0xD8, 0xFF, 0xE0})) { 

			// origpos is 4 here, the offset of the APP0 length field; the length counts its own
			// two bytes, so adding it lands on the next marker. For a length of 16, 4 + 16 = 20 =
			// 2 (SOI) + 2 (APP0 marker) + 16.
			long origpos = fs.Position;
			fs.Read(buffer, 0, 2); 
			int blockLength = (buffer[0] << 8) + buffer[1]; 

			fs.Read(buffer, 0, 4); 
			string jfif = Encoding.ASCII.GetString(buffer, 0, 4); 

			if (jfif == "JFIF" && fs.ReadByte() == 0x00) { 

				origpos += blockLength; //Set our position after the JFIF header 

				//Now, we need to loop thru the file looking for "SOF" tags(s), which contains the dimensions. 
				while (origpos < fs.Length) {  

					fs.Position = origpos;  
					fs.Read(buffer, 0, 4);  
					// Each segment starts with a two-byte marker and a two-byte big-endian length,
					// read together into the four-byte buffer.
					blockLength = (buffer[2] << 8) + buffer[3];  

					//Check to see if we found our SOF 
					if ((buffer[0] == 0xFF && buffer[1] == 0xC0) && blockLength >= 7) {  
						// The SOF segment stores precision, then height, then width, so skipping
						// one byte puts the next read at height.
						fs.Position++;  //Skip frame precision byte 

						//Now let's grab the dims  
						fs.Read(buffer, 0, 4);  
						int h = (buffer[0] << 8) + buffer[1];  
						int w = (buffer[2] << 8) + buffer[3];  

						return new Vector2( (float)w, (float)h );
					}  

					//skip it  
					origpos += (blockLength + 2);  
				}  
			} 
		} 

		//Not a JPEG 
		return Vector2.zero; 
	}
	#endregion
}
