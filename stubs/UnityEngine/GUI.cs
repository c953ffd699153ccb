// Stand-in of the Unity engine (UnityEngine): immediate-mode GUI. Nothing is drawn; a button returns true in the
// frame in which the host presses the button with that text, and what OnGUI showed is kept for the host's `screen`.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUIStyleState { public Color textColor = Color.black; }
	public partial class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public bool wordWrap;
		public GUIStyle() { }
		public static GUIStyle none { get { return new GUIStyle(); } }
	}
	public partial class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), box = new GUIStyle();
	}
	public sealed partial class GUILayoutOption { }

	public static partial class GUI
	{
		public static GUISkin skin = new GUISkin();
		// set by the host: the text of the button pressed in the next OnGUI
		public static string pressed;
		static string pressing;
		// set by the host: the text typed into the field showing typedOver, in the next OnGUI
		public static string typedOver, typed;
		public static List<string> shown = new List<string>(), lastShown = new List<string>();

		internal static void BeginFrame() { pressing = pressed; pressed = null; shown = new List<string>(); }
		internal static string Field(string text)
		{
			if (typedOver != null && text == typedOver) { text = typed; typedOver = null; }
			shown.Add(text);
			return text;
		}
		internal static void EndFrame() { lastShown = shown; }
		internal static bool Press(string text)
		{
			shown.Add("[" + text + "]");
			if (pressing == null || text != pressing) return false;
			pressing = null;
			return true;
		}
		public static bool Button(Rect r, string text) { return Press(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Press(text); }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return Press(image != null ? image.name : ""); }
		public static void Label(Rect r, string text) { shown.Add(text); }
		public static void Label(Rect r, string text, GUIStyle style) { shown.Add(text); }
		public static string TextField(Rect r, string text) { return Field(text); }
		public static string TextField(Rect r, string text, GUIStyle style) { return Field(text); }
		public static string TextArea(Rect r, string text) { shown.Add(text); return text; }
	}

	public static partial class GUILayout
	{
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] options) { return pos; }
		public static void EndScrollView() { }
		public static string TextArea(string text, params GUILayoutOption[] options) { GUI.shown.Add(text); return text; }
	}
}
