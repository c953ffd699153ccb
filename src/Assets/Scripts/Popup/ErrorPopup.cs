/*
 * Error dialog whose title, body and OK label depend on the message key given to Init, which Start
 * reads afterwards. The keys "facebook", "retry" and "close", and any key not listed, add both the
 * close and OK buttons to btnList. "refresh" adds only OK, and its OK reloads the hosting web
 * page. Pressing either button, or receiving a Close message, rolls the scene state back. Either
 * button press also invokes the callback with an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ErrorPopup : BasePopup
{
	private Transform mail;
	private Button buttonClose;
	private Button buttonOK;
	private tk2dTextMesh title;
	private tk2dTextMesh objective;
	private string titleText;
	private string objectiveText;
	/// <summary>
	/// Starts empty, so Start uses the default no-connection texts if Init was never called.
	/// </summary>
	private string message = string.Empty;
	private void Start()
	{
		node = transform.FindChild("TransformNode");
		
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonOK = node.FindChild("ButtonOK").gameObject.GetComponent<Button>();

		switch(message)
		{
		case "facebook":
			titleText = Localization.res.NoConnectText.ToUpper();
			objectiveText = Localization.res.FacebookFail.ToUpper();
			buttonOK.SetText(Localization.res.OK.ToUpper());
			
			btnList.Add(buttonClose);
			break;
		case "retry":
			titleText = Localization.res.ServerDownTitle.ToUpper();
			objectiveText = Localization.res.ErrorWarningRetry.ToUpper();
			buttonOK.SetText(Localization.res.Retry.ToUpper());
			
			btnList.Add(buttonClose);
			break;
		// Refresh leaves buttonClose out of btnList, so the dialog is offered with OK only.
		case "refresh":
			titleText = Localization.res.ServerDownTitle.ToUpper();
			objectiveText = Localization.res.ErrorWarningRefresh.ToUpper();
			buttonOK.SetText(Localization.res.Refresh.ToUpper());
			break;
		case "close":
			titleText = Localization.res.ServerDownTitle.ToUpper();
			objectiveText = Localization.res.ErrorWarningClose.ToUpper();
			buttonOK.SetText(Localization.res.OK.ToUpper());
			
			btnList.Add(buttonClose);
			break;
		default:
			titleText = Localization.res.NoConnectText.ToUpper();
			objectiveText = Localization.res.NoConnectDetailText.ToUpper();
			buttonOK.SetText(Localization.res.OK.ToUpper());
			
			btnList.Add(buttonClose);
			break;	
		}
		Localization.setLocalizeText(node, "Text", objectiveText);
		Localization.setLocalizeText(node, "Title", titleText);
		
		btnList.Add(buttonOK);

		toShow = true;

		// Sets the login-fail scene state. Every close path below calls SwitchToPreviousScene to
		// leave it.
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.LoginFailScene);
	}

	public override void Init(string param)
	{
		base.Init (param);
		message = param;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		// Input is ignored once the popup is marked for destruction.
		if(toDestroy)
			return false;

		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			SceneStateManager.SwitchToPreviousScene();
			if(callback!=null)
				callback("");
			return true;
		}

		if (buttonOK != null && buttonOK.ProcessInput(pressed, hold, released, ray))
		{
			switch(message)
			{
			case "facebook":
				PopupManager.inst.DespawnPopup(this, false);
				break;
			case "retry":
				PopupManager.inst.DespawnPopup(this, false);
				break;
			case "refresh":
				// Refresh does not despawn the popup. It asks the browser page to reload, but the
				// scene rollback and callback below still run.
				Application.ExternalEval("document.location.reload(true)");
				break;
			case "close":
				PopupManager.inst.DespawnPopup(this, false);
				break;
			default:
				PopupManager.inst.DespawnPopup(this, false);
				break;
			}

			SceneStateManager.SwitchToPreviousScene();
			if(callback!=null)
				callback("");
			return true;
		}
		return false;
	}

	private void CheckSceneStateMessage()
	{
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(MessageDestination.ErrorPopup);
		
		if (msgList != null && msgList.Count > 0)
		{
			Utils.LogWarning("ErrorPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			
			foreach (MessageData msg in msgList)
			{
				if (msg.EventType == SceneEvent.Close)
				{
					Utils.LogWarning("ErrorPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					PopupManager.inst.DespawnPopup(this, false);
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			// Clears the queue after the pass, whatever events it held.
			SceneStateManager.ClearMessageDataFromDestination(MessageDestination.ErrorPopup);
		}
	}
	
	public override void Update()
	{
		base.Update();
		CheckSceneStateMessage();
	}
}
