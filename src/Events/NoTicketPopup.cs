/*
 * Shows the out-of-tickets popup and its ways to get tickets back: buy a full refill with gold,
 * ask friends (or connect first), watch a reward video, or wait for the on-screen timer. Start
 * checks for a promotion, then NormalStart finds the layout's buttons, sets localized text and the
 * sale price, and registers the buttons in btnList. Each frame Update refreshes the countdown,
 * disables buying once tickets are full and handles Close messages from the scene state manager.
 * ProcessInput routes button presses; the ask and connect paths continue in the callback methods
 * below, which re-enable buttons or show error popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MilenorUtility = NestCode.Utility;

    public class NoTicketPopup : BasePopup
    {
        private Button buttonClose;
        private Button buttonBuy;
        private Button buttonAsk;
        private Button buttonConnect;
        private Button buttonVdo;
        private tk2dTextMesh titleText;
        private tk2dTextMesh objectiveText;
        private tk2dTextMesh timeText;
        private DateTime lastPlayTime;
        private string param;
        private PromotionEvent currentPromotion;
        /// <summary>
        /// Gold price of a full refill for this popup; it is set in NormalStart and charged by both
        /// the direct buy and GetGoldCallback.
        /// </summary>
        int currentTicketSale;
        int currentTicket;
        /// <summary>
        /// True between a Connect press and its login callback; while set, ProcessInput checks no
        /// button at all.
        /// </summary>
        bool isLoggingIn = false;

        void Start()
        {
            // Both branches continue in NormalStart; only at promotion time is currentPromotion
            // loaded, and NormalStart checks it for the Christmas layout and price.
            bool isPromotionTime = GoogleTime.inst.IsLocalTimeMeetPromotion();
            if (isPromotionTime)
            {
                currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
                NormalStart();
            }
            else
            {
                NormalStart();
            }
        }

        void SuccessCheckTime(bool promotion)
        {
            currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
            NormalStart();
        }

        void NormalStart()
        {
            // Centres the popup in scene units: with a 1280x720 screen and APP_SCALE 2, x is 320
            // and y is 180, while z is kept.
            transform.localPosition = new Vector3(Screen.width * 0.5f / Main.APP_SCALE, Screen.height * 0.5f / Main.APP_SCALE, transform.localPosition.z);
            // The layout under TransformNode2 is used only when the current promotion is named
            // XMas and GoogleTime.IsCountryPass is set; every later lookup goes through node, so
            // both layouts need the same child names.
            if (currentPromotion != null && currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
            {
                node = transform.FindChild("TransformNode2");
            }
            else
            {
                node = transform.FindChild("TransformNode");
            }
            buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
            buttonBuy = node.FindChild("Panel1").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
            timeText = node.FindChild("TimerNode").FindChild("Hole").FindChild("Text").GetComponent<tk2dTextMesh>();
            Localization.setLocalizeText(node,"Title",Localization.res.NoMoreTicketTitle.ToUpper());


            // Logged-in players get the Ask button, and the Connect button's Anim is scaled to
            // zero to hide it; otherwise Connect is registered instead, so on this pass only one
            // of buttonAsk and buttonConnect is assigned.
            if (ServerUserManager.inst.IsLoggedIn)
            {
                buttonAsk = node.FindChild("Panel2").FindChild("ButtonAsk").gameObject.GetComponent<Button>();
                buttonAsk.SetText(Localization.res.AskFriends.ToUpper());
                btnList.Add(buttonAsk);
                node.FindChild("Panel2").FindChild("ButtonConnect").FindChild("Anim").localScale=Vector3.zero;
            }
            else
            {
                buttonConnect = node.FindChild("Panel2").FindChild("ButtonConnect").GetComponent<Button>();
                buttonConnect.SetText(Localization.res.Connect.ToUpper());
                btnList.Add(buttonConnect);
            }

            Localization.setLocalizeText(node.FindChild("Panel1").transform,"TextHeader",Localization.res.NoMoreTicketBuy.ToUpper());
            Localization.setLocalizeText(node.FindChild("Panel2").transform,"TextHeader",Localization.res.NoMoreTicketAskFriends.ToUpper());
            Localization.setLocalizeText(node.FindChild("TimerNode").transform,"Text",Localization.res.NoMoreTicketWaitingTime.ToUpper());
            Localization.setLocalizeText(node.FindChild("VDOgroup").FindChild("ButtonVDO").FindChild("Anim").transform, "Text", Localization.res.GetFree.ToUpper());
            Localization.setLocalizeText(node.FindChild("VDOgroup").FindChild("ButtonVDO").FindChild("Anim").transform, "Text2", Localization.res.WatchVideo.ToUpper());

            if (currentPromotion != null && currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
            {
                // Christmas discount of 30%, rounded down: a TicketSale of 15 gives 15 * 0.7 =
                // 10.5, charged as 10.
                currentTicketSale= (int) Math.Floor(GameConfig.inst.TicketSale*0.7f);
            }
            else
            {
                currentTicketSale = GameConfig.inst.TicketSale;
            }
            buttonBuy.SetText(currentTicketSale.ToString());
            Localization.setLocalizeText(node.FindChild("Panel1").FindChild("Heart"), "TextAmount", Localization.res.FullText.ToUpper());
            btnList.Add(buttonBuy);
            btnList.Add(buttonClose);

            lastPlayTime = DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
            currentTicket = Main.inst.userInfo.ticket;

            node.gameObject.SetActive(true);
            node.animation.Play();
            toShow = true;

            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.NoTicketScene);

            
            Transform temp = node.FindChild("VDOgroup");
            buttonVdo = node.FindChild("VDOgroup").FindChild("ButtonVDO").GetComponent<Button>();
            int Videocounter = PlayerPrefs.GetInt("AlreadyShowVideoAds");

            // The video group starts hidden and is shown, with its ScaleIN animation, only when
            // shouldShowVideoButton allows it.
            temp.gameObject.SetActive(false);
            if (shouldShowVideoButton())
            {
                temp.gameObject.SetActive(true);
                buttonVdo.transform.FindChild("Anim").animation.Play("ScaleIN");
            }
            else
            {
                temp.gameObject.SetActive(false);
            }
        }

		public override void Update()
        {
            base.Update();

            // Ignore double init static data or in case it destroy itself already
            if (node == null)
                return;
            
            // UpdateTicket returns the wait for the next ticket; only its minutes and seconds are
            // shown, so 4 min 7 s reads 04:07 and any hours part is not displayed.
            TimeSpan timeLeft = Main.inst.userInfo.UpdateTicket();

            timeText.text = timeLeft.Minutes.ToString("00") + ":" + timeLeft.Seconds.ToString("00");
            timeText.Commit();

            // Buy button state
            if (!buttonBuy.disabled && Main.inst.userInfo.IsTicketFull())
            {
                buttonBuy.disabled = true;
            }

            // handling scene state
            CheckSceneStateMessage();
        }

        public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
        {
            // Returns true when a press was handled. While a login is in progress (isLoggingIn),
            // no button is checked and the method returns false.
            if (toDestroy)
                return false;

            if(!isLoggingIn)
            {
            if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.DespawnPopup(this);
                SceneStateManager.SwitchToPreviousScene();
                
                return true;
            }
            else if (buttonBuy != null && buttonBuy.ProcessInput(pressed, hold, released, ray))
            {
                // With enough gold, the price is charged, tickets are refilled, the caller gets an
                // empty string and the popup closes back to the previous scene. Otherwise the
                // GET_GOLD popup opens tagged FullTicket, and GetGoldCallback finishes the
                // purchase.
                if (Main.inst.userInfo.gold >= currentTicketSale)
                {
                    Main.inst.userInfo.gold -= currentTicketSale;
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("PurchaseHeartRefill");
                    Main.inst.userInfo.FullfillTicket();
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE3);
                    if (callback != null)
                        this.callback(string.Empty);
                    PopupManager.inst.DespawnPopup(this);
                    SceneStateManager.SwitchToPreviousScene();
                }
                else
                {

                    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, "FullTicket", GetGoldCallback);
                }
                return true;
            }
            else if (buttonAsk != null && buttonAsk.ProcessInput(pressed, hold, released, ray))
            {
                // Ask stays disabled until SessionOpenedCallback or FailOpenSessionCallback
                // enables it again, which blocks repeated requests while the connection and
                // session checks run.
                buttonAsk.disabled = true;
                NetworkChecker.inst.CheckConnection(OnCheckConnectionSuccess, FailOpenSessionCallback);
                return true;
            }
            else if (buttonConnect != null && buttonConnect.ProcessInput(pressed, hold, released, ray))
            {
                Debug.Log("#### CALL Load All ####");
                // This branch does not return, so the press falls through to the video check and
                // the method returns false; LoginSuccessCallback or LoginFailCallback clears
                // isLoggingIn.
                ServerUserManager.inst.LoadAllInitialServerUserData(LoginSuccessCallback,LoginFailCallback);
                isLoggingIn = true;
            }

            if (buttonVdo != null && buttonVdo.ProcessInput(pressed, hold, released, ray))
            {
                Debug.Log("Showing Ad");
                // The popup is despawned before the ad is requested.
                PopupManager.inst.DespawnPopup(this);
                MilenorUtility.ShowVideoAds("RewardVideo", "AddMoreHeart");
            }
            }
            return false;
        }

        public void GetGoldCallback(string param)
        {
            // Runs when the gold popup returns; the purchase goes through only if the param is
            // FullTicket and the player now has enough gold, otherwise nothing happens and this
            // popup stays open.
            if (param == "FullTicket" && Main.inst.userInfo.gold >= currentTicketSale)
            {
                Main.inst.userInfo.gold -= currentTicketSale;
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("PurchaseHeartRefill");
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE3);
                Main.inst.userInfo.FullfillTicket();
                if (callback != null)
                    this.callback(string.Empty);

                PopupManager.inst.DespawnPopup(this, false, true);
            }
        }

        public void SessionOpenedCallback(string param)
        {
            // Last step of the Ask flow: Ask is enabled again before the AskTicket request is sent
            // through ServerUserManager.
            buttonAsk.disabled = false;
            ServerUserManager.inst.MakeFacebookRequest(ServerMessageType.AskTicket, 0);
        }
        
        public void OnCheckConnectionSuccess(string param)
        {
            // A social session is opened only when none is active; an existing session goes
            // straight to SessionOpenedCallback.
            if (!ServerUserManager.inst.SocialHelper.IsLoggedIn)
            {
                Debug.Log("#### CAll OpenSession ####");
                ServerUserManager.inst.OpenSession(SessionOpenedCallback, FailOpenSessionCallback);
            }
            else
            {
                Debug.Log("#### Session Valid ####");
                SessionOpenedCallback(string.Empty);
            }
        }

        public void FailOpenSessionCallback(string message)
        {
            buttonAsk.disabled = false;
            PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, message);
        }

        public void LoginSuccessCallback(string param)
        {
            // The login guard is cleared before popups are refreshed, so buttons respond again.
            isLoggingIn = false;
            PopupManager.inst.RefreshAllPopup();
        }

        public void LoginFailCallback(string param)
        {
            isLoggingIn = false;
            PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, string.Empty);
        }

        public override void Init(string param)
        {
            base.Init(param);
            this.param = param;
        }

        void CheckSceneStateMessage()
        {
            // Reads messages queued for destination 29; each Close message despawns this popup and
            // returns to the previous scene, and the list is cleared afterwards so each message is
            // handled once.
            List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(29);

            if (msgList != null && msgList.Count > 0)
            {
                Utils.LogWarning("NoTicketPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
                foreach (MessageData msg in msgList)
                {
                    if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                    {
                        Utils.LogWarning("NoTicketPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                        PopupManager.inst.DespawnPopup(this);
                        SceneStateManager.SwitchToPreviousScene();
                    }
                }

                SceneStateManager.ClearMessageDataFromDestination(29);
            }

        }

        public override void ReStartPopup()
        {
            // Runs the whole setup again, so promotion, layout, login-dependent buttons and video
            // visibility are all evaluated anew.
            Start();
        }

        bool shouldShowVideoButton()
        {
            // Video offer rules, in order: hidden above 4 tickets, and hidden if no RewardVideo ad
            // is ready. It is shown if at least 24 hours separate today's midnight from the last
            // watch date; otherwise it is shown only while fewer than 2 videos were watched. A
            // watch yesterday at 15:00 gives 9 hours, so the 2-video limit still applies.
            if (Main.inst.userInfo.ticket > 4)
            {
                return false;
            }
            if (!MilenorUtility.IsAdsReady("RewardVideo"))
            {
                return false;
            }
            DateTime watchedDate = DateTime.FromFileTime(Main.inst.userInfo.watchedVideoDate);

            if (DateTime.Today - watchedDate >= new TimeSpan(24, 0, 0))
            {
                return true;
            }
            else
            {
                return (Main.inst.userInfo.videosWatched < 2);
            }
        }
    }
