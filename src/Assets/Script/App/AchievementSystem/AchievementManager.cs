using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

/// <summary>
/// AchievementManager Controls all achievement stuffs.
/// </summary>
public class AchievementManager
{
	/// <summary>
	/// Message destination of the achievement scene.
	/// </summary>
	private const int ACHIEVEMENT_SCENE = 38;
	/// <summary>
	/// if this is true is not allow re-initialize again.
	/// </summary>
	private static bool _isInit = false;
	/// <summary>
	/// The achievement xml data.
	/// </summary>
	private static XmlDocument _achievementXmlData;
	
	/// <summary>
	/// Gets or sets the achievement list.
	/// </summary>
	/// <value>
	/// The achievement list.
	/// </value>
	public static List<AbstractAchievement>	AchievementList				{get; private set;}
	/// <summary>
	/// Gets or sets the achievement message list.
	/// </summary>
	/// <value>
	/// The achievement message list.
	/// </value>
	public static List<AchievementMessage>	AchievementMessageList		{get; private set;}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AchievementManager"/> class.
	/// </summary>
	public AchievementManager ()
	{
		// The lists are static, so constructing an instance discards loaded achievements and
		// pending messages for every caller.
		AchievementList = new List<AbstractAchievement>();
		AchievementMessageList = new List<AchievementMessage>();
	}
	
