// The host's part for the ads between scenes: the art of the custom ads loader's pages (AdsLoaderSetting.xml
// names them).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AchieveArt(AdsLoaderManager ads)
		{
			ads.Tip = new Transform[] { Prefab("TipPage1"), Prefab("TipPage2") };
			ads.LostCubes = Prefab("LostCubesAds");
			ads.Offer = Prefab("OfferAds");
		}
	}
}
