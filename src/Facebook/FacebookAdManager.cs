/*
 * Reports a one-time mobile app install event to the Facebook Graph API, on Android only.
 * PostAdInstalled checks a persisted flag in the user info, reads the attribution id, and posts
 * the event with it. On success it sets the flag and saves, so later calls do nothing.
 * getAttributionId reads the id from the Facebook app's content provider. It returns null off
 * Android, when the cursor is null or has no row, or on any exception, and a null id skips the
 * post.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FacebookAdManager
{
	public FacebookAdManager ()
	{

	}
	public static void Start()
	{
		
	}
	public static void PostAdInstalled()
	{
		// The flag is set only in the success branch of the callback, so a failed post is
		// attempted again on the next call.
		if(!Main.inst.userInfo.isFBAdMobileInstallPushed)
		{
			string attributionId=getAttributionId();
			if(attributionId!=null)
			{
				Debug.Log("Fb Ad start");
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters["event"]="MOBILE_APP_INSTALL";
				parameters["attribution"]=attributionId;
				
				FB.API("YOUR_FACEBOOK_APP_ID/activities", Facebook.HttpMethod.POST,
			       delegate(FBResult result)
			       {
							if(result.Error != null)
							{
								Debug.Log("Fb Ad error "+result.Error);
							}else{
								Main.inst.userInfo.isFBAdMobileInstallPushed=true;
								UserInfoManager.Save();
							}
							Debug.Log("Fb Ad result "+result.Text);
			       }
				   , parameters
				   );
			}
			
		}
	}
	
	static Facebook.FacebookDelegate feedback;

	static string getAttributionId()
	{
		if(Application.platform!=RuntimePlatform.Android)
		{
			return null;
		}
		try
		{
			AndroidJavaClass jUp=new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jAct=jUp.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject jResolver=jAct.Call<AndroidJavaObject>("getContentResolver");
			
			AndroidJavaClass jUriClass=new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject jUri=jUriClass.CallStatic<AndroidJavaObject>("parse","content://com.facebook.katana.provider.AttributionIdProvider");
			
			// Queries the provider for the single "aid" column; the three nulls leave selection,
			// arguments and sort order unset.
			AndroidJavaObject jCursor=jResolver.Call<AndroidJavaObject>("query",jUri,new string[]{"aid"},null,null,null);
			
			if(jCursor!=null && jCursor.Call<bool>("moveToFirst"))
			{
				string attributionId=jCursor.Call<string>("getString",jCursor.Call<int>("getColumnIndex","aid"));
				
				jCursor.Call("close");
				return attributionId;
			}
			else
			{
				return null;
			}
		}
		catch
		{
			// Any failure in the Java interop calls, such as a missing provider class or a
			// security error, ends here as null.
			return null;
		}
	}
}
