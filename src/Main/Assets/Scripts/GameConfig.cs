using UnityEngine;

/**
 * The game's settings, a MonoBehaviour of "MainScene".
 * */

public class GameConfig : MonoBehaviour
{
    public static GameConfig inst;
    public static string currentVersion = "1.25.15";

    // hearts (tickets)
    public int TicketSlot = 5;
    public int ExtraTicketSlot = 8;
    public int TicketCountDown = 1800;          // seconds for one heart
    public int TicketSale = 10;                 // gold for a full set of hearts
    public int[] PassportSale = { 10, 15, 20, 0 }; // gold for the passports still missing, by passports held (all three: none)
    public int LottoCountDown = 8 * 3600;
    public int InviteCountDown = 24 * 3600;
    public int StruckDay = 7;
    public int PredefinedAmount = 100000;       // more gold than this is a cheat

    // game play
    public float EndGameDelay = 2.0f;
    public float DestroyPercentToSpawnBall = 0.5f;
    public int FailSearchMaximun = 5;

    // network
    public float Timeout = 10.0f;
    public int FriendScoreRefreshTime = 10;     // minutes
    public int FriendProgressRefreshTime = 10;  // minutes

    // ads
    public float StaticAdsRemainingTime = 3.0f;
    public float StaticAdsContinueTime = 5.0f;
    public string StaticAdsAndroidUrl = "market://details?id=com.juicecubes.lostcubes";

    // facebook
    public string FacebookUrl = "https://www.facebook.com/juicecubes";
    public string FacebookAppUrl = "fb://page/juicecubes";
    public int FacebookProfileSize = 100;
    public int FacebookProfilePicUpdateInterval = 24; // hours

    // shop
    public float GetGoldTextDelay = 0.5f;
    public float GetGoldTextTime = 1.0f;
    public float GetGoldCallbackDelay = 0.5f;
    public string AllowedPriceChars = "0123456789.,";

    public string EULAAndroidUrl = "https://www.juicecubes.example/eula";
    public string PivacyAndroidUrl = "https://www.juicecubes.example/privacy";

    void Awake()
    {
        inst = this;
    }

    // the score of a path is multiplied by its length
    public float GetScoreMultiply(int pathLength)
    {
        return pathLength;
    }
}
