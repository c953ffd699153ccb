using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// GooglePlayServiceManager control all Google Play Achievement related method.
/// </summary>
public class GooglePlayServiceManager
{
	/// <summary>
	/// Google Service ID.
	/// </summary>
	public const string GOOGLE_SERVICE_ID = "YOUR_GOOGLE_PLAY_APP_ID";

	/// <summary>
	/// Message destination of the android launcher.
	/// </summary>
	private const int ANDROID_LAUNCHER = 37;
	/// <summary>
	/// Message destination of the achievement scene.
	/// </summary>
	private const int ACHIEVEMENT_SCENE = 38;
	/// <summary>
	/// Message destination of the menu scene.
	/// </summary>
	private const int MENU_SCENE = 5;

	/// <summary>
	/// The _is init.
	/// </summary>
	private static bool _isInit = false;
	/// <summary>
	/// The _is enable.
	/// </summary>
	private static bool _isEnable;
	/// <summary>
	/// Play service event type.
	/// </summary>
	public enum PlayServiceEventType
	{
		/// <summary>
		/// No handler in this class posts REVEALACHIEVEMENT_SUCCESS. A failed reveal is reported as
		/// SHOWACHIEVEMENT_FAIL instead.
		/// </summary>
		ACHIEVEMENT_UNLOCK_SUCCESS,
		ACHIEVEMENT_UNLOCK_FAIL,
		ACHIEVEMENT_INCREMENT_SUCCESS,
		ACHIEVEMENT_INCREMENT_FAIL,
		REVEALACHIEVEMENT_SUCCESS,
		SHOWACHIEVEMENT_FAIL,
		LOGIN_SUCCESS,
		LOGIN_FAIL,
		SIGN_OUT,
	}
	
	/// <summary>
	/// Gets or sets the output message list.
	/// </summary>
	/// <value>
	/// The output message list.
	/// </value>
	public static List<MessageData> OutputMessageList				{ get; private set; }
	
