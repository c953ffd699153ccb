using UnityEngine;
using System.Collections;

/**
 * The game's start: the MonoBehaviour of "MainScene", which LoaderScene loads.
 * Sets up the managers that nothing else starts, then opens the welcome screen.
 * */

public class Main : MonoBehaviour
{
    public static Main inst;

    public const float BASE_WIDTH = 640.0f;
    public static float APP_SCALE = 1.0f;
    public static bool debugGenerateAllData = false;

    public string flurryKey = "JuiceCubesAndroid";

    public UserInfo userInfo;
    public LevelData currentLevelData;
    public bool isGamePaused = false;

    void Awake()
    {
        inst = this;
        DontDestroyOnLoad(gameObject);
        APP_SCALE = (float)Screen.width / BASE_WIDTH;
    }

    // the managers of MainScene set their inst in Start: Init waits one frame for them
    IEnumerator Start()
    {
        yield return null;
        Init();
    }

    public void Init()
    {
        Debug.Log("Main.Init()");
        Device.Init();
        FileVersionData.Load();
        Localization.Init(GameSetting.inst.languageCode);
        FacebookEventLoggerManager.Init();
        FlurryUtility.Init(flurryKey, null, false);
        LevelDataManager.Init();
        PromotionData.Init();
        AchievementManager.Init();
        GiftManager.inst.Init();
        RewardManager.inst.Init();
        BoosterManager.inst.Init();
        // ServerUserManager loads the profile: the account's when the Facebook session was kept, else the guest's
        ServerUserManager.inst.Init(OnServerInit);
    }

    void OnServerInit(bool success)
    {
        Debug.Log("Main.OnServerInit() " + success);
        SceneManager.inst.LoadScene("WelcomeScreen");
    }

    void OnApplicationPause(bool paused)
    {
        isGamePaused = paused;
        if (paused && userInfo != null)
            UserInfoManager.Save();
    }

    void OnApplicationQuit()
    {
        if (userInfo != null)
            UserInfoManager.Save();
    }
}
