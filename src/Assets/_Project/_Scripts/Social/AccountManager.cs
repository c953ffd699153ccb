using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// The player's account: signs in through the social helper (Facebook), then logs in to the
/// game's backend (BackendURL.LoginUrl) with the Facebook token, and keeps the backend's
/// user id, user item id and access token that BackendHandler sends with each call.
/// </summary>
public class AccountManager : IAccountManager
{
	private MonoBehaviour engine;
	private ISocialHelper socialHelper;
	// a player who has not logged in keeps the data under this account
	public const string GuestId = "guest";

	private string accountId = GuestId;
	private string userItemId = null;
	private string accessToken = null;

	public FacebookUser FBUserData { get; private set; }

	public bool IsLoggedIn
	{
		get { return socialHelper != null && socialHelper.IsLoggedIn && !string.IsNullOrEmpty(accessToken); }
	}

	public string AccountId { get { return accountId; } }
	public string AccessToken { get { return accessToken; } }
	public string UserItemId { get { return userItemId; } }
	public string SocialName { get { return FBUserData != null ? FBUserData.Name : string.Empty; } }
	public string SocialUserId { get { return socialHelper != null && socialHelper.IsLoggedIn ? socialHelper.SocialUserId : string.Empty; } }

	public void Init(MonoBehaviour engine, ISocialHelper socialHelper, Action<bool> callback)
	{
		this.engine = engine;
		this.socialHelper = socialHelper;
		socialHelper.Init(delegate
		{
			// a Facebook session kept from the last run: log in to the backend again
			if (socialHelper.IsLoggedIn)
			{
				loginBackend(delegate(bool success, string message) { callback(success); });
			}
			else
			{
				callback(true);
			}
		});
	}

	public void Login(Action<bool, string> callback)
	{
		socialHelper.Login(delegate(bool success, string message)
		{
			if (success && socialHelper.IsLoggedIn)
			{
				loginBackend(callback);
			}
			else
			{
				callback(false, message);
			}
		});
	}

	public void Logout()
	{
		socialHelper.Logout();
		accountId = GuestId;
		userItemId = null;
		accessToken = null;
		FBUserData = null;
	}

	private void loginBackend(Action<bool, string> callback)
	{
		Dictionary<string, string> body = new Dictionary<string, string>();
		body.Add("facebookID", socialHelper.SocialUserId);
		body.Add("facebookAccessToken", socialHelper.AccessToken);

		BackendHandler loginHandler = new BackendHandler();
		loginHandler.Init(engine);
		loginHandler.MakeBackendRequest(BackendURL.LoginUrl, delegate(BackendResult result)
		{
			ServerLoginData data = null;
			if (result.Success)
			{
				data = JsonReader.Deserialize<ServerLoginData>(result.Body);
			}
			if (data == null || string.IsNullOrEmpty(data.accessToken))
			{
				Debug.Log("AccountManager: backend login failed " + result.Body);
				accessToken = null;
				callback(false, "Backend login failed: server error");
				return;
			}

			accountId = data.userId;
			userItemId = data.userItemId;
			accessToken = data.accessToken;
			FBUserData = new FacebookUser() { Id = socialHelper.SocialUserId, Name = data.name, FirstName = data.firstName };
			Debug.Log("AccountManager: logged in as " + accountId);
			callback(true, "Login was successful!");
		}, JsonWriter.Serialize(body), IWWW2_HttpMethod.POST);
	}
}

/// <summary>The backend's reply to the Facebook login.</summary>
public class ServerLoginData
{
	public string userId;
	public string userItemId;
	public string accessToken;
	public string name;
	public string firstName;
}
