using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// NormalAchievement is a achievement that have no condition to ignore duplicate AchievementMessage.
/// EX. Achievement: Create 10 Cubes. without define each cube's type, every CreateCubes message will be counted.
/// </summary>
public class NormalAchievement : AbstractAchievement
{
	public NormalAchievement ()
	{
	}
	/// <summary>
	/// Update the specificate achievement by message data.
	/// </summary>
	/// <param name='messageList'>
	/// Message list to Update.
	/// </param>
	public override void UpdateAchievement(List<AchievementMessage> messageList)
	{
		// Once complete, the achievement ignores further messages.
		if(!IsAchievementComplete)
		{
			foreach(AchievementEventData eventObject in AchievementEventList)
			{
				// The event is copied to a local so the lambda captures this iteration's event.
				AchievementEventData currentEvent = eventObject;
				List<AchievementMessage> eventMessageList = messageList.Where(m => m.EventDataType == currentEvent.EventDataType).ToList<AchievementMessage>();
				foreach(AchievementMessage message in eventMessageList)
				{
					// Each matching message adds one point, because the default argument
					// increments CurrentPoint.
					currentEvent.CheckEventIsMath(message.ValueData);
				}
			}
			int currentCompleteEventCount = AchievementEventList.Where(e=>e.IsEventComplete()).Count();
			if(currentCompleteEventCount == AchievementEventList.Count)
			{
				IsAchievementComplete = true;
			}
		}
	}
}
