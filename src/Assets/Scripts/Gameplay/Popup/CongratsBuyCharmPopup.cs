/*
 * Shows a congratulations popup for an obtained booster, with its title, description, a fixed
 * congratulations line and its animated icon. Init parses the booster type name and must run
 * before Start, which reads the booster to fill the texts and register both buttons. Close and OK
 * do the same thing: despawn the popup, switch to the previous scene and resume the game scene
 * manager when one exists. Update also checks the scene-state queue for close requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CongratsBuyCharmPopup : BasePopup
{
    Button buttonClose;
    Button buttonOK;
    tk2dTextMesh titleText;
    tk2dTextMesh descriptionText;
    tk2dTextMesh congratsText;
    tk2dAnimatedSprite icon;

    string param;

    Booster booster;

    /// <summary>
    /// Only freeze time and heart slots get a title and description; for any other booster both
    /// stay empty while the icon still plays the clip named after the type.
    /// </summary>
    void Start()
    {
        node = this.transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonOK = node.FindChild("ButtonOK").gameObject.GetComponent<Button>();
        buttonOK.SetText(Localization.res.RewardButton.ToUpper());

        string title = string.Empty;
        string description = string.Empty;
        if (booster.BoosterType == BoosterTypeDef.FreezeTime)
        {
            title = Localization.res.ShopFreezeTime.ToUpper();
            description = Localization.res.ShopFreezeTimeDesc.ToUpper();
        }
        else if (booster.BoosterType == BoosterTypeDef.MoreHeartSlots)
        {
            title = Localization.res.ShopLife.ToUpper();
            description = Localization.res.ShopLifeDesc.ToUpper();
        }

        Localization.setLocalizeText(node, "Text", description);
        Localization.setLocalizeText(node, "Text2", Localization.res.CongratsBuyCharmText.ToUpper());
        Localization.setLocalizeText(node, "Title", title);
        icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
        icon.Play(booster.BoosterType.ToString());

        btnList.Add(buttonClose);
        btnList.Add(buttonOK);
        toShow = true;
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterExplanationScene);
    }

    /// <summary>
    /// The whole param is taken as the type name, so Enum.Parse throws on anything that is not a
    /// plain BoosterTypeDef name, such as "FreezeTime|True".
    /// </summary>
    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;

        booster = BoosterManager.inst.GetBooster((BoosterTypeDef)Enum.Parse(typeof(BoosterTypeDef), param));
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy)
        {
            return false;
        }

        // Gameplay is resumed whenever a game scene manager exists, whatever scene is current
        // after switching back.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);
            SceneStateManager.SwitchToPreviousScene();
            if (GameScene.GameSceeneManager.inst != null)
            {
                GameScene.GameSceeneManager.inst.Resume();
            }
            return true;
        }

        if (buttonOK != null && buttonOK.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);
            SceneStateManager.SwitchToPreviousScene();
            if (GameScene.GameSceeneManager.inst != null)
            {
                GameScene.GameSceeneManager.inst.Resume();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each Close message addressed to the booster popup scene despawns this popup and switches to
    /// the previous scene.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> msgDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.GetBoosterPopupScene);
        if (msgDataList != null && msgDataList.Count > 0)
        {
            Utils.LogWarning("CongratsBuyCharmPopup.CheckSceneStateMessage() MSG.Count: " + msgDataList.Count);
            foreach (MessageData msg in msgDataList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("CongratsBuyCharmPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    PopupManager.inst.DespawnPopup(this, false, false);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BoosterExplanationScene);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
