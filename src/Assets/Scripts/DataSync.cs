/*
 * Defines the message envelope that managers and board objects pass to each other, plus tables of
 * integer ids for message endpoints, pages and events. Most constants are compile-time aliases of
 * one another or of the SceneStateManager and BaseScene enums, so many names share one number. For
 * example, SceneEvent.Open is also PopupManagerEvent.CLOSE_ALL_POPUP, SceneEventType.OnPopupClosed
 * and POPUP_EVENT.ON_CLOSED_POPUP. Changing one source value renumbers every alias built on it,
 * and receivers tell same-numbered events apart only by which handler gets the message.
 */
using System.Collections.Generic;

/// <summary>
/// Envelope for one message. To and From hold endpoint ids such as MessageDefinition's, and
/// EventType is a number whose meaning depends on the receiver. Data carries arguments in an order
/// the sender and receiver agree on, as the board objects' destroy methods show.
/// </summary>
public class MessageData
{
    public MessageData()
    {
        // Data starts as an empty list rather than null, so a receiver can check Count even when
        // the sender adds nothing. Board objects replace it with a list they fill themselves.
        Data = new List<object>();
    }

    public int To { get; set; }
    public int From { get; set; }
    public int EventType { get; set; }

    public List<object> Data { get; set; }

    // Where SceneManager.PushMessageData delivers a message (MessageDefinition's numbers; the game scene checks its own SceneStateType number)
    public enum DestinationEnum
    {
        LEVEL_SELECT = MessageDefinition.LEVELSELECT_MANAGER,
        GAME_SCENE = (int)SceneStateManager.SceneStateType.GamePlayScene,
        SPLASH_SCREEN = MessageDefinition.WELCOME_SCENE,
        POPUP_MANAGER = MessageDefinition.POPUP_MANAGER,
        SCENE_STATE_MANAGER = MessageDefinition.SCENESTATE_MANAGER,
    }

    /// <summary>
    /// CLOSING_SCREEN is Close. UPDATE_LOCK_TOP_PANEL and CHANGE_LANGUAGE take SceneEvent.Open and
    /// 11, so each shares its number with other events, and only the receiving handler's context
    /// separates them.
    /// </summary>
    public static class EventsType
    {
        public const int CLOSING_SCREEN = (int)SceneStateManager.SceneEvent.Close;
        public const int UPDATE_LOCK_TOP_PANEL = SceneEvent.Open;
        public const int CHANGE_LANGUAGE = SceneEvent.GetLatestLanguageFromServer;
    }

    public enum EEventType
    {
        /// <summary>
        /// Takes 10 from SceneEvent.InternalExchangePassport, which is the same number as
        /// PopupButtonEvent.OK.
        /// </summary>
        AFTER = SceneEvent.InternalExchangePassport,
    }
}

/// <summary>
/// Endpoint ids used in MessageData.From and To. They run from 1 to 39 with 36 unused, so
/// ControllerName.PASSPORT_ROLL_POPUP shares a number with none of them.
/// </summary>
public class MessageDefinition
{
    public const int BOARD_MANAGER = 1;
    public const int CUBES_MANAGER = 2;
    public const int LEVEL_MANAGER = 3;
    public const int GAMESCENE_MANAGER = 4;
    public const int LEVELSELECT_MANAGER = 5;
    public const int POPUP_MANAGER = 6;
    public const int CUBE_OBJECT = 7;
    public const int OBSTACLE_OBJECT = 8;
    public const int PORTAL_OBJECT = 9;
    public const int PORTAL_MANAGER = 10;
    public const int PURCHASE_UTILITY = 11;
    public const int GETGOLD_POPUP = 12;
    public const int CHARTBOOST_UTILITY = 13;
    public const int SERVER_USER_MANAGER = 14;
    public const int ADSVERTISMENT_UTILITY = 15;
    public const int SCENESTATE_MANAGER = 16;
    public const int WELCOME_SCENE = 17;
    public const int FLURRY_UTILITY = 18;
    public const int TAPJOY_UTILITY = 19;
    public const int OPTION_POPUP = 20;
    public const int LANGUAGE_POPUP = 21;
    public const int HOWTOPLAY_POPUP = 22;
    public const int ERROR_POPUP = 23;
    public const int BRIEF_POPUP = 24;
    public const int INFO_POPUP = 25;
    public const int SHOP_POPUP = 26;
    public const int CONFIRMBUYCHARM_POPUP = 27;
    public const int MAIL_POPUP = 28;
    public const int NOTICKET_POPUP = 29;
    public const int BOOSTER_MANAGER = 30;
    public const int SCENE_MANAGER = 31;
    public const int CONGRATSBUYCHARM_POPUP = 32;
    public const int SERVERDOWN_POPUP = 33;
    public const int CREDIT_POPUP = 34;
    public const int UNLOCK_BOOSTER_POPUP = 35;
    public const int GOOGLE_PLAY_SERVICE_MANAGER = 37;
    public const int ACHIEVEMENT_MANAGER = 38;
    public const int COMINGSOON_POPUP = 39;
}

