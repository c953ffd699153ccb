/*
 * Shows a confirmation popup for buying or toggling one booster, set up from a string of the form
 * "BoosterType" or "BoosterType|state". Init runs first and parses that string into the booster
 * and the state. Start then looks up the current promotion when local time passes the promotion
 * check, and NormalStart picks the layout node, labels, price and which buttons go into btnList.
 * ProcessInput handles close, buy and toggle presses, handing either the whole param or the state
 * text to the callback. Update polls the scene-state queue for close requests sent to the booster
 * explanation scene, which the popup makes current when it is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfirmBuyCharmPopup : BasePopup
{
    Button buttonClose;
    Button buttonBuy;
    Button buttonToggle;
    tk2dTextMesh titleText;
    tk2dTextMesh objectiveText;
    tk2dAnimatedSprite icon;

    /// <summary>
    /// Full string given to Init, including any state after the "|". It is passed unchanged to the
    /// callback on a buy, and to the gold popup when gold is short.
    /// </summary>
    string param;

    /// <summary>
    /// Booster found from the type name before the "|"; its Cost is the base price shown on the buy
    /// button.
    /// </summary>
    Booster booster;

    /// <summary>
    /// Set for FreezeTime and MoreHeartSlots; while true the toggle button is kept out of btnList.
    /// </summary>
    bool IsBeach;

    /// <summary>
    /// Text after the "|" in the Init string, or empty when there is none. Empty offers the buy
    /// button for the in-game boosters; "True" labels the toggle Deactivate, and any other text
    /// labels it Activate.
    /// </summary>
    string isActive;

    /// <summary>
    /// Promotion matching the local time, or null when the time check fails. A "Valentine" event
    /// switches to the second layout node and halves the heart-slot price.
    /// </summary>
    PromotionEvent currentPromotion;

    /// <summary>
    /// Price compared with the player's gold on buy; equal to booster.Cost except for
    /// MoreHeartSlots during Valentine.
    /// </summary>
    int currentCost;

    void Start()
    {
        // Both branches end in NormalStart, but the promotion is only looked up when the local
        // time passes the check, so otherwise currentPromotion stays null. NormalStart reads
        // booster, so Init must already have run.
        bool haveNetwork = GoogleTime.inst.IsLocalTimeMeetPromotion();
        if (haveNetwork == true)
        {
            currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
            NormalStart();
        }
        else
        {
            NormalStart();
        }

    }

    /// <summary>
    /// Looks up the promotion for the current local time without the check that Start does, then
    /// builds the view through NormalStart.
    /// </summary>
    void SuccessCheckTime(bool promotion)
    {
        currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
        NormalStart();
    }

    /// <summary>
    /// Builds the visible popup: picks the node, fills the price and texts, plays the icon, fills
    /// btnList, then shows the node and plays its animation.
    /// </summary>
    void NormalStart()
    {
        // The Valentine layout lives under a separate node that has a discount label; every later
        // FindChild goes through whichever node is chosen here.
        if(currentPromotion != null && currentPromotion.EventName == "Valentine")
        {
            node = transform.FindChild("TransformNode2");
        }
        else
        {
            node = this.transform.FindChild("TransformNode");
        }
        
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonBuy = node.FindChild("ButtonBuy").gameObject.GetComponent<Button>();
        // Base price shown first; the Valentine heart-slot branch below may overwrite both the
        // value and the button text.
        currentCost = booster.Cost;
        buttonBuy.SetText(currentCost.ToString());
        buttonToggle = node.FindChild("ButtonToggle").gameObject.GetComponent<Button>();


        string title = string.Empty;
        string description = string.Empty;
        if (booster.BoosterType == BoosterTypeDef.FreezeTime)
        {
            title = Localization.res.ShopFreezeTime.ToUpper();
            description = Localization.res.ShopFreezeTimeDesc.ToUpper();
            // Buying is offered only while the user does not already have freeze time.
            if (!Main.inst.userInfo.freezeTime)
            {
                btnList.Add(buttonBuy);
            }
            IsBeach = true;
        }
        else if (booster.BoosterType == BoosterTypeDef.MoreHeartSlots)
        {
            title = Localization.res.ShopLife.ToUpper();
            description = Localization.res.ShopLifeDesc.ToUpper();
            if(currentPromotion != null && currentPromotion.EventName == "Valentine")
            {
                // The discount label shows the full price while the button charges half, rounded
                // down: a Cost of 25 shows 25 on the label and 12 on the button.
                tk2dTextMesh text = node.FindChild("discount").FindChild("Text_promotion").GetComponent<tk2dTextMesh>();
                text.text = booster.Cost.ToString();
                text.Commit();
                currentCost = (int)(Math.Floor((float)booster.Cost / (float)2));
                buttonBuy.SetText(currentCost.ToString());
            }
            
            // When heart slots are already owned, no buy button is added and, under Valentine, the
            // renderers of the discount label's children are turned off.
            if (!Main.inst.userInfo.moreTicket)
            {
                btnList.Add(buttonBuy);
            }
            else if(currentPromotion != null && currentPromotion.EventName == "Valentine")
            {
                HideChildren(node.FindChild("discount"));
            }

            IsBeach = true;

        }
        else if (booster.BoosterType == BoosterTypeDef.TenMoreSecond)
        {
            title = Localization.res.TenMoreSecondTitle.ToUpper();
            description = Localization.res.TenMoreSecondText.ToUpper();
            // An empty state means the popup was opened for purchase, so the buy button is
            // offered; with a state passed in, the toggle is offered instead.
            if (isActive == string.Empty)
            {
                btnList.Add(buttonBuy);
            }
        }
        else if (booster.BoosterType == BoosterTypeDef.FiveMoreMove)
        {
            title = Localization.res.FiveMoreMoveTitle.ToUpper();
            description = Localization.res.FiveMoreMoveText.ToUpper();
            if (isActive == string.Empty)
            {
                btnList.Add(buttonBuy);
            }
        }
        else if (booster.BoosterType == BoosterTypeDef.FiveMoreMoveInGame)
        {
            // Shares its title and description with FiveMoreMove.
            title = Localization.res.FiveMoreMoveTitle.ToUpper();
            description = Localization.res.FiveMoreMoveText.ToUpper();
            if (isActive == string.Empty)
            {
                btnList.Add(buttonBuy);
            }
        }
        else if (booster.BoosterType == BoosterTypeDef.StartWithVHBoom)
        {
            title = Localization.res.StartWithVHBoomTitle.ToUpper();
            description = Localization.res.StartWithVHBoomText.ToUpper();
            if (isActive == string.Empty)
            {
                btnList.Add(buttonBuy);
            }
        }
        else if (booster.BoosterType == BoosterTypeDef.StartWithColorBoom)
        {
            title = Localization.res.StartWithColorBoomTitle.ToUpper();
            description = Localization.res.StartWithColorBoomText.ToUpper();
            if (isActive == string.Empty)
            {
                btnList.Add(buttonBuy);
            }
        }

        Localization.setLocalizeText(node, "Title", title);
        Localization.setLocalizeText(node, "Text", description);

        // Icon clips are named after the enum value, so the in-game variant plays the FiveMoreMove
        // clip.
        if (booster.BoosterType == BoosterTypeDef.FiveMoreMoveInGame)
        {
            icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
            icon.Play(BoosterTypeDef.FiveMoreMove.ToString());
        }
        else
        {
            // With no promotion or an XMas promotion the booster's own clip plays; with any other
            // promotion the icon is not looked up and nothing is played.
            if (currentPromotion == null)
            {
                icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
                icon.Play(booster.BoosterType.ToString());
            }
            else if(currentPromotion.EventName == "XMas")
            {
                icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
                icon.Play(booster.BoosterType.ToString());
            }
        }

        // Only the exact text "True" gives Deactivate; an empty or any other state gives Activate.
        if(isActive == "True")
        {
            buttonToggle.SetText(Localization.res.Deactivate.ToUpper());
        }
        else
        {
            buttonToggle.SetText(Localization.res.Activate.ToUpper());
        }

        btnList.Add(buttonClose);
        // The toggle is added only for boosters other than freeze time and heart slots, and only
        // when a state was passed in.
        if (IsBeach == false && isActive != string.Empty)
        {
            if (buttonToggle != null)
            {
                btnList.Add(buttonToggle);
            }
        }



        // The node is shown and toShow set only after every button and text is filled in.
        node.gameObject.SetActive(true);
        node.animation.Play();
        toShow = true;

        // Makes the booster explanation scene current so messages addressed to it reach
        // CheckSceneStateMessage.
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterExplanationScene);
    }

    /// <summary>
    /// Splits the param at the "|": "FreezeTime|True" gives type "FreezeTime" and state "True";
    /// with no "|" the state is empty. Only the type goes to the base Init, the whole string is
    /// kept in param, and Enum.Parse throws if the type part is not a BoosterTypeDef name.
    /// </summary>
    public override void Init(string param)
    {

        string param1 = string.Empty;
        string param2 = string.Empty;
        if (param.Contains("|"))
        {
            string[] splitParam = param.Split('|');
            param1 = splitParam[0];
            param2 = splitParam[1];
        }
        else
        {
            param1 = param;
        }

        base.Init(param1);
        this.param = param;


        booster = BoosterManager.inst.GetBooster((BoosterTypeDef)Enum.Parse(typeof(BoosterTypeDef), param1));

        isActive = param2;
    }

    /// <summary>
    /// Turns off the renderer of each direct child while leaving the objects active; deeper
    /// descendants keep rendering.
    /// </summary>
    private void HideChildren(Transform t)
    {
        for(var i = 0; i < t.GetChildCount(); ++i)
        {
            t.GetChild(i).gameObject.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Buttons are checked in the order close, buy, toggle; the first one reporting a press is
    /// handled. Nothing is handled once the popup is marked for destruction.
    /// </summary>
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy)
        {
            return false;
        }

        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);



            // Gameplay is resumed only if the scene returned to is the gameplay scene.
            SceneStateManager.SwitchToPreviousScene();

            if (GameScene.GameSceeneManager.inst != null && SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene)
            {
                GameScene.GameSceeneManager.inst.Resume();
            }
            return true;
        }

        if (buttonBuy != null && buttonBuy.ProcessInput(pressed, hold, released, ray))
        {
            // With enough gold, the callback receives the whole param and is then cleared so it
            // cannot fire twice; the analytics event is logged only when a callback was present.
            if (Main.inst.userInfo.gold >= currentCost)
            {
                if (callback != null)
                {
                    callback.Invoke(param);
                    callback = null;

                    FlurryGetBoosterEvent(booster.BoosterType);
                }
                PopupManager.inst.DespawnPopup(this, false, false);
            }
            else
            {
                // Short of gold, the gold popup is opened with the same param and callback before
                // this popup is despawned.
                PopupManager.inst.SpawnPopup(POPUP_TYPE.GET_GOLD, param, callback);
                PopupManager.inst.DespawnPopup(this, false, false);
            }
            PopupManager.inst.DespawnPopup(this, false, false);




            SceneStateManager.SwitchToPreviousScene();
            return true;
        }



        if (buttonToggle != null && buttonToggle.ProcessInput(pressed, hold, released, ray))
        {
            // The callback receives the current state text rather than the whole param.
            callback.Invoke(isActive);
            PopupManager.inst.DespawnPopup(this, false, false);

            SceneStateManager.SwitchToPreviousScene();
        }

        return false;
    }

    /// <summary>
    /// Logs an analytics event only for freeze time and heart slots; any other booster logs
    /// nothing.
    /// </summary>
    private void FlurryGetBoosterEvent(BoosterTypeDef boosterType)
    {
        switch (boosterType)
        {
            case BoosterTypeDef.FreezeTime:
                {
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
                }
                break;
            case BoosterTypeDef.MoreHeartSlots:
                {
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetHeartBucket");
                }
                break;
        }
    }

    /// <summary>
    /// Reads the messages sent to the booster explanation scene: each Close message despawns the
    /// popup, switches to the previous scene and resumes gameplay if that scene is gameplay. The
    /// list is then cleared so each message is acted on once.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> msgDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BoosterExplanationScene);
        if (msgDataList != null && msgDataList.Count > 0)
        {
            Utils.LogWarning("ConfirmBuyCharmPopup.CheckSceneStateMessage() MSG.Count: " + msgDataList.Count);
            foreach (MessageData msg in msgDataList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("ConfirmBuyCharmPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    PopupManager.inst.DespawnPopup(this, false, false);
                    SceneStateManager.SwitchToPreviousScene();
                    if (GameScene.GameSceeneManager.inst != null && SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene)
                    {
                        GameScene.GameSceeneManager.inst.Resume();
                    }
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BoosterExplanationScene);
        }
    }

    /// <summary>
    /// Polling every frame means a queued close request is handled on the popup's next update.
    /// </summary>
    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
