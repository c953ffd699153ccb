/// <summary>
/// The scenes that ServerUserManager's messages go between (SceneManager.PushMessageData routes on MessageData.DestinationEnum).
/// </summary>
public enum SceneName
{
	Title = (int)MessageData.DestinationEnum.SPLASH_SCREEN,
	StageSelect = (int)MessageData.DestinationEnum.LEVEL_SELECT,
}

/// <summary>
/// ServerUserManager's events to the level map (LevelSelect.MessageReciever reads them as SceneEvent).
/// </summary>
public enum MessageEventType
{
	UserDataInitialized = (int)SceneEvent.ReInitialize,
	MessageCountUpdated = (int)SceneEvent.ReceiveSceneEvent,
}
