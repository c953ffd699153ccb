using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Keeps the Facebook profile pictures on the device: read back, too old to use, and
/// saved (encoded to JPG over the frames, then written by ThreadedUserProfilePicSave on a worker thread).
/// </summary>
public static class UserProfilePicManager
{
	// one picture written at a time: the map, the brief and the mail may fetch and save the same one at once
	private static readonly object fileLock = new object();

	private static string GetPath()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			return Application.persistentDataPath + "/";
		return Application.dataPath + "/../../Documents/FruitCrush/";
	}

	public static Texture LoadPicture(string fileName)
	{
		string filePath = GetPath() + fileName;
		if (!File.Exists(filePath))
			return null;

		byte[] imageBytes = File.ReadAllBytes(filePath);
		int texSize = GameConfig.inst.FacebookProfileSize;
		Texture2D profilePic = new Texture2D(texSize, texSize, TextureFormat.ARGB32, false);
		if (!profilePic.LoadImage(imageBytes))
			return null;
		return profilePic.width < 50 ? null : profilePic;
	}

	public static bool IsFBImageNeededUpdate(string fileName)
	{
		string filePath = GetPath() + fileName;
		if (!File.Exists(filePath))
			return true;
		double hourAgo = (DateTime.UtcNow - File.GetLastWriteTimeUtc(filePath)).TotalHours;
		return hourAgo > GameConfig.inst.FacebookProfilePicUpdateInterval;
	}

	public static IEnumerator SavePicture(string fileName, Texture pic)
	{
		Texture2D tex = pic as Texture2D;
		if (tex == null)
			yield break;

		JPGEncoder encoder = new JPGEncoder(tex, 75);
		while (!encoder.isDone)
			yield return null;

		ThreadedUserProfilePicSave saver = new ThreadedUserProfilePicSave(GetPath() + fileName, encoder.GetBytes());
		ThreadPool.QueueUserWorkItem(delegate(object state) { lock (fileLock) saver.Run(state); });
	}
}
