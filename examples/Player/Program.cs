// The host's part: starts the game as the Android player would (the stand-in servers on 127.0.0.1, the scenes
// registered, the first scene loaded), then runs frames and reads commands on stdin, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		// the folder that holds StreamingAssets and Resources: data/ of the checkout, named by the build
		public static string FindData()
		{
			foreach (AssemblyMetadataAttribute a in typeof(Program).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
				if (a.Key == "DataRoot") return a.Value;
			return "data";
		}

		public static GameServer server;

		public static void Start(string firstScene, string persistentDataPath)
		{
			// the game's server stand-in, and the game's server addresses pointed at it
			server = new GameServer(0, Path.Combine(persistentDataPath, "GameServer.json"));
			server.Start();
			BackendURL.SetHostName(server.Url);
			FacebookURL.SetHostName(server.Url);
			GoogleTime.TimeUrl = server.TimeUrl;
			GoogleTime.CountryUrl = server.CountryUrl;
			FacebookHelper.GraphUrl = FB.pictureUrl = server.PictureUrl;
			Application.dataRoot = FindData();
			Application.persistentDataPath = persistentDataPath;
			Directory.CreateDirectory(persistentDataPath);
			Scenes.Register();
			Application.LoadLevel(firstScene);
		}

		public static int Main(string[] args)
		{
			bool sample = args.Length > 0 && args[0] == "sample";
			string dataPath = Environment.GetEnvironmentVariable("JUICECUBES_DATA");
			if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "juicecubes-player");
			Start(sample ? "Sample" : "LoaderScene", dataPath);
			string line;
			while ((line = Console.ReadLine()) != null && !Application.quitRequested)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				if (!Command(line)) Console.WriteLine("? " + line);
			}
			Runtime.Quit();
			server.Stop();
			return 0;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Runtime.Frame();
		}

		public static bool Command(string line)
		{
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
			switch (cmd)
			{
				case "frames": Frames(int.Parse(arg)); return true;
				case "tap": return Press(new string[] { arg, arg });
				case "drag": return Press(arg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
				case "key":
					KeyCode key = arg == "menu" ? KeyCode.Menu : KeyCode.Escape;
					Input.Queue(delegate { Input.SetKey(key); });
					Frames(1);
					return true;
				case "gui": GUI.pressed = arg; Frames(1); return true;
				case "alert": // alert TEXT: the button showing TEXT of the device's alert on screen is pressed
					if (!EtceteraAndroid.pressAlertButton(arg)) Console.WriteLine("no alert button " + arg);
					Frames(1);
					return true;
				case "type": // type OLD|NEW: the text field showing OLD is typed over with NEW
					if (arg.IndexOf('|') < 0) return false;
					GUI.typedOver = arg.Substring(0, arg.IndexOf('|'));
					GUI.typed = arg.Substring(arg.IndexOf('|') + 1);
					Frames(1);
					return true;
				case "pause": Runtime.Pause(true); return true;
				case "resume": Runtime.Pause(false); return true;
				case "screen": Console.Write(Screen()); return true;
				case "server": return Server(arg.Split(' '));
				case "facebook": FB.userCancelsLogin = arg == "cancel"; return true;	// facebook cancel|accept: the user's answer to the login dialog
			}
			return false;
		}

		// the game server's test hooks: server expire [CODE] | score FID LEVEL SCORE | message FROM TO TYPE LEVEL | stop
		static bool Server(string[] a)
		{
			switch (a[0])
			{
				case "expire": server.ExpireTokens(a.Length > 1 ? int.Parse(a[1]) : 4011); return true;
				case "score": server.SetScore(a[1], int.Parse(a[2]), int.Parse(a[3])); return true;
				case "message": server.AddMessage(a[1], a[2], a[3], int.Parse(a[4])); return true;
				case "stop": server.Stop(); return true;
			}
			return false;
		}

		// an object by its path of names from a root object
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in Runtime.Objects)
			{
				if (go.transform.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					Transform next = null;
					foreach (Transform c in t) if (c.name == parts[i] && c.gameObject.activeInHierarchy) { next = c; break; }
					t = next;
				}
				if (t != null) return t.gameObject;
			}
			return null;
		}

		// press on the first object, move over the others, release on the last
		static bool Press(string[] paths)
		{
			List<Vector2> points = new List<Vector2>();
			foreach (string p in paths)
			{
				GameObject go = Find(p);
				if (go == null) { Console.WriteLine("no object " + p); return true; }
				foreach (Component k in go.GetComponents<Component>())
					if (k is ClickItem && ((ClickItem)k).sprite != null) go = ((ClickItem)k).sprite.gameObject;	// a button is pressed on its sprite
				GameObject cam = GameObject.Find("Camera");
				Vector3 c = cam != null ? cam.transform.position : Vector3.zero;
				Vector3 w = go.collider != null ? go.collider.bounds.center : go.transform.position;
				points.Add(new Vector2(w.x - c.x, w.y - c.y));
			}
			for (int i = 0; i < points.Count; i++)
			{
				TouchPhase phase = i == 0 ? TouchPhase.Began : i == points.Count - 1 ? TouchPhase.Ended : TouchPhase.Moved;
				Vector2 at = points[i];
				Input.Queue(delegate { Input.Set(phase, at); });
			}
			while (!Input.Idle) Runtime.Frame();
			return true;
		}

		// what the stand-in's renderer would show: each active object that shows text, with its path
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder(), pictures = new StringBuilder();
			foreach (GameObject go in Runtime.Objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.GetComponents<Component>())
				{
					string type = c.GetType().Name;
					if (c is tk2dAnimatedSprite && ((tk2dAnimatedSprite)c).CurrentClip != null && c.renderer != null && c.renderer.enabled)	// an animated sprite shows its clip (a node's stars, a board's tiles and cubes)
						sb.AppendLine(PathOf(go.transform) + ": [" + ((tk2dAnimatedSprite)c).CurrentClip.name + "]");
					if (c is Animation && ((Animation)c).isPlaying && (((Animation)c).wrapMode == WrapMode.Loop || ((Animation)c).wrapMode == WrapMode.PingPong))	// an animation playing on and on shows its clip (a hinted cube jumps)
						sb.AppendLine(PathOf(go.transform) + ": (" + typeof(Animation).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c) + ")");
					if (c.GetType() == typeof(tk2dSprite) && ((tk2dSprite)c).Collection != null)	// a sprite drawn from a texture of its own (a profile picture): listed after the texts
						pictures.AppendLine(PathOf(go.transform) + ": [" + ((tk2dSprite)c).Collection.name + "]");
					if (type != "tk2dTextMesh" && type != "TextMesh" && type != "GUIText") continue;
					object text = c.GetType().GetField("text") != null ? c.GetType().GetField("text").GetValue(c) : c.GetType().GetProperty("text").GetValue(c, null);
					if (text != null && text.ToString().Length > 0) sb.AppendLine(PathOf(go.transform) + ": " + text);
				}
			}
			sb.Append(pictures);
			foreach (string s in GUI.lastShown) sb.AppendLine("GUI: " + s);
			return sb.ToString();
		}

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
