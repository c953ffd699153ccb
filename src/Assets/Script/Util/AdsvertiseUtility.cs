using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's ads: Init, from the welcome screen, has FlurryUtility fetch the interstitial ad spaces once.
/// </summary>
public static class AdsvertiseUtility
{
	public static readonly List<string> AdsSpaceList = new List<string>() { "JuiceCubesInterstitial" };

	private static bool _isInit = false;

	public static void Init()
	{
		if (_isInit)
			return;
		_isInit = true;
		Debug.Log("AdsvertiseUtility.Init()");
		FlurryUtility.InitAdsList(AdsSpaceList);
	}
}
