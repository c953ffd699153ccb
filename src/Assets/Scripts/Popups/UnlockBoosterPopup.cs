using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shows which booster has been unlocked and how many were granted
/// </summary>
public class UnlockBoosterPopup : BasePopup
{
    #region Variables
    Button buttonClose;
    Button buttonOk;
    tk2dTextMesh titleText;
    tk2dTextMesh objectiveText;
    tk2dTextMesh okText;
    string inputText;
    #endregion

    #region Methods

    // Use this for initialization
    void Start ()
	{
        // inputText comes from Init before Start and must be "count,name,position", e.g.
        // "3,Hammer,Top". Fewer than three fields throws IndexOutOfRangeException. Any position
        // other than "CenterPosition" raises the popup by 85 units.
        string count = inputText.Split(',')[0];
        string name = inputText.Split(',')[1];
        if (inputText.Split(',')[2] != "CenterPosition")
            transform.localPosition += new Vector3(0, 85, 0);

		node				= transform.FindChild("TransformNode");
		
		buttonClose			= node.FindChild("ButtonClose").GetComponent<Button>();
        buttonOk            = node.FindChild("ButtonOk").GetComponent<Button>();

        // set popup text localization here
        Localization.setLocalizeText(node, "Title", Localization.res.UnlockBoosterTitle.ToUpper());
        // count replaces {0} in the body before the text is uppercased.
        Localization.setLocalizeText(node, "Text", Localization.res.UnlockBoosterBody.Replace("{0}", count).ToUpper());

        tk2dAnimatedSprite animSprit = node.FindChild("BoosterDisplay").GetComponent<tk2dAnimatedSprite>();
        // The second field is used directly as the animation clip name.
        animSprit.Play(name);

        buttonOk.SetText(Localization.res.OK.ToUpper());

		btnList.Add(buttonClose);
		btnList.Add(buttonOk);
		toShow				= true;

        // Registers the BoosterUnlock state so CheckSceneStateMessage receives the messages
        // addressed to it. Both close paths leave it through SwitchToPreviousScene.
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterUnlock);
    }


    /// <summary>
    /// Called when the popup is spawned
    /// </summary>
    /// <param name="param"></param>
    public override void Init(string param)
    {
        base.Init(param);
        inputText = param;
    }


	/// <summary>
	///		Handle general input (click) on the popup
	///		Return true if an input is consumed
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{

		// prevent double click on the popup when
		// this popup is still fading while there are more events are fired
		if(toDestroy) { return false; }
		// Close and OK do the same thing: resume the game if it exists, restore the previous scene
		// state, then despawn.
		if(buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{			
			if(GameScene.GameSceeneManager.inst != null)
				GameScene.GameSceeneManager.inst.Resume();

            SceneStateManager.SwitchToPreviousScene();
            PopupManager.inst.DespawnPopup(this);
			return true;
		}
        if (buttonOk != null && buttonOk.ProcessInput(pressed, hold, released, ray))
        {
            if (GameScene.GameSceeneManager.inst != null)
                GameScene.GameSceeneManager.inst.Resume();

            SceneStateManager.SwitchToPreviousScene();
            PopupManager.inst.DespawnPopup(this);
            return true;
        }

        return false;
	}

    public override void Update()
    {
        base.Update();

        //treat it like a child state and route message to it's base scene
        CheckSceneStateMessage();
    }

    private void CheckSceneStateMessage()
    {
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BoosterUnlock);
        if (msgList != null && msgList.Count > 0)
        {
            foreach (var msg in msgList)
            {
                switch (msg.EventType)
                {
                    case (int)SceneStateManager.SceneEvent.Close:
                        Utils.LogWarning("BoosterUnlockedPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                        //for now just resume game like clicking the closebutton
                        if (GameScene.GameSceeneManager.inst != null)
                            GameScene.GameSceeneManager.inst.Resume();

                        // On a Close message the popup is despawned before the scene state is
                        // switched back. That is the reverse of the button paths.
                        PopupManager.inst.DespawnPopup(this, false, true);

                        SceneStateManager.SwitchToPreviousScene();
                        break;
                }
            }

            // The list is cleared after the loop, so each message is handled once. Event types
            // other than Close are dropped.
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BoosterUnlock);
        }
    }
    #endregion
}
