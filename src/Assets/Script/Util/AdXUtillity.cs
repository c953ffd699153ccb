using UnityEngine;

/// <summary>
/// AdX install and conversion tracking: the game's events (sign-up, tutorial passed, levels,
/// invites, in-app sales) are logged here.
/// </summary>
public static class AdXUtillity
{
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
		Debug.Log("AdXUtillity.logEvent " + entry);
	}
}
