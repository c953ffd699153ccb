/*
 * Tells the user the server is down and offers a retry button that closes the popup. Start
 * switches SceneStateManager to the LoginFailScene state. Each frame, Update reads messages queued
 * for SERVER_DOWN_POPUP, and a CLOSE message closes the popup and returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerDownPopup : BasePopup
{
	private Button buttonClose;
	private Button buttonOK;

	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;

    private string message = string.Empty;
	
	private void Start ()
    {		
		node = transform.FindChild("TransformNode");
		buttonOK = node.FindChild("ButtonOK").gameObject.GetComponent<Button>();
		buttonOK.SetText(Localization.res.Retry.ToUpper());
		
		Localization.setLocalizeText(node, "Title", Localization.res.ServerDownTitle.ToUpper());
        
        string text = string.Empty;
        text = Localization.res.ServerDownBody.ToUpper();
        Transform trans = node.FindChild("Plank").transform;
        Localization.setLocalizeText(trans, "Text", text);

		btnList.Add(buttonOK);
		toShow = true;
        // Set once the text and button are ready. CheckSceneStateMessage later leaves this state
        // through SwitchToPreviousScene.
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.LoginFailScene);
	}

	public override void Init(string param)
    {
		base.Init(param);
        message = param;
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy) return false;
		 
        // Retry only closes the popup; no message is sent from here.
        if (buttonOK != null && buttonOK.ProcessInput(pressed, hold, released, ray))
        {
			PopupManager.inst.DespawnPopup(this, false);
	        return true;
        }
		return false;
	}

    private void CheckSceneStateMessage()
    {
        List<MessageData> msgs = SceneStateManager.GetMessageDataListFromDestination((int)ControllerName.SERVER_DOWN_POPUP);
        // A null or empty list is skipped and nothing is cleared.
        if ((msgs != null) && (msgs.Count > 0))
        {
            Utils.LogWarning("ServerDownPopup.CheckSceneStateMessage() MSG.Count: " + msgs.Count);
            foreach (MessageData msg in msgs)
            {
                if (msg.EventType == (int)SceneEvent.CLOSE)
                {
                    Utils.LogWarning("ServerDownPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    PopupManager.inst.DespawnPopup(this, false);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }
            // The queue is cleared after the loop, so each message is acted on once. Several CLOSE
            // messages in one batch would each despawn the popup and switch scene.
            SceneStateManager.ClearMessageDataFromDestination((int)ControllerName.SERVER_DOWN_POPUP);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
