// Stand-in of Prime31's Etcetera plug-in for Android: the device's native dialogs and text-to-speech.
// A dialog is logged; the host presses a button of the alert on screen (pressAlertButton), and the plug-in
// reports that button's text on a later frame through alertButtonClickedEvent.
using System;
using UnityEngine;

public class EtceteraAndroid
{
	public static void initTTS() { Debug.Log("EtceteraAndroid.initTTS"); }
	public static void teardownTTS() { Debug.Log("EtceteraAndroid.teardownTTS"); }

	// the buttons of the alert on screen
	static string[] alertButtons = new string[0];

	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("EtceteraAndroid.showAlert " + title + ": " + message + " [" + positiveButton + "]");
		alertButtons = new string[] { positiveButton };
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("EtceteraAndroid.showAlert " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
		alertButtons = new string[] { positiveButton, negativeButton };
	}

	// the user presses the alert's button showing that text: the alert closes, the plug-in reports the text
	public static bool pressAlertButton(string text)
	{
		if (Array.IndexOf(alertButtons, text) < 0) return false;
		alertButtons = new string[0];
		PluginMessages.Send(delegate { EtceteraAndroidManager.alertButtonClicked(text); });
		return true;
	}

	public static void showProgressDialog(string title, string message)
	{
		Debug.Log("EtceteraAndroid.showProgressDialog " + title + ": " + message);
	}

	public static void hideProgressDialog() { Debug.Log("EtceteraAndroid.hideProgressDialog"); }
}

public class EtceteraAndroidManager : MonoBehaviour
{
	// the label of the button pressed in an alert
	public static event Action<string> alertButtonClickedEvent;
	internal static void alertButtonClicked(string text) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(text); }
}
