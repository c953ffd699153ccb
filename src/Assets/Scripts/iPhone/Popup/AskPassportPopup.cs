/*
 * Shows the popup that offers ways to get the passports a level needs: buying them with gold,
 * asking friends through the social login, connecting to the server, a timed search draw, and a
 * reward video. Start reads the player's passport count and friend scores, fills the ticket slots,
 * and queues the buttons that BasePopup reveals one by one. ProcessInput then dispatches presses,
 * and the buy, connect and ask flows finish in the callbacks below. Update keeps a 24-hour
 * countdown on screen and closes the popup when a close message arrives for the NoTicketScene
 * destination that Start made current.
 */
using System;
using System.Linq;
using GameScene.Data.GameObject;
using GameScene.Utils;
using UnityEngine;
using MilenorUtility = NestCode.Utility;

public class AskPassportPopup : BasePopup
{
    private Button buttonAsk;
    private Button buttonClose;
    private Button buttonBuy;
    private Button buttonConnect;
    private Button buttonSearch;
    private Button buttonVDO;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    private tk2dTextMesh mainGoldText;
    private tk2dTextMesh timeLottoText;
    /// <summary>
    /// Passports held for the current level, from 0 to 3; also the index into the PassportSale
    /// price table.
    /// </summary>
    private int passport = 0;
    /// <summary>
    /// Last unlocked level when Start ran; Update stops refreshing the timer once userInfo.levelId
    /// differs from it, and LoginSuccessCallback compares it with the level known after login.
    /// </summary>
    private int currentLevel;
    private int currentMap;
    /// <summary>
    /// Set while a purchase is pending, so all input is ignored until GetGoldCallback runs.
    /// </summary>
    private bool isWaitForServerResponse = false;
    private Transform timerNode;
    /// <summary>
    /// Set while the Connect login runs; buttons are ignored until one of the login callbacks
    /// clears it.
    /// </summary>
    private bool isLoggingIn = false;

    /// <summary>
    /// LoginSuccessCallback also calls this method to rebuild the popup from the current login and
    /// score state.
    /// </summary>
    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonBuy = node.FindChild("ButtonBuy").gameObject.GetComponent<Button>();
        buttonSearch = node.FindChild("ButtonSearch").gameObject.GetComponent<Button>();
        buttonVDO = node.FindChild("VDOgroup").FindChild("ButtonVDO").gameObject.GetComponent<Button>();

        buttonSearch.SetText(Localization.res.Search.ToUpper());
        buttonSearch.gameObject.SetActive(false);

        Localization.setLocalizeText(node, "Title", Localization.res.AskPassportTitle.ToUpper());

        timerNode = node.FindChild("TimerNode");
        timeLottoText = timerNode.FindChild("Anim").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
        // The French locale puts a space before the colon.
        if (Localization.code == "fr-FR")
        {
            Localization.setLocalizeText(node.FindChild("PanelGold").transform, "YourBalance", Localization.res.YourBalance.ToUpper() + " :");
        }
        else
        {
            Localization.setLocalizeText(node.FindChild("PanelGold").transform, "YourBalance", Localization.res.YourBalance.ToUpper() + ":");
        }

        Localization.setLocalizeText(node.FindChild("VDOgroup").FindChild("ButtonVDO").FindChild("Anim").transform, "Text", Localization.res.GetFree.ToUpper());
        Localization.setLocalizeText(node.FindChild("VDOgroup").FindChild("ButtonVDO").FindChild("Anim").transform, "Text2", Localization.res.WatchVideo.ToUpper());


        currentLevel = Main.inst.userInfo.GetLastUnlockedLevel();
        currentMap = LevelDataManager.GetCurrentLevelMap(currentLevel);

