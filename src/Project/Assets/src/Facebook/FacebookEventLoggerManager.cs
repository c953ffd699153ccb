/*
 * Creates the Android event logger, stores it globally and initializes it.
 */
using UnityEngine;

public class FacebookEventLoggerManager
{
	public static IFacebookEventLogger logger;
	
	public static void  Init()
	{
		logger = new FacebookEventLoggerAndroid();
		logger.Init();
	}
}
