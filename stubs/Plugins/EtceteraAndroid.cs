// Stand-in of Prime31's Etcetera plug-in for Android: the device's native dialogs and text-to-speech.
// A dialog is a device window that the host cannot press: it is logged, and no button is answered, so
// alertButtonClickedEvent stays silent.
using System;
using UnityEngine;

public class EtceteraAndroid
{
	public static void initTTS() { Debug.Log("EtceteraAndroid.initTTS"); }
	public static void teardownTTS() { Debug.Log("EtceteraAndroid.teardownTTS"); }

	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("EtceteraAndroid.showAlert " + title + ": " + message + " [" + positiveButton + "]");
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("EtceteraAndroid.showAlert " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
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
}
