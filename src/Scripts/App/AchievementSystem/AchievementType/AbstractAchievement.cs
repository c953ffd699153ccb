using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// AbstractAchievement is for base inherited object.
/// </summary>
public abstract class AbstractAchievement : IAchievementType
{
	public AbstractAchievement()
	{
		IsAchievementComplete = false;
		IsFinishUpdateToGoogleService = false;
		AchievementEventList = new List<AchievementEventData>();
	}
	
	#region Property
	/// <summary>
	/// Id of this achievement.
	/// </summary>
	public string Id 									{ get; set; }
	/// <summary>
	/// Gets or sets the type of the achievement.
	/// </summary>
	/// <value>
	/// The type of the achievement.
	/// </value>
	public string AchievementType						{ get; set; }  
	/// <summary>
	/// Gets or sets the name of the achievement.
	/// </summary>
	/// <value>
	/// The name of the achievement.
	/// </value>
	public string AchievementName						{ get; set; }
	/// <summary>
	/// Gets or sets the description.
	/// </summary>
	/// <value>
	/// The description.
	/// </value>
	public string Description							{ get; set; }
	/// <summary>
	/// Gets or sets the list of achievement event.
	/// </summary>
	/// <value>
	/// The achievement event list.
	/// </value>
	public List<AchievementEventData> AchievementEventList {get; set;}
	/// <summary>
	/// if this is true is that mean all event are checked.
	/// </summary>
	public bool IsAchievementComplete					{get; protected set;}
	/// <summary>
	/// if this is true is that mean this achievement status is updated to Google Service already.
	/// </summary>
	public bool IsFinishUpdateToGoogleService			{get; set;}
	#endregion Property
	
	#region Method
	/// <summary>
	/// Update current achievement status.
	/// </summary>
	public void UpdateAchievementStatus()
	{
		// Within this class, completion is only ever set to true. Resetting progress below the
		// goal does not clear it. An empty event list counts as complete.
		int currentCompleteEventCount = AchievementEventList.Where(e=>e.IsEventComplete()).Count();
		if(currentCompleteEventCount == AchievementEventList.Count)
		{
			IsAchievementComplete = true;
		}
	}
	/// <summary>
	/// Add points to the matching achievement events.
	/// </summary>
	/// <param name='eventDataType'>
	/// Event data type.
	/// </param>
	public void SetAdditiveCurrentPointForAchievementEvent(AchievementEventDefinition.EventDataType eventDataType, int newPoint, string dataValue)
	{
		foreach(AchievementEventData eventData in AchievementEventList)
		{
			// CheckEventIsMath is tested last because it may add dataValue to IgnoreValue.
			// Evaluating it last keeps values from being recorded for events of another type or
			// events already complete.
			if(eventData.EventDataType == eventDataType
			   && !eventData.IsEventComplete()
			   && eventData.CheckEventIsMath(dataValue, false))
			{
				// Points are not clamped. With goal 10 and current 8, adding 5 gives 13.
				eventData.CurrentPoint += newPoint;
			}
		}
		UpdateAchievementStatus();
	}
	/// <summary>
	/// reset achievement event by event data type.
	/// </summary>
	/// <param name='eventDataType'>
	/// Event data type.
	/// </param>
	public void ResetAchievementProgressForByAchievementEvent(AchievementEventDefinition.EventDataType eventDataType)
	{
		foreach(AchievementEventData eventData in AchievementEventList)
		{
			if(eventData.EventDataType == eventDataType)
			{
				// Clearing IgnoreValue lets values that were already counted match again.
				eventData.CurrentPoint = 0;
				eventData.ClearIgnoreValue();
			}
		}
		UpdateAchievementStatus();
	}
	/// <summary>
	/// Update the specificate achievement by message data.
	/// </summary>
	/// <param name='messageList'>
	/// Message list to Update.
	/// </param>
	public abstract void UpdateAchievement(List<AchievementMessage> messageList);
	#endregion Method
}
