/*
 * Drives the welcome screen. Start lays out the background, logo and corner buttons from the
 * screen size and hides connect when already logged in. ProcessInput routes the buttons: play
 * starts the game directly or after a server PlayCheck. Connect loads server data with all four
 * buttons disabled until ServerLoadSuccess starts the game or ServerLoadFailed re-enables them.
 * Update polls SceneStateManager messages, where a close-app message shows an Android exit alert
 * whose OK answer schedules local notifications and quits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Welcome screen with play, connect, options and credit buttons
/// </summary>
public class WelcomePopup : BasePopup
{
    #region Variables
    Button buttonPlay;
	Button buttonInfo;
	Button buttonSocial;
	Button buttonFlurry;
	Button buttonOptions;
	Button buttonStoreKit;
	Button buttonConnect;
	Button buttonResetData;    
    Button buttonCredit;
    Switch switchSound;

    tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
    /// <summary>
    /// Cleared while the exit alert is open and set back after its answer, so no button reacts
    /// behind the dialog.
    /// </summary>
    bool isEnableInput = true;
    #endregion

    #region Methods

    public WelcomePopup ()
        : base()
    {
    }

    /// <summary>
    /// Static, so it outlives this popup instance. StartGame sets it, and it gates the
    /// notifications scheduled on exit.
    /// </summary>
    private static bool hasStartedGame = false;

    // Use this for initialization
    void Start()
    {
        // ScaleOUT is the clip DespawnPopup plays and IsFinishedDestroy checks.
        destroyAnimName = "ScaleOUT";
        transform.localScale = Vector3.one;

        node = transform.FindChild("TransformNode");
        Transform bg = transform.FindChild("Background");
        bg.localPosition = new Vector3(0, 0, 41);

        bg.localScale = new Vector3(1, 1.109f, 1);

        Transform logo = transform.FindChild("Logo");
        // The logo height follows the screen height over APP_SCALE. For example, a height of 1280
        // with APP_SCALE 2 places it 1280/9, about 142.2 units, up.
        logo.localPosition = new Vector3(0, Screen.height / (4.5f * Main.APP_SCALE), 40);

        buttonPlay = node.FindChild("ButtonPlay").GetComponent<Button>();
        buttonConnect = node.FindChild("ButtonConnect").GetComponent<Button>();
        buttonOptions = node.FindChild("ButtonOption").GetComponent<Button>();
        buttonCredit = node.FindChild("ButtonCredit").GetComponent<Button>();

        Transform opTransform = buttonOptions.gameObject.transform;
        // Pins options to the bottom-left corner, 60 units in from each edge. With a 720x1280
        // screen and APP_SCALE 2 the half extents are 180 and 320, giving (-120, -260).
        opTransform.localPosition = new Vector3(-(Screen.width / (2.0f * Main.APP_SCALE)) + 60, -(Screen.height / (2.0f * Main.APP_SCALE)) + 60, opTransform.localPosition.z);
        Transform crTransform = buttonCredit.gameObject.transform;
        // Mirrors the options placement to the bottom-right, (120, -260) in the same example, and
        // reuses the options button's z.
        crTransform.localPosition = new Vector3((Screen.width / (2.0f * Main.APP_SCALE)) - 60, -(Screen.height / (2.0f * Main.APP_SCALE)) + 60, opTransform.localPosition.z);

        if (ServerUserManager.inst.IsLoggedIn)
        {
            // A zero scale hides the connect button. LogoutCallback restores it, and DespawnPopup
            // skips animating it.
            buttonConnect.transform.localScale = Vector3.zero;
        }

        SetAllText();

		btnList.Add(buttonPlay);
		btnList.Add(buttonConnect);
		btnList.Add(buttonOptions);
        btnList.Add(buttonCredit);
        toShow				= true;
        isEnableInput = true;
	}

    /// <summary>
    /// Passed to the options popup as its callback. The string argument is ignored and only the
    /// login state is checked.
    /// </summary>
    public void LogoutCallback(string m = "")
    {
        if (!ServerUserManager.inst.IsLoggedIn)
        {
            buttonConnect.transform.localScale = Vector3.one;
        }        
    }

    /// <summary>
    /// Update the UI here
    /// </summary>
	public override void Update()
	{		
        base.Update();

        // Messages addressed to the WelcomePopup state are handled every frame.
        CheckSceneStateMessage();
    }

    /// <summary>
    /// server message callback...
    /// </summary>
    /// <param name="message"></param>
    public void ServerLoadSuccess(string message)
    {
        Debug.Log("Done Loading!!!");        
        // The server message is forwarded to StartGame, which does not read it.
        StartGame(message);
    }

    public void ServerLoadFailed(string error)
    {
        Debug.Log("WelcomePopup.ServerLoadFailed() Error: " + error);

        {
            // The checks run in order. Text containing "server" (case-sensitive) shows the
            // server-down popup. Otherwise "cancel" in any case shows a plain error. Anything else
            // shows an error popup, passing "facebook" when that word appears.
            if (error.Contains("server"))
            {
                Debug.Log("WelcomePopup.ServerLoadFailed() Contains Error: server");
                PopupManager.inst.SpawnPopup(POPUP_TYPE.SERVERDOWN, string.Empty);
            }
            else if (error.ToLowerInvariant().Contains("cancel"))
            {
                Debug.Log("WelcomePopup.ServerLoadFailed() Contains Error: canceled operation");
                PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, string.Empty);
            }            
            else {
                Debug.Log("WelcomePopup.ServerLoadFailed() Contains Error: ELSE");
                PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, error.Contains("facebook") ? "facebook" : string.Empty);
            }
        }

		Debug.Log("Failed - " + error);
		// Re-enables the four buttons the connect handler disabled, so the user can try again.
		buttonPlay.disabled = false;
		buttonConnect.disabled = false;
        buttonOptions.disabled = false;
        buttonCredit.disabled = false;
    }
    #region Methods
    public void StartGame(string param)
    {
        // Recorded so the exit path schedules ticket and lotto notifications only after a game has
        // been started.
        hasStartedGame = true;
        ServerUserManager.inst.successEventCallBack = null;
        ServerUserManager.inst.failedEventCallBack = null;

        int currentLevel = Main.inst.userInfo.GetLastUnlockedLevel();
        Main.inst.currentLevelData = null;
        // When the last unlocked level is 1, level 1 is loaded into the game screen and its play
        // count raised. Any other value opens level select instead.
        if (currentLevel == 1)
        {
            Main.inst.userInfo.levelId = 1;
            Main.inst.currentLevelData = LevelDataManager.LoadLevel(1);
            SceneManager.inst.LoadScene("GameScreen", false, true);

            Main.inst.userInfo.InscreaseLevelPlayCount(Main.inst.userInfo.levelId);
        }
        else {
            SceneManager.inst.LoadScene("LevelSelect", false, true);
        }
    }

    public void LoginFail(string error)
    {
        PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, string.Empty);

        buttonPlay.disabled = false;
        buttonConnect.disabled = false;
        buttonOptions.disabled = false;
        buttonCredit.disabled = false;
        
    }

	/// <summary>
	///		Handle general input (click) on the popup
	///		Return true if an input is consumed
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
        // Input is blocked while the exit alert is waiting for an answer.
        if (!isEnableInput)
            return false;
		// prevent double click on the popup when 
		// this popup is still fading while there are more events are fired		
		if(toDestroy) { return false; }

		if(buttonPlay != null && buttonPlay.ProcessInput(pressed, hold, released, ray))
		{
            EtceteraAndroid.teardownTTS();			
            SceneStateManager.IsLoading = true;

            // Logged-in players go through PlayCheck with StartGame as both the success and the
            // failure callback, so play continues either way. Guests start at once.
            if (ServerUserManager.inst.IsLoggedIn)
                ServerUserManager.inst.PlayCheck(StartGame, StartGame);
            else
                StartGame(string.Empty);
        }

        if (buttonConnect != null && buttonConnect.ProcessInput(pressed, hold, released, ray))
        {
            // All four buttons stay disabled until ServerLoadSuccess moves on or ServerLoadFailed
            // re-enables them.
            ServerUserManager.inst.LoadAllInitialServerUserData(ServerLoadSuccess, ServerLoadFailed);			
			buttonPlay.disabled = true;
			buttonConnect.disabled = true;
            buttonOptions.disabled = true;
            buttonCredit.disabled = true;
        }

		if (buttonSocial != null && buttonSocial.ProcessInput(pressed, hold, released, ray))
		{
		}
        
		if (buttonFlurry != null && buttonFlurry.ProcessInput(pressed, hold, released, ray))
		{
            //disconnect user --- 
            ServerUserManager.inst.LogOut();
		}
        
        if (buttonStoreKit != null && buttonStoreKit.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.TEST_STOREKIT, string.Empty);
		}
        
		if (buttonOptions != null && buttonOptions.ProcessInput(pressed, hold, released, ray))
		{
            PopupManager.inst.SpawnPopup(POPUP_TYPE.OPTION2, string.Empty, LogoutCallback);
        }

        if (buttonCredit != null && buttonCredit.ProcessInput(pressed, hold, released, ray))
        {
            // Hides the welcome screen logo when that component is present, despawns this popup
            // and then opens the credit popup as a special popup.
            WelcomeScreen ws = SceneManager.inst.currentScene.GetComponent<WelcomeScreen>();
            if (ws != null)
                ws.DisplayLogo(false);
            PopupManager.inst.DespawnPopup(this, false, false);
            PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.CREDIT, string.Empty, null, false);
        }
        // Every branch falls through to here, so no input is reported consumed and several buttons
        // are tested against the same event.
        return false;
	}

    private void RetryLogin(string param)
    {
        // Passes itself as the failure callback, so PlayCheck is repeated after each failure until
        // it succeeds.
        ServerUserManager.inst.PlayCheck(StartGame, RetryLogin);
    }

    public override void SetAllText()
	{
        buttonPlay.SetText(Localization.res.Play.ToUpper());
        buttonConnect.SetText(Localization.res.Connect.ToUpper());
    }
	
	public override void DespawnPopup()
	{
        Animation[] anims = node.GetComponentsInChildren<Animation>();
        foreach (var a in anims)
        {
            // Only children with a nonzero x scale that own the clip play it, so a hidden connect
            // button is skipped.
            if(a.gameObject.transform.localScale.x != 0 && a.GetClip(destroyAnimName) != null)
                a.Play(destroyAnimName);
        }

        toDestroy = true;
	}

    public override bool IsFinishedDestroy()
    {
        // Finished once toDestroy is set and the play button's Anim child has shrunk to zero on
        // either axis or has stopped playing ScaleOUT.
        return toDestroy && (node.FindChild("ButtonPlay").FindChild("Anim").localScale.y <= 0 || node.FindChild("ButtonPlay").FindChild("Anim").localScale.x <= 0 || !node.FindChild("ButtonPlay").FindChild("Anim").animation.IsPlaying(destroyAnimName));
    }


    public void EnableButton(bool status)
    {
        // status is written straight to disabled, so true disables all four buttons and false
        // enables them.
        buttonPlay.disabled = status;
        buttonConnect.disabled = status;
        buttonOptions.disabled = status;
        buttonCredit.disabled = status;
    }

    private void CheckSceneStateMessage()
    {
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.WelcomePopup);
        if (msgList != null && msgList.Count > 0)
        {
            // CloseApp blocks input and shows an OK/Cancel alert after subscribing the answer
            // handler. Open spawns the options popup as the button does.
            Utils.LogWarning("WelcomeScene.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
            foreach (var msg in msgList)
            {
                switch (msg.EventType)
                {
                    case (int)SceneStateManager.SceneEvent.CloseApp:
                        isEnableInput = false;
                        Utils.LogWarning("WelcomeScene.CheckSceneStateMessage() msg.EventType: SceneEvent.CloseApp");
                        EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraExitOkCancelPressed;
                        EtceteraAndroid.showAlert(Localization.res.ExitWarningTitle, Localization.res.ExitWarningBody, Localization.res.OK, Localization.res.Cancel);
                        break;

                    case (int)SceneStateManager.SceneEvent.Open:
                        Utils.LogWarning("WelcomeScene.CheckSceneStateMessage() msg.EventType: SceneEvent.Open");
                        PopupManager.inst.SpawnPopup(POPUP_TYPE.OPTION2, string.Empty, LogoutCallback);
                        break;
                }
            }

            // Clearing after the loop makes each message handled once.
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.WelcomePopup);
        }
    }

    private void onEtceteraExitOkCancelPressed(string msg)
    {
        // The answer is compared with the localized OK label, ignoring case. Any other answer just
        // unsubscribes.
        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            Utils.LogWarning("Main:Exit App OK");
            StopAllCoroutines();

            //note: exit buttons will set reminder on local notification now...
            SetNotificationForTotalTimeToGenerateFullTicket();

            // Notifications are scheduled before quitting, and the process is then killed.
            Application.Quit();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }
        else
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }

        // Input is re-enabled on either answer.
        isEnableInput = true;
    }

    private void SetNotificationForTotalTimeToGenerateFullTicket()
    {
        // Nothing is scheduled unless StartGame has run in this process.
        if (!hasStartedGame) return;
        
        //remaining ticket time count...
        int ticketSlot = 0;
        // moreTicket picks ExtraTicketSlot as the capacity, otherwise TicketSlot.
        if (Main.inst.userInfo.moreTicket)
        {
            ticketSlot = GameConfig.inst.ExtraTicketSlot;
        }
        else
        {
            ticketSlot = GameConfig.inst.TicketSlot;
        }
        Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() totalTicker: " + ticketSlot);

        int diffTicket = ticketSlot - Main.inst.userInfo.ticket;
        Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() DiffTicket: " + diffTicket);

        if (diffTicket == 0)
        {
            // A full ticket count cancels the full-ticket reminder with -1.
            LocalNotificationUtility.SetTimeCount((int)LocalNotification.eFullTicket, -1);
        }
        else
        {
            // The timer counts one full countdown for each missing ticket after the first, plus
            // UpdateTicket's remaining seconds. For example, capacity 5, 2 tickets and an
            // 1800-second countdown give 3600 plus that remainder.
            int totalSecond = GameConfig.inst.TicketCountDown * (diffTicket - 1);
            totalSecond += Convert.ToInt32(Main.inst.userInfo.UpdateTicket().TotalSeconds);

            LocalNotificationUtility.SetTimeCount((int)LocalNotification.eFullTicket, totalSecond);
            Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() totalSecond: " + totalSecond);
        }

        // With a lotto start time set, the scratch-card reminder uses GetLottoTime's remaining
        // seconds, or 5 seconds when that is zero. With none set, the reminder is cancelled with
        // -1.
        if (Main.inst.userInfo.startLottoTime != 0)
        {            
            TimeSpan forReminder = Main.inst.userInfo.GetLottoTime();

            if (forReminder != TimeSpan.Zero)
            {
                LocalNotificationUtility.SetTimeCount((int)LocalNotification.eFreeScratchCardIsAvailable, Convert.ToInt32(forReminder.TotalSeconds));
            }
            else if(Main.inst.userInfo.startLottoTime != 0)
            {
                LocalNotificationUtility.SetTimeCount((int)LocalNotification.eFreeScratchCardIsAvailable, 5);                
            }
        }
        else
        {
            LocalNotificationUtility.SetTimeCount((int)LocalNotification.eFreeScratchCardIsAvailable, -1);
        }
        // Starts local notifications only after both timers are set.
        LocalNotificationUtility.StartLocalNotification();
    }
    #endregion
    #endregion
}
