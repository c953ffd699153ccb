using System.Collections.Generic;
using UnityEngine;

// A plain stand-in of the device's local notifications (the Android notification plug-in is not here):
// it keeps the time set for each notification and logs what would be scheduled; nothing is shown on a device.

/// <summary>
/// The notifications that the welcome popup schedules, by the names it uses (the same numbers as LocalNotificationUtility.LocalNotificationType).
/// </summary>
public enum LocalNotification
{
	eFullTicket = (int)LocalNotificationUtility.LocalNotificationType.RegainTicket,
	eFreeScratchCardIsAvailable = (int)LocalNotificationUtility.LocalNotificationType.RegainRewards,
}

public static class LocalNotificationUtility
{
	public enum LocalNotificationType
	{
		RegainTicket = 0,
		RegainRewards = 1,
	}

	public static bool IsDebug = false;

	// seconds from now for each notification type; -1 means off
	private static Dictionary<int, int> timeCounts = new Dictionary<int, int>();

	public static void Init()
	{
		timeCounts.Clear();
		Debug.Log("LocalNotificationUtility.Init()");
	}

	public static void SetTimeCount(int type, int seconds)
	{
		timeCounts[type] = seconds;
	}

	public static int GetTimeCount(int type)
	{
		int seconds;
		return timeCounts.TryGetValue(type, out seconds) ? seconds : -1;
	}

	public static void StartLocalNotification()
	{
		foreach (KeyValuePair<int, int> count in timeCounts)
		{
			if (count.Value < 0 || !GameSetting.inst.notificationOn) continue;
			Debug.Log("LocalNotificationUtility.StartLocalNotification() " + (LocalNotificationType)count.Key + " in " + (IsDebug ? 10 : count.Value) + "s");
		}
	}

	public static void ResetLocalNotificationLanguage()
	{
		Debug.Log("LocalNotificationUtility.ResetLocalNotificationLanguage() " + GameSetting.inst.languageCode);
	}
}
