using UnityEngine;

// A plain stand-in of the device's "review this app" notification (a native Android alert is not here): it logs what it would ask.

public static class ReviewAppNotificationUtility
{
	public static void Init()
	{
		Debug.Log("ReviewAppNotificationUtility.Init()");
	}

	public static void ResetReviewLanguage()
	{
		Debug.Log("ReviewAppNotificationUtility.ResetReviewLanguage() " + GameSetting.inst.languageCode);
	}

	public static void ShowAlertPopupAtLevel(int levelId)
	{
		Debug.Log("ReviewAppNotificationUtility.ShowAlertPopupAtLevel() level " + levelId);
	}
}