	/// <summary>
	/// Init GooglePlayServiceManager.
	/// </summary>
	public static void Init()
	{
		// _isInit stays false until a sign-in is confirmed. Calling Init again before then
		// requests authentication again and replaces OutputMessageList, which drops any queued
		// messages.
		if(!_isInit)
		{
			Debug.LogWarning("GooglePlayServiceManager:Init()");
			// Handlers are attached before authenticate() runs so its success or failure callback
			// has a listener.
			EnableEvent();
			PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.Top, 90);
			PlayGameServices.setAchievementToastSettings(GPGToastPlacement.Top, 50);
			PlayGameServices.enableDebugLog(true);
			// Check there is user sign in or not.
			if(!PlayGameServices.isSignedIn())
			{
				Debug.LogWarning("GooglePlayServiceManager:Init() Not Signin Yet");
				// The result arrives later through authenticationSucceededEvent or
				// authenticationFailedEvent, and those set _isInit.
				PlayGameServices.authenticate();
			}
			else
			{
				Debug.LogWarning("GooglePlayServiceManager:Init() Already Signin");
				_isInit = true;
			}
			OutputMessageList = new List<MessageData>();
		}
	}
	/// <summary>
	/// Clears the message data.
	/// </summary>
	public static void ClearMessageData()
	{
		Debug.LogWarning("GooglePlayServiceManager:ClearMessageData()");
		// This drops queued messages for every destination. Use ClearMessageDataFromDestination to
		// clear only one.
		OutputMessageList = new List<MessageData>();
	}
	/// <summary>
	/// Clears the message data from destination.
	/// </summary>
	/// <param name='messageDestination'>
	/// Message destination.
	/// </param>
	public static void ClearMessageDataFromDestination(int messageDestination)
	{
		// The list is null until Init or SignOut has run, so there is nothing to remove yet.
		if(OutputMessageList != null)
		{
			Utils.LogWarning("GooglePlayServiceManager.ClearMessageDataFromDestination() messageDestination: "+messageDestination);
			// The filter returns a separate list. That lets the loop remove from
			// OutputMessageList; removing while iterating that list itself would throw
			// InvalidOperationException.
			List<MessageData> messageList = GetMessageDataListFromDestination(messageDestination);
			foreach(MessageData msg in messageList)
			{
				OutputMessageList.Remove(msg);
			}
		}
	}
	/// <summary>
	/// Sign this user out.
	/// </summary>
	public static void SignOut()
	{
		Debug.LogWarning("GooglePlayServiceManager:SignOut()");
		// SIGN_OUT is posted to the menu scene right away, without waiting for userSignedOutEvent.
		// If that event also fires, the menu receives a second SIGN_OUT.
		PlayGameServices.signOut();
		MessageData signMsg = new MessageData();
		signMsg.From = ANDROID_LAUNCHER;
		signMsg.To = MENU_SCENE;
		signMsg.EventType = (int)PlayServiceEventType.SIGN_OUT;
		List<object> dataList = new List<object>();
		signMsg.Data = dataList;
		// SignOut can be called before Init, so the list is created here when missing.
		if(OutputMessageList == null)
		{
			OutputMessageList = new List<MessageData>();
		}
		OutputMessageList.Add(signMsg);
		// With the flag cleared, UnlockAchievement and IncrementAchievement do nothing, and the
		// next Init authenticates again.
		_isInit = false;
	}
	/// <summary>
	/// Shows the achievement.
	/// </summary>
	public static void ShowAchievement()
	{
		if(_isInit)
		{
			Debug.LogWarning("GooglePlayServiceManager:ShowAchievement()");
			PlayGameServices.showAchievements();
		}
		else
		{
			Debug.LogWarning("GooglePlayServiceManager:ShowAchievement()");
			// A sign-in made outside this class is picked up here and sets the flag. When the user
			// is not signed in, nothing is shown and no sign-in is requested.
			if(PlayGameServices.isSignedIn())
			{
				PlayGameServices.showAchievements();
				_isInit = true;
			}
		}
	}
	/// <summary>
	/// Enables the event.
	/// </summary>
	public static void EnableEvent()
	{
		// The flag keeps each handler subscribed once. A second subscription would run the handler
		// twice per callback and queue duplicate messages.
		if(!_isEnable)
		{
			Debug.LogWarning("GooglePlayServiceManager:EnableEvent()");
			GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
			GPGManager.authenticationFailedEvent += authenticationFailedEvent;
			GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
			GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
			GPGManager.userSignedOutEvent += userSignedOutEvent;
			// Achievement events
			GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
			GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
			GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
			GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
			GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
			GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
			_isEnable = true;
		}
	}
	/// <summary>
	/// Disables the event.
	/// </summary>
	public static void DisableEvent()
	{
		if(_isEnable)
		{
			Debug.LogWarning("GooglePlayServiceManager:DisableEvent()");
			GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
			GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
			GPGManager.licenseCheckFailedEvent -= licenseCheckFailedEvent;
			GPGManager.profileImageLoadedAtPathEvent -= profileImageLoadedAtPathEvent;
			GPGManager.userSignedOutEvent -= userSignedOutEvent;
			// Achievement events
			GPGManager.unlockAchievementFailedEvent -= unlockAchievementFailedEvent;
			GPGManager.unlockAchievementSucceededEvent -= unlockAchievementSucceededEvent;
			GPGManager.incrementAchievementFailedEvent -= incrementAchievementFailedEvent;
			GPGManager.incrementAchievementSucceededEvent -= incrementAchievementSucceededEvent;
			GPGManager.revealAchievementFailedEvent -= revealAchievementFailedEvent;
			GPGManager.revealAchievementSucceededEvent -= revealAchievementSucceededEvent;
			_isEnable = false;
		}
	}
	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public static void UnlockAchievement(string id)
	{
		// Calls made before sign-in are dropped. Completed achievements are sent again on
		// LOGIN_SUCCESS, because IsFinishUpdateToGoogleService stays false until an unlock
		// succeeds.
		if(_isInit)
		{
			Debug.LogWarning("GooglePlayServiceManager:UnlockAchievement Id: "+id);
			PlayGameServices.unlockAchievement(id, true);
		}
	}
	/// <summary>
	/// Increments the achievement.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='step'>
	/// Step.
	/// </param>
	public static void IncrementAchievement(string id, int step)
	{
		if(_isInit)
		{
			Debug.LogWarning("GooglePlayServiceManager:IncrementAchievement Id: "+id+" Step: "+step);
			PlayGameServices.incrementAchievement(id, step);
		}
	}
	/// <summary>
	/// Determines whether this user is Google sign.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is sign in; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsSignIn()
	{
		Debug.LogWarning("GooglePlayServiceManager:IsSignIn()");
		// This getter has a side effect. A sign-in detected while _isInit is false runs Init,
		// which sets _isInit and replaces OutputMessageList.
		if(PlayGameServices.isSignedIn() && !_isInit)
		{
			Init();
		}
		return PlayGameServices.isSignedIn();
	}
	/// <summary>
	/// Gets the message data list from destination.
	/// </summary>
	/// <returns>
	/// The message data list from destination.
	/// </returns>
	/// <param name='messageDestination'>
	/// Message destination.
	/// </param>
	public static List<MessageData> GetMessageDataListFromDestination(int messageDestination)
	{
		if(OutputMessageList != null)
		{
			// The result is a new list, empty when nothing is addressed to the destination. Null
			// is returned only before the message list exists, so callers must check for null.
			return OutputMessageList.Where(m => m.To == messageDestination).ToList<MessageData>();
		}
		return null;
	}
	#region Achievement Event Handler
	/// <summary>
	/// Authentications the succeeded event.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	private static void authenticationSucceededEvent( string param )
	{
		Debug.LogWarning("GooglePlayServiceManager:authenticationSucceededEvent: " + param );
		// Two messages are posted, one for the achievement scene and one for the menu scene. Each
		// has its own Data list, so clearing one destination leaves the other untouched. Data[0]
		// holds param.
		MessageData achievementSceneMsg = new MessageData();
		achievementSceneMsg.From = ANDROID_LAUNCHER;
		achievementSceneMsg.To = ACHIEVEMENT_SCENE;
		achievementSceneMsg.EventType = (int)PlayServiceEventType.LOGIN_SUCCESS;
		List<object> dataList = new List<object>();
		dataList.Add(param);
		achievementSceneMsg.Data = dataList;
		
		OutputMessageList.Add(achievementSceneMsg);
		MessageData signMsg = new MessageData();
		signMsg.From = ANDROID_LAUNCHER;
		signMsg.To = MENU_SCENE;
		signMsg.EventType = (int)PlayServiceEventType.LOGIN_SUCCESS;
		List<object> signMsgDataList = new List<object>();
		signMsgDataList.Add(param);
		signMsg.Data = signMsgDataList;
		// add to message list.
		OutputMessageList.Add(signMsg);
		// Setting the flag here lets UnlockAchievement and IncrementAchievement reach the service
		// from now on.
		_isInit = true;
	}
	/// <summary>
	/// Authentications the failed event.
	/// </summary>
	/// <param name='error'>
	/// Error.
	/// </param>
	private static void authenticationFailedEvent( string error )
	{
		// Only the achievement scene is notified. Data[0] carries the error text, and
		// AchievementManager.Update checks it for "Unknow" to choose which alert to show.
		Debug.LogWarning("GooglePlayServiceManager:authenticationFailedEvent: " + error );
		MessageData achievementSceneMsg = new MessageData();
		achievementSceneMsg.From = ANDROID_LAUNCHER;
		achievementSceneMsg.To = ACHIEVEMENT_SCENE;
		achievementSceneMsg.EventType = (int)PlayServiceEventType.LOGIN_FAIL;
		List<object> dataList = new List<object>();
		dataList.Add(error);
		achievementSceneMsg.Data = dataList;
		OutputMessageList.Add(achievementSceneMsg);
		_isInit = false;
	}
	/// <summary>
	/// Licenses the check failed event.
	/// </summary>
	private static void licenseCheckFailedEvent()
	{
		// The license and profile-image callbacks are only logged and queue no message.
		Debug.LogWarning("GooglePlayServiceManager:licenseCheckFailedEvent" );
	}
	/// <summary>
	/// Profiles the image loaded at path event.
	/// </summary>
	/// <param name='path'>
	/// Path.
	/// </param>
	private static void profileImageLoadedAtPathEvent( string path )
	{
		Debug.LogWarning("GooglePlayServiceManager:profileImageLoadedAtPathEvent: " + path );
	}
	/// <summary>
	/// Users the signed out event.
	/// </summary>
	private static void userSignedOutEvent()
	{
		Debug.LogWarning("GooglePlayServiceManager:userSignedOutEvent" );
		// A sign-out reported by the service reaches the menu scene with an empty Data list, the
		// same as SignOut().
		MessageData signMsg = new MessageData();
		signMsg.From = ANDROID_LAUNCHER;
		signMsg.To = MENU_SCENE;
		signMsg.EventType = (int)PlayServiceEventType.SIGN_OUT;
		List<object> dataList = new List<object>();
		signMsg.Data = dataList;
		OutputMessageList.Add(signMsg);
		_isInit = false;
	}
	/// <summary>
	/// Unlocks the achievement failed event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='error'>
	/// Error.
	/// </param>
	private static void unlockAchievementFailedEvent( string achievementId, string error )
	{
		Debug.LogWarning("GooglePlayServiceManager:unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error );
		// Achievement results that arrive while not initialised, such as after a sign-out, are
		// logged but not queued.
		if(_isInit)
		{
			MessageData msgData = new MessageData();
			msgData.From = ANDROID_LAUNCHER;
			msgData.To = ACHIEVEMENT_SCENE;
			msgData.EventType = (int)PlayServiceEventType.ACHIEVEMENT_UNLOCK_FAIL;
			List<object> dataList = new List<object>();
			// Data layout is [achievementId, error]. The increment and reveal failure handlers use
			// the same layout.
			dataList.Add(achievementId);
			dataList.Add(error);
			msgData.Data = dataList;
			OutputMessageList.Add(msgData);
		}
	}
	/// <summary>
	/// Unlocks the achievement succeeded event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='newlyUnlocked'>
	/// If set to <c>true</c> newly unlocked.
	/// </param>
	private static void unlockAchievementSucceededEvent( string achievementId, bool newlyUnlocked )
	{
		Debug.LogWarning("GooglePlayServiceManager:unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked );
		if(_isInit)
		{
			MessageData msgData = new MessageData();
			msgData.From = ANDROID_LAUNCHER;
			msgData.To = ACHIEVEMENT_SCENE;
			msgData.EventType = (int)PlayServiceEventType.ACHIEVEMENT_UNLOCK_SUCCESS;
			List<object> dataList = new List<object>();
			dataList.Add(achievementId);
			// Data layout is [achievementId, newlyUnlocked]. AchievementManager.Update reads
			// Data[0] as the achievement id.
			dataList.Add(newlyUnlocked);
			msgData.Data = dataList;
			OutputMessageList.Add(msgData);
		}
	}
	/// <summary>
	/// Increments the achievement failed event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='error'>
	/// Error.
	/// </param>
	private static void incrementAchievementFailedEvent( string achievementId, string error )
	{
		Debug.LogWarning("GooglePlayServiceManager:incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error );
		if(_isInit)
		{
			MessageData msgData = new MessageData();
			msgData.From = ANDROID_LAUNCHER;
			msgData.To = ACHIEVEMENT_SCENE;
			msgData.EventType = (int)PlayServiceEventType.ACHIEVEMENT_INCREMENT_FAIL;
			List<object> dataList = new List<object>();
			dataList.Add(achievementId);
			dataList.Add(error);
			msgData.Data = dataList;
			OutputMessageList.Add(msgData);
		}
	}
	/// <summary>
	/// Increments the achievement succeeded event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='newlyUnlocked'>
	/// If set to <c>true</c> newly unlocked.
	/// </param>
	private static void incrementAchievementSucceededEvent( string achievementId, bool newlyUnlocked )
	{
		Debug.LogWarning("GooglePlayServiceManager:incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked );
		if(_isInit)
		{
			MessageData msgData = new MessageData();
			msgData.From = ANDROID_LAUNCHER;
			msgData.To = ACHIEVEMENT_SCENE;
			msgData.EventType = (int)PlayServiceEventType.ACHIEVEMENT_INCREMENT_SUCCESS;
			List<object> dataList = new List<object>();
			dataList.Add(achievementId);
			dataList.Add(newlyUnlocked);
			msgData.Data = dataList;
			OutputMessageList.Add(msgData);
		}
	}
	/// <summary>
	/// Reveals the achievement failed event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='error'>
	/// Error.
	/// </param>
	private static void revealAchievementFailedEvent( string achievementId, string error )
	{
		Debug.LogWarning("GooglePlayServiceManager:revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error );
		if(_isInit)
		{
			MessageData msgData = new MessageData();
			msgData.From = ANDROID_LAUNCHER;
			msgData.To = ACHIEVEMENT_SCENE;
			// Reveal failures are reported under SHOWACHIEVEMENT_FAIL.
			msgData.EventType = (int)PlayServiceEventType.SHOWACHIEVEMENT_FAIL;
			List<object> dataList = new List<object>();
			dataList.Add(achievementId);
			dataList.Add(error);
			msgData.Data = dataList;
			OutputMessageList.Add(msgData);
		}
	}
	/// <summary>
	/// Reveals the achievement succeeded event.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	private static void revealAchievementSucceededEvent( string achievementId )
	{
		// Reveal success is only logged; no message is queued.
		Debug.LogWarning("GooglePlayServiceManager:revealAchievementSucceededEvent: " + achievementId );
	}
	#endregion Achievement Event Handler
}
