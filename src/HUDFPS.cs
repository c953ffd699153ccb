using UnityEngine;

/// <summary>
/// The debug console switch of the debug popup.
/// </summary>
public class HUDFPS : MonoBehaviour
{
	public static bool ShowConsole = false;
}
