// Stand-in of the Unity engine (UnityEngine): time on a virtual clock, the log, the platform (the player on
// Android, a release build), paths the host names, PlayerPrefs kept in a file, Resources read from data/Resources,
// input set by the host for each frame, and WWW (file: and jar: from disk, http only ever to 127.0.0.1).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public static partial class Time
	{
		public static int frameCount;
		public static float time;
		public static float timeScale = 1f;
		public static float deltaTime { get { return Runtime.deltaTime * timeScale; } }
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static partial class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static Action<string> output = Console.WriteLine;
		public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogWarning(object message, Object context) { Log(message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e)
		{
			string[] lines = e.StackTrace == null ? new string[0] : e.StackTrace.Split('\n');
			Log("Exception: " + e.GetType().Name + ": " + e.Message + (lines.Length > 0 ? " " + lines[0].Trim() : ""));
			if (Environment.GetEnvironmentVariable("JUICECUBES_TRACE") != null) Log(e.StackTrace);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android = 11 }
	public enum SystemLanguage { English = 10, Korean = 23, Unknown = 42 }

	public static partial class Application
	{
		// set by the host: a writable folder, and the folder that holds StreamingAssets and Resources
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "juicecubes");
		public static string dataRoot = "data";
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return "/data/app/com.juicecubes.apk"; } }
		public static string streamingAssetsPath { get { return "jar:file://" + dataPath + "!/assets"; } }
		public static string absoluteURL { get { return string.Empty; } }
		public static string srcValue { get { return string.Empty; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string loadedLevelName { get { return Runtime.loadedLevelName; } }
		public static List<string> openedURLs = new List<string>();

		public static void LoadLevel(string name) { Runtime.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Runtime.LoadLevelAsync(name); }
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
		public static bool quitRequested;
		public static void ExternalEval(string script) { }

		// jar:file://…!/assets/x and file://… on the device, read from the host's folders
		internal static string LocalPath(string url)
		{
			int bang = url.IndexOf("!/assets/");
			if (url.StartsWith("jar:") && bang >= 0)
				return Path.Combine(dataRoot, "StreamingAssets", url.Substring(bang + 9));
			if (url.StartsWith("file://")) return url.Substring(7);
			return null;
		}
	}

	public static partial class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static float dpi = 320f;
	}

	public static partial class SystemInfo
	{
		public static string deviceUniqueIdentifier = "0123456789abcdef";
		public static string deviceModel = "Android Player";
	}

	public static partial class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}
		public static void Reload() { values = null; }
		public static string GetString(string key, string def = "") { string v; return Values.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key, int def = 0) { int v; return int.TryParse(GetString(key, null), out v) ? v : def; }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public partial class TextAsset : Object
	{
		public string text;
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public partial class ScriptableObject : Object
	{
	}

	public static partial class Resources
	{
		// a text file under data/Resources is a TextAsset; nothing else is there
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Application.dataRoot, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
			return null;
		}
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object asset) { }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public partial struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, L = 108, R = 114, S = 115, W = 119, Menu = 319 }

	// the host sets the touches, the mouse and the keys of the next frame
	public static partial class Input
	{
		public static bool multiTouchEnabled = true;
		static Touch[] m_Touches = new Touch[0];
		static bool m_Down, m_Held, m_Up;
		static Vector3 m_Mouse;
		static HashSet<KeyCode> m_Keys = new HashSet<KeyCode>();
		static Queue<Action> m_Next = new Queue<Action>();

		public static void Queue(Action setFrame) { m_Next.Enqueue(setFrame); }
		public static bool Idle { get { return m_Next.Count == 0; } }
		// a press (phase Began/Moved/Ended) at a screen point for one frame
		public static void Set(TouchPhase phase, Vector2 pos)
		{
			m_Touches = new Touch[] { new Touch { fingerId = 0, position = pos, phase = phase, tapCount = 1 } };
			m_Mouse = pos;
			m_Down = phase == TouchPhase.Began;
			m_Held = phase != TouchPhase.Ended;
			m_Up = phase == TouchPhase.Ended;
		}
		public static void SetKey(KeyCode key) { m_Keys.Add(key); }
		internal static void BeginFrame()
		{
			m_Touches = new Touch[0]; m_Down = m_Held = m_Up = false; m_Keys.Clear();
			if (m_Next.Count > 0) m_Next.Dequeue()();
		}

		public static Touch[] touches { get { return m_Touches; } }
		public static int touchCount { get { return m_Touches.Length; } }
		public static Touch GetTouch(int i) { return m_Touches[i]; }
		public static Vector3 mousePosition { get { return m_Mouse; } }
		public static bool GetMouseButtonDown(int b) { return b == 0 && m_Down; }
		public static bool GetMouseButton(int b) { return b == 0 && m_Held; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && m_Up; }
		public static bool GetKeyDown(KeyCode key) { return m_Keys.Contains(key); }
		public static void ResetInputAxes() { m_Touches = new Touch[0]; m_Down = m_Held = m_Up = false; m_Keys.Clear(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	public sealed partial class WWWForm
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string name, string value) { fields[name] = value; }
		public void AddField(string name, int value) { fields[name] = value.ToString(); }
		public byte[] data
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (KeyValuePair<string, string> kv in fields) parts.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
				return System.Text.Encoding.UTF8.GetBytes(string.Join("&", parts.ToArray()));
			}
		}
		public Hashtable headers { get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; } }
	}

	// answered at once (the run repeats exactly), an http answer seen from the next frame on as in Unity; http only to
	// 127.0.0.1, any other host is unreachable
	public sealed partial class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string url;
		public byte[] bytes = new byte[0];
		public string error;
		int sentFrame = -1;
		public bool isDone { get { return Time.frameCount > sentFrame; } }
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, (byte[])null, (Hashtable)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, ToTable(headers)) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			string local = Application.LocalPath(url);
			if (local != null)
			{
				if (File.Exists(local)) bytes = File.ReadAllBytes(local);
				else error = "Couldn't open file " + local;
				return;
			}
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host != "127.0.0.1") { error = "Could not resolve host: " + (uri != null ? uri.Host : url); return; }
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key.ToString());
							req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
						}
				sentFrame = Time.frameCount;
				HttpResponseMessage resp = client.Send(req);
				bytes = resp.Content.ReadAsByteArrayAsync().Result;
				responseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				foreach (var h in resp.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if ((int)resp.StatusCode >= 400) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; }
		}
		static Hashtable ToTable(Dictionary<string, string> d)
		{
			if (d == null) return null;
			Hashtable h = new Hashtable();
			foreach (KeyValuePair<string, string> kv in d) h[kv.Key] = kv.Value;
			return h;
		}
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public string data { get { return text; } }
		public float progress { get { return 1f; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void Dispose() { }
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