        // Logged-in players get the Ask button, and the Connect button's visual is scaled to zero.
        // Otherwise Connect is wired and buttonAsk is left unset, which the input and button-list
        // checks rely on.
        if (ServerUserManager.inst.IsLoggedIn)
        {
            buttonAsk = node.FindChild("ButtonAsk").gameObject.GetComponent<Button>();
            buttonAsk.SetText(Localization.res.AskPassportAskBtn.ToUpper());
            node.FindChild("ButtonConnect").FindChild("Anim").localScale = Vector3.zero;
            buttonConnect = null;
        }
        else
        {
            buttonConnect = node.FindChild("ButtonConnect").GetComponent<Button>();
            buttonConnect.SetText(Localization.res.Connect.ToUpper());
        }

        if (Main.inst.userInfo.GetLastUnlockedLevel() != 10002)
        {
            Localization.setLocalizeText(node, "Text", Localization.res.AskPassportDesc.ToUpper());
        }
        else
        {
            Localization.setLocalizeText(node, "Text", Localization.res.AskPassportDescOld.ToUpper());
        }
        Localization.setLocalizeText(node, "Text2", Localization.res.UnlockNow.ToUpper());

        // The level's stored hiscore is read as its passport count, capped at 3. With all three
        // held, the text shows the chapter title for levelId + 1, falling back to a fixed word,
        // and the gold panel is moved away by translating it 1000 units on each axis.
        passport = Main.inst.userInfo.GetLevelHiscore(Main.inst.userInfo.levelId);
        if (passport >= 3)
        {
            passport = 3;

            string title = XmlTaglocalization.GetLocalizationTextFromTag("Chapter" + (Main.inst.userInfo.levelId + 1)).ToUpper();
            if (String.IsNullOrEmpty(title))
            {
                title = "Island";
            }
            tk2dTextMesh textPassport = node.FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
            textPassport.text = title;
            textPassport.Commit();

            node.FindChild("PanelGold").transform.Translate(1000, 1000, 1000);
        }
        else
        {
            mainGoldText = node.FindChild("PanelGold").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
            mainGoldText.text = Main.inst.userInfo.gold.ToString();
            mainGoldText.Commit();
        }

        bool isFriendShow = false;
        if (ServerUserManager.inst.serverFriendScoreList != null)
        {
            ServerFriendScoreList serverFriendScoreList = ServerUserManager.inst.serverFriendScoreList;
            if (serverFriendScoreList != null)
            {
                ServerFriendScore currentLevelServerFriendInfo = serverFriendScoreList.friendScoreList.Find(m => m.levelID == Main.inst.userInfo.levelId);
                if (currentLevelServerFriendInfo != null)
                {
                    // Friends who scored on this level count as passports. With 2 held and 5
                    // friend scores, the count is capped at 3, stored back as the hiscore, and 3
                    // slots are filled.
                    if (currentLevelServerFriendInfo.friendScores.Count > passport)
                    {
                        int maxTicket = currentLevelServerFriendInfo.friendScores.Count;
                        if (maxTicket > 3)
                        {
                            maxTicket = 3;
                        }
                        if (maxTicket > passport)
                        {
                            Main.inst.userInfo.SetLevelHiscore(Main.inst.userInfo.levelId, maxTicket);
                            passport = maxTicket;
                        }
                    }

                    // Each held slot gets the unlocked frame, the friend's picture when the friend
                    // list is loaded and finds the id, and the check animation. isFriendShow is
                    // set whenever the slot has a friend score and the friend list is loaded, even
                    // if no picture was found.
                    for (int i = 0; i < passport; i++)
                    {
                        Transform panelAvatar = node.FindChild("Ticket" + (i + 1)).FindChild("FriendInd").FindChild("Sprite");

                        if (panelAvatar != null)
                        {
                            panelAvatar.FindChild("bg").GetComponent<tk2dSprite>().SetSprite("frame_unlock");
                            if (i < currentLevelServerFriendInfo.friendScores.Count && ServerUserManager.inst.fbFriendList != null)
                            {
                                FacebookFriend friend = ServerUserManager.inst.fbFriendList.GetFriendById(currentLevelServerFriendInfo.friendScores[i].facebookID);
                                if (friend != null)
                                {
                                    friend.LoadPicture(panelAvatar);
                                }
                                isFriendShow = true;
                            }
                        }

                        Transform ticket  = node.FindChild("Ticket" + (i + 1)).FindChild("Ticket");
                        if (ticket != null)
                        {
                            ticket.GetComponent<tk2dAnimatedSprite>().Play("passportcheck");
                        }
                    }
                }
            }
        }

