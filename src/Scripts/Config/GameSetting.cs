using UnityEngine;

/// <summary>
/// The player's options: music, sound, notifications and language, kept in PlayerPrefs.
/// The option popup's switches (Switch.kind "Music", "Sound", "Notification") set them through SetSwitch.
/// </summary>
public class GameSetting
{
	private static GameSetting _inst;
	public static GameSetting inst
	{
		get
		{
			if (_inst == null) _inst = Load();
			return _inst;
		}
	}

	public bool musicOn = true;
	public bool soundOn = true;
	public bool notificationOn = true;
	public string languageCode = "en-US";

	private static GameSetting Load()
	{
		GameSetting setting = new GameSetting();
		setting.musicOn = PlayerPrefs.GetInt("GameSetting.musicOn", 1) == 1;
		setting.soundOn = PlayerPrefs.GetInt("GameSetting.soundOn", 1) == 1;
		setting.notificationOn = PlayerPrefs.GetInt("GameSetting.notificationOn", 1) == 1;
		setting.languageCode = PlayerPrefs.GetString("GameSetting.languageCode", setting.languageCode);
		return setting;
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("GameSetting.musicOn", inst.musicOn ? 1 : 0);
		PlayerPrefs.SetInt("GameSetting.soundOn", inst.soundOn ? 1 : 0);
		PlayerPrefs.SetInt("GameSetting.notificationOn", inst.notificationOn ? 1 : 0);
		PlayerPrefs.SetString("GameSetting.languageCode", inst.languageCode);
		PlayerPrefs.Save();
	}

	public static void SetSwitch(string kind, bool isOn)
	{
		Debug.Log("GameSetting.SetSwitch() " + kind + ": " + isOn);
		switch (kind)
		{
			case "Music":
				inst.musicOn = isOn;
				if (AudioManager.inst != null) AudioManager.inst.SwicthBGM(isOn);
				break;
			case "Sound":
				inst.soundOn = isOn;
				break;
			case "Notification":
				inst.notificationOn = isOn;
				break;
		}
		Save();
	}
}
