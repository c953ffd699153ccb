/// <summary>
/// Declares the game's enumerations: activities, boosters, button and switch states, visual
/// effects, transitions, GUI and popup events, popup kinds, tile layers, tutorial animations and
/// phases, and reward types. Many of these enums give one value several names, and aliased names
/// compare as equal. ToString on an aliased value may return any of its names, so code that matches
/// on names rather than values can behave unexpectedly.
/// </summary>
public enum ActivityType
{
	finishLevel = 0,
	unlockLevel = 1,
	/// <summary>
	/// Alias of unlockLevel; both are 1, so a switch cannot list them as separate cases.
	/// </summary>
	unlockedLevel = unlockLevel,
	unlockChapter = 2,
	unlockGate = 3,
	buyCharm = 4,
	addFriendMapPiece = 5,
	buyMapPiece = 6,
}

public enum BoosterTypeDef
{
	NoBooster = 0,
	FiveMoreMove = 1,
	FiveMoreMoveInGame = 2,
	TenMoreSecond = 3,
	StartWithVHBoom = 4,
	StartWithColorBoom = 5,
	ShuffleGameBoard = 6,
	SwitchTwoFruits = 7,
	RemoveOneFruit = 8,
	FreezeSandCastle = 9,
	DestroyCastle = 10,
	FreezeTime = 11,
	MoreHeartSlots = 12,
	PaintOneFruit = 13,
	/// <summary>
	/// None and NoBooster are both 0, which is also the default of an unassigned BoosterTypeDef
	/// field.
	/// </summary>
	None = NoBooster,
}

public enum CLICK_STATE
{
	UP = 0,
	DOWN = 1,
	DISABLED = 2,
}

public enum SWITCH_STATE
{
	ON = 0,
	OFF = 1,
}

public enum GiftTypeDef
{
	MoreConstraintOne = 0,
}

public enum ICE_FX_TYPE
{
	ICE_CAGE = 0,
	ICE_MAKER = 1,
	/// <summary>
	/// BREAK_CAGE, CAGE_BLAST and COVERED_CAGE all equal ICE_CAGE (0), and BREAK_ICE equals
	/// ICE_MAKER (1), so this enum has only two distinct values.
	/// </summary>
	BREAK_CAGE = ICE_CAGE,
	CAGE_BLAST = ICE_CAGE,
	COVERED_CAGE = ICE_CAGE,
	BREAK_ICE = ICE_MAKER,
}

public enum PARTICLE_FX_TYPE
{
	STAR_BURST = 0,
	STAR_BRUST_MINI = 1,
}

public enum SPRITE_FX_TYPE
{
	BOOM = 0,
	BOOMWHITE = 1,
	BOOMPARTICLE = 2,
	BOOMTIMEBOMB = 3,
	/// <summary>
	/// These aliases reuse the four base values: FX_POP, DIRT_HIT and SWORD_HIT are 0, FX_FLAKE and
	/// BOOM_FX_MASK are 1, and FX_EXPLOISON is 2.
	/// </summary>
	FX_FLAKE = BOOMWHITE,
	FX_POP = BOOM,
	FX_EXPLOISON = BOOMPARTICLE,
	DIRT_HIT = BOOM,
	BOOM_FX_MASK = BOOMWHITE,
	SWORD_HIT = BOOM,
}

public enum STREAK_FX_TYPE
{
	VERTICAL = 0,
	HORISONTAL = 1,
	SURROUND = 2,
	COLOR = 3,
	GRANDCROSS = 4,
	LARGESURROUNDBOMB = 5,
	TIMESURROUNDBOMB = 6,
	/// <summary>
	/// HORIZONTAL and HORIZON are 1, COLOR_BOMB and COLORBOMB are 3, CROSS_ALL, ROUND and STREAK_2
	/// are 2, GRAND_CROSS_ALL is 4 and GRAND_CROSS_COL_ROW is 5; TIMESURROUNDBOMB (6) has no alias.
	/// </summary>
	HORIZONTAL = HORISONTAL,
	HORIZON = HORISONTAL,
	COLOR_BOMB = COLOR,
	COLORBOMB = COLOR,
	CROSS_ALL = SURROUND,
	ROUND = SURROUND,
	STREAK_2 = SURROUND,
	GRAND_CROSS_ALL = GRANDCROSS,
	GRAND_CROSS_COL_ROW = LARGESURROUNDBOMB,
}

public enum TEXT_FX_TYPE
{
	/// <summary>
	/// All three names of this enum share the single value 0.
	/// </summary>
	WHAT = 0,
	SCORE = WHAT,
	STAR_POP_OUT = WHAT,
}

