/*
 * Sends app events to the Facebook Android SDK through Unity's Java bridge. Init finds the current
 * Unity activity and the AppEventsConstants and AppEventsLogger Java classes, then creates a
 * logger instance. Each public logging method first calls IsReady, which runs Init on first use,
 * so callers need not call Init beforehand. Once Init fails the object stays disabled for its
 * lifetime, and in the Unity editor every call returns without touching Java.
 */
using UnityEngine;

public class FacebookEventLoggerAndroid : IFacebookEventLogger
{
	private AndroidJavaClass appEventsLoggerClass;
	private AndroidJavaObject appEventsLogger;
	private AndroidJavaClass appEventsConstants;
	private AndroidJavaObject currentActivity;
	
	/// <summary>
	/// Init moves this from UnInit to Inited or UnableToInit; nothing leaves UnableToInit, so a
	/// failed setup is never retried.
	/// </summary>
	private InitStatus initStatus = InitStatus.UnInit;
	private enum InitStatus
	{
		UnInit,
		Inited,
		UnableToInit,
	}
	
	public FacebookEventLoggerAndroid()
	{
	}
	
	public void Init()
	{
		// In the editor this returns without changing the status, so the status stays UnInit there
		// and IsReady keeps refusing on its own editor check.
		if(Application.isEditor || initStatus == InitStatus.UnableToInit)
			return;
		
		try {
			Debug.Log("[AppEventsLogger] Start Init");
			AndroidJavaClass playerClass = new 
				AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The logger is created against the running activity, which UnityPlayer exposes as a
			// static field.
			currentActivity = playerClass.GetStatic<AndroidJavaObject>
				("currentActivity");
			
			appEventsConstants = new 
				AndroidJavaClass("com.facebook.AppEventsConstants");
			appEventsLoggerClass = new 
				AndroidJavaClass("com.facebook.AppEventsLogger");
			
			appEventsLogger = appEventsLoggerClass.CallStatic<AndroidJavaObject>
				("newLogger", currentActivity);
			string appID=appEventsLogger.Call<string>("getApplicationId");
			Debug.Log("[AppEventsLogger] Inited witd AppId " + appID);
			
			initStatus = InitStatus.Inited;
		} catch ( System.Exception e ) {
			// An exception from any of the Java lookups above ends here and turns off every later
			// logging call.
			Debug.Log("[AppEventsLogger] Init Fail" + e);
			initStatus = InitStatus.UnableToInit;
		}
	}
	
	public void ActiveApp()
	{
		if(!IsReady())
			return;
		Debug.Log("[AppEventsLogger] activateApp");
		appEventsLoggerClass.CallStatic("activateApp", currentActivity);
	}
	
	public void LogPurchase(double usdCost)
	{
		if(!IsReady())
			return;
		
		Debug.Log("[AppEventsLogger] logPurchase");
		AndroidJavaClass bigDecimalClass = new AndroidJavaClass("java.math.BigDecimal");
		// valueOf goes through the double's decimal string form, so 0.99 becomes BigDecimal 0.99
		// rather than its binary expansion; the currency is fixed to USD, so usdCost must already
		// be in dollars.
		AndroidJavaObject bigDecimal = bigDecimalClass.CallStatic<AndroidJavaObject>("valueOf", usdCost);		
		
		AndroidJavaClass currencyClass = new AndroidJavaClass("java.util.Currency");
		AndroidJavaObject usdCurrency = currencyClass.CallStatic<AndroidJavaObject>("getInstance", "USD");		

		// FB wants USD values
		appEventsLogger.Call("logPurchase", bigDecimal, usdCurrency);
	}
	
	public void SpendCredit(string contentType, string contentId, double spentValue)
	{
		if(!IsReady())
			return;
		
		Debug.Log("[AppEventsLogger] EVENT_NAME_SPENT_CREDITS");
		// Event parameters go into an android.os.Bundle keyed by the SDK's own constant names,
		// which GetAppEventConstant reads from AppEventsConstants at call time.
		AndroidJavaObject parameters = new AndroidJavaObject("android.os.Bundle");
		parameters.Call("putString",GetAppEventConstant("EVENT_PARAM_CONTENT_ID"),contentId);
		parameters.Call("putString",GetAppEventConstant("EVENT_PARAM_CONTENT_TYPE"),contentType);		
		
		appEventsLogger.Call("logEvent",
						     GetAppEventConstant("EVENT_NAME_SPENT_CREDITS"),
						     spentValue,
						     parameters);
	}
	
	public void AchievedLevel(string levelName)
	{
		if(!IsReady())
			return;
		
		Debug.Log("[AppEventsLogger] EVENT_NAME_ACHIEVED_LEVEL");
		AndroidJavaObject parameters = new AndroidJavaObject("android.os.Bundle");
		parameters.Call("putString",GetAppEventConstant("EVENT_PARAM_LEVEL"),levelName);		
		
		appEventsLogger.Call("logEvent", 
						     GetAppEventConstant("EVENT_NAME_ACHIEVED_LEVEL"),
						     parameters);
	}

	private bool IsReady()
	{
		if(Application.isEditor || initStatus == InitStatus.UnableToInit)
			return false;
		// On a fresh object the first logging call triggers Init here, and the check below then
		// reports whether that attempt succeeded.
		if(initStatus == InitStatus.UnInit)
			Init();
		return initStatus == InitStatus.Inited;
	}
	private string GetAppEventConstant(string eventType) {
		return appEventsConstants.GetStatic<string>(eventType);
	}
}