/// <summary>
/// The events of the scenes' messages: the Back and Menu keys' events (SceneStateManager.SceneEvent) and the level map's and PopupManager's events.
/// </summary>
public static class SceneEvent
{
    /// <summary>
    /// These five take their numbers from SceneStateManager.SceneEvent, so reordering that enum
    /// renumbers them and every constant built on Open, Close or GotoScene below.
    /// </summary>
    public const int Open = (int)SceneStateManager.SceneEvent.Open;
    public const int Close = (int)SceneStateManager.SceneEvent.Close;
    public const int GotoScene = (int)SceneStateManager.SceneEvent.GotoScene;
    public const int CloseApp = (int)SceneStateManager.SceneEvent.CloseApp;
    public const int Cancel = (int)SceneStateManager.SceneEvent.Cancel;
    public const int CLOSE = Close;

    // LevelSelect.MessageReciever
    public const int Ready = 5;
    public const int BuyPassFromLevelNode = 6;
    public const int ReceiveSceneEvent = 7;
    public const int ReInitialize = 8;
    public const int ReceiveGiftData = 9;
    public const int InternalExchangePassport = 10;
    public const int GetLatestLanguageFromServer = 11;

    // PopupManager.MessageReciever: Data[0] is the POPUP_TYPE to open
    public const int TRANSITION = GotoScene;
    /// <summary>
    /// READY reuses BaseScene.MessageEventType.OPTION, the same number as MSG_EVENT.PAUSE.
    /// </summary>
    public const int READY = (int)BaseScene.MessageEventType.OPTION;
    public const int PLAY = 13;

    // GameSceeneManager.MessageReciever
    public const int LevelEndActionGame = (int)BaseScene.MessageEventType.WIN;
    /// <summary>
    /// These two use BaseScene's WIN and LOSE numbers, the same values as MSG_EVENT.GOAL and
    /// MSG_EVENT.CONSTRAINT_OUT.
    /// </summary>
    public const int LevelFailActionGame = (int)BaseScene.MessageEventType.LOSE;
}

/// <summary>
/// Every entry here is an alias. MAIN resolves to 5, POPUP to 6, GAME to the GamePlayScene state
/// number and SERVER_DOWN_POPUP to 33, through DestinationEnum, PageDestination and
/// MessageDefinition.
/// </summary>
public enum ControllerName
{
    MAIN = (int)MessageData.DestinationEnum.LEVEL_SELECT,
    POPUP = (int)MessageData.DestinationEnum.POPUP_MANAGER,
    GAME = (int)MessageData.DestinationEnum.GAME_SCENE,
    SERVER_DOWN_POPUP = (int)PageDestination.LoginFailScene,
    PASSPORT_ROLL_POPUP = 36,
}

public enum PopupManagerEvent
{
    CLOSE_ALL_POPUP = SceneEvent.Open,
}

public enum PopupButtonEvent
{
    OK = SceneEvent.InternalExchangePassport,
    RETRY = 101,
    QUIT = 102,
}

public static class SceneEnum
{
    public const int LevelSelect = (int)MessageData.DestinationEnum.LEVEL_SELECT;
    public const int GameScene = (int)MessageData.DestinationEnum.GAME_SCENE;
    public const int WelcomeScreen = (int)MessageData.DestinationEnum.SPLASH_SCREEN;
}