public enum TRANS_TYPE
{
	NONE = 0,
	POSITION = 1,
	ROTATION = 2,
	SCALE = 3,
	COLOR = 4,
	NUMBER = 5,
	PARENT = 6,
	/// <summary>
	/// COUNT is 7, which equals the number of members before it (NONE through PARENT).
	/// </summary>
	COUNT = 7,
}

public enum LEVEL_SELECT_EVENT_TYPE
{
	SHOW_GUI = 0,
	HIDE_GUI = 1,
	UNLOCK_CHAPTER_BY_PASSPORT = 2,
	UPDATE_USER_INFO = 3,
	UPDATE_PASSPORT = 4,
	PLANE_FLYING = 5,
	UPDATE_MAIL_COUNT = 6,
	UPDATE_LOCALIZATON = 7,
	UPDATE_GIFT_ICON = 8,
}

public enum POPUP_EVENT_TYPE
{
	SPAWN = 0,
	DESPAWN = 1,
	SPAWN_SPECIAL = 2,
	DESPAWN_ALL = 3,
}

public enum POPUP_TYPE
{
	TEST_FACEBOOK = 0,
	SUMMARY_WIN = 1,
	BRIEF = 2,
	SUMMARY_FAIL = 3,
	INFO = 4,
	OPTION = 5,
	HOW_TO_PLAY = 6,
	NO_TICKET = 7,
	WELCOME = 8,
	GET_GOLD = 9,
	TEST_FLURRY = 10,
	GET_TICKET = 11,
	BRIEF_MSG = 12,
	FAIL_CONFIRM1 = 13,
	FAIL_CONFIRM2 = 14,
	FAIL_CONFIRM3 = 15,
	FAIL_CONFIRM4 = 16,
	LANGUAGES = 17,
	OPTION2 = 18,
	DEBRIEF = 19,
	COMMING_SOON = 20,
	FEEDBACK = 21,
	MAIL = 22,
	BONUS = 23,
	SHOP = 24,
	NO_MOVE_MSG = 25,
	THANKS_DUDE = 26,
	TEST_STOREKIT = 27,
	ASK_PASSPORT = 28,
	UNLOCK_BOOSTER = 29,
	CONFIRM_BUY_CHARM = 30,
	BRIEF_IN_GAME = 31,
	BOOSTER_FLY_IN = 32,
	MSG_CENTER = 33,
	ERROR = 34,
	CONGRATS_CHARM = 35,
	UNLOCKED_BOOSTER = 36,
	REWARD = 37,
	SERVERDOWN = 38,
	DEBUG = 39,
	CREDIT = 40,
	CIRCLELOADING = 41,
	FACEBOOK_PURCHASE = 42,
	LOTTOPOPUP = 43,
	INVITEPOPUP = 44,
	SHAREPOPUP = 45,
	SUMMERPOPUP = 46,
}

public enum TileLayer
{
	Top = 0,
	Mid = 1,
	Bottom = 2,
}

public enum TutorialAnimPositionType
{
	BottomLeft = 0,
	Center = 1,
	TopLeft = 2,
	/// <summary>
	/// Others is the same value as BottomLeft (0).
	/// </summary>
	Others = BottomLeft,
}

public enum TutorialAnimSpriteType
{
	Bubble_Left = 0,
	Level1 = 1,
	Overlay = 2,
	Char_Apple_Left = 3,
	Level1_2 = 4,
	Level2 = 5,
	Level2_2 = 6,
	Level3 = 7,
	Level6_2 = 8,
	Char_Bucket = 9,
	Bubble_Right = 10,
	Char_Apple_Right = 11,
	Char_Mask = 12,
	Char_Arrow = 13,
	Char_Arrow_Up = 14,
	Level6_3 = 15,
	Level11 = 16,
	Bubble_Combination = 17,
	Bubble_Sand = 18,
	Bubble_Bucket = 19,
	Char_Mask2 = 20,
}

public enum TutorialAnimType
{
	Popup = 0,
	Sprite = 1,
	Hint = 2,
	/// <summary>
	/// Info is the same value as Popup (0).
	/// </summary>
	Info = Popup,
}

public enum TutorialPhaseType
{
	Instruction = 0,
	Quest = 1,
	/// <summary>
	/// Info is the same value as Instruction (0).
	/// </summary>
	Info = Instruction,
}

namespace RewardTypeSet
{
	public enum ActionType
	{
		FIRST_FINISH_LEVEL = 0,
	}

	public enum RewardType
	{
		GOLD = 0,
		/// <summary>
		/// Gold and GOLD are the same value, 0.
		/// </summary>
		Gold = GOLD,
	}
}
