/*
 * Shows a credits screen whose content column scrolls up by itself, can be dragged and flicked so
 * it keeps sliding while slowing, and wraps around at both ends. Start finds the back, legal and
 * link buttons, moves the plank, shrinks the popup and fills every label through SetupText.
 * ProcessInput updates the drag state it shares with Update (touch, diffY, slidingForce) before
 * checking buttons, and Update then applies either the slide or the automatic scroll and wraps the
 * position. Going back, by the button or by a GotoScene message, shows the welcome logo again,
 * opens the welcome popup and returns to the previous scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreditPopup : BasePopup
{
    Button buttonBack;
    Button buttonPPL1;
    Button buttonPPL2;
    Button buttonCytavik1;
    Button buttonCytavik2;
    Button buttonCytavik3;
    Button buttonTT1;
    Button buttonTT2;
    Button buttonPPL3;
    Button buttonCytavik4;
    Button buttonEULA;
    Button buttonPrivacy;
    /// <summary>
    /// Scrolling column of all credit groups; its local y grows as it moves up and is wrapped
    /// between -800 and bounder.
    /// </summary>
    Transform content;
    Transform cytavikLogo2;
    Transform lorriRixLogo2;

    /// <summary>
    /// Pointer position of the last drag step; reset on press and moved on each hold, so each hold
    /// adds only the newest movement.
    /// </summary>
    Vector3 startTouchPosition;
    Vector3 startMsgPosition;
    /// <summary>
    /// Vertical step applied to the content each frame after a release; zero means the automatic
    /// scroll runs instead.
    /// </summary>
    float slidingForce;
    /// <summary>
    /// Vertical movement of the last hold step, turned into slidingForce on release.
    /// </summary>
    float diffY;
    /// <summary>
    /// Upper wrap limit for the content's local y, set to 8000 in Start.
    /// </summary>
    float bounder;
    float temp;
    int msgNo;
    int dragStopCount;
    Vector2 oldInputPosition;
    /// <summary>
    /// True while a finger is down; blocks the automatic scroll.
    /// </summary>
    bool touch;


    void Start()
    {
        destroyAnimName = "emptyanim";
        node = this.transform.FindChild("TransformNode");
        buttonBack = node.FindChild("Plank").FindChild("ButtonBack").GetComponent<Button>();
        content = node.FindChild("ContentNode");
        buttonEULA = content.FindChild("Content1/ButtonEULA").GetComponent<Button>();
        buttonPrivacy = content.FindChild("Content1/ButtonPrivacy").GetComponent<Button>();

        Transform plank = node.FindChild("Plank");
        // Places the plank at world y -20, keeping its x and z.
        plank.position = new Vector3(plank.position.x, -20f, plank.position.z);

        buttonPPL2 = content.FindChild("Content2").FindChild("ButtonPPL2").GetComponent<Button>();
        buttonCytavik2 = content.FindChild("Content4").FindChild("ButtonCytavik2").GetComponent<Button>();
        buttonTT2 = content.FindChild("Content4").FindChild("ButtonTT2").GetComponent<Button>();

        buttonPPL1 = content.FindChild("Content2").FindChild("ButtonPPL1").GetComponent<Button>();
        buttonCytavik1 = content.FindChild("Content4").FindChild("ButtonCytavik1").GetComponent<Button>();
        buttonTT1 = content.FindChild("Content4").FindChild("ButtonTT1").GetComponent<Button>();
        buttonCytavik3 = content.FindChild("Content4").FindChild("ButtonCytavik3").GetComponent<Button>();

        buttonPPL3 = node.FindChild("Plank").FindChild("ButtonPPL3").GetComponent<Button>();
        buttonCytavik4 = node.FindChild("Plank").FindChild("ButtonCytavik4").GetComponent<Button>();

        // Shrinks the whole popup to 90% of its current scale.
        this.transform.localScale = this.transform.localScale * 0.9f;

        bounder = 8000;

        // SetupText reads buttonBack, buttonEULA, buttonPrivacy and content, so it has to run
        // after they are found.
        SetupText();

        // Makes the credit scene current so GotoScene messages for it reach
        // CheckSceneStateMessage.
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.CreditScene);
    }

    public override void Update()
    {
        base.Update();

        if (content != null)
        {
            // After a flick the content moves by slidingForce each frame, and a step that would
            // cross bounder going up or 0 going down is halved first. The speed then decays by
            // 0.85 minus the frame time: at 60 frames per second a force of 10 becomes about 8.33,
            // and it is zeroed once below 0.5.
            if (slidingForce != 0f)
            {
                if ((slidingForce > 0f && (((content.localPosition.y + slidingForce) > bounder))) ||
                    (slidingForce < 0f && (((content.localPosition.y + slidingForce) < 0f))))
                {
                    slidingForce = slidingForce * 0.5f;
                }

                content.Translate(0f, slidingForce, 0f);
                slidingForce = slidingForce * (0.85f - Time.deltaTime);
                if (Mathf.Abs(slidingForce) < 0.5f)
                {
                    slidingForce = 0f;
                }
            }
            else
            {
                // With no slide and no finger down the content creeps up by 50 units per second.
                if(!touch)
                    content.localPosition += Vector3.up * (Time.deltaTime * 50);
            }



            // Wraps the column: above bounder it restarts at -700, and below -800 it jumps to
            // bounder minus 100 (7900), so it keeps cycling through the credits.
            if (content.localPosition.y > bounder)
            {
                Vector3 startPos = new Vector3(content.localPosition.x, -700f, content.localPosition.z);
                content.localPosition = startPos;
            }
            else if (content.localPosition.y < -800f)
            {
                Vector3 startPos = new Vector3(content.localPosition.x, bounder - 100, content.localPosition.z);
                content.localPosition = startPos;
            }
        }

        // Scene messages are checked after the movement each frame.
        CheckSceneStateMessage();
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {

        if (toDestroy)
        {
            return false;
        }

        // Drag handling runs before any button check, so a press on a button also starts a drag.
        if (content != null)
        {
            // Clearing touch first lets the release branch below start the slide with the
            // automatic scroll already unblocked.
            if (released)
                touch = false;

            // A press stops any slide and starts a drag from the ray origin.
            if (pressed)
            {
                touch = true;
                startTouchPosition = ray.origin;
                startMsgPosition = content.localPosition;
                diffY = 0f;
                slidingForce = 0f;
            }
            else if (hold)
            {
                // Moves the content by the pointer's y change since the last step, then makes the
                // current point the new reference: going from y 1.0 to 1.3 moves the content 0.3
                // and stores 0.3 in diffY.
                temp = (ray.origin.y - startTouchPosition.y);
                content.Translate(0f, temp, 0f);

                diffY = temp;

                startTouchPosition = ray.origin;
            }
            else if (released)
            {
                dragStopCount = 0;
                // The last drag step becomes the slide speed, scaled by frame time: at 60 frames
                // per second a last step of 0.3 gives about 0.3, which Update applies once and
                // then zeroes because it is below 0.5.
                slidingForce = diffY * Time.deltaTime * 60f;
            }


            // An input call with no pressed, hold or released flag drops a touch left set.
            if (!pressed && !hold && !released && touch)
            {
                touch = false;
            }
        }

        // Back shows the welcome logo again, despawns this popup, opens the welcome popup and
        // returns to the previous scene.
        if (buttonBack != null && buttonBack.ProcessInput(pressed, hold, released, ray))
        {
            WelcomeScreen welcomeScreen = SceneManager.inst.currentScene.GetComponent<WelcomeScreen>();
            if (welcomeScreen != null)
            {
                welcomeScreen.DisplayLogo(true);
            }

            PopupManager.inst.DespawnPopup(this, false, true);
            PopupManager.inst.SpawnPopup(POPUP_TYPE.WELCOME, string.Empty, null);

            SceneStateManager.SwitchToPreviousScene();

            return true;
        }


        // Legal pages open the configured address with its version placeholder replaced by a fixed
        // version string.
        if (buttonEULA != null && buttonEULA.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL(GameConfig.inst.EULAAndroidUrl.Replace("[VERSION]", "1.25.15"));
            return true;
        }

        if (buttonPrivacy != null && buttonPrivacy.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL(GameConfig.inst.PivacyAndroidUrl.Replace("[VERSION]", "1.25.15"));
            return true;
        }

        // Each link button opens a fixed web address; the checks run in order and the first
        // pressed button wins.
        if (buttonCytavik4 != null && buttonCytavik4.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.publisher.example/");
            return true;
        }

        if (buttonPPL3 != null && buttonPPL3.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.studio.example/");
            return true;
        }

        if (buttonPPL1 != null && buttonPPL1.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.studio.example/");
            return true;
        }

        if (buttonPPL2 != null && buttonPPL2.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.studio.example/");
            return true;
        }

        if (buttonCytavik1 != null && buttonCytavik1.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.publisher.example/en/developers/about");
            return true;
        }

        if (buttonCytavik2 != null && buttonCytavik2.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.publisher.example/");
            return true;
        }

        if (buttonCytavik3 != null && buttonCytavik3.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.publisher.example/");
            return true;
        }

        if (buttonTT1 != null && buttonTT1.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.qa-partner.example/");
            return true;
        }

        if (buttonTT2 != null && buttonTT2.ProcessInput(pressed, hold, released, ray))
        {
            Application.OpenURL("http://www.qa-partner.example/");
            return true;
        }



        return false;
    }

    /// <summary>
    /// Fills the button captions and credit labels in upper case. Every group is found by a fixed
    /// child name, so a missing child makes FindChild return null and the call throws.
    /// </summary>
    private void SetupText()
    {
        buttonBack.SetText(Localization.res.Back.ToUpper());
        buttonEULA.SetText(Localization.res.EndUserLicenseAgreement.ToUpper());
        buttonPrivacy.SetText(Localization.res.PrivacyPolicy.ToUpper());

        Transform Content1 = content.FindChild("Content1");

        // The version line appends a fixed version string to the localized label.
        Localization.setLocalizeText(Content1.transform, "Text2", Localization.res.Version.ToUpper() + " 1.25.15");

        Transform Content2 = content.FindChild("Content2");

        Localization.setLocalizeText(Content2.transform, "Text1", Localization.res.GameDevelopByLorriRix.ToUpper());

        Transform Content3 = content.FindChild("Content3");

        // Content3 has twelve groups with one title each; the last group also gets a body line.
        Localization.setLocalizeText(Content3.FindChild("Grp1").transform, "Title", Localization.res.ExecutiveProducer.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp2").transform, "Title", Localization.res.Producer.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp3").transform, "Title", Localization.res.Analytic.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp4").transform, "Title", Localization.res.CreativeDirector.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp5").transform, "Title", Localization.res.GameDesign.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp6").transform, "Title", Localization.res.Programming.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp7").transform, "Title", Localization.res.Artwork.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp8").transform, "Title", Localization.res.QualityAssurance.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp9").transform, "Title", Localization.res.AnimationText.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp10").transform, "Title", Localization.res.SoundAndMusic.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp11").transform, "Title", Localization.res.SpecialThanks.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp12").transform, "Title", Localization.res.AllOur.ToUpper());
        Localization.setLocalizeText(Content3.FindChild("Grp12").transform, "Body", Localization.res.BelovedPlayers.ToUpper());

        Transform Content4 = content.FindChild("Content4");

        // Content4 has thirty groups, each getting only a title.
        Localization.setLocalizeText(Content4.FindChild("Grp1").transform, "Title", Localization.res.GamePublishedByCytavikStars.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp2").transform, "Title", Localization.res.CytavikStarsPublishing.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp3").transform, "Title", Localization.res.ExecutiveProducer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp4").transform, "Title", Localization.res.Producer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp5").transform, "Title", Localization.res.QADirector.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp6").transform, "Title", Localization.res.QATestLead.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp7").transform, "Title", Localization.res.Localisation.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp8").transform, "Title", Localization.res.LocalizationQALead.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp9").transform, "Title", Localization.res.Sourcing.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp10").transform, "Title", Localization.res.MarketingSupport.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp11").transform, "Title", Localization.res.Submissions.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp12").transform, "Title", Localization.res.EVPGames.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp13").transform, "Title", Localization.res.SVPProductPublishing.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp14").transform, "Title", Localization.res.SVPGamesBusiness.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp15").transform, "Title", Localization.res.SVPGameDevelopment.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp16").transform, "Title", Localization.res.VPGameDevelopment.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp17").transform, "Title", Localization.res.VPTechnology.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp18").transform, "Title", Localization.res.DirectorGamesPortfolioPlanning.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp19").transform, "Title", Localization.res.DirectorUserAcquisitionEngagement.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp20").transform, "Title", Localization.res.DirectorBusinessDevelopment.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp21").transform, "Title", Localization.res.ArtDirector.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp22").transform, "Title", Localization.res.CreativeDirector.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp23").transform, "Title", Localization.res.TechnicalDirector.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp24").transform, "Title", Localization.res.ProductionDirector.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp25").transform, "Title", Localization.res.ChiefExecutiveOfficer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp26").transform, "Title", Localization.res.ChiefOperatingOfficer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp27").transform, "Title", Localization.res.ChiefMarketingOfficer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp28").transform, "Title", Localization.res.ChiefFinancialOfficer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp29").transform, "Title", Localization.res.ChiefLegalOfficer.ToUpper());
        Localization.setLocalizeText(Content4.FindChild("Grp30").transform, "Title", Localization.res.FunctionalAndLocalizationQA.ToUpper());





    }

    /// <summary>
    /// Passes the param straight to the base popup; the credits need nothing from it.
    /// </summary>
    public override void Init(string param)
    {
        base.Init(param);
    }

    /// <summary>
    /// Handles GotoScene messages sent to the credit scene like the back button, but only when the
    /// back button was found and the welcome popup can be spawned now. Otherwise the message is
    /// dropped when the list is cleared.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> msgDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.CreditScene);
        if (msgDataList != null && msgDataList.Count > 0)
        {
            Utils.LogWarning("CreditPopup.CheckSceneStateMessage() MSG.Count: " + msgDataList.Count);
            foreach (MessageData msg in msgDataList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.GotoScene)
                {
                    
                    if (buttonBack != null)
                    {
                        Utils.LogWarning("CreditPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.GotoScene");

                        WelcomeScreen welcomeScreen = SceneManager.inst.currentScene.GetComponent<WelcomeScreen>();
                        if (welcomeScreen != null)
                        {
                            Utils.LogWarning("CreditPopup.CheckSceneStateMessage() welcomeScreen!=null");
                            welcomeScreen.DisplayLogo(true);
                        }


                        if (PopupManager.inst != null && PopupManager.inst.CanSpawnPopup(POPUP_TYPE.WELCOME))
                        {
                            PopupManager.inst.DespawnPopup(this, false, true);
                            PopupManager.inst.SpawnPopup(POPUP_TYPE.WELCOME, string.Empty, null);

                            SceneStateManager.SwitchToPreviousScene();
                        }
                    }
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.CreditScene);
        }
    }

    /// <summary>
    /// On resume, touch is cleared so a finger lifted while paused does not keep the automatic
    /// scroll blocked.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            touch = false;
        }
    }
}
