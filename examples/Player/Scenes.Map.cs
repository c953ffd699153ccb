// The host's part: the level map ("LevelSelect1", "LevelSelect2": SceneManager.StartLoader appends the map's number
// to "LevelSelect"; map 2 holds chapters 2 and 3): the Camera with LevelSelect and its top and bottom GUI, and the "Map" with the chapters, level
// nodes, story balloons, islands, focus points and airports that LevelSelect looks up by name; blank placeholders for art.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// a plain object of the scene at a place: it holds only the children it is given
		static Transform MapObject(string name, Transform parent, float x, float y)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go.transform;
		}

		// a blank placeholder of art at a place
		static Transform MapArt(string name, Transform parent, float x, float y, params Type[] components)
		{
			Transform t = Runtime.Placeholder(name, parent, components).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}

		// a chapter of the map: its level nodes in a row, its passport node, story balloon, island and focus points
		static void Chapter(Transform map, int chapter, int firstLevel, int lastLevel, float y)
		{
			Transform ch = MapObject("Chapter" + chapter, map, 0f, y);
			for (int id = firstLevel; id <= lastLevel; id++)
				MapArt("Level" + id, ch, 200f * (id - firstLevel + 1), 0f, typeof(ButtonWithStar));
			MapArt("Level" + (10000 + chapter), ch, 200f * (lastLevel - firstLevel + 2), 0f, typeof(ButtonWithStar));
			MapArt("StoryButton", ch, 0f, 200f, typeof(BalloonPopupManager));
			MapArt("StoryBubbleA", ch, -100f, 300f, typeof(BalloonPopup));
			MapArt("StoryBubbleB", ch, 100f, 300f, typeof(BalloonPopup));
			MapArt("Island1", ch, 400f, -200f);
			MapObject("Focus1", ch, 0f, 0f);
			MapObject("Focus2", ch, 1200f, 0f);
			MapObject("StoryFocus1", ch, 0f, 200f);
			MapObject("StoryFocus2", ch, 1200f, 200f);
		}

		// an airport: the fly button and the two planes
		static void Airport(Transform map, string name, float x, float y)
		{
			Transform airport = MapObject(name, map, x, y);
			MapArt("ButtonFly", airport, 0f, 0f, typeof(ButtonFlyToMap));
			MapArt("PlaneForth", airport, 0f, 0f);
			MapArt("PlaneBack", airport, 0f, 0f);
		}

		static void LevelSelectScene(int mapNo)
		{
			GameObject cam = Camera("Camera");
			LevelSelect scene = cam.AddComponent<LevelSelect>();
			scene.currentMapNo = mapNo;
			scene.FriendIndPrefab = Prefab("FriendInd", typeof(Transition));
			scene.Sunray = Prefab("Sunray");
			scene.PlusIndPrefab = Prefab("PlusInd");
			scene.ZoomMin = 1f; scene.ZoomSensitivity = 1f; scene.ZoomFriction = 5f; scene.MoveFriction = 5f;
			scene.MoveLowerLeft = Vector2.zero; scene.MoveUpperRight = new Vector2(1600f, 1200f);
			scene.SafeBorderDistance = 50f;
			scene.MapBoundLowerLeft = Vector2.zero; scene.MapBoundUpperRight = new Vector2(1600f, 1200f);

			Transform top = MapObject("TopGUI", cam.transform, 0f, 0f);
			Transform topAnim = MapArt("Anim", top, 0f, 0f);
			Transform hearts = topAnim.FindChild("HeartPanel").FindChild("HeartGrp");
			for (int i = 1; i <= 5; i++) MapArt("Heart" + i, hearts, 40f * i, 0f);
			MapArt("Button", MapArt("MailPanel", topAnim, 400f, 0f), 0f, 0f);	// the mail button, away from the heart panel's
			MapArt("GoldPanel", topAnim, 0f, -100f);	// the gold and shop panels apart from the others' buttons
			MapArt("ShopPanel", topAnim, 600f, 0f);
			Transform bot = MapObject("BotGUI", cam.transform, 0f, 0f);
			MapArt("ButtonOption", MapArt("Anim", bot, 0f, 0f), 60f, 60f, typeof(Button));

			Transform map = new GameObject("Map").transform;
			MapObject("BorderLowerLeft", map, 0f, 0f);
			MapObject("BorderUpperRight", map, 1600f, 1200f);
			MapArt("UserInd", map, 0f, 0f, typeof(Transition));
			if (mapNo == 1)
			{
				Chapter(map, 1, 1, 3, 300f);
				Airport(map, "AirportB", 1400f, 900f);
			}
			else
			{
				Airport(map, "AirportA", 200f, 900f);
				Chapter(map, 2, 4, 6, 300f);
				Chapter(map, 3, 7, 8, 700f);
			}
		}

		// the art of the popup prefabs that the code does not make on the fly
		static partial void PopupArt(Transform[] prefabs)
		{
			// the brief's objective picture
			foreach (POPUP_TYPE brief in new POPUP_TYPE[] { POPUP_TYPE.BRIEF, POPUP_TYPE.BRIEF_IN_GAME })
				foreach (string node in new string[] { "TransformNode", "TransformNode2" })	// the second in a promotion
					prefabs[(int)brief].FindChild(node).FindChild("ButtonInfo").FindChild("Anim").FindChild("Sprite").gameObject.AddComponent<tk2dSprite>();
			// the win summary's stars: a sprite in each (BasePopup plays the star sound of its parent's name)
			for (int i = 1; i <= 3; i++)
				prefabs[(int)POPUP_TYPE.SUMMARY_WIN].FindChild("TransformNode").FindChild("StarGrp").FindChild("Star" + i).FindChild("Sprite").gameObject.AddComponent<tk2dSprite>();
			// the debrief stays two seconds before the summary
			prefabs[(int)POPUP_TYPE.DEBRIEF].GetComponent<DebriefMessagePopup>().ShowTime = 2f;
			// the how-to-play pages
			HowToPlayPopup how = prefabs[(int)POPUP_TYPE.HOW_TO_PLAY].GetComponent<HowToPlayPopup>();
			how.ContentList = new Transform[] { Prefab("HowToPlayPage1"), Prefab("HowToPlayPage2"), Prefab("HowToPlayPage3") };
			// the options of the welcome screen: a language button where the map's and the game's have Quit
			Transform options = Runtime.PrefabNode("TransformNode", prefabs[(int)POPUP_TYPE.OPTION2]).transform;
			options.gameObject.AddComponent<Animation>();
			string[] names = { "ButtonClose", "ButtonHow", "ButtonFollow", "ButtonDebug", "ButtonLanguage", "ButtonLogout", "TextMusic", "TextMusic_kr",
				"TextSound", "TextSound_kr", "TextNoti", "TextNoti_kr", "Title", "Title_kr", "Version" };
			for (int i = 0; i < names.Length; i++) MapArt(names[i], options, 64f * i, 0f);
			// the options' music, sound and notification switches
			foreach (POPUP_TYPE option in new POPUP_TYPE[] { POPUP_TYPE.OPTION, POPUP_TYPE.OPTION2 })
				foreach (string text in new string[] { "TextMusic", "TextSound", "TextNoti" })
					prefabs[(int)option].FindChild("TransformNode").FindChild(text).FindChild("Switch").FindChild("Slide").FindChild("MoveMe").gameObject.AddComponent<Switch>();
		}

		static partial void RegisterMap()
		{
			Runtime.RegisterScene("LevelSelect1", delegate { LevelSelectScene(1); });
			Runtime.RegisterScene("LevelSelect2", delegate { LevelSelectScene(2); });
		}
	}
}
