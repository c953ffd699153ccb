// The board's message ids, under the names its pieces use. Each is the number its consumer reads:
// the game scene (GameSceeneManager.MessageReciever, To = SceneStateType.GamePlayScene, events BaseScene.MessageEventType),
// the popups (PopupManager.MessageReciever, To = ControllerName.POPUP), and the board itself
// (boardMessageData, read in src/Scripts/Game/Board/BoardManager.cs; the cubes' and portals' OutputMessageList).

// messages a piece of the board sends to the game scene
public enum BOARD_MESSAGE
{
	GUI = (int)SceneStateManager.SceneStateType.GamePlayScene,
}

public enum BOARD_MESSAGEDATA
{
	SHOW_PLAYAGAIN_DIALOG = (int)BaseScene.MessageEventType.SHUFFLE,
	RESET_BOARD = (int)BaseScene.MessageEventType.NO_MOVE,
}

public enum GAME_OBJECT_CONSTANT
{
	GAME_SCENE = (int)SceneStateManager.SceneStateType.GamePlayScene,
}

public enum LOGIC_NOTI
{
	SHUFFLE_GAME_BOARD = (int)BaseScene.MessageEventType.NO_MOVE,
}

public static class EMessengerType
{
	public const int BOARD = (int)SceneStateManager.SceneStateType.GamePlayScene;
}

public static class EMessengerEvents
{
	public const int GAME_UPDATE = (int)BaseScene.MessageEventType.RESUME;
}

public enum SCENE_TYPE
{
	POPUP = (int)ControllerName.POPUP,
	GAMEPLAY = (int)SceneStateManager.SceneStateType.GamePlayScene,
}

public enum EVENT_TYPE
{
	BOARD_IDLE = SceneEvent.PLAY,
}

// messages the board sends to itself (boardMessageData): Data[0] the tile's position, Data[1] the cube type (, Data[2] the portal pair)
public static class SpecialEvent
{
	public static class Event
	{
		public const int SpawnNewCube = 0;
		public const int MoveDown = 1;
	}

	public static class From
	{
		public const int PluginCube = MessageDefinition.PORTAL_OBJECT;
	}
}

public enum DoActionType
{
	CREATE_TYPEONE_CUBE = SpecialEvent.Event.SpawnNewCube,
}

public enum CUBE_EVENT
{
	CUBE_WARPED_IN = SpecialEvent.Event.MoveDown,
}

public enum GAME_OBJECT_TYPE
{
	CUBE = MessageDefinition.CUBE_OBJECT,
	PORTAL_OUT = SpecialEvent.From.PluginCube,
	POPUP = MessageDefinition.POPUP_MANAGER,
	UIManager = MessageDefinition.POPUP_MANAGER,
}

// the events in a cube's or a portal's OutputMessageList (GenericCube.CubeEventType, PortalIn's PortalWarp = 0)
public enum CUBE_MESSAGE
{
	EXECUTE = 0,
	REQUEST_DESTROY_SELF = (int)GameScene.Data.GameObject.Cubes.GenericCube.CubeEventType.DirectDestroyCube,
	REQUEST_DESTROY_AREA = 4,
}

// the places in PortalIn's message data
public enum MESSAGE_DATA
{
	COMMAND_TYPE = 0,
	TARGET_ID = 1,
	POSITION = 2,
	TYPE = 3,
}

public enum GameRule
{
	// the last level before the one (id 3) that brings combining two bombs
	UnlockAllBuil = 3,
}
