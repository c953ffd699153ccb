/*
 * Keeps the player's social account in step with the game backend and with files on disk. Init and
 * the login entry points hand control to an account manager, whose callbacks run initUserData.
 * That builds the backend handler, replays local progress as pending activities on a first login,
 * and asks the social helper for friends. The friend result pushes pending activities, then starts
 * three loads counted down in LoginSuccessCheckListCallback. Social requests are sent through the
 * social helper, recorded and posted to the backend, cached state is written as XML under
 * SocialData, and a corner icon shows sync state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using FBJson = FB;
using JsonFx.Json;
using FBRequestResult = SocialManager.RequestResult;

/// <summary>
/// Scene component. Start stores it in the static inst, so other code can reach it there only after
/// Start has run.
/// </summary>
public class ServerUserManager : MonoBehaviour
{
	/// <summary>
	/// Only read by SetSyncStatus, where true draws the icon at 60% of the app scale.
	/// </summary>
	private bool isWeb = false;
	public static ServerUserManager inst;
	/// <summary>
	/// Indexed by the SyncStatusType value in SetSyncStatus, so entry 0 must be the Wifi icon, 1
	/// the Sync icon and 2 the OK icon.
	/// </summary>
	public Transform[] SyncStatusPrefabs;
	/// <summary>
	/// Icon now on screen, or null. SetSyncStatus replaces it rather than stacking icons.
	/// </summary>
	private SyncStatus currentSyncStatus;
	/// <summary>
	/// Spot for the icon, 50 scaled units in from the right and bottom edges, computed in Start.
	/// </summary>
	private Vector3 leftBotomPosition;
	public enum SyncStatusType
	{
		Wifi = 0,
		Sync,
		OK,
	}

	/// <summary>
	/// Cached social profile. While it is null, initUserData treats the next login as the first in
	/// this run, and the activity and sent-list files fall back to their no-user names.
	/// </summary>
	public FacebookUser fbUser { get; set; }

	/// <summary>
	/// Friends who have the game. Their ids feed the batched friend score and progress queries, 100
	/// ids per request.
	/// </summary>
	public FacebookFriendList fbFriendList{ get; set; }
	public FacebookFriendList fbFriendNotInstallList{ get; set; }
	/// <summary>
	/// Activities waiting to be pushed. DoPushActivity removes only the ones it sent, and only once
	/// the backend accepts them.
	/// </summary>
	public ServerActivity serverActivity;
	private string serverActivityFbId;	// the account whose saved activity the list holds
	/// <summary>
	/// Last loaded friend data. Each list carries lastUpdate, and the load methods skip the network
	/// while it is newer than the configured refresh time, unless forced.
	/// </summary>
	public ServerFriendProgressWithLastPlay serverFriendProgressWithLastPlay;
	public ServerFriendScoreList serverFriendScoreList;
	public ServerMessages serverMessages;
	/// <summary>
	/// Pending outgoing requests and acknowledgements, kept in ServerRequests.xml so they survive
	/// until a push succeeds.
	/// </summary>
	public ServerRequests serverRequests;
	public ServerWebRequests serverWebRequests;

	/// <summary>
	/// Loaded lazily from disk by the Get and Add helpers below. LogOut sets it to null so the next
	/// access reloads it.
	/// </summary>
	public AlreadySentPassportList localAlreadySentPassportList;

	/// <summary>
	/// Outcome handlers for the current session flow. Each entry point overwrites them, so only the
	/// latest caller is told.
	/// </summary>
	public Action<string> successEventCallBack;
	public Action<string> failedEventCallBack;

	private List<string> debugDeviceIdList = null;
	/// <summary>
	/// True while DoPushActivity waits for the backend, so a second push is refused instead of
	/// sending the same events twice.
	/// </summary>
	private bool isPushing = false;
	/// <summary>
	/// Counts down the three loads started by FinishLoadFBData. Completion fires when it reaches
	/// zero or below.
	/// </summary>
	private int finishLoadFBDataCheck = 0;
	private Action<string> fbRequestFinishCallback;
	private Action<string> fbSendHeartSuccessCallback;
	/// <summary>
	/// Queue for MakeMultipleFacebookRequests. The head is the request whose dialog is open, and it
	/// is removed when the dialog returns.
	/// </summary>
	private List<FacebookRequest> requestList;
	/// <summary>
	/// Non-null marks gift mode: the next successful dialog result goes to
	/// FacebookSendGiftSuccessCallback instead of the queue logic.
	/// </summary>
	private List<FacebookRequest> giftRequestList;
	/// <summary>
	/// Request whose dialog is open. While it is null, as after MakeFacebookInviteFriend, the send
	/// callback records nothing.
	/// </summary>
	private FacebookRequest currentFacebookRequest = null;
	private ServerMessageType tempServerMessageType;
	private int tempLevelId;
	private bool justSession = true;
	private bool toOpenSession = false;
	private bool isPlayCheck = true;
	private string hostName = "https://game-prod.example";
	private string apiUrl = "https://services.example/api/game/users/";
	private string logUrl = "https://services.example/logs/game/";
	private bool debugPurchase = true;

	/// <summary>
	/// Fired once by onInitCallback and then cleared.
	/// </summary>
	private Action<bool> initCallback;
	/// <summary>
	/// Held until both data flags are set or the login fails.
	/// </summary>
	private Action<bool, string> loginCallback;
	private IAccountManager accountManager;
	private ISocialHelper socialHelper;
	private bool isUserDataInit = false;
	private bool isFriendDataInit = false;
	private bool isLogginIn = false;
	/// <summary>
	/// Created in initUserData only while logged in. Every backend call below goes through it.
	/// </summary>
	private IBackendHandler backendHandler;

	/// <summary>
	/// Init must run first, since accountManager is created there.
	/// </summary>
	public bool IsLoggedIn
	{
		get
		{
			return accountManager.IsLoggedIn;
		}
	}

	public string AccountId
	{
		get
		{
			return accountManager.AccountId;
		}
	}
	public string SocialName
	{
		get
		{
			return accountManager.SocialName;
		}
	}
	public string SocialUserId
	{
		get
		{
			return accountManager.SocialUserId;
		}
	}

	public ISocialHelper SocialHelper
	{
		get
		{
			return socialHelper;
		}
	}

	/// <summary>
	/// Sets the backend host and builds the social helper and account manager. The result arrives
	/// later: onAccountInit runs initUserData, which reports through initCallback.
	/// </summary>
	public void Init(Action<bool> initCallback)
	{
		this.initCallback = initCallback;

		BackendURL.SetHostName(hostName);

		socialHelper = new FacebookHelper();
		accountManager = new AccountManager();
		accountManager.Init(Main.inst.GetComponent<MonoBehaviour>(), socialHelper, onAccountInit);
	}

	/// <summary>
	/// A second call while a login is in flight is ignored. Both data flags are reset so the
	/// success report waits for fresh data.
	/// </summary>
	public void Login(Action<bool, string> callback)
	{
		if (isLogginIn) return;
		isLogginIn = true;
		isUserDataInit = false;
		isFriendDataInit = false;
		loginCallback = callback;
		accountManager.Login(onAccountLogin);
	}

	/// <summary>
	/// Signs out of the account, then reruns initUserData, which with no session leaves
	/// backendHandler null and keeps the in-memory userInfo.
	/// </summary>
	public void Logout(bool resetUserData = true)
	{
		accountManager.Logout();
		initUserData();
	}

	/// <summary>
	/// Rebuilds storage and backend state for whatever account is current. It runs after account
	/// init, login, logout and PlayCheck.
	/// </summary>
	private void initUserData()
	{
		// Storage is keyed by AccountId, so each account reads its own local data.
		ILocalStorage localStorage = new LocalStorage(AccountId);
		// Cleared first so a signed-out state never keeps the previous account's handler.
		backendHandler = null;
		if (IsLoggedIn)
		{
			backendHandler = new BackendHandler();
			// The handler is bound to this account's user id, item id and access token, and every
			// backend URL below is formatted with its user id.
			backendHandler.Init(Main.inst.GetComponent<MonoBehaviour>(), AccountId, accountManager.UserItemId, accountManager.AccessToken, 20f);
		}

		// Only the first call loads userInfo from storage. Later calls keep the in-memory object
		// and only repoint its storage when logged in.
		if (Main.inst.userInfo == null)
		{
			Main.inst.userInfo = UserInfoManager.Init(localStorage);
		}
		else if (IsLoggedIn)
		{
			UserInfoManager.SetLocalStorage(localStorage);
			// On the first login in this run fbUser is still null, so progress made while signed
			// out is queued as activities for the backend before fbUser is set.
			if (fbUser == null)
			{
				UserInfo userInfo = Main.inst.userInfo;

				if (userInfo.freezeTime)
				{
					AddServerActivity(ActivityType.buyCharm, new string[] { "freezeTime" });
				}
				if (userInfo.moreTicket)
				{
					AddServerActivity(ActivityType.buyCharm, new string[] { "moreHeart" });
				}
				if (userInfo.paintOne)
				{
					AddServerActivity(ActivityType.buyCharm, new string[] { "paintOne" });
				}

				// Example: unlocked level 5 with hiScore 1200 queues unlockLevel [5] and
				// finishLevel [5, 1200]; level 10003 queues unlockGate [10003]; level 10001 queues
				// nothing.
				foreach (UserLevelData userLevelData in userInfo.userLevelData.FindAll(m => m.unlocked))
				{
					if (userLevelData.levelId < 10000)
					{
						AddServerActivity(ActivityType.unlockLevel, new string[] { userLevelData.levelId.ToString() });
						if (userLevelData.hiScore > 0)
						{
							AddServerActivity(ActivityType.finishLevel, new string[] { userLevelData.levelId.ToString(), userLevelData.hiScore.ToString() });
						}
					}
					else if (userLevelData.levelId != 10001)
					{
						AddServerActivity(ActivityType.unlockGate, new string[] { userLevelData.levelId.ToString() });
					}
				}

				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("LoginFirst");
				AdXUtillity.logEvent("Signup");
				// Setting fbUser keeps this replay from running again in this run, and it moves
				// the activity file from the cache name to this user's id.
				fbUser = ((AccountManager)accountManager).FBUserData;
			}
			// Asynchronous: the friend list result continues the login chain in
			// graphFriendsRequestCompletedEvent.
			socialHelper.GetFriends(graphFriendsRequestCompletedEvent);
		}
		// Reports success even when not logged in. After the first report initCallback is null, so
		// later runs report nothing.
		onInitCallback(true);
	}

	private void onAccountInit(bool success)
	{
		initUserData();
	}

	/// <summary>
	/// On success initUserData continues the chain. On failure onLoginCallback logs out and passes
	/// the message on.
	/// </summary>
	private void onAccountLogin(bool success, string message)
	{
		if (success && accountManager.IsLoggedIn)
		{
			isLogginIn = false;
			initUserData();
		}
		else
		{
			onLoginCallback(false, message);
		}
	}

	private void onInitCallback(bool success)
	{
		if (initCallback != null)
		{
			initCallback(success);
		}
		initCallback = null;
	}

	/// <summary>
	/// On failure the session is undone with Logout before the caller is told. On success the
	/// caller is told only once both isUserDataInit and isFriendDataInit are true; otherwise
	/// loginCallback stays set.
	/// </summary>
	private void onLoginCallback(bool success, string message)
	{
		isLogginIn = false;
		if (loginCallback != null)
		{
			if (!success)
			{
				Logout(false);
				loginCallback(false, message);
				loginCallback = null;
			}
			else if (isUserDataInit && isFriendDataInit)
			{
				loginCallback(true, message);
				loginCallback = null;
			}
		}
	}
	// Use this for initialization
	void Start()
	{
		// inst is assigned here, so ServerUserManager.inst is null until Start runs.
		inst = this;

		string prefix = "juicecubes";
		// The staging, test and develop app ids add a suffix to the app name; any other id keeps
		// the bare prefix.
		switch (FBSettings.AppId)
		{
			case "STAGING_FACEBOOK_APP_ID":
				prefix += "staging";
				break;
			case "TEST_FACEBOOK_APP_ID":
				prefix += "test";
				break;
			case "DEVELOP_FACEBOOK_APP_ID":
				prefix += "develop";
				break;
		}
		FacebookURL.SetAppName(prefix);
		FacebookURL.SetHostName(hostName);

		// Example: a 1024-pixel-wide screen at APP_SCALE 1 gives (974, 50, -20).
		leftBotomPosition = new Vector3(Screen.width - (50) * Main.APP_SCALE, (50) * Main.APP_SCALE, -20);

		// Pending requests from an earlier run are loaded before anything can add new ones.
		LoadServerRequest();

		serverWebRequests = new ServerWebRequests();
		serverWebRequests.boosters = new List<ServerBuyData>();
		serverWebRequests.tickets = new List<ServerTicketData>();
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Logs in without showing a sync icon. With no network the failure handler runs at once with
	/// an empty message, so failedEvent must not be null.
	/// </summary>
	public void OpenSession(Action<string> successEvent, Action<string> failedEvent)
	{
		Debug.Log("ServerUserManager's Just Open Session");
		justSession = true;
		toOpenSession = true;
		successEventCallBack = successEvent;
		failedEventCallBack = failedEvent;

		if (NetworkChecker.inst.IsInternetReachable())
		{
			Login(LogInCallback);
		}
		else
		{
			failedEventCallBack(string.Empty);
		}
	}

	/// <summary>
	/// With a live session it reruns initUserData and reports success at once. Otherwise it checks
	/// the connection before logging in. isPlayCheck true makes setupUserInfoData lay server data
	/// over local progress instead of resetting it.
	/// </summary>
	public void PlayCheck(Action<string> successEvent, Action<string> failedEvent)
	{
		SetSyncStatus(SyncStatusType.Wifi);
		justSession = false;
		isPlayCheck = true;
		successEventCallBack = successEvent;
		failedEventCallBack = failedEvent;

		if (IsLoggedIn)
		{
			initUserData();

			if (successEventCallBack != null)
			{
				successEventCallBack(string.Empty);
			}
			successEventCallBack = null;
		}
		else
		{
			toOpenSession = true;

			if (NetworkChecker.inst.IsInternetReachable())
			{
				NetworkChecker.inst.CheckConnection(CheckConnectionForLogInSuccess, CheckConnectionForLogInFail);
			}
			else
			{
				failedEventCallBack(string.Empty);
			}
		}
	}

	private void CheckConnectionForLogInSuccess(string param)
	{
		Login(LogInCallback);
	}

	private void CheckConnectionForLogInFail(string param)
	{
		failedEventCallBack(string.Empty);
	}

	/// <summary>
	/// Forces a fresh session: any current session is logged out first. isPlayCheck false makes the
	/// server copy replace local progress and makes FinishLoadFBData refresh user info.
	/// </summary>
	public void LoadAllInitialServerUserData(Action<string> successEvent, Action<string> failedEvent)
	{
		SetSyncStatus(SyncStatusType.Wifi);
		justSession = false;
		isPlayCheck = false;
		toOpenSession = true;

		if (IsLoggedIn)
		{
			Logout();
		}

		Debug.Log("ServerUserManager's LoadAllInitialServerUserData");
		Login(LogInCallback);
		Debug.Log("ServerUserManager's FacebookLogin");
		successEventCallBack = successEvent;
		failedEventCallBack = failedEvent;
	}

	/// <summary>
	/// Bridges loginCallback to the session handlers. On failure it also hides the sync icon.
	/// </summary>
	private void LogInCallback(bool success, string message)
	{
		if (success)
		{
			if (successEventCallBack != null)
			{
				successEventCallBack(message);
			}
		}
		else
		{
			RemoveSyncStatus();
			if (failedEventCallBack != null)
			{
				failedEventCallBack(message);
			}
		}
	}

	/// <summary>
	/// Signs out but keeps cached friend data and activities. Storage is repointed to the AccountId
	/// reported after logout, and the sent-lists cache is dropped so it reloads later.
	/// </summary>
	public void LogOut()
	{
		accountManager.Logout();

		socialHelper.Logout();
		ILocalStorage localStorage = new LocalStorage(AccountId);
		UserInfoManager.SetLocalStorage(localStorage);

		localAlreadySentPassportList = null;

		Main.inst.userInfo.isLoggedIn = false;
		UserInfoManager.Save();
	}

	/// <summary>
	/// Full reset that clears all social caches and writes the emptied state to disk. Because
	/// fbUser is cleared first, SaveServerActivity writes the empty list to the cache file, not to
	/// the old account's file.
	/// </summary>
	public void CleanLogout()
	{
		accountManager.Logout();

		socialHelper.Logout();
		fbUser = null;
		fbFriendList = null;
		fbFriendNotInstallList = null;
		serverFriendProgressWithLastPlay = null;
		serverActivity = new ServerActivity();
		serverActivity.events = new List<Activity>();
		SaveServerActivity();
		Save();

		serverFriendScoreList = null;

		Main.inst.userInfo.isLoggedIn = false;
		// Progress returns to defaults, but tickets above 5 are capped at 5 rather than reset.
		Main.inst.userInfo.GenerateDefaultData();
		if (Main.inst.userInfo.ticket > 5)
			Main.inst.userInfo.ticket = 5;
		UserInfoManager.RemoveSafeUserData();
		UserInfoManager.Save();
		Save();
	}

	private void loginFailedEvent(string error)
	{
		RemoveSyncStatus();
		failedEventCallBack(error);
	}

	private void graphMeRequestFailedEvent(string error)
	{
		RemoveSyncStatus();
		failedEventCallBack(error);
	}

	/// <summary>
	/// Second step of the login chain. It replaces fbFriendList, saves the logged-in flag and loads
	/// this account's pending activities. If any exist they are pushed first, and FinishLoadFBData
	/// runs only when the push succeeds.
	/// </summary>
	private void graphFriendsRequestCompletedEvent(bool success, FriendDataList friendListResult)
	{
		if (success)
		{
			Debug.Log("ServerUserManager's Event: graphFriendsRequestCompletedEvent");
			fbFriendList = FacebookFriendConverter(friendListResult);

			Main.inst.userInfo.isLoggedIn = true;
			Save();

			LoadServerActivity();
			// An empty SocialUserId or a missing list fails the chain with a fixed message.
			if (accountManager.SocialUserId != string.Empty && fbFriendList != null)
			{
				if (serverActivity == null || serverActivity.events.Count == 0)
				{
					FinishLoadFBData(string.Empty);
				}
				else
				{
					DoPushActivity(FinishLoadFBData, failedEventCallBack);
				}
			}
			else
			{
				if (failedEventCallBack != null)
				{
					failedEventCallBack("Facebook data error");
				}
			}
		}
		else if (failedEventCallBack != null)
		{
			RemoveSyncStatus();
			failedEventCallBack("Facebook friends error");
		}
	}

	/// <summary>
	/// Loads friends who can be invited. The result goes to the session success or failure handler,
	/// which is then cleared.
	/// </summary>
	public void GetFriendNotInstallApp()
	{
		socialHelper.GetInviatableFriends(graphFriendsNotInstallRequestCompletedEvent);
	}

	public void graphFriendsNotInstallRequestCompletedEvent(bool success, InvitableFriendList friendListResult)
	{
		if (success)
		{
			Debug.Log("ServerUserManager's Event: graphFriendsNotInstallRequestCompletedEvent");
			fbFriendNotInstallList = InviteableFacebookFriendConverter(friendListResult, false);
			if (successEventCallBack != null)
			{
				successEventCallBack(string.Empty);
			}
			successEventCallBack = null;
		}
		else
		{
			if (failedEventCallBack != null)
			{
				failedEventCallBack(string.Empty);
			}
			failedEventCallBack = null;
		}
	}

	/// <summary>
	/// installed defaults to true. Invitable friends go through the other converter with false and
	/// keep their picture url.
	/// </summary>
	private FacebookFriendList FacebookFriendConverter(FriendDataList friendDataList, bool installed = true)
	{
		FacebookFriendList fbfriendList = new FacebookFriendList();
		foreach (FriendData friend in friendDataList)
		{
			fbfriendList.Add(friend.SocialId, friend.Name, installed, string.Empty);
		}
		return fbfriendList;
	}

	private FacebookFriendList InviteableFacebookFriendConverter(InvitableFriendList invitableFriendDataList, bool installed = true)
	{
		FacebookFriendList fbfriendList = new FacebookFriendList();
		foreach (InvitableFriendData friend in invitableFriendDataList)
		{
			// For invitable friends the invitation id, not a social id, is stored as the friend's
			// Id.
			fbfriendList.Add(friend.InvitationId, friend.Name, installed, friend.ProfilePictureUrl);
		}
		return fbfriendList;
	}

	/// <summary>
	/// Loads user info alone, but reports into the same countdown that FinishLoadFBData uses.
	/// </summary>
	public void FinishPushAtLogin(string message)
	{
		Debug.Log("ServerUserManager.FinishPushAtLogin()");

		DoLoadUserInfo(LoginSuccessCheckListCallback, failedEventCallBack, false);
	}

	/// <summary>
	/// Starts three loads, each ending in LoginSuccessCheckListCallback; the counter is set to 3
	/// before any of them can finish. User info is refreshed only outside PlayCheck, while both
	/// friend loads are always forced.
	/// </summary>
	public void FinishLoadFBData(string message)
	{
		if (IsLoggedIn == false)
		{
			return;
		}

		Debug.Log("Finish Load FB Data");
		finishLoadFBDataCheck = 3;
		DoLoadUserInfo(LoginSuccessCheckListCallback, failedEventCallBack, !isPlayCheck);
		DoLoadFriendsScore(LoginSuccessCheckListCallback, failedEventCallBack, true);
		DoLoadFriendsProgressWithLastPlay(LoginSuccessCheckListCallback, failedEventCallBack, true);
	}

	/// <summary>
	/// Each finished load lowers the counter. Example: three successes take it from 3 to 0 and the
	/// completion branch runs. A failed load calls failedEventCallBack instead and never
	/// decrements, so completion does not fire. Completion also needs fbFriendList and
	/// serverFriendScoreList to be present.
	/// </summary>
	public void LoginSuccessCheckListCallback(string message)
	{
		this.finishLoadFBDataCheck--;
		Debug.Log("LoginSuccessCheckListCallback called " + finishLoadFBDataCheck);
		if (IsLoggedIn && fbFriendList != null && serverFriendScoreList != null && finishLoadFBDataCheck <= 0)
		{
			SetSyncStatus(SyncStatusType.OK);

			Debug.Log("LoginSuccessCheckListCallback finish " + finishLoadFBDataCheck);
			if (successEventCallBack != null)
			{
				successEventCallBack(string.Empty);
			}
			// Tells the stage select scene that user data is ready.
			SceneManager.inst.PushMessageData(new MessageData()
			{
				From = (int)SceneName.Title,
				To = (int)SceneName.StageSelect,
				EventType = (int)MessageEventType.UserDataInitialized
			});
		}
	}

	/// <summary>
	/// Returns false and drops the event when there is no activity list. Otherwise the event is
	/// appended and the whole list is saved at once, so queued events are on disk before any push.
	/// </summary>
	public bool AddServerActivity(ActivityType at, string[] attr)
	{
		if (serverActivity == null)
			return false;

		if (serverActivity.events == null)
			return false;

		serverActivity.events.Add(new Activity { eventType = at, attr = attr });
		string aText = "Add Activity : " + at;
		foreach (string s in attr)
		{
			aText += " : " + s;
		}
		Debug.Log(aText);
		SaveServerActivity();

		return true;
	}

	/// <summary>
	/// Adds one ServerRequest per recipient, with id requestId_recipient. Example: request 123 to
	/// friends a and b gives 123_a and 123_b. Recipients also go into the matching local sent list,
	/// and with toPush the backend push starts at once.
	/// </summary>
	public bool AddServerRequest(FBRequestResult requestResult, ServerMessageType smType, int levelId, bool toPush = true)
	{
		foreach (string fbID in requestResult.facebookIdList)
		{
			serverRequests.requests.Add(new ServerRequest
			{
				fbRequestID = requestResult.requestId + "_" + fbID,
				to = fbID,
				type = smType,
				levelID = levelId
			});
		}
		if (smType == ServerMessageType.AskPassport)
		{
			AddAlreadySentPassportFriend(levelId, requestResult.facebookIdList.ToArray());
		}

		if (smType == ServerMessageType.SendTicket)
		{
			AddAlreadySentHeartFriend(requestResult.facebookIdList.ToArray());
		}

		if (smType == ServerMessageType.AskTicket)
		{
			AddAlreadyRequestHeartFriend(requestResult.facebookIdList.ToArray());
		}

		if (toPush)
			DoPushRequest(null, null);

		return true;
	}

	/// <summary>
	/// requestList must hold at least one entry, since the first is shown straight away. The rest
	/// are shown one by one from onSendRequestCallback or FacebookRequestFailCallback.
	/// </summary>
	public void MakeMultipleFacebookRequests(List<FacebookRequest> requestList, Action<string> fbRequestFinishCallback)
	{
		this.requestList = requestList;
		this.fbRequestFinishCallback = fbRequestFinishCallback;

		MakeFacebookRequest(requestList[0]);
	}

	public void MakeFacebookRequest(ServerMessageType smType, int levelId = 0, string friends = "")
	{
		MakeFacebookRequest(new FacebookRequest()
		{
			messageType = smType,
			levelId = levelId,
			friends = friends
		});
	}

	public void MakeFacebookSendHeartRequest(string friends, Action<string> fbSendHeartSuccessCallback)
	{
		this.fbSendHeartSuccessCallback = fbSendHeartSuccessCallback;

		MakeFacebookRequest(new FacebookRequest()
		{
			messageType = ServerMessageType.SendTicket,
			friends = friends
		});
	}

	public void MakeFacebookInviteRequest(string friends, Action<string> fbSendHeartSuccessCallback)
	{
		this.fbSendHeartSuccessCallback = fbSendHeartSuccessCallback;

		MakeFacebookRequest(new FacebookRequest()
		{
			messageType = ServerMessageType.Invite,
			friends = friends
		});
	}

	/// <summary>
	/// Builds the localized text and title from the message type, picks suggested or explicit
	/// recipients, opens the dialog and logs analytics. The result comes back in
	/// onSendRequestCallback, which reads currentFacebookRequest.
	/// </summary>
	public void MakeFacebookRequest(FacebookRequest fbRequest)
	{
		Debug.Log("Making Facebook Request : " + fbRequest.messageType + " : friends |" + fbRequest.friends + "|");

		currentFacebookRequest = fbRequest;

		string msg = XmlTaglocalization.GetLocalizationTextFromTag(currentFacebookRequest.messageType.ToString());

		if (currentFacebookRequest.messageType == ServerMessageType.SendPassport)
		{
			// For SendPassport the {0} placeholder takes the chapter text for the level, or Island
			// when no text is found.
			string chapter = XmlTaglocalization.GetLocalizationTextFromTag("Chapter" + currentFacebookRequest.levelId);
			if (string.IsNullOrEmpty(chapter))
				chapter = "Island";
			Debug.Log("msg " + msg + " chapter " + chapter);
			msg = msg.Replace("{0}", chapter);
			Debug.Log("msg new " + msg);
		}

		string msgTitle = XmlTaglocalization.GetLocalizationTextFromTag(currentFacebookRequest.messageType.ToString() + "RequestTitle");

		// Invites ignore the tag lookups and use the fixed invite text.
		if (currentFacebookRequest.messageType == ServerMessageType.Invite)
		{
			msgTitle = Localization.res.FacebookInviteTitle;
			msg = Localization.res.FacebookInviteBody;
		}
		string[] sugFriends = new string[0];
		// Passport asks suggest friends who have a score on that level, minus ids containing BUY,
		// or lotto in any letter case. serverFriendScoreList must be loaded.
		if (fbRequest.messageType == ServerMessageType.AskPassport)
		{
			sugFriends = serverFriendScoreList.friendScoreList
				.Where(m => m.levelID == fbRequest.levelId)
					.SelectMany(n => n.friendScores)
					.Where(b => !b.facebookID.Contains("BUY") && !b.facebookID.ToLower().Contains("lotto"))
					.Select(w => w.facebookID)
					.ToArray();
		}
		else if (fbRequest.messageType == ServerMessageType.AskTicket)
		{
			// Heart asks suggest friends last asked more than 30 minutes ago. fbUser must be set.
			sugFriends = GetAlreadyRequestHeartFriends(fbUser.Id)
				.Where(b => b.LastSendingTime.AddMinutes(30) < DateTime.UtcNow)
					.Select(w => w.facebookId)
					.ToArray();
		}

		foreach (string fbid in sugFriends)
		{
			Debug.Log(fbid);
		}
		// An empty friends string lets the user pick from the suggestions. Otherwise the
		// comma-separated ids are sent directly, with no suggestions.
		if (fbRequest.friends == string.Empty)
		{
			socialHelper.SendRequest(msg, onSendRequestCallback, msgTitle, null, string.Empty, sugFriends);
		}
		else
		{
			socialHelper.SendRequest(msg, onSendRequestCallback, msgTitle, fbRequest.friends.Split(','), string.Empty, null);
		}

		if (currentFacebookRequest.messageType == ServerMessageType.AskTicket)
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("SendRequestHeart");
		}
		else if (currentFacebookRequest.messageType == ServerMessageType.SendTicket)
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("SendHeartToFriend");
			AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.SendHeart, "1");
			AchievementManager.SaveAchievementStatus();
		}
		else if (currentFacebookRequest.messageType == ServerMessageType.AskPassport)
		{
			AdXUtillity.logEvent("Invite_friend_gate");
		}
	}

	/// <summary>
	/// Sends all gift recipients in one dialog and switches on gift mode. Example: friends strings
	/// "a,b" and "c" join into "a,b,c".
	/// </summary>
	public void MakeFacebookGiftRequest(List<FacebookRequest> requestList, Action<string> fbRequestFinishCallback)
	{
		Debug.Log("MakeFacebookGiftRequest Called");
		this.giftRequestList = requestList;
		this.fbRequestFinishCallback = fbRequestFinishCallback;
		string tempIdList = string.Empty;
		foreach (FacebookRequest s in requestList)
		{
			if (tempIdList != string.Empty)
				tempIdList += ",";
			tempIdList += s.friends;
		}
		Debug.Log("MakeFacebookGiftRequest friends " + tempIdList);
		socialHelper.SendRequest(Localization.res.FacebookGiftBody, onSendRequestCallback, Localization.res.FacebookGiftTitle, tempIdList.Split(','), string.Empty, null);
	}

	/// <summary>
	/// Opens an invite dialog suggesting every installed friend. currentFacebookRequest is cleared
	/// and no callback is passed, so nothing is recorded afterwards.
	/// </summary>
	public void MakeFacebookInviteFriend()
	{
		string[] sugFriends = new string[0];
		sugFriends = fbFriendList.Select(m => m.Id).ToArray();
		Debug.Log("Friend count :" + sugFriends.Length);
		currentFacebookRequest = null;
		AdXUtillity.logEvent("Invite_friend");

		if (sugFriends.Length > 0)
		{
			socialHelper.SendRequest(Localization.res.FacebookInviteBody, null, Localization.res.FacebookInviteTitle, null, string.Empty, sugFriends);
		}
		else
		{
			socialHelper.SendRequest(Localization.res.FacebookInviteBody, null, Localization.res.FacebookInviteTitle, null, string.Empty, null);
		}
	}

	/// <summary>
	/// Handles every dialog result. A failed or cancelled dialog returns early without moving the
	/// queue on.
	/// </summary>
	private void onSendRequestCallback(bool success, string requestId, string[] friendIds)
	{
		if (!success)
		{
			return;
		}

		if (giftRequestList != null)
		{
			FacebookSendGiftSuccessCallback(requestId, friendIds);
			return;
		}

		if (currentFacebookRequest == null)
		{
			return;
		}

		#region Old Facebook Request Methods
		// Only a result with recipients records anything: the request's related ids are
		// acknowledged, and AddServerRequest stores and pushes the request.
		if (friendIds.Count() > 0)
		{
			if (currentFacebookRequest.relatedRequestId != null)
			{
				foreach (string s in currentFacebookRequest.relatedRequestId)
				{
					serverRequests.acknowledgements.Add(s);
				}
			}
			FBRequestResult requestResult = new FBRequestResult();
			requestResult.requestId = requestId;
			requestResult.facebookIdList = friendIds.ToList();
			AddServerRequest(requestResult, this.currentFacebookRequest.messageType, this.currentFacebookRequest.levelId);
		}
		// Shares a feed story when both the game session and the social session are live. The
		// heart callback runs once and is then cleared.
		switch (currentFacebookRequest.messageType)
		{
			case ServerMessageType.SendTicket:
				if (inst.IsLoggedIn && inst.SocialHelper.IsLoggedIn)
				{
					((FacebookHelper)socialHelper).FacebookPostGaveTicket(fbUser.Name);
				}
				if (fbSendHeartSuccessCallback != null)
				{
					fbSendHeartSuccessCallback(string.Empty);
					fbSendHeartSuccessCallback = null;
				}
				break;
			case ServerMessageType.SendPassport:
				if (inst.IsLoggedIn && inst.SocialHelper.IsLoggedIn)
				{
					((FacebookHelper)socialHelper).FacebookPostGavePassport(fbUser.Name);
				}
				break;
		}
		// Removes the finished request and shows the next one. The finish callback runs when the
		// queue is empty or was never set.
		if (requestList != null && requestList.Count > 0)
			requestList.Remove(currentFacebookRequest);
		if (requestList != null && requestList.Count > 0)
		{
			MakeFacebookRequest(requestList[0]);
		}
		else
		{
			if (fbRequestFinishCallback != null)
				fbRequestFinishCallback(string.Empty);
		}
		#endregion
	}
	/// <summary>
	/// Failure path of the queue: drops the current request, leaves gift mode and moves on the same
	/// way a success does.
	/// </summary>
	public void FacebookRequestFailCallback(string url)
	{
		if (requestList != null && requestList.Count > 0)
			requestList.Remove(currentFacebookRequest);
		giftRequestList = null;
		if (requestList != null && requestList.Count > 0)
		{
			MakeFacebookRequest(requestList[0]);
		}
		else
		{
			if (fbRequestFinishCallback != null)
				fbRequestFinishCallback(string.Empty);
		}
	}
	/// <summary>
	/// Records each gift request's own recipients without pushing, then pushes once for all of
	/// them. Gift mode is cleared, and fbRequestFinishCallback must be set because it is called
	/// without a check.
	/// </summary>
	public void FacebookSendGiftSuccessCallback(string requestId, string[] friendIds)
	{
		#region Old Facebook Request Methods
		if (friendIds.Count() > 0)
		{
			foreach (FacebookRequest f in this.giftRequestList)
			{
				FBRequestResult requestResult = new FBRequestResult();
				requestResult.requestId = requestId;
				Debug.Log("FacebookSendGiftSuccessCallback friends :" + f.friends);
				requestResult.facebookIdList = f.friends.Split(',').ToList();
				Debug.Log("FacebookSendGiftSuccessCallback id count :" + requestResult.facebookIdList.Count);
				AddServerRequest(requestResult, f.messageType, f.levelId, false);
			}
		}
		DoPushRequest(null, null);

		giftRequestList = null;
		fbRequestFinishCallback(string.Empty);
		#endregion
	}

	/// <summary>
	/// Removes each message from the local list and deletes its request on the social side.
	/// </summary>
	public void DeleteFacebookRequest(List<ServerMessage> fbRequestList)
	{
		fbRequestList.ForEach(fbRequest =>
		{
			serverMessages.messages.Remove(fbRequest);
			((FacebookHelper)socialHelper).DeleteRequest(fbRequest.fbRequestID);
		});
	}

	/// <summary>
	/// Returns false, still saving the list to disk, when not logged in, when nothing is queued or
	/// when a push is already running. serverActivity must exist.
	/// </summary>
	public bool DoPushActivity(Action<string> successCallback = null, Action<string> failCallback = null)
	{
		if (IsLoggedIn == false || serverActivity.events.Count == 0 || isPushing == true)
		{
			SaveServerActivity();
			return false;
		}

		isPushing = true;
		Debug.Log("DoPushActivity " + serverActivity.ToJson());

		// The count is taken before sending, so events added during the request survive. Example:
		// 5 sent and 2 added meanwhile; on success RemoveRange(0, 5) leaves the 2 new ones.
		int numOfEvent = serverActivity.events.Count;
		string url = string.Format(BackendURL.GameProgress, backendHandler.GetUserID());
		backendHandler.MakeBackendRequest(url,
						(BackendResult result) =>
						{
							Debug.Log("onBackendSaveGameProgress Status::" + (int)result.StatusCode + " " + result.StatusCode.ToString());
							Debug.Log("onBackendSaveGameProgress ::" + result.Body);

							if (result.Success)
							{
								serverActivity.events.RemoveRange(0, numOfEvent);
								SetSyncStatus(SyncStatusType.OK);
								if (successCallback != null)
								{
									successCallback(" ");
								}
							}
							else
							{
								RemoveSyncStatus();
								if (failCallback != null)
								{
									failCallback("server");
								}
							}
							// Saved and unlocked on both outcomes. On failure every event stays
							// queued for the next push.
							SaveServerActivity();
							isPushing = false;
						}, serverActivity, IWWW2_HttpMethod.POST);
		return true;
	}

	/// <summary>
	/// Always refreshes anyMessage. messageCount is updated and a scene notice sent only when the
	/// count changed.
	/// </summary>
	public bool DoLoadMessageCount(Action<string> successCallback = null, Action<string> failCallback = null)
	{
		if (IsLoggedIn == false)
		{
			return false;
		}

		string url = string.Format(BackendURL.MessagesCount, backendHandler.GetUserID());
		backendHandler.MakeBackendRequest(url,
						 (BackendResult result) =>
						 {
							 if (result.Success)
							 {
								 ServerResponse sr = JsonReader.Deserialize<ServerResponse>(result.Body);
								 Main.inst.userInfo.anyMessage = sr.anyMessage;
								 Debug.Log("onBackendMessageCount ::" + result.Body);
								 if (Main.inst.userInfo.messageCount != sr.messageCount)
								 {
									 Main.inst.userInfo.messageCount = sr.messageCount;
									 SceneManager.inst.PushMessageData(new MessageData()
									 {
										 From = (int)SceneName.Title,
										 To = (int)SceneName.StageSelect,
										 EventType = (int)MessageEventType.MessageCountUpdated
									 });
								 }

								 if (successCallback != null)
								 {
									 successCallback(string.Empty);
								 }
							 }
							 else
							 {
								 if (failCallback != null)
								 {
									 failCallback(string.Empty);
								 }
							 }
						 }, string.Empty, IWWW2_HttpMethod.GET);

		return true;
	}

	/// <summary>
	/// GETs game progress and applies it through setupUserInfoData. When not logged in it fails
	/// with a "Not login" message instead.
	/// </summary>
	public void DoLoadUserInfo(Action<string> successCallback, Action<string> failCallback, bool refresh = false)
	{
		Debug.Log("ServerUserManager.DoLoadUserInfo()");

		if (IsLoggedIn == false)
		{
			if (failCallback != null)
			{
				failCallback("Not login");
			}
			return;
		}

		string url = string.Format(BackendURL.GameProgress, backendHandler.GetUserID());
		backendHandler.MakeBackendRequest(url,
						 (BackendResult result) =>
						 {
							 Debug.Log("onBackendGetGameProgress ::" + result.Body);

							 if (result.Success)
							 {
								 ServerUserInfo su = JsonReader.Deserialize<ServerUserInfo>(result.Body);
								 setupUserInfoData(su);

								 if (successCallback != null)
								 {
									 successCallback(string.Empty);
								 }
							 }
							 else
							 {
								 if (failCallback != null)
								 {
									 failCallback(string.Empty);
								 }
							 }

						 }, string.Empty, IWWW2_HttpMethod.GET);
	}

	/// <summary>
	/// Outside PlayCheck local progress is reset to defaults first, so the server copy replaces it.
	/// Inside PlayCheck server data is laid over local data.
	/// </summary>
	private void setupUserInfoData(ServerUserInfo data)
	{
		UserInfo userInfo = Main.inst.userInfo;

		if (!isPlayCheck)
		{
			userInfo.GenerateDefaultData();
		}

		userInfo.freezeTime = data.charms.Contains("freezeTime");
		userInfo.moreTicket = data.charms.Contains("moreHeart");
		userInfo.paintOne = data.charms.Contains("paintOne");

		// Each level the server knows about is unlocked and given its score.
		foreach (ServerLevelData sld in data.levelData)
		{
			userInfo.SetLevelUnlocked(sld.levelID, true);
			userInfo.SetLevelHiscore(sld.levelID, sld.score);
		}

		foreach (ServerChapterData scd in data.chapterData)
		{
			userInfo.SetLevelUnlocked(scd.levelID, scd.status == "unlocked");
			// A chapter's hiscore slot holds its piece count: friends who helped plus bought
			// pieces. Example: 2 friends and 1 bought piece give 3.
			userInfo.SetLevelHiscore(scd.levelID, scd.friends.Length + scd.boughtMapPieces);
		}

		// Validated and saved once, after all updates.
		UserInfoManager.ValidataUserInfo();
		UserInfoManager.Save();
	}

	/// <summary>
	/// Skips the network when the cache is fresh and the load is not forced. Because &amp;&amp;
	/// binds tighter than ||, an empty friend list also takes the early path, even when forced.
	/// </summary>
	public void DoLoadFriendsProgressWithLastPlay(Action<string> successCallback, Action<string> failCallback, bool isForceLoad = false)
	{
		Debug.Log("ServerUserManager.DoLoadFriendsProgressWithLastPlay()");

		if (IsLoggedIn == false)
		{
			if (failCallback != null)
			{
				failCallback("Not login");
			}
			return;
		}

		if (isForceLoad == false
			&& serverFriendProgressWithLastPlay != null
			&& (DateTime.UtcNow - serverFriendProgressWithLastPlay.lastUpdate).TotalMinutes < GameConfig.inst.FriendProgressRefreshTime
			|| fbFriendList.Count() == 0)
		{

			// With no friends and no cache an empty result is created, so later readers find a
			// list. fbFriendList must not be null here.
			if (fbFriendList.Count() == 0 && serverFriendProgressWithLastPlay == null)
			{
				serverFriendProgressWithLastPlay = new ServerFriendProgressWithLastPlay();
				serverFriendProgressWithLastPlay.friendLatestLevelList = new List<ServerFriendsLatestLevelWithLastPlay>();
				serverFriendProgressWithLastPlay.lastUpdate = DateTime.Now;
			}
			if (successCallback != null)
			{
				successCallback("Friend rank up to date");
			}
			return;
		}

		StartCoroutine(LoadFriendsProgressWithLastPlay(successCallback, failCallback));
	}

	/// <summary>
	/// Sends one batched GET per 100 friends, strictly one at a time, and merges the replies by
	/// level. The field is replaced only after the last batch, so a failed run keeps the old data.
	/// </summary>
	private IEnumerator LoadFriendsProgressWithLastPlay(Action<string> successCallback, Action<string> failCallback)
	{
		bool isRequestDone = false;
		bool isSending = false;

		int requestCount = GetFriendRequestCount();
		int currentCount = 0;

		ServerFriendProgressWithLastPlay resultServerFriendProgressWithLastPlay = new ServerFriendProgressWithLastPlay();

		while(!isRequestDone)
		{
			// Waits in half-second steps until the previous batch's callback clears isSending.
			while (isSending) {
				yield return new WaitForSeconds(0.5f);
			}

			isSending = true;
			// The last callback may have set isRequestDone during the wait; without this check one
			// more batch would be sent.
			if (isRequestDone) {
				break;
			}

			string getFriendScoreUrl = string.Format(BackendURL.FriendProgress, backendHandler.GetUserID());
			getFriendScoreUrl += "?" + GetFriendListGETParams(currentCount) + "&fields=lastPlay";
			backendHandler.MakeBackendRequest(getFriendScoreUrl,
							 (BackendResult result) =>
							 {
								 if (result.Success)
								 {
									 isSending = false;
									 currentCount++;
									 Debug.Log("onBackendGetFriendsProgressWithLastPlay ::" + result.Body);
									 ServerFriendProgressWithLastPlay sfp = JsonReader.Deserialize<ServerFriendProgressWithLastPlay>(result.Body);
									 // The first reply becomes the accumulator while the
									 // accumulator has no list yet.
									 if (resultServerFriendProgressWithLastPlay == null || resultServerFriendProgressWithLastPlay.friendLatestLevelList == null)
									 {
										 resultServerFriendProgressWithLastPlay = sfp;
									 }
									 else
									 {
										 foreach (ServerFriendsLatestLevelWithLastPlay serverLatestLevelWithLastPlay in sfp.friendLatestLevelList)
										 {
											 // A level already in the result gets this batch's
											 // friend ids and last-play times appended. currents
											 // and lastPlay stay parallel arrays because both are
											 // appended in the same order.
											 int index = resultServerFriendProgressWithLastPlay.friendLatestLevelList.FindIndex(f => f.levelID == serverLatestLevelWithLastPlay.levelID);
											 if (index != -1)
											 {
												 List<string> tempCurrents = new List<string>();
												 tempCurrents.AddRange(resultServerFriendProgressWithLastPlay.friendLatestLevelList[index].currents);
												 tempCurrents.AddRange(serverLatestLevelWithLastPlay.currents);
												 resultServerFriendProgressWithLastPlay.friendLatestLevelList[index].currents = tempCurrents.ToArray();

												 List<DateTime> tempLastPlay = new List<DateTime>();												 
												 tempLastPlay.AddRange(resultServerFriendProgressWithLastPlay.friendLatestLevelList[index].lastPlay);
												 tempLastPlay.AddRange(serverLatestLevelWithLastPlay.lastPlay);
												 resultServerFriendProgressWithLastPlay.friendLatestLevelList[index].lastPlay = tempLastPlay.ToArray();
											 }
											 else
											 {
												 resultServerFriendProgressWithLastPlay.friendLatestLevelList.Add(serverLatestLevelWithLastPlay);
											 }
										 }
									 }

									 // Example: 250 friends give 3 batches, and the third success
									 // stores the result and reports.
									 if (currentCount == requestCount)
									 {
										 isRequestDone = true;
										 serverFriendProgressWithLastPlay = resultServerFriendProgressWithLastPlay;
										 if (successCallback != null)
										 {
											 successCallback(string.Empty);
										 }
									 }
								 } else {
									 // Any failed batch ends the loop and reports failure. Later
									 // batches are not sent.
									 isSending = false;
									 isRequestDone = true;
									 if (failCallback != null)
									 {
										 failCallback(string.Empty);
									 }
								 }
							 }, string.Empty, IWWW2_HttpMethod.GET);
		}
	}

	/// <summary>
	/// Uses the same freshness rule as the progress load, with FriendScoreRefreshTime. An empty
	/// friend list always ends here, with an empty list created when none was cached.
	/// </summary>
	public void DoLoadFriendsScore(Action<string> successCallback, Action<string> failCallback, bool isForceLoad = false)
	{
		Debug.Log("ServerUserManager.DoLoadFriendsScore()");
		Debug.Log("Load Friend Score");

		if (IsLoggedIn == false)
		{
			Debug.Log("Not Log in");
			if (failCallback != null)
			{
				failCallback("Not login");
			}
			return;
		}

		if (isForceLoad == false
			&& serverFriendScoreList != null
			&& (DateTime.UtcNow - serverFriendScoreList.lastUpdate).TotalMinutes < GameConfig.inst.FriendScoreRefreshTime
			|| fbFriendList.Count() == 0)
		{
			if (fbFriendList.Count() == 0 && serverFriendScoreList == null)
			{
				serverFriendScoreList = new ServerFriendScoreList();
				serverFriendScoreList.friendScoreList = new List<ServerFriendScore>();
			}

			Debug.Log("Friend rank up to date");
			if(successCallback != null)
			{
				successCallback("Friend rank up to date");
			}
			return;
		}

		StartCoroutine(LoadFriendsScore(successCallback, failCallback));
	}

	/// <summary>
	/// Batches the same way as LoadFriendsProgressWithLastPlay, but merges each level's
	/// friendScores lists instead.
	/// </summary>
	private IEnumerator LoadFriendsScore(Action<string> successCallback, Action<string> failCallback)
	{
		bool isRequestDone = false;
		bool isSending = false;

		int requestCount = GetFriendRequestCount();
		int currentCount = 0;

		ServerFriendScoreList resultServerFriendScoreList = new ServerFriendScoreList();

		while(!isRequestDone)
		{
			while (isSending) {
				yield return new WaitForSeconds(0.5f);
			}

			isSending = true;
			if (isRequestDone) {
				break;
			}

			string getFriendScoreUrl = string.Format(BackendURL.FriendScore, backendHandler.GetUserID());
			getFriendScoreUrl += "?" + GetFriendListGETParams(currentCount);
			backendHandler.MakeBackendRequest(getFriendScoreUrl,
							 (BackendResult result) =>
							 {
								 if (result.Success)
								 {
									 isSending = false;
									 currentCount++;
									 Debug.Log("onBackendGetFriendScore ::" + result.Body);
									 ServerFriendScoreList sfs = JsonReader.Deserialize<ServerFriendScoreList>(result.Body);
									 if (resultServerFriendScoreList == null || resultServerFriendScoreList.friendScoreList == null)
									 {
										 resultServerFriendScoreList = sfs;	   
									 }
									 else
									 {
										 foreach (ServerFriendScore serverFriendScore in sfs.friendScoreList)
										 {
											 int index = resultServerFriendScoreList.friendScoreList.FindIndex(f => f.levelID == serverFriendScore.levelID);
											 if (index != -1)
											 {
												 resultServerFriendScoreList.friendScoreList[index].friendScores.AddRange(serverFriendScore.friendScores);
											 }
											 else
											 {
												 resultServerFriendScoreList.friendScoreList.Add(serverFriendScore);
											 }
										 }
									 }

									 if (currentCount == requestCount)
									 {
										 isRequestDone = true;

										 serverFriendScoreList = resultServerFriendScoreList;
										 if (successCallback != null)
										 {
											 successCallback(string.Empty);
										 }
									 }
								 } else {
									 isSending = false;
									 isRequestDone = true;									 
									 if (failCallback != null)
									 {
										 failCallback(string.Empty);
									 }
								 }
							 }, string.Empty, IWWW2_HttpMethod.GET);
		}
	}

	/// <summary>
	/// Builds the query string for one batch. Example: with 250 friends, index 1 lists entries 100
	/// to 199 as fids=id,id,...; index 2 lists entries 200 to 249. Returns empty when there are no
	/// friends.
	/// </summary>
	private string GetFriendListGETParams(int index)
	{
		if (fbFriendList == null || fbFriendList.Count() == 0)	{
			return string.Empty;
		}

		string fids = string.Empty;
		int startIndex = index * 100;
		for (int i = startIndex; i < fbFriendList.Count() && i < startIndex + 100; i++)
		{
			if (fids != string.Empty) {
				fids += ",";
			}
			fids += fbFriendList[i].Id;
		}
		return "fids=" + fids;
	}

	/// <summary>
	/// Batches of 100, rounded up: 250 friends give 3, 100 give 1 and 0 give 0.
	/// </summary>
	private int GetFriendRequestCount()
	{
		return Convert.ToInt32(Math.Ceiling(fbFriendList.Count() / 100d));
	}

	/// <summary>
	/// Checks the connection first, then replaces serverMessages with the server copy. failCallback
	/// also receives a failed connection check.
	/// </summary>
	public void DoLoadMessages(Action<string> successCallback, Action<string> failCallback)
	{
		if (IsLoggedIn == false)
		{
			if (failCallback != null)
			{
				failCallback("Not login");
			}
			return;
		}

		NetworkChecker.inst.CheckConnection((string param) =>
		{
			string url = string.Format(BackendURL.Messages, backendHandler.GetUserID());
			backendHandler.MakeBackendRequest(url,
							 (BackendResult result) =>
							 {
								 if (result.Success)
								 {
									 Debug.Log("onBackendGetMessages ::" + result.Body);
									 serverMessages = JsonReader.Deserialize<ServerMessages>(result.Body);
									 if (successCallback != null)
									 {
										 successCallback(string.Empty);
									 }
								 }
								 else
								 {
									 RemoveSyncStatus();
									 if (failCallback != null)
									 {
										 failCallback("server");
									 }
								 }

							 }, string.Empty, IWWW2_HttpMethod.GET);
		}, failCallback);
	}

	/// <summary>
	/// Sends every pending request and acknowledgement in one POST. The pending lists are saved,
	/// copied and emptied before sending, so items added meanwhile wait for the next push. On
	/// failure the copies are put back; on success the emptied lists are saved.
	/// </summary>
	public void DoPushRequest(Action<string> successCallback, Action<string> failCallback)
	{
		if (IsLoggedIn == false)
		{
			if (failCallback != null)
			{
				failCallback("Not login");
			}
			return;
		}
		SaveServerRequest();
		List<ServerRequest> requestToSend = serverRequests.requests.ToList();
		List<string> acknowledgeToSend = serverRequests.acknowledgements.ToList();
		ServerRequests sr = new ServerRequests
		{
			requests = requestToSend,
			acknowledgements = acknowledgeToSend
		};

		serverRequests.requests.RemoveAll(m => requestToSend.Contains(m));
		serverRequests.acknowledgements.RemoveAll(m => acknowledgeToSend.Contains(m));
		Debug.Log("Body " + sr.ToJson());

		string url = string.Format(BackendURL.Messages, backendHandler.GetUserID());
		backendHandler.MakeBackendRequest(url,
						 (BackendResult result) =>
						 {
							 Debug.Log("onBackendPushRequest ::" + result.Body);
							 if (result.Success)
							 {
								 SaveServerRequest();
								 if (successCallback != null)
								 {
									 successCallback(string.Empty);
								 }
							 }
							 else
							 {
								 RemoveSyncStatus();
								 if (failCallback != null)
								 {
									 failCallback("server");
								 }
								 serverRequests.requests.AddRange(requestToSend);
								 serverRequests.acknowledgements.AddRange(acknowledgeToSend);
							 }
						 }, sr, IWWW2_HttpMethod.POST);
	}

	/// <summary>
	/// Registers a push id with device type android. Call only while logged in, since
	/// backendHandler exists only then.
	/// </summary>
	public void DoSendRegistrationID(string registationID, Action<string> successCallback, Action<string> failCallback)
	{
		ServerRegistrationID rd = new ServerRegistrationID();
		rd.deviceId = registationID;
		rd.type = "android";
		Debug.Log("Body " + rd.ToJson());

		string url = string.Format(BackendURL.DeviceRegistration, backendHandler.GetUserID());
		backendHandler.MakeBackendRequest(url,
						 (BackendResult result) =>
						 {
							 if (result.Success)
							 {
								 Debug.Log("onBackendSendDevicesRegistration ::" + result.Body);

								 if (successCallback != null)
								 {
									 successCallback(string.Empty);
								 }
							 }
							 else
							 {
								 RemoveSyncStatus();
								 if (failCallback != null)
								 {
									 failCallback("server");
								 }
							 }
						 }, rd, IWWW2_HttpMethod.POST);
	}

	/// <summary>
	/// Logs a sample activity list as JSON and parses a sample progress string. Always returns
	/// true.
	/// </summary>
	public bool JSONExample()
	{
		// ServerActivity Convert Example

		ServerActivity sa = new ServerActivity();
		sa.events = new List<Activity>();
		sa.events.Add(new Activity()
		{
			eventType = ActivityType.unlockLevel,
			attr = new string[] { "1" }
		});
		sa.events.Add(new Activity()
		{
			attr = new string[] { "1", "2500" }
		});


		string jSon = JsonWriter.Serialize(sa);
		Debug.Log(jSon);

		// ServerUserInfo Convert Example

		string jSon_Data = "{\"facebookID\":\"122333444455555\",\"freezeTime\":true,\"moreHeart\":false,\"paintOne\":false,\"levelData\":[{\"levelID\":1, \"score\":2100},{\"levelID\":2, \"score\":3300}, {\"levelID\":3, \"score\":52200}    ]}";
		ServerUserInfo su = JsonReader.Deserialize<ServerUserInfo>(jSon_Data);

		// ServerFriendScore Convert Example

		string jSon_Friend = "{\"friendRankList\":[{\"levelID\":1,\"currents\":[],\"ranks\":[{\"rank\":1,\"facebookID\":\"100000000000001\",\"me\":true,\"score\":4180},{\"rank\":2,\"facebookID\":\"100000000000002\",\"me\":false,\"score\":1640},{\"rank\":3,\"facebookID\":\"100000000000003\",\"me\":false,\"score\":1140},{\"rank\":4,\"facebookID\":\"100000000000004\",\"me\":false,\"score\":360}]}]}";

		return true;
	}

	/// <summary>
	/// Writes five cached objects to their own XML files under SocialData. A null object deletes
	/// its file, so disk mirrors memory.
	/// </summary>
	public void Save()
	{
		if (fbUser != null)
		{
			string data = XML.SerializeObject(fbUser, "FacebookUser");
			XML.CreateUserXML("SocialData/FacebookUser.xml", data);
		}
		else
		{
			XML.DeleteUserXML("SocialData/FacebookUser.xml");
		}

		if (fbFriendList != null)
		{
			string data = XML.SerializeObject(fbFriendList, "FacebookFriendList");
			XML.CreateUserXML("SocialData/FacebookFriendList.xml", data);
		}
		else
		{
			XML.DeleteUserXML("SocialData/FacebookFriendList.xml");
		}

		if (serverFriendProgressWithLastPlay != null)
		{
			string data = XML.SerializeObject(serverFriendProgressWithLastPlay, "ServerFriendProgressWithLastPlay");
			XML.CreateUserXML("SocialData/ServerFriendProgressWithLastPlay.xml", data);
		}
		else
		{
			XML.DeleteUserXML("SocialData/ServerFriendProgressWithLastPlay.xml");
		}

		if (serverFriendScoreList != null)
		{
			string data = XML.SerializeObject(serverFriendScoreList, "ServerFriendScoreList");
			XML.CreateUserXML("SocialData/ServerFriendScoreList.xml", data);
		}
		else
		{
			XML.DeleteUserXML("SocialData/ServerFriendScoreList.xml");
		}

		if (serverMessages != null)
		{
			string data = XML.SerializeObject(serverMessages, "ServerMessages");
			XML.CreateUserXML("SocialData/ServerMessages.xml", data);
		}
		else
		{
			XML.DeleteUserXML("SocialData/ServerMessages.xml");
		}
	}

	/// <summary>
	/// Reads back the files that Save writes. A missing or empty file leaves the current field as
	/// it is instead of clearing it.
	/// </summary>
	public void Load()
	{
		string data = XML.LoadUserXML("SocialData/FacebookUser.xml");
		if (data != string.Empty)
		{
			fbUser = XML.DeserializeObject(data, "FacebookUser") as FacebookUser;
		}

		data = XML.LoadUserXML("SocialData/FacebookFriendList.xml");
		if (data != string.Empty)
		{
			fbFriendList = XML.DeserializeObject(data, "FacebookFriendList") as FacebookFriendList;
		}

		data = XML.LoadUserXML("SocialData/ServerFriendProgressWithLastPlay.xml");
		if (data != string.Empty)
		{
			serverFriendProgressWithLastPlay = XML.DeserializeObject(data, "ServerFriendProgressWithLastPlay") as ServerFriendProgressWithLastPlay;
		}

		data = XML.LoadUserXML("SocialData/ServerFriendScoreList.xml");
		if (data != string.Empty)
		{
			serverFriendScoreList = XML.DeserializeObject(data, "ServerFriendScoreList") as ServerFriendScoreList;
		}

		data = XML.LoadUserXML("SocialData/ServerMessages.xml");
		if (data != string.Empty)
		{
			serverMessages = XML.DeserializeObject(data, "ServerMessages") as ServerMessages;
		}
	}

	/// <summary>
	/// Activities are stored per account: under fbId when given, else fbUser's id, else the cache
	/// name. serverActivityFbId records which account's file the list now matches.
	/// </summary>
	public void SaveServerActivity(string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = "cache";
			}
			else
			{
				fbId = fbUser.Id;
			}
		}

		if (serverActivity != null)
		{
			string data = XML.SerializeObject(serverActivity, "ServerActivity");
			XML.CreateUserXML("SocialData/" + fbId + "_ServerActivity.xml", data);
			serverActivityFbId = fbId;
		}
	}

	/// <summary>
	/// Merges the account's saved activities into the in-memory list, converting older event forms
	/// on the way. The merge is skipped when the list already belongs to that account, so loading
	/// twice does not duplicate events.
	/// </summary>
	public void LoadServerActivity(string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = "cache";
			}
			else
			{
				fbId = fbUser.Id;
			}
		}
		string data = XML.LoadUserXML("SocialData/" + fbId + "_ServerActivity.xml");

		if (serverActivity == null)
		{
			serverActivity = new ServerActivity();
			if (serverActivity.events == null)
			{
				serverActivity.events = new List<Activity>();
			}
		}

		if (data != string.Empty && serverActivityFbId != fbId)
		{
			ServerActivity existingServerActivity = XML.DeserializeObject(data, "ServerActivity") as ServerActivity;
			foreach (Activity activity in existingServerActivity.events)
			{
				// Chapter unlocks whose first attribute is 0 are dropped. Others become
				// addFriendMapPiece or, when the joined attributes contain BUY, three buyMapPiece
				// events carrying only the first attribute. Example: [3, BUY] gives three
				// buyMapPiece [3].
				if (activity.eventType == ActivityType.unlockChapter)
				{
					if (Convert.ToInt32(activity.attr[0]) == 0)
					{
						continue;
					}
					else
					{
						string tempAttr = string.Join(",", activity.attr);
						if (!tempAttr.ToString().Contains("BUY"))
						{
							Activity temp = new Activity
							{
								eventType = ActivityType.addFriendMapPiece,
								attr = activity.attr
							};
							serverActivity.events.Add(temp);
						}
						else
						{
							Activity temp = new Activity
							{
								eventType = ActivityType.buyMapPiece,
								attr = new string[] { activity.attr[0] }
							};
							serverActivity.events.Add(temp);
							serverActivity.events.Add(temp);
							serverActivity.events.Add(temp);
						}
					}
				}
				else if (activity.eventType == ActivityType.unlockLevel)
				{
					// Level ids below 10000 stay unlockLevel, and higher ids except 10001 become
					// unlockGate. finishLevel events are kept only below 10000, and any other type
					// is copied unchanged.
					if (Convert.ToInt32(activity.attr[0]) < 10000)
					{
						serverActivity.events.Add(activity);
					}
					else if (Convert.ToInt32(activity.attr[0]) != 10001)
					{
						Activity temp = new Activity
						{
							eventType = ActivityType.unlockGate,
							attr = activity.attr
						};
						serverActivity.events.Add(temp);
					}
				}
				else if (activity.eventType == ActivityType.finishLevel)
				{
					if (Convert.ToInt32(activity.attr[0]) < 10000)
					{
						serverActivity.events.Add(activity);
					}
				}
				else
				{
					serverActivity.events.Add(activity);
				}
			}
		}
		// Set even when no file was found, so a later load for the same account merges nothing.
		serverActivityFbId = fbId;
	}

	/// <summary>
	/// One file serves all accounts. Nothing is written while serverRequests is null.
	/// </summary>
	public void SaveServerRequest()
	{
		if (serverRequests != null)
		{
			string data = XML.SerializeObject(serverRequests, "ServerRequests");
			XML.CreateUserXML("SocialData/ServerRequests.xml", data);
		}
	}

	/// <summary>
	/// A missing file gives empty lists, so callers can add to them at once.
	/// </summary>
	public void LoadServerRequest()
	{
		string data = XML.LoadUserXML("SocialData/ServerRequests.xml");
		if (data != string.Empty)
		{
			serverRequests = XML.DeserializeObject(data, "ServerRequests") as ServerRequests;
		}
		else
		{
			serverRequests = new ServerRequests();
			serverRequests.requests = new List<ServerRequest>();
			serverRequests.acknowledgements = new List<string>();
		}
	}

	/// <summary>
	/// Loads the sent lists on first use only, so fbId matters only for that first load. Returns
	/// the friend ids already sent a passport for the level, or an empty array.
	/// </summary>
	public string[] GetAlreadySendPassportFriends(int levelId, string fbId = null)
	{
		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		AlreadySentPassportFriendList sentFriendsList = localAlreadySentPassportList.sentList.Find(m => m.levelId == levelId);
		if (sentFriendsList == null || sentFriendsList.sentFriends == null)
		{
			return new string[0];
		}
		return sentFriendsList.sentFriends.ToArray();
	}

	/// <summary>
	/// Appends the ids to the level's entry, creating the entry if missing, then rewrites the whole
	/// file for this account. Repeated ids are appended again, not merged.
	/// </summary>
	public void AddAlreadySentPassportFriend(int levelId, string[] friendsId, string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = string.Empty;
			}
			else
			{
				fbId = fbUser.Id;
			}
		}

		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		AlreadySentPassportFriendList sentFriendsList = localAlreadySentPassportList.sentList.Find(m => m.levelId == levelId);
		if (sentFriendsList == null)
		{
			sentFriendsList = new AlreadySentPassportFriendList
			{
				levelId = levelId,
				sentFriends = new List<string>()
			};
			localAlreadySentPassportList.sentList.Add(sentFriendsList);
		}
		sentFriendsList.sentFriends.AddRange(friendsId);

		string data = XML.SerializeObject(localAlreadySentPassportList, "AlreadySentPassportList");
		XML.CreateUserXML("SocialData/" + fbId + "LocalAlreadySentPassport.xml", data);
	}

	/// <summary>
	/// Returns the live list, so changes by the caller reach the cache that the Add methods save.
	/// </summary>
	public List<AlreadySentHeartList> GetAlreadySendHeartFriends(string fbId = null)
	{
		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		if (localAlreadySentPassportList.sentHeartList != null)
		{
			return localAlreadySentPassportList.sentHeartList;
		}

		return new List<AlreadySentHeartList>();
	}

	/// <summary>
	/// Stamps each friend with the current UTC time, updating an existing entry or adding a new
	/// one, then saves the whole file.
	/// </summary>
	public void AddAlreadySentHeartFriend(string[] friendsId, string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = string.Empty;
			}
			else
			{
				fbId = fbUser.Id;
			}
		}

		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		foreach (string id in friendsId)
		{
			AlreadySentHeartList sentHeartList = localAlreadySentPassportList.sentHeartList.Find(m => m.facebookId == id);
			if (sentHeartList != null)
			{
				sentHeartList.LastSendingTime = DateTime.UtcNow;
			}
			else
			{
				AlreadySentHeartList newSentHeartFriend = new AlreadySentHeartList();
				newSentHeartFriend.facebookId = id;
				newSentHeartFriend.LastSendingTime = DateTime.UtcNow;
				localAlreadySentPassportList.sentHeartList.Add(newSentHeartFriend);
			}
		}

		string data = XML.SerializeObject(localAlreadySentPassportList, "AlreadySentPassportList");
		XML.CreateUserXML("SocialData/" + fbId + "LocalAlreadySentPassport.xml", data);
	}

	/// <summary>
	/// MakeFacebookRequest reads these time stamps to suggest only friends last asked more than 30
	/// minutes ago.
	/// </summary>
	public List<AlreadyRequestHeartList> GetAlreadyRequestHeartFriends(string fbId = null)
	{
		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		if (localAlreadySentPassportList.requestHeartList != null)
		{
			return localAlreadySentPassportList.requestHeartList;
		}

		return new List<AlreadyRequestHeartList>();
	}

	/// <summary>
	/// Same stamping as AddAlreadySentHeartFriend, kept in the separate requestHeartList.
	/// </summary>
	public void AddAlreadyRequestHeartFriend(string[] friendsId, string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = string.Empty;
			}
			else
			{
				fbId = fbUser.Id;
			}
		}

		if (localAlreadySentPassportList == null)
		{
			LoadAlreadySentPassportList(fbId);
		}

		foreach (string id in friendsId)
		{
			AlreadyRequestHeartList requestHeartList = localAlreadySentPassportList.requestHeartList.Find(m => m.facebookId == id);
			if (requestHeartList != null)
			{
				requestHeartList.LastSendingTime = DateTime.UtcNow;
			}
			else
			{
				AlreadyRequestHeartList newHeartFriend = new AlreadyRequestHeartList();
				newHeartFriend.facebookId = id;
				newHeartFriend.LastSendingTime = DateTime.UtcNow;
				localAlreadySentPassportList.requestHeartList.Add(newHeartFriend);
			}
		}

		string data = XML.SerializeObject(localAlreadySentPassportList, "AlreadySentPassportList");
		XML.CreateUserXML("SocialData/" + fbId + "LocalAlreadySentPassport.xml", data);
	}

	/// <summary>
	/// All four lists share one file per account, named from the account id. When the file is
	/// missing every list starts empty.
	/// </summary>
	public void LoadAlreadySentPassportList(string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = string.Empty;
			}
			else
			{
				fbId = fbUser.Id;
			}
		}
		string data = XML.LoadUserXML("SocialData/" + fbId + "LocalAlreadySentPassport.xml");

		if (data != string.Empty)
		{
			Debug.Log("data :" + data);
			localAlreadySentPassportList = XML.DeserializeObject(data, "AlreadySentPassportList") as AlreadySentPassportList;
		}
		else
		{
			Debug.Log("Nodata :");
			localAlreadySentPassportList = new AlreadySentPassportList();
			localAlreadySentPassportList.sentList = new List<AlreadySentPassportFriendList>();
			localAlreadySentPassportList.sentHeartList = new List<AlreadySentHeartList>();
			localAlreadySentPassportList.requestHeartList = new List<AlreadyRequestHeartList>();
			localAlreadySentPassportList.sentGiftList = new List<AlreadySentGiftList>();
		}
	}

	/// <summary>
	/// Empties all four lists and overwrites the account's file.
	/// </summary>
	public void ResetAlreadySentPassportList(string fbId = null)
	{
		if (fbId == null)
		{
			if (fbUser == null)
			{
				fbId = string.Empty;
			}
			else
			{
				fbId = fbUser.Id;
			}
		}

		localAlreadySentPassportList = new AlreadySentPassportList();
		localAlreadySentPassportList.sentList = new List<AlreadySentPassportFriendList>();
		localAlreadySentPassportList.sentHeartList = new List<AlreadySentHeartList>();
		localAlreadySentPassportList.sentGiftList = new List<AlreadySentGiftList>();
		localAlreadySentPassportList.requestHeartList = new List<AlreadyRequestHeartList>();

		string data = XML.SerializeObject(localAlreadySentPassportList, "AlreadySentPassportList");
		XML.CreateUserXML("SocialData/" + fbId + "LocalAlreadySentPassport.xml", data);
	}

	/// <summary>
	/// Maps each friend id to their current level when their last play is older than days. In debug
	/// builds a minutes part of the gap above 10 also qualifies. An id may appear only once across
	/// levels, since Dictionary.Add throws on a repeat.
	/// </summary>
	public Dictionary<string, int> GetFreindsFbidByIdleDays(int days)
	{
		Dictionary<string, int> fbids = new Dictionary<string, int>();
		if (serverFriendProgressWithLastPlay != null)
		{
			serverFriendProgressWithLastPlay.friendLatestLevelList.ForEach(m =>
			{
				for (int i = 0; i < m.lastPlay.Length; i++)
				{
					if(Debug.isDebugBuild && (DateTime.UtcNow - m.lastPlay[i].ToUniversalTime()).Minutes > 10 )
					{
						fbids.Add(m.currents[i], m.levelID);
					}
					else if((DateTime.UtcNow - m.lastPlay[i].ToUniversalTime()).TotalDays > days)
					{
						fbids.Add(m.currents[i], m.levelID);
					}
				}
			});
		}
		return fbids;
	}

	/// <summary>
	/// Finds the level whose currents holds the id and reads the matching lastPlay entry. Earlier
	/// times are raised to a fixed floor, and the day count is rounded to the nearest whole number,
	/// so 2.6 days gives 3. An unknown id or no data gives 0.
	/// </summary>
	public int GetFreindsIdleDays(string id)
	{
		if (serverFriendProgressWithLastPlay != null)
		{
			ServerFriendsLatestLevelWithLastPlay selectedLevel = serverFriendProgressWithLastPlay.friendLatestLevelList.Find(m => m.currents.Contains(id));
			if (selectedLevel == null)
			{
				return 0;
			}
			DateTime selectedDate = selectedLevel.lastPlay[Array.IndexOf(selectedLevel.currents, id)].ToUniversalTime();
			if (selectedDate <= new DateTime(2013, 12, 26))
			{
				selectedDate = new DateTime(2013, 12, 26);
			}

			return Convert.ToInt32((DateTime.UtcNow - selectedDate).TotalDays);
		}
		return 0;
	}

	/// <summary>
	/// OK only replaces an icon already shown and never creates one; asking for the type already
	/// shown does nothing. Otherwise the old icon is destroyed and this type's prefab is placed in
	/// the corner under this object.
	/// </summary>
	private void SetSyncStatus(SyncStatusType sst)
	{

		if (sst == SyncStatusType.OK && currentSyncStatus == null)
		{
			return;
		}
		if (currentSyncStatus != null)
		{
			if (currentSyncStatus.syncStatusType == sst)
			{
				return;
			}
			else
			{
				Destroy(currentSyncStatus.gameObject);
			}
		}
		Transform syncStatus = Instantiate(SyncStatusPrefabs[(int)sst], Vector3.zero, Quaternion.identity) as Transform;
		syncStatus.parent = transform;
		syncStatus.localPosition = leftBotomPosition;
		if (isWeb)
		{
			syncStatus.localScale = new Vector3(Main.APP_SCALE * 0.6f, Main.APP_SCALE * 0.6f, 1);
		}
		else
		{
			syncStatus.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);
		}
		currentSyncStatus = syncStatus.GetComponent<SyncStatus>();
		currentSyncStatus.syncStatusType = sst;
		Debug.Log("ServerUserManager.SetSyncStatus() " + sst);
	}

	public void RemoveSyncStatus()
	{
		if (currentSyncStatus != null)
		{
			currentSyncStatus.Remove();
		}
	}

	/// <summary>
	/// Stamps the receipt with the account's item id before posting it. UserItemId must parse as an
	/// integer.
	/// </summary>
	public void DoSendGoogleReceiptData(GooglePurchaseChecking item, Action<string> successCallback = null, Action<string> failCallback = null)
	{
		string url = BackendURL.GoogleVerify;

		item.userItemId = Convert.ToInt32(accountManager.UserItemId);

		Debug.Log("DoSendGoogleReceiptData " + item.ToJson());

		SendPurchaseReceiptData(url,item,successCallback,failCallback);
	}

	/// <summary>
	/// On failure it passes "duplicate" when the response body contains that word and an empty
	/// string otherwise, so callers can tell a repeated receipt from other errors.
	/// </summary>
	private void SendPurchaseReceiptData(string url, IJsonSerializable body, Action<string> successCallback = null, Action<string> failCallback = null)
	{
		backendHandler.MakeBackendRequest(url,
						(BackendResult result) =>
						{
							Debug.Log("DoSendAppleReceiptData ::" + result.Body);

							if (result.Success)
							{
								if (successCallback != null)
								{
									successCallback(string.Empty);
								}
							}
							else
							{
								if (failCallback != null)
								{
									failCallback(result.Body.Contains("duplicate") ? "duplicate" : string.Empty);
								}
							}
						}, body, IWWW2_HttpMethod.POST);
	}
}
