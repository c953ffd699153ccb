// Stand-in of Prime31's Flurry plug-in for Android (FlurryAndroid, FlurryAndroidManager, FlurryAdPlacement):
// analytics and ads. It logs with Debug.Log what it is sent; no ad network is there, so no ad ever arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum FlurryAdPlacement
{
	MenuOverlay,
}

public class FlurryAndroid
{
	static void Log(string what) { Debug.Log("FlurryAndroid." + what); }

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds) { Log("onStartSession ads:" + initializeAds + " test:" + enableTestAds); }
	public static void setLogEnabled(bool enable) { }
	public static void setAge(int age) { Log("setAge " + age); }
	public static void setUserID(string userId) { Log("setUserID " + userId); }

	public static void logEvent(string eventName, bool isTimed) { Log("logEvent " + eventName + (isTimed ? " (timed)" : "")); }
	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string args = parameters == null ? "" : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value).ToArray());
		Log("logEvent " + eventName + " {" + args + "}" + (isTimed ? " (timed)" : ""));
	}
	public static void endTimedEvent(string eventName) { Log("endTimedEvent " + eventName); }

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize) { Log("fetchAdsForSpace " + adSpace); }
	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout) { Log("displayAd " + adSpace); }
	public static void removeAd(string adSpace) { Log("removeAd " + adSpace); }
}

public class FlurryAndroidManager : MonoBehaviour
{
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onApplicationExitEvent;
	public static event Action<string> onRenderFailedEvent;
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> adAvailableForSpaceEvent;
}