        // When no slot showed a friend, the slots still get the unlocked frame but no check
        // animation.
        if (!isFriendShow)
        {
            for (int i = 0; i < passport; i++)
            {
                Transform panelAvatar = node.FindChild("Ticket" + (i + 1)).FindChild("FriendInd").FindChild("Sprite");
                panelAvatar.FindChild("bg").GetComponent<tk2dSprite>().SetSprite("frame_unlock");
            }
        }

        // Buttons are added in reveal order: buy, then ask or connect, then search, with close
        // last. Search is added only when no draw has started and the same level check as above
        // passes. With 3 passports only close is added and the unlock hint is hidden.
        if (passport < 3)
        {
            // The price is PassportSale indexed by the passports already held, so holding 1 shows
            // PassportSale[1].
            buttonBuy.SetText(GameConfig.inst.PassportSale[passport].ToString());
            btnList.Add(buttonBuy);
            if (buttonAsk != null)
            {
                btnList.Add(buttonAsk);
            }
            if (buttonConnect != null)
            {
                btnList.Add(buttonConnect);
            }
            if (buttonSearch != null && Main.inst.userInfo.startLottoTime == 0 && Main.inst.userInfo.GetLastUnlockedLevel() != 10002)
            {
                btnList.Add(buttonSearch);
            }
        }
        else
        {
            node.FindChild("Text2").localScale = Vector3.zero;
        }
        btnList.Add(buttonClose);
        toShow = true;
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.NoTicketScene);
    }

    public override void Update()
    {
        base.Update();

        // This runs before the level check, so a close request is handled even when the timer is
        // not refreshed.
        CheckSceneStateMessage();

        // The difference is read as 100-nanosecond ticks, the unit of ToFileTime, so ts is 24
        // hours minus the time elapsed since countDownStartTime.
        long ticks = DateTime.Now.ToFileTime() - Main.inst.userInfo.countDownStartTime;

        TimeSpan ts = TimeSpan.FromHours(24) - TimeSpan.FromTicks(ticks);


        if (Main.inst.userInfo.levelId != currentLevel)
        {
            return;
        }

        if (ts > TimeSpan.Zero)
        {
            // The timer animates in only once, while its Anim scale is still zero.
            if (timerNode.FindChild("Anim").localScale.x == 0)
            {
                timerNode.FindChild("Anim").animation.Play("ScaleIN");
            }

            // Seconds are shown one higher, so 21:59:30.4 remaining displays as 21:59:31.
            timeLottoText.text = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + (ts.Seconds + 1).ToString("00");
            timeLottoText.Commit();

        }
        else if (Main.inst.userInfo.startLottoTime != 0)
        {
            // After the countdown ends, the text stays at zero once a search draw has been
            // started.
            timeLottoText.text = "00:00:00";
            timeLottoText.Commit();
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy)
        {
            return false;
        }

        if (isWaitForServerResponse)
        {
            return false;
        }

        // Buttons are tested in order. Close, buy and ask return true at once, while video,
        // connect and search fall through, so later buttons are still tested in the same call and
        // the method returns false.
        if (!isLoggingIn)
        {
            if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
            {
                // Restores the previous scene state, tells LevelSelect that the popup closed, then
                // despawns the popup.
                SceneStateManager.SwitchToPreviousScene();

                SceneManager.inst.PushMessageData(new MessageData() { From = (int)GAME_OBJECT_TYPE.POPUP, To = SceneEnum.LevelSelect, EventType = (int)POPUP_EVENT.ON_CLOSED_POPUP });
                PopupManager.inst.DespawnPopup(this);

                return true;
            }
            if (buttonBuy != null && buttonBuy.ProcessInput(pressed, hold, released, ray))
            {
                // Input stays locked until GetGoldCallback runs: directly when the gold already
                // covers the price, or from the get-gold popup otherwise.
                isWaitForServerResponse = true;
                if (Main.inst.userInfo.gold >= GameConfig.inst.PassportSale[passport])
                {
                    GetGoldCallback("FullPassport");
                }
                else
                {
                    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, "FullPassport", GetGoldCallback);
                }
                return true;
            }
            if (buttonAsk != null && buttonAsk.ProcessInput(pressed, hold, released, ray))
            {
                // Without a social session one is opened first; with a session, the ask request
                // goes out at once through SessionOpenedCallback.
                if (!ServerUserManager.inst.SocialHelper.IsLoggedIn)
                {
                    Debug.Log("#### CAll OpenSession ####");
                    ServerUserManager.inst.OpenSession(SessionOpenedCallback, FailOpenSessionCallback);
                }
                else
                {
                    Debug.Log("#### Session Valid ####");
                    SessionOpenedCallback(String.Empty);
                }
                return true;
            }
            if (buttonVDO != null && buttonVDO.ProcessInput(pressed, hold, released, ray))
            {
                MilenorUtility.ShowVideoAds("RewardVideo", "AddPassport");
                // The video group is hidden right after the ad is requested.
                node.FindChild("VDOgroup").gameObject.SetActive(false);
            }

            if (buttonConnect != null && buttonConnect.ProcessInput(pressed, hold, released, ray))
            {
                Debug.Log("#### CALL Load All ####");
                ServerUserManager.inst.LoadAllInitialServerUserData(LoginSuccessCallback, LoginFailCallback);
                isLoggingIn = true;
            }

            if (buttonSearch != null && buttonSearch.ProcessInput(pressed, hold, released, ray))
            {
                // Counts the stored passport slots for the last unlocked level that qualify. Every
                // slot counts when no friend score entry exists for the level; otherwise only
                // slots whose friend id contains "lotto" count. Hiscore 2 with ids ["lotto1",
                // another id] gives 1.
                int validFriendScore = 0;
                int alastUnlock = Main.inst.userInfo.GetLastUnlockedLevel();
                if (ServerUserManager.inst.serverFriendScoreList == null)
                {
                    ServerUserManager.inst.serverFriendScoreList = new ServerFriendScoreList();
                }
                if (ServerUserManager.inst.serverFriendScoreList.friendScoreList == null)
                {
                    ServerUserManager.inst.serverFriendScoreList.friendScoreList = new System.Collections.Generic.List<ServerFriendScore>();
                }
                int firstFriendScore = Main.inst.userInfo.GetLevelHiscore(alastUnlock);
                ServerFriendScore currentValidFrSc = ServerUserManager.inst.serverFriendScoreList.friendScoreList.Find(m => (m.levelID == alastUnlock));
                for (int k = 0; k < firstFriendScore; k++)
                {
                    if (currentValidFrSc == null)
                    {
                        validFriendScore++;
                    }
                    else if (k < currentValidFrSc.friendScores.Count && currentValidFrSc.friendScores[k].facebookID.Contains("lotto"))
                    {
                        validFriendScore++;
                    }

                }
                // The video offer appears only when exactly one slot was counted and a rewarded
                // video is ready.
                if (MilenorUtility.IsAdsReady("RewardVideo") && validFriendScore == 1)
                {
                    node.FindChild("VDOgroup").gameObject.SetActive(true);
                    node.FindChild("VDOgroup").FindChild("ButtonVDO").FindChild("Anim").animation.Play("ScaleIN");
                }
                {
                    // This block is not an else, so the draw runs on every Search press.
                    BorderLevel border = LevelDataManager.GetChapterBorder(alastUnlock);
                    // lottoPercentage is a comma-separated list indexed by the count above, so
                    // "30,50,70" with a count of 1 gives 50. The list needs an entry for every
                    // possible count.
                    int percentage = Convert.ToInt32(border.lottoPercentage.Split(',')[validFriendScore]);

                    // The generator is reseeded with the current UTC second, a value from 0 to 59.
                    UnityEngine.Random.seed = DateTime.UtcNow.Second;

                    // Range(0, 101) draws 0 to 100, so a percentage of 50 wins on draws 0 to 50. A
                    // player whose failure count exceeds FailSearchMaximun wins regardless, and
                    // the count resets.
                    if ((UnityEngine.Random.Range(0, 101) <= percentage) || (Main.inst.userInfo.timeFail > GameConfig.inst.FailSearchMaximun))
                    {
                        Main.inst.userInfo.timeFail = 0;
                        Main.inst.userInfo.lottoResult = true;
                    }
                    else
                    {
                        Main.inst.userInfo.timeFail++;
                        Main.inst.userInfo.lottoResult = false;
                    }
                    // The draw result and its time are saved before the button animates out.
                    Main.inst.userInfo.SetLottoTime();

                    UserInfoManager.Save();

                    buttonSearch.transform.FindChild("Anim").animation.Play("ScaleOUT");
                }
            }
        }
        return false;
    }

    public void SessionOpenedCallback(String param)
    {
        // Sends the ask-passport request for the current level; param is not read.
        ServerUserManager.inst.MakeFacebookRequest(ServerMessageType.AskPassport, Main.inst.userInfo.levelId, String.Empty);
    }

    public void FailOpenSessionCallback(String message)
    {
        PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, String.Empty);
    }

    public void LoginSuccessCallback(String param)
    {
        isLoggingIn = false;
        Debug.Log("Current "+currentLevel+" New" + Main.inst.userInfo.GetLastUnlockedLevel(true));
        // If the level unlocked after login is not below the one seen at Start, the popup is
        // rebuilt in place. Otherwise the level data is dropped: the player goes back and stays in
        // this scene when the new level is on the same map, and LevelSelect is reloaded when it is
        // not.
        if (currentLevel <= Main.inst.userInfo.GetLastUnlockedLevel(true))
        {
            Start();
        }
        else
        {
            Main.inst.currentLevelData = null;
            int newLevel = Main.inst.userInfo.GetLastUnlockedLevel(true);
            int newMap = LevelDataManager.GetCurrentLevelMap(newLevel);
            Debug.Log("Current " + newMap + " New" + currentMap);
            if (newMap == currentMap)
            {
                SceneStateManager.SwitchToPreviousScene();
                PopupManager.inst.DespawnAllPopup();
            }
            else
            {
                SceneManager.inst.LoadScene("LevelSelect", true, true);
            }
        }
    }

    public void LoginFailCallback(String param)
    {
        isLoggingIn = false;
        PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, String.Empty);
    }

    public void GetGoldCallback(String param)
    {
        isWaitForServerResponse = false;
        // Only the FullPassport purchase is handled. The gold is checked again because this may
        // follow the get-gold popup; when it is still short, the popup stays open with input
        // unlocked.
        if (param == "FullPassport")
        {
            if (Main.inst.userInfo.gold >= GameConfig.inst.PassportSale[passport])
            {
                // Grants the passports still missing, so holding 1 sets passport to 2.
                Main.inst.userInfo.passport = 3 - passport;
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("PurchasePassport");
                AdXUtillity.logEvent("Buy_gate");
                MessageData msg = new MessageData() { EventType = (int)GAME_EVENT.ON_PURCHASE_PASSPORT, From = (int)GAME_OBJECT_TYPE.UIManager, To = SceneEnum.LevelSelect };
                SceneManager.inst.PushMessageData(msg);
                PopupManager.inst.DespawnPopup(this);


                SceneStateManager.SwitchToPreviousScene();
            }
        }
    }
    private void CheckSceneStateMessage()
    {
        // Messages for this destination are cleared after the loop, so each is handled once. A
        // Close message despawns the popup and restores the previous scene.
        var msgList = SceneStateManager.GetMessageDataListFromDestination((int)PageDestination.NoTicketScene);
        if (msgList != null && msgList.Count > 0)
        {
            Utils.LogWarning("NoTicketPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
            foreach (var msg in msgList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("NoTicketPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    PopupManager.inst.DespawnPopup(this);
                    SceneStateManager.SwitchToPreviousScene();
                }                
            }
            SceneStateManager.ClearMessageDataFromDestination((int)PageDestination.NoTicketScene);
        }
    }
}
