using UnityEngine;

/// <summary>
/// AchievementMessage is a data object to contain event data.
/// </summary>
public class AchievementMessage
{
	/// <summary>
	/// Gets or sets the type of the event data.
	/// </summary>
	/// <value>
	/// The type of the event data.
	/// </value>
	public AchievementEventDefinition.EventDataType	EventDataType		{get; set;}
	/// <summary>
	/// Gets or sets the value data.
	/// </summary>
	/// <value>
	/// The value data.
	/// </value>
	public string ValueData {get; set;}
	
	/// <summary>
	/// ValueData starts as null and EventDataType as CreateCubes. Set both before the message is
	/// queued.
	/// </summary>
	public AchievementMessage ()
	{
		
	}
}