	/// <summary>
	/// Init Achievement Manager
	/// </summary>
	public static void Init()
	{
		if(!_isInit)
		{
			// GetEventDataTypeByName returns CreateCubes for every name until this runs, so it
			// runs before anything is loaded.
			AchievementEventDefinition.Init();
			
			AchievementList = new List<AbstractAchievement>();
			AchievementMessageList = new List<AchievementMessage>();
			
			_achievementXmlData = XML.LoadAppBundleXmlDocument("AchievementData.xml");
			
			// Definitions come from the bundled XML first. Saved progress is then applied onto
			// that same list.
			AchievementList = AchievementConversion.LoadAchievementFromApp(_achievementXmlData);	
			AchievementList = AchievementConversion.LoadAchievementStatusData(AchievementList);
			EtceteraAndroid.initTTS();
			_isInit = true;
		}
	}
	/// <summary>
	/// Sends the event data message.
	/// </summary>
	/// <param name='eventDataType'>
	/// Event data type.
	/// </param>
	/// <param name='dataValue'>
	/// Data value.
	/// </param>
	public static void SendEventMessage(AchievementEventDefinition.EventDataType eventDataType, string dataValue)
	{
		// Messages sent before Init are dropped.
		if(_isInit)
		{
			Utils.LogWarning("AchievementManager:Send Message Event: "+eventDataType+" Data : "+dataValue);
			AchievementMessage newMessage = new AchievementMessage();
			newMessage.EventDataType = eventDataType;
			newMessage.ValueData = dataValue;
			AchievementMessageList.Add(newMessage);
		}
	}
	/// <summary>
	/// Synchronize the achievement status with current save data.
	/// </summary>
	/// <param name='eventDataType'>
	/// Event data type.
	/// </param>
	/// <param name='newPoint'>
	/// New point.
	/// </param>
	/// <param name='dataValue'>
	/// Data value.
	/// </param>
	public static void SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType eventDataType, int newPoint, string dataValue)
	{
		if(_isInit)
		{
			foreach(AbstractAchievement achievement in AchievementList)
			{
				// newPoint is added only to events of this type that are still incomplete and
				// whose value matches dataValue.
				achievement.SetAdditiveCurrentPointForAchievementEvent(eventDataType, newPoint, dataValue);			
			}
		}
	}
	/// <summary>
	/// Clears the achievement progress before synchronize with save data.
	/// </summary>
	/// <param name='eventDataType'>
	/// Event data type.
	/// </param>
	public static void ClearAchievementProgressBeforeSyncWithSaveData(AchievementEventDefinition.EventDataType eventDataType)
	{
		// This must run before SyncAchievementStatusWithCurrentSaveData for the same type. The
		// sync adds points, so syncing without a reset counts saved progress twice.
		if(_isInit)
		{
			foreach(AbstractAchievement achievement in AchievementList)
			{
				achievement.ResetAchievementProgressForByAchievementEvent(eventDataType);
			}
		}
	}
	/// <summary>
	/// Clears the message before start check.
	/// </summary>
	public static void ClearMessage()
	{
		AchievementMessageList = new List<AchievementMessage>();
	}
	/// <summary>
	/// Saves the achievement status and google-play-services's achievement.
	/// </summary>
	public static void SaveAchievementStatus()
	{
		// Order matters here: apply queued messages, report new completions, persist, then clear.
		// Clearing last means each message is counted exactly once.
		if(!_isInit)
			return;
		foreach(AbstractAchievement achievement in AchievementList)
		{
			// Update progression status.
			achievement.UpdateAchievement(AchievementMessageList);
			if(achievement.IsAchievementComplete && !achievement.IsFinishUpdateToGoogleService)
			{
				// The unlock result is asynchronous. IsFinishUpdateToGoogleService is set only
				// when Update handles ACHIEVEMENT_UNLOCK_SUCCESS, so incomplete reports are
				// retried on later saves.
				UpdateAchievementToGooglePlay(achievement.Id);
			}
		}
		// Save achievement status data to GameData.
		AchievementConversion.SaveAchievementStatusData(AchievementList);
		ClearMessage();
	}
	/// <summary>
	/// Saves the achievement status data to save data xml.
	/// </summary>
	public static void SaveAchievementListStatusToXml()
	{
		if(_isInit)
		{
			Debug.LogWarning("AchievementManager:SaveAchievementListStatusToXml()");
			AchievementConversion.SaveAchievementStatusData(AchievementList);
		}
	}
	/// <summary>
	/// Reset achievement status from XML. This is method is use for debug purpose only.
	/// </summary>
	public static void ResetAchievementStatusForDebug()
	{
		if(_isInit)
		{
			Debug.LogWarning("AchievementManager:ResetAchievementStatusForDebug()");
			foreach(AbstractAchievement achievement in AchievementList)
			{
				achievement.IsFinishUpdateToGoogleService = false;
				foreach(AchievementEventData eventData in achievement.AchievementEventList)
				{
					// A goal of 1 resets to 0. Otherwise progress is set to 99% of the goal,
					// capped at 100 below it. Goal 50 gives 49, goal 20000 gives 19800 and then
					// 19900 after the cap. Attain3Stars and UnlockLevel are set to one below the
					// goal.
					if(eventData.GoalPoint == 1)
					{
						eventData.CurrentPoint = 0;
					}
					else
					{
						eventData.CurrentPoint = (int)(eventData.GoalPoint*0.99);
						if(eventData.EventDataType == AchievementEventDefinition.EventDataType.Attain3Stars
						 	|| eventData.EventDataType == AchievementEventDefinition.EventDataType.UnlockLevel)
						{
							eventData.CurrentPoint = eventData.GoalPoint - 1;
						}
						if(eventData.GoalPoint - eventData.CurrentPoint >= 100)
						{
							eventData.CurrentPoint = eventData.GoalPoint -100;
						}
						eventData.SetIgnoreValue(string.Empty);
					}
				}
			}
			SaveAchievementListStatusToXml();
		}
	}
	/// <summary>
	/// Sets the achievement status for google(IsFinishUpdateToGoogleService).
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	/// <param name='newStatus'>
	/// New status.
	/// </param>
	public static void SetAchievementGoogleStatus(string achievementId, bool newStatus)
	{
		if(_isInit)
		{
			Debug.LogWarning("AchievementManager:SetAchievementGoogleStatus() AchievementId: "+achievementId+" NewStatus :"+newStatus);
			// An unknown id is ignored and nothing is saved.
			AbstractAchievement achievement = AchievementList.FirstOrDefault( a=> a.Id == achievementId);
			if(achievement != null)
			{
				achievement.IsFinishUpdateToGoogleService = newStatus;
				SaveAchievementListStatusToXml();
			}
		}
	}
	/// <summary>
	/// Checks the and update complete achievement to google achievement.
	/// </summary>
	public static void CheckAndUpdateCompleteAchievementToGoogleAchievement()
	{
		if(_isInit)
		{
			Debug.LogWarning("AchievementManager:CheckAndUpdateCompleteAchievementToGoogleAchievement()");
			foreach(AbstractAchievement achievement in AchievementList)
			{
				if(achievement.IsAchievementComplete && !achievement.IsFinishUpdateToGoogleService)
				{
					UpdateAchievementToGooglePlay(achievement.Id);
				}
			}
		}
	}
	/// <summary>
	/// Updates the achievement to google play service.
	/// </summary>
	/// <param name='achievementId'>
	/// Achievement identifier.
	/// </param>
	public static void UpdateAchievementToGooglePlay(string achievementId)
	{
		Debug.LogWarning("AchievementManager:UpdateAchievementToGooglePlay() AchievementId: "+achievementId);
		GooglePlayServiceManager.UnlockAchievement(achievementId);
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	public static void Update()
	{
		if(_isInit)
		{
			// Messages are polled from the Google Play queue. Every message for this scene is
			// handled, then all of them are removed together.
			List<MessageData> messageList = GooglePlayServiceManager.GetMessageDataListFromDestination(ACHIEVEMENT_SCENE);
			if(messageList != null && messageList.Count > 0)
			{
				Utils.LogWarning("AchievementManager.CheckSceneStateMessage() MSG.Count: "+messageList.Count);
				foreach(MessageData msg in messageList)
				{
					if(msg.EventType == (int)GooglePlayServiceManager.PlayServiceEventType.LOGIN_SUCCESS) 
					{
						Utils.LogWarning("AchievementManager.CheckSceneStateMessage() msg.EventType: PlayServiceEventType.LOGIN_SUCCESS");
						CheckAndUpdateCompleteAchievementToGoogleAchievement();
					}
					else if(msg.EventType == (int)GooglePlayServiceManager.PlayServiceEventType.ACHIEVEMENT_UNLOCK_SUCCESS) 
					{
						Utils.LogWarning("AchievementManager.CheckSceneStateMessage() msg.EventType: PlayServiceEventType.ACHIEVEMENT_UNLOCK_SUCCESS");
						// For unlock success, Data[0] is the achievement id.
						string id = msg.Data[0].ToString();
						SetAchievementGoogleStatus(id, true);					
					}
					else if(msg.EventType == (int)GooglePlayServiceManager.PlayServiceEventType.LOGIN_FAIL) 
					{
						Utils.LogWarning("AchievementManager.CheckSceneStateMessage() msg.EventType: PlayServiceEventType.LOGIN_FAIL");
						// Error text containing "Unknow" shows the authentication alert. Any other
						// failure text shows the no-connection alert.
						if(msg.Data[0].ToString().Contains("Unknow"))
						{
							EtceteraAndroid.showAlert(Localization.res.GoogleAuthenticateFailedText, Localization.res.GoogleAuthenticateFailedDetailText, Localization.res.OK);
						}
						else
						{
							EtceteraAndroid.showAlert(Localization.res.NoConnectText, Localization.res.NoConnectDetailText, Localization.res.OK);
						}	
					}
				}
				// messageList is a copy, so the queue is cleared only after the loop has finished.
				GooglePlayServiceManager.ClearMessageDataFromDestination( ACHIEVEMENT_SCENE );
			}
		}
	}
}
