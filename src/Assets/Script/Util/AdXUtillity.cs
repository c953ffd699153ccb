using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AdX install and conversion tracking: the game's events (sign-up, tutorial passed, levels,
/// invites, in-app sales) are logged here and kept in EventLog.
/// </summary>
public static class AdXUtillity
{
	public static List<string> EventLog = new List<string>();

	public static void logEvent(string eventName)
	{
		logEvent(eventName, string.Empty, string.Empty);
	}

	public static void logEventBuyInApp(string eventName, string amount, string currency)
	{
		logEvent(eventName, amount, currency);
	}

	private static void logEvent(string eventName, string data, string currency)
	{
		string entry = string.IsNullOrEmpty(data) ? eventName : eventName + ":" + data + ":" + currency;
		EventLog.Add(entry);
		Debug.Log("AdXUtillity.logEvent " + entry);
	}
}
