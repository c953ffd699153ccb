using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One condition of an achievement. It is complete once CurrentPoint reaches GoalPoint. EventValue
/// lists the accepted values and IgnoreValue lists values already counted.
/// </summary>
public class AchievementEventData
{
	/// <summary>
	/// The _original ignore string.
	/// </summary>
	private string _originalIgnoreString;
	/// <summary>
	/// Initializes a new instance of the <see cref="AchievementEventData"/> class.
	/// </summary>
	public AchievementEventData()
	{
		EventValue = new List<string>();
		IgnoreValue = new List<string>();
		EventDataType = AchievementEventDefinition.EventDataType.CreateCubes;
		IsSaveToGoogle = false;
		IsRejectDuplicateData = false;
		_originalIgnoreString = string.Empty;
	}
	/// <summary>
	/// Gets or sets the Id.
	/// </summary>
	/// <value>
	/// The identifier.
	/// </value>
	public int Id 										{get; set;}
	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>
	/// The name.
	/// </value>
	public string Name 									{get; set;}
	/// <summary>
	/// Gets or sets the type of the event data.
	/// </summary>
	/// <value>
	/// The type of the event data.
	/// </value>
	public AchievementEventDefinition.EventDataType EventDataType 	{get; set;}
	/// <summary>
	/// Gets the event value.
	/// </summary>
	/// <value>
	/// The event value.
	/// </value>
	public List<string> EventValue						{get; private set;}
	/// <summary>
	/// Gets the ignore value.
	/// </summary>
	/// <value>
	/// The ignore value.
	/// </value>
	public List<string> IgnoreValue						{get; private set;}
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="AchievementEventData"/> is reject duplicate datas.
	/// </summary>
	/// <value>
	/// <c>true</c> if is reject duplicate data; otherwise, <c>false</c>.
	/// </value>
	public bool IsRejectDuplicateData					{get; set;}
	/// <summary>
	/// Gets or sets the goal point.
	/// </summary>
	/// <value>
	/// The goal point.
	/// </value>
	public int GoalPoint								{get; set;}
	/// <summary>
	/// Gets or sets the current point.
	/// </summary>
	/// <value>
	/// The current point.
	/// </value>
	public	int CurrentPoint							{get; set;}
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="AchievementEventData"/> is save to google service.
	/// </summary>
	/// <value>
	/// <c>true</c> if is save to google; otherwise, <c>false</c>.
	/// </value>
	public bool IsSaveToGoogle							{get; set;}
	/// <summary>
	/// Sets the value of the event.
	/// </summary>
	/// <param name='rawData'>
	/// Raw data.
	/// </param>
	public void SetEventValue(string rawData)
	{
		// Values are lowercased and split on '|': "Red|Blue" becomes ["red", "blue"]. Split always
		// returns at least one entry.
		string valueString = rawData.ToLowerInvariant();
		EventValue = valueString.Split('|').ToList();
	}
	
	/// <summary>
	/// Sets the ignore value.
	/// </summary>
	/// <param name='rawData'>
	/// Raw data.
	/// </param>
	public void SetIgnoreValue(string rawData)
	{
		string valueString = rawData.ToLowerInvariant();
		IgnoreValue = valueString.Split('|').ToList();
	}
	/// <summary>
	/// This is use for reset achievement step.
	/// </summary>
	/// <param name='originalStr'>
	/// Original string.
	/// </param>
	public void SetOriginalIgnoreString(string originalStr)
	{
		_originalIgnoreString = originalStr;
	}
	/// <summary>
	/// Clears the ignore value.
	/// </summary>
	public void ClearIgnoreValue()
	{
		IgnoreValue = new List<string>();
	}
	/// <summary>
	/// Gets the ignore value string.
	/// </summary>
	/// <returns>
	/// The ignore value string.
	/// </returns>
	public string GetIgnoreValueString()
	{
		string result = string.Empty;
		// This joins the values with '|', the reverse of SetIgnoreValue: ["a", "b"] becomes "a|b".
		for(int i = 0; i < IgnoreValue.Count; i++)
		{
			if(i!= IgnoreValue.Count-1)
			{
				result += IgnoreValue[i]+"|";
			}
			else
			{
				result += IgnoreValue[i];
			}
		}
		return result;
	}
	/// <summary>
	/// Determines whether [is event math] [the specified itemName].
	/// </summary>
	/// <returns>
	/// <c>true</c> if [is event math] [the specified itemName]; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='itemName'>
	/// Item name.
	/// </param>
	/// <param name='isAutoIncreaseCurrentPoint'>
	/// Is auto increase current point.
	/// </param>
	public bool CheckEventIsMath(string itemName, bool isAutoIncreaseCurrentPoint = true)
	{
		// An empty EventValue means any value not yet ignored matches. That only holds while
		// SetEventValue has never been called.
		if(EventValue.Count == 0 
			&& !IgnoreValue.Contains(itemName.ToLowerInvariant()))
		{
			// Each match adds exactly one point. With IsRejectDuplicateData, the value is recorded
			// so it matches only once until ClearIgnoreValue runs.
			if(isAutoIncreaseCurrentPoint){CurrentPoint++;}
			if(IsRejectDuplicateData){IgnoreValue.Add(itemName.ToLowerInvariant());}
			return true;
		}
		else
		{
			foreach(string event_value in EventValue)
			{
				// Both sides are lowercased, so matching ignores case. A null itemName throws.
				if(itemName.ToLowerInvariant() == event_value
					&& !IgnoreValue.Contains(itemName.ToLowerInvariant()))
				{
					if(isAutoIncreaseCurrentPoint){CurrentPoint++;}
					if(IsRejectDuplicateData){IgnoreValue.Add(itemName.ToLowerInvariant());}
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// if this is true means current achievement event is complete.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if event complete was ised, <c>false</c> otherwise.
	/// </returns>
	public bool IsEventComplete()
	{
		// A GoalPoint of zero or less counts as complete immediately.
		return CurrentPoint >= GoalPoint;
	}
}
