/*
 * Shows seven language buttons, each tied to a fixed locale code, with a check sprite placed over
 * the button of the active locale. Start finds the buttons and places the check. ProcessInput
 * saves a newly chosen code, reinitialises localization and refreshes dependent text,
 * notifications and the map scene. Update polls for close messages addressed to this popup.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LanguagePopup : BasePopup {
	private Button buttonClose;
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	private List<Button> lanBtnList;
	private Transform check;

	// Use this for initialization
	void Start () {
		node = transform.FindChild ("TransformNode");
		buttonClose = node.FindChild ("ButtonClose").gameObject.GetComponent<Button>();
		titleText = node.FindChild("Title").GetComponent<tk2dTextMesh>();
		lanBtnList = new List<Button>();
		check = node.FindChild ("CheckSprite");
		// Buttons "Button1" to "Button7" map by index to en-US, fr-FR, it-IT, de-DE, es-ES, pt-BR
		// and ko. The check goes over the button whose code equals the current one, at z -0.6. If
		// no code matches, the check keeps its prefab position.
		for(int i=1; i<=7; ++i) {
			Button tempBtn = node.FindChild ("Button" + i).gameObject.GetComponent<Button>();
			bool check1 = false;
			if(i == 1 && Localization.code.Equals("en-US")) {
				check1 = true;
			}
			if(i == 2 && Localization.code.Equals("fr-FR")) {
				check1 = true;
			}
			if(i == 3 && Localization.code.Equals ("it-IT")) {
				check1 = true;
			}
			if(i == 4 && Localization.code.Equals ("de-DE")) {
				check1 = true;
			}
			if(i == 5 && Localization.code.Equals ("es-ES")) {
				check1 = true;
			}
			if(i == 6 && Localization.code.Equals ("pt-BR")) {
				check1 = true;
			}
			if(i == 7 && Localization.code.Equals ("ko")) {
				check1 = true;
			}
			if(check1){
				check.localPosition = new Vector3(tempBtn.transform.localPosition.x, tempBtn.transform.localPosition.y, -0.6f);
			}
			lanBtnList.Add(tempBtn);
		}
		SetAllText ();
		btnList.AddRange (lanBtnList);
		btnList.Add(buttonClose);
		
		toShow = true;
		
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.LanguageScene);
	}
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if(toDestroy) return false;
		if (buttonClose != null && buttonClose.ProcessInput (pressed, hold, released, ray) )
		{
			PopupManager.inst.DespawnPopup(this);
			SceneStateManager.SwitchToPreviousScene();
			return true;
		}
		// The loop uses a 1-based index so that it matches the button names and the code table in
		// Start.
		for(int i = 1; i <= lanBtnList.Count; ++i) {
			if (lanBtnList[i-1] != null && lanBtnList[i-1].ProcessInput (pressed, hold, released, ray) )
			{
				bool change = false;
				if(i == 1) {GameSetting.inst.languageCode = "en-US"; change = true;}
				else if(i == 2){GameSetting.inst.languageCode = "fr-FR"; change = true;}
				else if( i == 3) { GameSetting.inst.languageCode = "it-IT"; change = true;}
				else if( i == 4) { GameSetting.inst.languageCode = "de-DE"; change = true; }
				else if( i == 5) { GameSetting.inst.languageCode = "es-ES"; change = true; }
				else if( i == 6) { GameSetting.inst.languageCode = "pt-BR"; change = true; }
				else if( i == 7) { GameSetting.inst.languageCode = "ko"; change = true; }
				if(change) {
					// The setting is saved before Localization.Init so that the chosen code
					// persists. The review and local-notification texts are then reset to the new
					// language.
					GameSetting.Save();
					Localization.Init (GameSetting.inst.languageCode);
					ReviewAppNotificationUtility.ResetReviewLanguage ();
					LocalNotificationUtility.ResetLocalNotificationLanguage();
					// The check goes to the first button when the active code after Init is en-US,
					// and otherwise to the pressed button.
					if(Localization.code.Equals ("en-US")){
						check.localPosition = new Vector3(lanBtnList[0].transform.localPosition.x, lanBtnList[0].transform.localPosition.y, -0.6f);
					}else{
						check.localPosition = new Vector3(lanBtnList[i-1].transform.localPosition.x, lanBtnList[i-1].transform.localPosition.y, -0.6f);
					}
				}
				PopupManager.inst.SetTextAllPopup();
				// Only when the current scene name contains "LevelSelect" is the map scene told to
				// change its language.
				if(SceneManager.inst.currentSceneName.Contains("LevelSelect"))
				{
					SceneManager.inst.PushMessageData(new MessageData() { From = (int)SceneManager.SceneName.LANGUAGE_POPUP, To = (int)SceneManager.SceneName.MAP_SCENE, EventType = MessageData.EventsType.CHANGE_LANGUAGE });
				}
			}
		}
		return false;
	}
	
	public override void SetAllText ()
	{
		Localization.setLocalizeText (node, "Title", Localization.res.Languages.ToUpper());
	}

	private void CheckSceneStateMessage()
	{
		// A closing event despawns this popup and returns to the previous scene; then the queue
		// for this destination is cleared.
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneManager.SceneName.LANGUAGE_POPUP);
		
		if(msgList != null && msgList.Count > 0)
		{	
			Utils.LogWarning("LanguagePopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			
			foreach(MessageData msg in msgList)
			{
				if(msg.EventType == MessageData.EventsType.CLOSING_SCREEN) 
				{			
					Utils.LogWarning("LanguagePopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					PopupManager.inst.DespawnPopup(this);
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination((int)SceneManager.SceneName.LANGUAGE_POPUP);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		CheckSceneStateMessage();
	}
}
