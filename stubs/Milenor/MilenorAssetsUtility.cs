// Stands for the game's helper that reads an XML data file which the Milenor assets service downloaded to the
// device's cache (persistentDataPath/MilenorAssets); string.Empty when there is none, so the caller falls back
// to the copy in the application bundle.
using System.IO;
using UnityEngine;

public static class MilenorAssetsUtility
{
	public static string LoadXmlText(string fileName)
	{
		string path = Path.Combine(Path.Combine(Application.persistentDataPath, "MilenorAssets"), fileName);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}
}
