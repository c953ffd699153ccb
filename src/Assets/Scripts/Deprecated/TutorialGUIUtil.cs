using UnityEngine;

/**
 * Lays out the SDK tutorials' GUI controls in rows, left to right.
 */
public class TutorialGUIUtil {

	public float buttonWidth = 200.0f;
	public float buttonHeight = 50.0f;
	public float buttonGapX = 10.0f;
	public float buttonGapY = 10.0f;
	public float charWidth = 10.0f;

	private float x;
	private float y;

	public TutorialGUIUtil() {
		Reset();
	}

	public void Reset() {
		x = buttonGapX;
		y = buttonGapY;
	}

	public void NextRow() {
		x = buttonGapX;
		y += buttonHeight + buttonGapY;
	}

	public Rect GetRect(int chars) {
		Rect rect = new Rect(x, y, chars * charWidth, buttonHeight);
		x += rect.width + buttonGapX;
		return rect;
	}

	public bool Button(string text) {
		return Button(new Rect(x, y, buttonWidth, buttonHeight), text, true);
	}

	public bool Button(int chars, string text) {
		return GUI.Button(GetRect(chars), text);
	}

	public bool Button(Rect rect, string text) {
		return GUI.Button(rect, text);
	}

	private bool Button(Rect rect, string text, bool advance) {
		x += rect.width + buttonGapX;
		return GUI.Button(rect, text);
	}

	public void Label(int chars, string text) {
		GUI.Label(GetRect(chars), text);
	}

	public void Label(Rect rect, string text) {
		GUI.Label(rect, text);
	}

	public string Textfield(string text) {
		return Textfield(40, text);
	}

	public string Textfield(int chars, string text) {
		return GUI.TextField(GetRect(chars), text);
	}
}