/// <summary>
/// Where SceneStateManager sends the Back and Menu keys' messages: the numbers on which each page listens.
/// </summary>
public enum PageDestination
{
    SceneManager = (int)SceneStateManager.SceneStateType.SceneManager,
    WelcomeScene = (int)SceneStateManager.SceneStateType.WelcomePopup,
    OptionScene = MessageDefinition.OPTION_POPUP,
    LanguageScene = MessageDefinition.LANGUAGE_POPUP,
    HowToPlayScene = (int)SceneStateManager.SceneStateType.HowToPlayScene,
    LoginFailScene = MessageDefinition.SERVERDOWN_POPUP,
    /// <summary>
    /// AdventureScene resolves to 5 through DestinationEnum.LEVEL_SELECT, and AdvertisementScene
    /// resolves to 16 through SCENE_STATE_MANAGER. These pages therefore share ids with
    /// LEVELSELECT_MANAGER and SCENESTATE_MANAGER.
    /// </summary>
    AdventureScene = (int)MessageData.DestinationEnum.LEVEL_SELECT,
    BriefingScene = (int)SceneStateManager.SceneStateType.BriefDialogScene,
    InstructionScene = (int)SceneStateManager.SceneStateType.InstructionScene,
    BeachShopScene = (int)SceneStateManager.SceneStateType.BeachShopScene,
    BoosterExplanationScene = (int)SceneStateManager.SceneStateType.BoosterExplanationScene,
    MessageCenterScene = (int)SceneStateManager.SceneStateType.MessageCenterScene,
    GamePlayScene = (int)SceneStateManager.SceneStateType.GamePlayScene,
    NoTicketScene = MessageDefinition.NOTICKET_POPUP,
    GetGoldScene = (int)SceneStateManager.SceneStateType.GetGoldScene,
    BoosterActive = (int)SceneStateManager.SceneStateType.BoosterActive,
    AdvertisementScene = (int)MessageData.DestinationEnum.SCENE_STATE_MANAGER,
    CreditScene = (int)SceneStateManager.SceneStateType.CreditScene,
    BoosterUnlock = (int)SceneStateManager.SceneStateType.BoosterUnlock,
    ComingSoon = (int)SceneStateManager.SceneStateType.ComingSoon,
}

/// <summary>
/// MessageDestination and MsgDestination give the same two numbers, the game scene's state number
/// and 6, under different names. ErrorPopup is 33 and OptionPopup is 20.
/// </summary>
public static class MessageDestination
{
    public const int SceneManager = (int)MessageData.DestinationEnum.GAME_SCENE;
    public const int PopupManager = (int)MessageData.DestinationEnum.POPUP_MANAGER;
    public const int ErrorPopup = (int)PageDestination.LoginFailScene;
    public const int OptionPopup = (int)PageDestination.OptionScene;
}

public static class MsgDestination
{
    public const int SceneMsg = (int)MessageData.DestinationEnum.GAME_SCENE;
    public const int PopupMsg = (int)MessageData.DestinationEnum.POPUP_MANAGER;
}

public static class SceneType
{
    public const int MessageCenterScene = (int)PageDestination.MessageCenterScene;
    public const int ParkScene = (int)MessageData.DestinationEnum.LEVEL_SELECT;
}

/// <summary>
/// Open and OnPopupClosed are both SceneEvent.Open, so EventType alone does not separate them. Back
/// is 101, the same number as PopupButtonEvent.RETRY.
/// </summary>
public static class SceneEventType
{
    public const int Open = SceneEvent.Open;
    public const int OnPopupClosed = SceneEvent.Open;
    public const int Close = SceneEvent.Close;
    public const int Back = 101;
    public const int TriggerShuffle = (int)BaseScene.MessageEventType.RESUME;
    public const int GameOverTimeBomb = (int)BaseScene.MessageEventType.HIGHLIGHTBOMB;
    public const int GameOverLose = 103;
}

public enum POPUP_EVENT
{
    ON_CLOSED_POPUP = SceneEvent.Open,
}

public enum GAME_EVENT
{
    ON_PURCHASE_PASSPORT = SceneEvent.BuyPassFromLevelNode,
}

public static class EVENT_GROUP
{
    public const int GAMEPLAY = (int)MessageData.DestinationEnum.GAME_SCENE;
}

public static class MSG_EVENT
{
    public const int PAUSE = (int)BaseScene.MessageEventType.OPTION;
    public const int RESET_BOARD = (int)BaseScene.MessageEventType.RESUME;
    public const int REACH_MAX_MOVE = (int)BaseScene.MessageEventType.NO_MOVE;
    public const int CONSTRAINT_OUT = (int)BaseScene.MessageEventType.LOSE;
    public const int GOAL = (int)BaseScene.MessageEventType.WIN;
}
