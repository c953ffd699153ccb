/*
 * Welcome scene root. Start marks the scene state as WelcomeScene, and Init, run by SceneManager
 * once loading is done, spawns the welcome popup, lays out the background and logo, starts
 * purchase, ads, notification and review helpers and applies two checks on saved user data. Input
 * is passed only to PopupManager.
 */
using UnityEngine;
using System;

public class WelcomeScreen : BaseScene
{
    private Button buttonPlay; 
    private Button buttonSocial;
    private Transform logo;

    public override void Start()
    {
        base.Start();

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.WelcomeScene);
        SceneStateManager.IsLoading = false;
    }

    /// <summary>
    /// Calls the parameterless ProcessInput of BaseScene each frame; its result is not used.
    /// </summary>
    void Update()
    {
        // process input
        if (ProcessInput())
        {
            // input processed, return
        }
    }

    public override void Init()
    {
        Debug.LogWarning("WelcomeScreen.Init()");
        
        // SpawnWelcomePopup
        PopupManager.inst.SpawnPopup(POPUP_TYPE.WELCOME, string.Empty, null);

        Transform bg = this.transform.FindChild("Background");

        bg.localScale = new Vector3(1, 1.109f, 1);
        // Dividing by APP_SCALE puts the background at screen centre once scaled: 1280x720 at
        // scale 2 gives (320, 180, 100). It is then reparented under the camera.
        bg.localPosition = new Vector3(Screen.width * 0.5f / Main.APP_SCALE, Screen.height * 0.5f / Main.APP_SCALE, 100f);


        bg.parent = SceneManager.inst.currentScene.transform;
       
        logo = this.transform.FindChild("Logo");
        // Same vertical offset as the loader's logo, so the logo stays in place between the two
        // screens.
        logo.localPosition = new Vector3(
            Screen.width * 0.5f / Main.APP_SCALE,
            Screen.height * 0.5f / Main.APP_SCALE + Screen.height / (4.5f * Main.APP_SCALE),
            99f);

        PurchaseUtility.InitItemList();

        AdsvertiseUtility.Init();

        LocalNotificationUtility.Init();

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.WelcomeScene);
        SceneStateManager.IsLoading = false;

        ReviewAppNotificationUtility.Init();

        // Gold above PredefinedAmount is logged, reset to zero, freezeTime and moreTicket are
        // cleared, tickets are capped at 5 and the user data is saved.
        if(Main.inst.userInfo.gold > GameConfig.inst.PredefinedAmount)
        {

            FlurryCustomEventManager.inst.LogEventCheatUser(GameConfig.inst.PredefinedAmount, Main.inst.userInfo.gold);
            Main.inst.userInfo.cheatLogged = true;
            Main.inst.userInfo.lastPredefined = GameConfig.inst.PredefinedAmount;
            Main.inst.userInfo.gold = 0;
            Main.inst.userInfo.freezeTime = false;
            Main.inst.userInfo.moreTicket = false;
            if (Main.inst.userInfo.ticket > 5)
            {
                Main.inst.userInfo.ticket = 5;
            }
            UserInfoManager.Save();
        }

        // The UTC date as "yyyy/MM/dd" is compared with the stored string, so the event is logged
        // and saved at most once per UTC day.
        if (Main.inst.userInfo.lastActiveTime != DateTime.UtcNow.ToString("yyyy/MM/dd"))
        {
            FlurryCustomEventManager.inst.LogEventActiveUser(DateTime.UtcNow.ToString("yyyy/MM/dd"));
            Main.inst.userInfo.lastActiveTime = DateTime.UtcNow.ToString("yyyy/MM/dd");
            UserInfoManager.Save();
        }

    }

    #region Input
    /// <summary>
    /// Returns true only when PopupManager handles the ray.
    /// </summary>
    public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        Ray ray = GetRay(inputPosition);
        if (PopupManager.inst.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        return false;
    }

    #endregion

    public void DisplayLogo(bool show)
    {
        logo.gameObject.SetActive(show);
    }

}
