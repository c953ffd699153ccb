/*
 * Builds and runs the options popup: music, sound and optional notification switches, plus buttons
 * for how-to-play, follow and close and, depending on the prefab's layout, either quit or language
 * and logout. Start looks up the children, binds the switches to GameSetting values, fills text
 * through SetAllText and registers buttons in btnList in the order they are added. ProcessInput
 * checks each button in turn and forwards input to the switches, while Update handles Close
 * messages from the scene state manager. Closing sends a RESUME message to the game scene before
 * returning to the previous scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MilenorUtility = NestCode.Utility;

    public class OptionPopup : BasePopup
    {
        private Button buttonClose;
        private Button buttonHow;
        private Button buttonMore;
        private Button buttonQuit;
        private Button buttonLanguage;
        private Button buttonLogout;
        private Button buttonFollow;
        private Button buttonDebug;
        private Button buttonAch;
        private Button buttonContinue;
        private Button buttonNotification;
        private tk2dTextMesh titleText;
        private tk2dTextMesh musicText;
        private tk2dTextMesh soundText;
        private tk2dTextMesh followUsText;
        private tk2dTextMesh versionText;
        private tk2dTextMesh googleLogoutText;
        private tk2dTextMesh notificationText;
        private Switch swMusic;
        private Switch swSFX;
        private Switch swNotification;
        private tk2dAnimatedSprite flag;

        void Start()
        {
            node = transform.FindChild("TransformNode");
            buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
            buttonHow = node.FindChild("ButtonHow").gameObject.GetComponent<Button>();

            buttonFollow = node.FindChild("ButtonFollow").gameObject.GetComponent<Button>();

            // ButtonAch may be absent from the layout, so it is checked before use; the other
            // FindChild calls here expect their child to exist.
            Transform tempAch = node.FindChild("ButtonAch");
            if(tempAch!=null)buttonAch = tempAch.gameObject.GetComponent<Button>();
            buttonDebug = node.FindChild("ButtonDebug").gameObject.GetComponent<Button>();
            

            // The layout decides the variant: without ButtonQuit, the language button and (when
            // logged in) a logout button are used; with it, only the quit button is.
            if (node.FindChild("ButtonQuit") == null)
            {
                if (ServerUserManager.inst.IsLoggedIn)
                {
                    buttonLogout = node.FindChild("ButtonLogout").GetComponent<Button>();
                    buttonLogout.SetText(Localization.res.LogOut);
                }
                buttonLanguage = node.FindChild("ButtonLanguage").gameObject.GetComponent<Button>();
                flag = buttonLanguage.transform.FindChild("Anim").FindChild("flag").GetComponent<tk2dAnimatedSprite>();

            }
            else
            {
                buttonQuit = node.FindChild("ButtonQuit").gameObject.GetComponent<Button>();
            }
            
            swMusic = node.FindChild("TextMusic").FindChild("Switch").FindChild("Slide").GetComponentInChildren<Switch>();
            swSFX = node.FindChild("TextSound").FindChild("Switch").FindChild("Slide").GetComponentInChildren<Switch>();

            // Each switch is bound to a setting name and its current value from GameSetting.
            swMusic.AddVar("Music", GameSetting.inst.musicOn);
            swSFX.AddVar("Sound", GameSetting.inst.soundOn);

            // The notification switch exists only in layouts that have a TextNoti child; elsewhere
            // swNotification and notificationText stay unset.
            if (node.FindChild("TextNoti") != null)
            {
                swNotification =
                    node.FindChild("TextNoti").FindChild("Switch").FindChild("Slide").GetComponentInChildren<Switch>();
                swNotification.AddVar("Notification", GameSetting.inst.notificationOn);
                notificationText = node.FindChild("TextNoti").GetComponent<tk2dTextMesh>();
            }


            titleText = node.FindChild("Title").GetComponent<tk2dTextMesh>();
            musicText = node.FindChild("TextMusic").GetComponent<tk2dTextMesh>();
            soundText = node.FindChild("TextSound").GetComponent<tk2dTextMesh>();

            followUsText = node.FindChild("ButtonFollow").FindChild("Anim").FindChild("Text").GetComponent<tk2dTextMesh>();

            versionText = node.FindChild("Version").GetComponent<tk2dTextMesh>();

            versionText.text = "v 1.25.15";
            versionText.Commit();

            SetAllText();

            // Registration order: how-to-play, logout if present, quit or language, follow, debug
            // in debug builds only, close, then the achievement button.
            btnList.Add(buttonHow);
            if (buttonLogout != null)
            {
                btnList.Add(buttonLogout);
            }
            if (buttonQuit != null)
            {
                btnList.Add(buttonQuit);
                btnList.Add(buttonFollow);
            }
            else
            {
                btnList.Add(buttonLanguage);
                btnList.Add(buttonFollow);
            }
            if (buttonDebug != null && UnityEngine.Debug.isDebugBuild) {
				btnList.Add(buttonDebug);
			}
            btnList.Add(buttonClose);

            // The achievement button, labelled with the log-out text, is offered only outside
            // GameScreen and only while signed in to Google Play.
            if (SceneManager.inst.currentSceneName != "GameScreen" && buttonAch!=null)
            {
                buttonAch.SetText(Localization.res.LogOut.ToUpperInvariant());
                if (GooglePlayServiceManager.IsSignIn())
                {
                    btnList.Add(buttonAch);
                }
            }
            toShow = true;

            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.OptionScene);
        }
        public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
        {
            if (toDestroy)
                return false;

            // Close and Continue both despawn the popup, push a RESUME message to the game scene
            // with sender 6, go back to the previous scene and return true.
            if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.DespawnPopup(this);
                MessageData closeOption = new MessageData
                {
                    To = (int)MessageData.DestinationEnum.GAME_SCENE,
                    From = 6,
                    EventType = (int)BaseScene.MessageEventType.RESUME
                };
                SceneManager.inst.PushMessageData(closeOption);
                SceneStateManager.SwitchToPreviousScene();
                return true;
            }

            //Continue button
            if (buttonContinue != null && buttonContinue.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.DespawnPopup(this);
                MessageData closeOption = new MessageData
                {
                    To = (int)MessageData.DestinationEnum.GAME_SCENE,
                    From = 6,
                    EventType = (int)BaseScene.MessageEventType.RESUME
                };
                SceneManager.inst.PushMessageData(closeOption);
                SceneStateManager.SwitchToPreviousScene();
                return true;
            }

            if (buttonHow != null && buttonHow.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.SpawnPopup(POPUP_TYPE.HOW_TO_PLAY, string.Empty);
                return true;
            }

            if (buttonMore != null && buttonMore.ProcessInput(pressed, hold, released, ray))
            {
                return true;
            }

            if (buttonFollow != null && buttonFollow.ProcessInput(pressed, hold, released, ray))
            {
                // flurry event VisitFB
                if (!Main.inst.userInfo.facebookLiked)
                {
                    Main.inst.userInfo.facebookLiked = true;
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("VisitFB");
                }
                

                // The coroutine runs on Main.inst rather than on this popup, so the URL fallback
                // keeps running after this popup is gone.
                Main.inst.StartCoroutine(visitAppPage());

                return true;
            }

            if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
            {
                // In GameScreen the popup is removed and the DEBRIEF popup opens with Quit while
                // IsLoading is set; in other scenes WelcomeScreen is loaded.
                if (SceneManager.inst.currentSceneName == "GameScreen")
                {
                    PopupManager.inst.DespawnPopup(this, false, true);
                    SceneStateManager.IsLoading = true;
                    PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, "Quit");
                }
                else
                {
                    SceneManager.inst.LoadScene("WelcomeScreen", false, true);
                }
             
                // Quitting with zero tickets sets ShowVideoReward to 1 and increments
                // AlreadyShowVideoAds in PlayerPrefs; HeartRanOut is logged only on the first
                // run-out, because isRanOutHeartFirstTime is then cleared.
                if (Main.inst.userInfo.ticket == 0)
                {
                    System.Random rand = new System.Random();
                    int chance = rand.Next(0, 100);
                    Debug.Log("[MilenorAds]: Show Ad :" + chance);
                    if (chance < 100)
                    {
                        PlayerPrefs.SetInt("ShowVideoReward", 1);

                        int Videocounter = PlayerPrefs.GetInt("AlreadyShowVideoAds");
                        PlayerPrefs.SetInt("AlreadyShowVideoAds",++Videocounter);
                    }
                    if (Main.inst.userInfo.isRanOutHeartFirstTime)
                    {
                        Main.inst.userInfo.isRanOutHeartFirstTime = false;
                        FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("HeartRanOut");
                    }
                }
                return true;
            }

            // Language, logout and debug presses do not return, so the remaining checks and switch
            // input still run in the same call.
            if (buttonLanguage != null && buttonLanguage.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.SpawnPopup(POPUP_TYPE.LANGUAGES, string.Empty);
            }
            if (buttonLogout != null && buttonLogout.ProcessInput(pressed, hold, released, ray))
            {
                // Logout clears the session, closes the popup and passes an empty string to the
                // caller's callback.
                ServerUserManager.inst.CleanLogout();
                PopupManager.inst.DespawnPopup(this);
                SceneStateManager.SwitchToPreviousScene();
                callback(string.Empty);
            }


            if (buttonDebug != null && buttonDebug.ProcessInput(pressed, hold, released, ray))
            {
                PopupManager.inst.DespawnPopup(this);
                PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBUG, string.Empty);
            }

            if (buttonAch != null && buttonAch.ProcessInput(pressed, hold, released, ray))
            {
                if (GooglePlayServiceManager.IsSignIn()) GooglePlayServiceManager.SignOut();
                PopupManager.inst.DespawnPopup(this);
                SceneStateManager.SwitchToPreviousScene();
                return true;
            }

            // Switches get input on each call that no handled button ended early; the method then
            // returns false.
            if (swMusic != null)
            {
                swMusic.ProcessInput(pressed, hold, released, ray);
            }

            if (swSFX != null)
            {
                swSFX.ProcessInput(pressed, hold, released, ray);
            }

            if (node.FindChild("TextNoti") != null && swNotification != null)
            {
                swNotification.ProcessInput(pressed, hold, released, ray);
            }
			return false;
        }

        /// <summary>
        /// Opens the app URL, then checks once per frame whether the game has paused. If it is
        /// still running after one second of summed Time.deltaTime, it opens FacebookUrl instead
        /// and stops. A pause before that ends the loop without opening the second URL.
        /// </summary>
        public IEnumerator visitAppPage()
        {
            Debug.Log("!!Going to URL" + GameConfig.inst.FacebookAppUrl);
            Application.OpenURL(GameConfig.inst.FacebookAppUrl);
            float timeOut = 0f;
			while(Main.inst.isGamePaused==false){
                    if(timeOut >= 1f) {
                        Debug.Log("!!Going to URL" + GameConfig.inst.FacebookUrl);
                        Application.OpenURL(GameConfig.inst.FacebookUrl);
                        timeOut = 0f;
			       break;
                    }
				timeOut = timeOut + Time.deltaTime;
				yield return 0;
			}
			
		}
        
        /// <summary>
        /// Writes every localized label; it reads the current scene name and Localization.code, so
        /// the quit label, title and flag follow the scene and language at call time.
        /// </summary>
        public override void SetAllText()
        {
            buttonHow.SetText(Localization.res.OptionHowToPlay.ToUpper());
            // Each relabelled button is deactivated and reactivated right after SetText, as the
            // language, follow and logout buttons are below.
            buttonHow.gameObject.SetActive(false);
            buttonHow.gameObject.SetActive(true);

            if (buttonQuit != null)
            {
                // The quit label is set only in level select scenes and GameScreen; in any other
                // scene it keeps its previous text.
                if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
                {
                    buttonQuit.SetText(Localization.res.OptionQuitOnLevelSelect.ToUpper());
                }
                else if (SceneManager.inst.currentSceneName == "GameScreen")
                {
                    buttonQuit.SetText(Localization.res.OptionQuitOnMGS.ToUpper());
                }
            }

            //Continue Button
            if (buttonContinue != null)
            {
                buttonContinue.SetText(Localization.res.Continue.ToUpper());
            }


            if (buttonLanguage != null)
            {
                buttonLanguage.SetText(Localization.res.Languages.ToUpper());

                buttonLanguage.gameObject.SetActive(false);
                buttonLanguage.gameObject.SetActive(true);
                // Maps the language code to a flag animation; an unlisted code shows the us flag.
                if (Localization.code.Equals("en-US"))
                {
                    flag.Play("us");
                }
                else if (Localization.code.Equals("de-DE"))
                {
                    flag.Play("germany");
                }
                else if (Localization.code.Equals("es-ES"))
                {
                    flag.Play("spain");
                }
                else if (Localization.code.Equals("fr-FR"))
                {
                    flag.Play("frace");
                }
                else if (Localization.code.Equals("it-IT"))
                {
                    flag.Play("italy");
                }
                else if (Localization.code.Equals("pt-BR"))
                {
                    flag.Play("brazil");
                }
                else if (Localization.code.Equals("ko"))
                {
                    flag.Play("korean");
                }
                else
                {
                    flag.Play("us");
                }
            }
            Debug.Log(SceneManager.inst.currentSceneName);
            // The title stays empty outside WelcomeScreen, GameScreen and level select scenes.
            string title = string.Empty;
            if (SceneManager.inst.currentSceneName == "WelcomeScreen")
            {
                title = Localization.res.OptionTitleOnWelcomeScreen.ToUpper();
            }
            else if (SceneManager.inst.currentSceneName == "GameScreen")
            {
                title = Localization.res.OptionTitleOnMGS.ToUpper();
            }
            else if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
            {
                title = Localization.res.OptionTitle.ToUpper();
            }
            Localization.setLocalizeText(node, "Title", title);
            Localization.setLocalizeText(node.transform, "TextMusic", Localization.res.OptionMusic.ToUpper());
            Localization.setLocalizeText(node.transform, "TextSound", Localization.res.OptionSound.ToUpper());



            if (node.FindChild("TextNoti") != null)
            {
                Localization.setLocalizeText(node.transform, "TextNoti", Localization.res.NotiSetting.ToUpper());
                GameObject notificationSwitchElement = notificationText.transform
                    .FindChild("Switch")
                    .FindChild("Slide")
                    .FindChild("MoveMe").gameObject;
                Localization.setLocalizeText(notificationSwitchElement.transform, "On",
                    Localization.res.OptionOn.ToUpper());
                Localization.setLocalizeText(notificationSwitchElement.transform, "Off",
                    Localization.res.OptionOff.ToUpper());
            }

            // French gets a space before the colon, following French punctuation.
            if (Localization.code == "fr-FR")
            {
                musicText.text = Localization.res.OptionMusic.ToUpper() + " :";
            }
            else
            {
                musicText.text = Localization.res.OptionMusic.ToUpper() + ":";
            }
            musicText.Commit();
            GameObject musicSwitchElement = musicText.transform
                .FindChild("Switch")
                .FindChild("Slide")
                .FindChild("MoveMe").gameObject;
            Localization.setLocalizeText(musicSwitchElement.transform, "On", Localization.res.OptionOn.ToUpper());
            Localization.setLocalizeText(musicSwitchElement.transform, "Off", Localization.res.OptionOff.ToUpper());

            GameObject soundSwitchElement = soundText.transform
                .FindChild("Switch")
                .FindChild("Slide")
                .FindChild("MoveMe").gameObject;
            Localization.setLocalizeText(soundSwitchElement.transform, "On", Localization.res.OptionOn.ToUpper());
            Localization.setLocalizeText(soundSwitchElement.transform, "Off", Localization.res.OptionOff.ToUpper());
            
            if (Localization.code == "fr-FR")
            {
                soundText.text = Localization.res.OptionSound.ToUpper() + " :";
            }
            else
            {
                soundText.text = Localization.res.OptionSound.ToUpper() + ":";
            }
            soundText.Commit();
            
            if (followUsText != null)
            {
                buttonFollow.SetText(Localization.res.FollowUsText.ToUpper());
                buttonFollow.gameObject.SetActive(false);
                buttonFollow.gameObject.SetActive(true);
            }

            // The logout button is looked up again here, so a login made after Start still gets a
            // labelled logout button when the layout has one.
            if (ServerUserManager.inst.IsLoggedIn && node.FindChild("ButtonLogout")!=null)
            {
                buttonLogout = node.FindChild("ButtonLogout").GetComponent<Button>();
                buttonLogout.SetText(Localization.res.LogOut.ToUpper());
                buttonLogout.gameObject.SetActive(false);
                buttonLogout.gameObject.SetActive(true);
            }
		}

        void CheckSceneStateMessage()
        {
            // Messages for destination 20: a Close message resumes the game scene manager if one
            // exists, despawns this popup and goes back a scene; the list is cleared afterwards so
            // each message is handled once.
            List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(20);

            if (msgList != null && msgList.Count > 0)
            {
                Utils.LogWarning("OptionPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
                foreach (MessageData msg in msgList)
                {
                    if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                    {
                        Utils.LogWarning("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                        // Received Message
                        if (GameScene.GameSceeneManager.inst != null)
                        {
                            GameScene.GameSceeneManager.inst.Resume();
                        }
                        PopupManager.inst.DespawnPopup(this, false, true);
                        SceneStateManager.SwitchToPreviousScene();
                    }
                }

                SceneStateManager.ClearMessageDataFromDestination(20);
            }
        }

        public override void Update()
        {
            base.Update();
            CheckSceneStateMessage();
        }
    }
