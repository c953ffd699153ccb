// The host's part: the game scene ("GameScreen" and the background number of the level, as SceneManager.StartLoader
// names it): the Camera with GameSceeneManager, its HUD, the board with its pools and groups, the cube manager, and
// blank placeholder prefabs for tiles, cubes and backgrounds.
using System;
using UnityEngine;
using GameScene;
using GameScene.Utils.Board;

namespace Player
{
	public static partial class Scenes
	{
		// a tile or cube prefab: a blank placeholder with the collider the board's input hits and its sprite; a tile's
		// sprite shows the clip of its name, a cube shows its fruit's clip on itself (CubeManager takes the cube's own
		// sprite first) and has the game's CubeAnim, which plays its Sprite's animations
		static Transform Piece(string name, bool cube)
		{
			GameObject go = Runtime.Prefab(name);
			go.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
			GameObject sprite = Runtime.Placeholder("Sprite", go.transform, cube ? typeof(tk2dSprite) : typeof(tk2dAnimatedSprite));
			(cube ? go.AddComponent<tk2dAnimatedSprite>() : sprite.GetComponent<tk2dAnimatedSprite>()).Play(name);
			if (cube)	// a cube's move, its animations (idle, hint, draw) and its two sound sources
			{
				go.AddComponent<Transition>();
				go.AddComponent<AudioSource>();
				go.AddComponent<AudioSource>();
				go.AddComponent<CubeAnim>().cubeType = (CubeType)Enum.Parse(typeof(CubeType), name);
			}
			return go.transform;
		}

		static Transform[] Pieces(Type names, bool cube = false)
		{
			string[] n = Enum.GetNames(names);
			Transform[] t = new Transform[n.Length];
			for (int i = 0; i < n.Length; i++) t[i] = Piece(n[i], cube);
			return t;
		}

		// the blender of the HUD, one for each fifth of the score bar
		static Transform[] Blenders(string name)
		{
			Transform[] t = new Transform[6];
			for (int i = 0; i < t.Length; i++) t[i] = Prefab(name + i);
			return t;
		}

		// SFXManager's effect prefabs (it lives in MainScene): blank placeholders, one for each effect of a kind
		static Transform[] Fx(string name, int count)
		{
			Transform[] t = new Transform[count];
			for (int i = 0; i < count; i++) t[i] = Prefab(name + i);
			return t;
		}

		static void SetFxPrefabs(SFXManager sfx)
		{
			sfx.particleFxPrefabs = Fx("ParticleFx", 2);
			sfx.spriteFxPrefabs = Fx("SpriteFx", 4);
			sfx.textFxPrefabs = Fx("TextFx", 1);
			sfx.fruitFxPrefabs = Fx("FruitFx", Enum.GetNames(typeof(CubeType)).Length);
			sfx.streakFxPrefabs = Fx("StreakFx", 7);
			sfx.iceFxPrefabs = Fx("IceFx", 2);
			sfx.sparkFxPrefabs = Fx("SparkFx", 1);
			sfx.switchCubeFxPrefabs = Fx("SwitchCubeFx", 2);
			sfx.aimingFxPrefabs = Fx("AimingFx", 1);
			sfx.sliceFxPrefabs = Fx("SliceFx", 1);
			sfx.sparkleFxPrefabs = Fx("SparkleFx", 1);
			sfx.sandFxPrefabs = Fx("SandFx", 1);
		}

		static GameObject Child(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent;
			return go;
		}

		static void GameScreen()
		{
			GameObject cam = Camera("Camera");
			GameSceeneManager scene = cam.AddComponent<GameSceeneManager>();
			scene.BackgroundPrefabs = new Transform[] { Prefab("Background1"), Prefab("Background2"), Prefab("Background3") };
			GUIManager gui = Runtime.Placeholder("GUIManager", cam.transform, typeof(GUIManager)).GetComponent<GUIManager>();
			gui.noMovePrefab = Prefab("NoMove", typeof(Transition));
			gui.blenderPrefabs = Blenders("Blender");
			gui.iceBlenderPrefabs = Blenders("IceBlender");
			gui.ralrezoPrefabs = Blenders("Ralrezo");
			gui.iceRalrezoPrefabs = Blenders("IceRalrezo");
			TutorialManager tutorial = Child("TutorialManager", cam.transform).AddComponent<TutorialManager>();
			tutorial.TutorialAnimationSpritePrefabs = Pieces(typeof(TutorialAnimSpriteType));
			tutorial.TutorialAnimationSpritePrefabs[(int)TutorialAnimSpriteType.Char_Arrow].gameObject.AddComponent<Transition>().XMLFile = "Transition/TutorialArrow.xml";	// the arrow bobs
			tutorial.ButtonNextPrefab = Prefab("ButtonNext", typeof(Button));

			GameObject elements = Child("GameScreenElements", cam.transform, typeof(Animation));
			BoardManager board = elements.AddComponent<BoardManager>();
			board.TilePrefab = Pieces(typeof(BoardManager.TilePrefabIndex));
			board.ObstaclePrefab = Pieces(typeof(BoardManager.ObstaclePrefabIndex));
			board.PortalPrefab = Pieces(typeof(BoardManager.PortalPrefabIndex));
			board.TeleportPrefab = Piece("Teleport", false);
			board.MineFactoryPrefab = Piece("MineFactory", false);
			board.TeleportColors = new Color[] { Color.red, Color.blue, Color.green };
			board.TeleportHighlightColors = new Color[] { Color.red, Color.blue, Color.green };
			board.LinePrefab = Prefab("Line");
			board.LineAnchorPrefab = Prefab("LineAnchor");
			board.ConsequencePrefab = Prefab("Consequence");
			Child("1_BoardTile", elements.transform);
			Child("TilePool", elements.transform, typeof(SpawnPool));
			Child("CubePool", Child("3_Cubes", elements.transform).transform, typeof(SpawnPool));
			Child("4_Bombs", elements.transform);
			Child("LinePath", Child("05_LinePath", elements.transform).transform, typeof(SpawnPool));
			Child("ConsequencePool", Child("6_Consequence", elements.transform).transform, typeof(SpawnPool));

			CubeManager cubes = Child("CubeManager", cam.transform).AddComponent<CubeManager>();
			cubes.CubePrefabs = Pieces(typeof(CubeType), true);
		}

		static partial void RegisterGame()
		{
			foreach (string name in new string[] { "GameScreen", "GameScreen1", "GameScreen2", "GameScreen3" })
				Runtime.RegisterScene(name, GameScreen);
		}
	}
}
