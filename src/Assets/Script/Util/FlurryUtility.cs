/*
 * Wraps the FlurryAndroid plugin in a static API for sessions, event logging and interstitial ads,
 * with a component instance relaying plugin callbacks. Init must come first: it creates
 * OutputMessageList and the cache dictionary that the ad methods and callbacks read, and most
 * logging and ad calls check _isInit. Ad spaces registered through InitAdsList or InitAdsByName
 * start as not cached and are fetched. While an instance is enabled, FlurryAndroidManager receive
 * and fail callbacks flip the cached flag and queue a MessageData for the ADS party, and ShowAds
 * and IsAdsReady read that flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlurryUtility : MonoBehaviour {

	/// <summary>
	/// Values are cast to int and stored in MessageData.EventType, so a reader of OutputMessageList
	/// compares against these numbers; changing them changes what consumers see.
	/// </summary>
	public enum FlurryEventType {
		CacheSuccess = 0,
		FailToLoadAds = 1,
		ShowAdsSuccessful = 2,
		CloseAds = 3,
	}

	/// <summary>
	/// Set by Init and enableAds; startSession passes it to the plugin as the test-mode flag.
	/// </summary>
	private static bool _isEnableTestAds = false;
	private static bool _isInit = false;
	private static bool _isActive = false;
    /// <summary>
    /// Maps each registered ad space to whether an ad is cached for it: false when registered, true
    /// on a receive callback, false again on a fail callback. Created by Init.
    /// </summary>
    private static Dictionary<string, bool> _cachInterstitialDictionary = null;
	/// <summary>
	/// Registration order for index-based calls; it can hold a name more than once while the
	/// dictionary keeps one entry per name.
	/// </summary>
	private static List<string> adsList = null;
	
	public static event Action<string> spaceDidDismissEvent;
    public static event Action<string> spaceWillLeaveApplicationEvent;
    public static event Action<string> spaceDidFailToRenderEvent;
    public static event Action<string> spaceDidFailToReceiveAdEvent;
    public static event Action<string> spaceDidReceiveAdEvent;

	/// <summary>
	/// Filled by the callbacks and emptied only by ClearMessageData, so the consumer must clear it
	/// after reading or messages accumulate.
	/// </summary>
	public static List<MessageData> OutputMessageList { get; private set; }

	/// <summary>
	/// False during Init and true after it; afterwards it is set by the most recent receive or fail
	/// callback, whatever the space.
	/// </summary>
	public static bool IsReady { get; private set; }

	static bool _initialAds = false;

	#region API
	/// <summary>
	/// Guarded by _isInit so only the first call takes effect; later calls with other keys or modes
	/// are ignored.
	/// </summary>
	public static void Init(string flurryKey, Dictionary<string, string> cookie, bool isTestMode, bool isInitAds = true) {
		if (_isInit == false) {
			IsReady = false;
			_isInit = true;
			Utils.LogWarning("FlurryUtility.Init() Call");

			OutputMessageList = new List<MessageData>();
			_initialAds = isInitAds;
			_isEnableTestAds = isTestMode;

			FlurryAndroid.onStartSession(flurryKey, isInitAds, isTestMode);
			FlurryAndroid.setLogEnabled(true);

			_cachInterstitialDictionary = new Dictionary<string, bool>();

			IsReady = true;
		}
	}

	/// <summary>
	/// Age is sent only when positive and the user id only when non-empty; ads are always
	/// requested, with the test flag stored by Init or enableAds.
	/// </summary>
	public static void startSession(int age, string gender, string userId, string flurryKey) {
		if (age > 0) FlurryAndroid.setAge(age);
		if (!string.IsNullOrEmpty(userId)) FlurryAndroid.setUserID(userId);

		FlurryAndroid.onStartSession(flurryKey, true, _isEnableTestAds);
	}

	public static void startSessionAndroid(int age, string userId, string flurryKey, bool isTestMode, bool isInitAds = true) {
		Debug.LogWarning("FlurryUtility.startSessionAndroid Age:" + age + ", UserId:" + userId);
		if (age > 0) FlurryAndroid.setAge(age);
		if (!string.IsNullOrEmpty(userId)) FlurryAndroid.setUserID(userId);

		FlurryAndroid.onStartSession(flurryKey, isInitAds, isTestMode);
	}

	public static void ClearMessageData() {
		OutputMessageList.Clear();
	}

    /// <summary>
    /// Each name is appended to adsList even when InitAdsByName skipped it (before Init or already
    /// registered), so index N means the Nth name passed across all calls, e.g. ["a","b"] then
    /// ["a"] gives indices 0, 1, 2, with index 2 reading the same flag as index 0.
    /// </summary>
    public static void InitAdsList(List<string> adsNameList) {
		if (adsList == null) {
			adsList = new List<string>();
		}

        foreach (string adName in adsNameList) {
			Utils.LogWarning("FlurryUtility.Init() : Cach AdName : " + adName);
			InitAdsByName(adName);

			adsList.Add(adName);
		}
	}

	public static void InitAdsByName(string adName) {
		Utils.LogWarning("FlurryUtility.InitAdsByName() AdName : " + adName);
		// Only after Init and only for a new name; registering a name again does not fetch again.
		if (_isInit && !_cachInterstitialDictionary.ContainsKey(adName)) {
			Utils.LogWarning("FlurryUtility.InitAdsByName() AdName : " + adName + " Init ");
			_cachInterstitialDictionary.Add(adName, false);

            FlurryAndroid.fetchAdsForSpace(adName, FlurryAdPlacement.MenuOverlay);
		}
	}

    /// <summary>
    /// Unknown names report false; a registered name reports false until its receive callback
    /// arrives.
    /// </summary>
    public static bool IsAdsReady(string adName) {
        if (_cachInterstitialDictionary.ContainsKey(adName)) {
            bool isReady = _cachInterstitialDictionary[adName];
            Utils.LogWarning("FlurryUtility.IsAdsReady() AdName : " + adName + " Status : " + isReady);
            return isReady;
        }
        return false;
    }


    public static bool IsAdsReady(int index) {
        if (index < adsList.Count) {
            string adsName = adsList[index];

            return IsAdsReady(adsName);
        }
        return false;
    }

    /// <summary>
    /// Displays only when the space is registered and cached, with a 5000 ms timeout. The cached
    /// flag is not cleared here; only the callbacks change it.
    /// </summary>
    public static bool ShowAds(string adsName) {
        Utils.LogWarning("FlurryUtility.ShowAds() AdName : " + adsName);
        if (_isInit) {
            Utils.LogWarning("FlurryUtility.ShowAds() AdName : " + adsName + " Init=true");
            if (_cachInterstitialDictionary.ContainsKey(adsName)) {
				if (_cachInterstitialDictionary[adsName]) {
					Utils.LogWarning("FlurryUtility.ShowAds() AdName : " + adsName + " Is Ready");
                    FlurryAndroid.displayAd(adsName, FlurryAdPlacement.MenuOverlay, 5000L);
					return true;
				}	
			} else {
				Utils.LogWarning("FlurryUtility.ShowAds() AdName : " + adsName + " Is not Contain");
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true whenever the index is within adsList, even if ShowAds found no cached ad and
	/// displayed nothing.
	/// </summary>
	public static bool ShowAdsByIndex(int index) {
		Utils.LogWarning("FlurryUtility.ShowAdsByIndex() AdIndex : " + index);
		if (_isInit) {
            Utils.LogWarning("FlurryUtility.ShowAdsByIndex() AdIndex : " + index + " Init=true");
            if (adsList != null && adsList.Count > index) {
                Utils.LogWarning("FlurryUtility.ShowAdsByIndex() AdIndex : " + index + " Is Ready");

                ShowAds(adsList[index]);

                return true;
            }
			else
			{
				Utils.LogWarning("FlurryUtility.ShowAdsByIndex() AdIndex : " + index + " Is not Contain");
			}
		}

		return false;
	}

	/// <summary>
	/// Dropped silently before Init; logTimedEvent and endTimedEvent below do not check _isInit.
	/// </summary>
	public static void logEvent(string eventName, bool isTimed){
		if (_isInit) {
			FlurryAndroid.logEvent(eventName, isTimed);
		}
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) {
		if (_isInit) {
			Debug.LogWarning("FlurryUtility.logEventWithParameters EventName:" + eventName);
			FlurryAndroid.logEvent(eventName, parameters, isTimed);
		}
	}

	public static void logTimedEvent(string eventName){
		FlurryAndroid.logEvent(eventName, true);
	}

	public static void endTimedEvent(string eventName) {
		FlurryAndroid.endTimedEvent(eventName);
	}

	public static void setSessionReportsOnCloseEnabled(bool sendSessionReportsOnClose){
	}

	public static void setSessionReportsOnPauseEnabled(bool setSessionReportsOnPauseEnabled) {
	}

	/// <summary>
	/// Only stores the flag; it takes effect at the next startSession call.
	/// </summary>
	public static void enableAds (bool enableTestAds) {
		_isEnableTestAds = enableTestAds;
	}

	public static void fetchAdForSpace(string space, FlurryAdPlacement adsPlaceMent) {
		FlurryAndroid.fetchAdsForSpace(space, adsPlaceMent);
	}

	public static void displayAdForSpace(string space, FlurryAdPlacement adsPlaceMent, int timeOutMillisec = 1000) {
		FlurryAndroid.displayAd(space, adsPlaceMent, (long)timeOutMillisec);
	}

	/// <summary>
	/// The display is requested right after the fetch, with a 1000 ms timeout.
	/// </summary>
	public static void fetchAndDisplayAdForSpace(string space, FlurryAdPlacement adsPlaceMent) {
		FlurryAndroid.fetchAdsForSpace(space, adsPlaceMent);
		FlurryUtility.displayAdForSpace(space, adsPlaceMent, 1000);
	}

	public static void removeAdFromSpace(string space) {
		FlurryAndroid.removeAd(space);
	}

	#endregion

	#region CALLBACKS

	/// <summary>
	/// Handlers are static, so each enabled instance adds its own subscription; with two enabled
	/// instances every callback would run twice and queue two messages. OnDisable removes exactly
	/// the same set.
	/// </summary>
	void OnEnable() {
		FlurryAndroidManager.onAdClosedEvent += spaceDidDismiss;
		FlurryAndroidManager.onApplicationExitEvent += spaceWillLeaveApplication;
		FlurryAndroidManager.onRenderFailedEvent += spaceDidFailToRender;
		FlurryAndroidManager.spaceDidReceiveAdEvent += spaceDidReceiveAd;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += spaceDidFailToReceiveAd;
		FlurryAndroidManager.adAvailableForSpaceEvent += adAvailableForSpaceEvent;

		_isActive = true;
	}

	void OnDisable() {
		FlurryAndroidManager.onAdClosedEvent -= spaceDidDismiss;
		FlurryAndroidManager.onApplicationExitEvent -= spaceWillLeaveApplication;
		FlurryAndroidManager.onRenderFailedEvent -= spaceDidFailToRender;
		FlurryAndroidManager.spaceDidReceiveAdEvent -= spaceDidReceiveAd;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= spaceDidFailToReceiveAd;
		FlurryAndroidManager.adAvailableForSpaceEvent -= adAvailableForSpaceEvent;

		_isActive = false;
	}

	/// <summary>
	/// Queues a CloseAds message whose Data holds the space name; the cached flag is left as it
	/// was.
	/// </summary>
	static void spaceDidDismiss(string space) {
		Utils.LogWarning("FlurryUtility.didFinishInterstitialEvent() AdName: " + space);

		MessageData msgData = new MessageData();
		msgData.From = (int) UnityParty.PartyKind.FLURRY;
		msgData.To = (int) UnityParty.PartyKind.ADS;
		msgData.EventType = (int) FlurryUtility.FlurryEventType.CloseAds;

		List<object> pData = new List<object>();
		pData.Add(space);
		msgData.Data = pData;

		OutputMessageList.Add(msgData);
	}

	static void spaceWillLeaveApplication(string space) {
		Debug.Log("spaceWillLeaveApplication: "+space);
		
		// Forwards to any subscriber; the null check skips the call when none are attached.
		if (spaceWillLeaveApplicationEvent != null) {
			spaceWillLeaveApplicationEvent(space);
		}
	}

	static void spaceDidFailToRender(string space) {
		Debug.Log("spaceDidFailToRender: "+space);
		
		if (spaceDidFailToRenderEvent != null) {
			spaceDidFailToRenderEvent(space);
		}
	}

    /// <summary>
    /// The cached flag is updated only for registered spaces, but the CacheSuccess message is
    /// queued for any space.
    /// </summary>
    static void spaceDidReceiveAd(string adsName){
		IsReady = true;
		Utils.LogWarning("FlurryUtility.didCacheInterstitialEvent() location: " + adsName);

		if (_cachInterstitialDictionary.ContainsKey(adsName)) {
			Utils.LogWarning("FlurryUtility.didCacheInterstitialEvent() _cachInterstitialDictionary : " + adsName + " Set to True" );
			_cachInterstitialDictionary[adsName] = true;
		}

		MessageData msgData = new MessageData();
		msgData.From = (int) UnityParty.PartyKind.FLURRY;
		msgData.To = (int) UnityParty.PartyKind.ADS;
		msgData.EventType = (int) FlurryUtility.FlurryEventType.CacheSuccess;

		List<object> pData = new List<object>();
		pData.Add(adsName);
		msgData.Data = pData;

		OutputMessageList.Add(msgData);
	}

    /// <summary>
    /// Mirror of spaceDidReceiveAd: clears IsReady and the cached flag and queues FailToLoadAds.
    /// </summary>
    static void spaceDidFailToReceiveAd(string adsName){
		IsReady = false;
		Utils.LogWarning("FlurryUtility.didFailToLoadInterstitialEvent() location: " + adsName);

		if (_cachInterstitialDictionary.ContainsKey(adsName)) {
			_cachInterstitialDictionary[adsName] = false;
		}

		MessageData msgData = new MessageData();
		msgData.From = (int) UnityParty.PartyKind.FLURRY;
		msgData.To = (int) UnityParty.PartyKind.ADS;
		msgData.EventType = (int) FlurryUtility.FlurryEventType.FailToLoadAds;

		List<object> pData = new List<object>();
		pData.Add(adsName);
		msgData.Data = pData;

		OutputMessageList.Add(msgData);
	}

	/// <summary>
	/// Only logs; cached state changes come from spaceDidReceiveAd.
	/// </summary>
	static void adAvailableForSpaceEvent(string adSpace){
		Debug.Log("adAvailableForSpaceEvent: " + adSpace);
	}

	#endregion
}
