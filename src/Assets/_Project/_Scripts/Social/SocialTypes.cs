/*
 * Declares the social layer's contracts and plain data. The account manager is initialized with a
 * MonoBehaviour and a social helper and exposes login state and identifiers. The social helper
 * covers login, friend lists, item gifts and asks, invites, requests, feed posts, event logging
 * and profile pictures. An event logger records app activation, purchases, credit spending and
 * level achievements. The remaining structs and enums describe app requests, user profiles,
 * sharing, social services and leaderboard queries. Results of login, session checks, friend
 * queries and requests come back through Action callbacks, not return values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IAccountManager
{
	bool IsLoggedIn { get; }
	string AccountId { get; }
	string AccessToken { get; }
	string SocialName { get; }
	string SocialUserId { get; }
	string UserItemId { get; }
	/// <summary>
	/// The manager receives the social helper it works with; the bool passed to the callback
	/// reports whether initialization succeeded.
	/// </summary>
	void Init(MonoBehaviour engine, ISocialHelper socialHelper, Action<bool> callback);
	void Login(Action<bool, string> callback);
	void Logout();
}

public interface ISocialHelper
{
	bool IsLoggedIn { get; }
	string AccessToken { get; }
	string SocialUserId { get; }
	void Init(Action callback);
	void Login(Action<bool, string> callback);
	void Logout();
	void ValidateSession(Action<bool> callback);
	void GetFriends(Action<bool, FriendDataList> callback);
	void GetInviatableFriends(Action<bool, InvitableFriendList> callback);
	void SendItem(string message, string itemId, string[] to, Action<bool, string, string[]> callback, string title = "");
	void AskItem(string message, string itemId, Action<bool, string, string[]> callback, string title = "");
	void Invite(string message, string[] to, Action<bool, string, string[]> callback, string title);
	/// <summary>
	/// Only message and callback are required; the recipients and excluded ids default to null and
	/// the title and filters default to empty.
	/// </summary>
	void SendRequest(string message, Action<bool, string, string[]> callback, string title = "", string[] to = null, string filters = "", string[] excludesIds = null);
	void DeleteRequest(string requestId);
	void PostActivityFeed(string actionString, Dictionary<string, string> parameters);
	/// <summary>
	/// When no parameters are given, parameters is null and sum is 0.
	/// </summary>
	void LogEvent(string eventName, Dictionary<string, object> parameters = null, float sum = 0);
	/// <summary>
	/// Pictures are either loaded straight onto a Transform or returned as a Texture, found by
	/// social id or by URL.
	/// </summary>
	void LoadProfilePicture(string socialId, Transform target);
	void GetProfilePictureBySocialId(string socialId, Action<Texture> textureCallback);
	void GetProfilePictureByUrl(string url, Action<Texture> textureCallback);
}

public interface IFacebookEventLogger
{
	void Init();
	void ActiveApp();
	void LogPurchase(double usdCost);
	void SpendCredit(string ContentType, string ContentId, double spentValue);
	void AchievedLevel(string levelName);
}

public struct AppRequest
{
	/// <summary>
	/// A default AppRequest has PROMPT_CONFIRMATION_DIRECTED mode (0) and null arrays and strings.
	/// </summary>
	public AppRequest.UserInteractionMode userInteractionMode;
	public string[] userIds;
	public string title;
	public string message;

	public enum UserInteractionMode
	{
		PROMPT_CONFIRMATION_DIRECTED = 0,
		PROMPT_CONFIRMATION_SUGGESTED = 1,
		NO_CONFIRMATION = 2,
	}
}

public struct PersonalUser
{
	public PersonalUserData personalData;
}

public struct PersonalUserData
{
	public string facebookID;
	public string firstName;
	public string lastName;
	public string gender;
	public string locale;
	public string link;
	public string timeZone;
	public string devices;
	public string email;
	public string location;
	/// <summary>
	/// totalFriends is 0 in a default struct, while all the string fields are null.
	/// </summary>
	public int totalFriends;
}

public struct SharingRequest
{
	public SharingType sharingType;
	public string title;
	public string text;
	public string imageURL;
	public string url;
}

public enum SharingType
{
	SHARING_TYPE_STATUS = 0,
	SHARING_TYPE_VIDEO = 1,
	SHARING_TYPE_SCORE = 2,
}

public enum SocialService
{
	/// <summary>
	/// UNKNOWN is 0, so a default SocialService value reads as unknown.
	/// </summary>
	SOCIAL_SERVICE_UNKNOWN = 0,
	SOCIAL_SERVICE_FACEBOOK = 1,
	SOCIAL_SERVICE_SINA_WEIBO = 2,
	SOCIAL_SERVICE_TWITTER = 3,
	SOCIAL_SERVICE_OTHERS = 4,
	SOCIAL_SERVICE_PLATFORM = 5,
}

public struct MilenorLeaderboardQueryParam
{
	public string leaderboardId;
	public string level;
	/// <summary>
	/// Being unsigned, fetchLimit cannot be negative; it is 0 in a default struct.
	/// </summary>
	public uint fetchLimit;
	/// <summary>
	/// A default query uses QueryTop, since that member is 0.
	/// </summary>
	public MilenorLeaderboardQueryParam.QueryWindow queryWindow;

	public enum QueryWindow
	{
		QueryTop = 0,
		QueryNeighbor = 1,
	}
}

namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG = 1,
	}
}
