namespace Facebook.FriendPopup.MultiPlayerScore
{
	/// <summary>
	/// The names that the summary popups' Quit message uses: from the game scene to the level map (which the Quit then loads).
	/// </summary>
	public class MultiPlayerScoreManager
	{
		public enum CurrentSceneType
		{
			Ingame = (int)MessageData.DestinationEnum.GAME_SCENE,
			MultiPlayerScore = (int)MessageData.DestinationEnum.LEVEL_SELECT,
		}

		public enum SceneEventType
		{
			Back = global::SceneEventType.Back,
		}
	}
}
