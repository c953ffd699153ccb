using UnityEngine;

/// <summary>
/// Fits the web page's iframe to the player when it runs in a web page; the Android player has none.
/// </summary>
public static class HTMLInjector
{
	public static void ResizeIFrame()
	{
		if (Application.isWebPlayer)
		{
			Application.ExternalEval("if (window.frameElement) { window.frameElement.style.width = '" + Screen.width + "px'; window.frameElement.style.height = '" + Screen.height + "px'; }");
		}
	}
}
