// The host's part for the ads between scenes and the debug popup: the art of the custom ads loader's pages
// (AdsLoaderSetting.xml names them) and the debug popup's buttons, each at a place of its own.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AchieveArt(Transform[] prefabs, AdsLoaderManager ads)
		{
			ads.Tip = new Transform[] { Prefab("TipPage1"), Prefab("TipPage2") };
			ads.LostCubes = Prefab("LostCubesAds");
			ads.Offer = Prefab("OfferAds");
			// the in-game options' debug button (a Development Build shows it) below the others
			prefabs[(int)POPUP_TYPE.OPTION].FindChild("TransformNode").FindChild("ButtonDebug").localPosition = new Vector3(0f, -300f, 0f);
			Transform debug = prefabs[(int)POPUP_TYPE.DEBUG].FindChild("TransformNode");
			string[] names = { "ButtonClose", "Button1", "Button2", "Button3", "Button4", "Button5", "Button6", "Button7",
				"ButtonWin1", "ButtonWin2", "ButtonWin3", "ButtonFail" };
			for (int i = 0; i < names.Length; i++) MapArt(names[i], debug, 200f * (i % 4), 200f * (i / 4));
		}
	}
}
