// The host's part: the scenes of the Unity project, built as the player would load them: the root objects with
// the game's real components and their Inspector values, and blank placeholders for art and prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// the scenes of each part, in a file of their own
		static partial void RegisterGame();
		static partial void RegisterMap();
		static partial void PopupArt(Transform[] prefabs);
		static partial void SocialArt(Transform[] prefabs);
		static partial void RegisterSample();
		static partial void AchieveArt(AdsLoaderManager ads);

		// the popup component of each POPUP_TYPE, in the enum's order
		static readonly string[] popups = {
			"TestFacebookPopup", "SummaryWinPopup", "BriefPopup", "SummaryFailPopup", "InfoPopup", "OptionPopup",
			"HowToPlayPopup", "NoTicketPopup", "WelcomePopup", "GetGoldPopup", "TestFlurryPopup", "NoTicketPopup",
			"BriefMessagePopup", "FailConfirmPopup", "FailConfirmPopup", "FailConfirmPopup", "FailConfirmPopup",
			"LanguagePopup", "OptionPopup", "DebriefMessagePopup", "CommingSoonPopup", "CommingSoonPopup", "MailPopup",
			"BonusMessagePopup", "ShopPopup", "NoMoveMessagePopup", "BonusMessagePopup", "TestStoreKitPopup",
			"AskPassportPopup", "UnlockBoosterPopup", "ConfirmBuyCharmPopup", "BriefPopup", "BoosterFlyInPopup",
			"MailPopup", "ErrorPopup", "CongratsBuyCharmPopup", "BoosterUnlockedPopup", "RewardPopup", "ServerDownPopup",
			"DebugPopup", "CreditPopup", "CircleLoaderPopup", "FacebookPurchasePopup", "PassportRollPopup", "InvitePopup",
			"ShareEventPopup", "BonusMessagePopup" };

		public static Type GameType(string name) { return typeof(Main).Assembly.GetType(name); }

		static Transform Prefab(string name, params Type[] components) { return Runtime.Prefab(name, components).transform; }

		static GameObject Camera(string name, params Type[] components)
		{
			GameObject go = new GameObject(name, typeof(Camera));
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		// blank placeholder clips, one for each name of a sound enum
		static AudioClip[] Clips(Type sounds)
		{
			string[] names = Enum.GetNames(sounds);
			AudioClip[] clips = new AudioClip[names.Length];
			for (int i = 0; i < names.Length; i++) clips[(int)Enum.Parse(sounds, names[i])] = new AudioClip { name = names[i] };
			return clips;
		}

		public static void Register()
		{
			Runtime.RegisterScene("LoaderScene", delegate {
				GameObject cam = Camera("LoaderCamera");
				LoaderScene loader = cam.AddComponent<LoaderScene>();
				loader.splashScreenImagePrefab = Prefab("SplashScreen", typeof(Transition));
				loader.miniLoaderPrefab = Prefab("MiniLoader");
				loader.screenBlockPrefab = Prefab("ScreenBlock", typeof(ClickItem));
				loader.errorPopup = Prefab("ErrorPopup", typeof(ErrorPopup));
				loader.xmlDownloadList = new List<string>();
			});

			Runtime.RegisterScene("MainScene", delegate {
				GameObject cam = Camera("Camera", typeof(MainMenu));
				GameObject main = new GameObject("Main");
				main.AddComponent<GameConfig>();
				main.AddComponent<Main>();
				MilenorManager milenor = main.AddComponent<MilenorManager>();
				milenor.ClientCredentials.ClientID = "juicecubes-android";
				milenor.ClientCredentials.ClientSecret = "juicecubes-android-secret";
				milenor.DefaultConfiguration.clientVersion = GameConfig.currentVersion;
				SceneManager sm = main.AddComponent<SceneManager>();
				sm.currentScene = cam;
				sm.screenBlockPrefab = Prefab("ScreenBlock", typeof(ClickItem));
				sm.miniLoaderPrefab = Prefab("MiniLoader");
				sm.adsLoaderPrefab = Prefab("AdsLoader");
				sm.adsLoaderMilenor = Prefab("AdsLoaderMilenor");
				sm.airplaneForth = Prefab("AirplaneForth");
				sm.airplaneBack = Prefab("AirplaneBack");
				sm.airplaneBG = Prefab("AirplaneBG");
				PopupManager pm = new GameObject("PopupManager").AddComponent<PopupManager>();
				pm.popupShadowPrefab = Prefab("PopupShadow");
				pm.popupPrefab = new Transform[popups.Length];
				for (int i = 0; i < popups.Length; i++)
					pm.popupPrefab[i] = Prefab(popups[i], GameType(popups[i]));
				PopupArt(pm.popupPrefab);
				SocialArt(pm.popupPrefab);
				GameObject audio = new GameObject("AudioManager");
				AudioManager am = audio.AddComponent<AudioManager>();
				am.AudioSoruceHolder = audio;
				am.audioSourceBGM = audio.AddComponent<AudioSource>();
				am.bgm = Clips(typeof(BGM));
				am.guiSfx = Clips(typeof(GUI_SFX));
				am.cubeSfx = Clips(typeof(CUBE_SFX));
				am.boardSfx = Clips(typeof(BOARD_SFX));
				foreach (string manager in new string[] { "SFXManager", "GoogleTime", "AdsLoaderManager", "FlurryCustomEventManager",
					"ServerUserManager", "SocialManager", "BoosterManager", "GiftManager", "RewardManager" })
					new GameObject(manager).AddComponent(GameType(manager));
				SetFxPrefabs(GameObject.Find("SFXManager").GetComponent<SFXManager>());
				AchieveArt(GameObject.Find("AdsLoaderManager").GetComponent<AdsLoaderManager>());
				// the sync status icons (wifi, sync, ok: the ok one goes by itself)
				ServerUserManager sum = GameObject.Find("ServerUserManager").GetComponent<ServerUserManager>();
				sum.SyncStatusPrefabs = new Transform[] { Prefab("SyncStatusWifi", typeof(SyncStatus)), Prefab("SyncStatusSync", typeof(SyncStatus)), Prefab("SyncStatusOK", typeof(SyncStatus)) };
				sum.SyncStatusPrefabs[2].GetComponent<SyncStatus>().terminateItSelf = true;
			});

			Runtime.RegisterScene("WelcomeScreen", delegate {
				GameObject cam = Camera("Camera", typeof(WelcomeScreen));
				Runtime.Placeholder("Background", cam.transform);
				Runtime.Placeholder("Logo", cam.transform);
			});

			RegisterGame();
			RegisterMap();
			RegisterSample();
		}
	}
}
