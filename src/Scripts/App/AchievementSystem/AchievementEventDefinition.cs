using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// AchievementEventDefinition define what type of achievement we are going to monitoring.
/// </summary>
public class AchievementEventDefinition
{
	/// <summary>
	/// The _event type name.
	/// </summary>
	private static Dictionary<string, EventDataType> _eventTypeName = null;
	/// <summary>
	/// The _is init.
	/// </summary>
	private static bool _isInit = false;
	/// <summary>
	/// Event Type, use for monitor pre-defined type.
	/// </summary>
	public enum EventDataType
	{
		/// <summary>
		/// Member names, lowercased, are the lookup keys, so renaming a member changes the name the
		/// data must use.
		/// </summary>
		CreateCubes,			//Number of cubes
		DestroyCubes,			//Number of destroy cubes
		SliceCubes,				//Number of slice cubes
		Attain3Stars,			//Attain number of 3 stars level
		UnlockLevel,			//Unlock number of level
		SendHeart,				//Send request
		SelectLanguage,			//Play language
	}
	/// <summary>
	/// Init.
	/// </summary>
	public static void Init()
	{
		if(!_isInit)
		{
			_eventTypeName = new Dictionary<string, EventDataType>();
			foreach(EventDataType eventFlag in Enum.GetValues(typeof(EventDataType)))
			{
				// Keys are lowercased with the invariant culture, so lookups ignore case.
				string key = Enum.GetName(typeof(EventDataType), eventFlag).ToLowerInvariant();
				_eventTypeName.Add(key, eventFlag);
			}
			_isInit = true;
		}
	}
	/// <summary>
	/// Gets the event data type by name.
	/// </summary>
	/// <returns>
	/// The event data type by name.
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	public static EventDataType GetEventDataTypeByName(string name)
	{
		// A null name throws here.
		string typeNameKey = name.ToLowerInvariant();
		if(_isInit && _eventTypeName.ContainsKey(typeNameKey))
		{
			return _eventTypeName[typeNameKey];
		}
		// Unknown names, and any lookup made before Init, fall back to CreateCubes. That result
		// cannot be told apart from a real CreateCubes.
		return EventDataType.CreateCubes;
	}
}
