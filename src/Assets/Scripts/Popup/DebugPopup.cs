/*
 * Debug menu popup that flips global debug flags and fires test shortcuts such as forced wins,
 * unlocking every level or logging out. Start finds the buttons by child name, sets their ON/OFF
 * labels through SetAllText, and adds them to btnList. The unlock and clear buttons are added only
 * in scenes whose name contains "LevelSelect", and the win and fail buttons only in the scene
 * named "GameScreen". ProcessInput checks each button in a fixed order. Update also polls the
 * scene-state queue so that a Close message can dismiss the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameScene;

public class DebugPopup : BasePopup
{
	private Button buttonClose;
	private Button buttonDebugConsole;
	private Button buttonTutorial;
	private Button buttonNoti;
	private Button buttonUnlocked;
	private Button buttonClear;
	private Button buttonSearch;
	private Button buttonWin1;
	private Button buttonWin2;
	private Button buttonWin3;
	private Button buttonFail;
	private Button buttonResetAchievement;
	private Switch swMusic;
	private Switch swSFX;
	private tk2dTextMesh titleText;
	private tk2dTextMesh musicText;
	private tk2dTextMesh soundText;
	private tk2dTextMesh followUsText;
	private tk2dTextMesh versionText;
	private tk2dAnimatedSprite flag;
	private void Start()
	{
		node = transform.FindChild("TransformNode");

		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonDebugConsole = node.FindChild("Button1").gameObject.GetComponent<Button>();
		buttonTutorial = node.FindChild("Button2").gameObject.GetComponent<Button>();
		buttonNoti = node.FindChild("Button3").gameObject.GetComponent<Button>();
		buttonUnlocked = node.FindChild("Button4").gameObject.GetComponent<Button>();
		buttonClear = node.FindChild("Button5").gameObject.GetComponent<Button>();
		buttonSearch = node.FindChild("Button6").gameObject.GetComponent<Button>();
		buttonWin1 = node.FindChild("ButtonWin1").gameObject.GetComponent<Button>();
		buttonWin2 = node.FindChild("ButtonWin2").gameObject.GetComponent<Button>();
		buttonWin3 = node.FindChild("ButtonWin3").gameObject.GetComponent<Button>();
		buttonFail = node.FindChild("ButtonFail").gameObject.GetComponent<Button>();
		buttonResetAchievement = node.FindChild("Button7").gameObject.GetComponent<Button>();
		
		SetAllText();

		btnList.Add(buttonClose);
		btnList.Add(buttonDebugConsole);
		btnList.Add(buttonTutorial);
		btnList.Add(buttonNoti);
		btnList.Add(buttonSearch);
		btnList.Add(buttonResetAchievement);
		if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
		{
			btnList.Add(buttonUnlocked);
			btnList.Add(buttonClear);
		}
		if (SceneManager.inst.currentSceneName == "GameScreen")
		{
			btnList.Add(buttonWin1);
			btnList.Add(buttonWin2);
			btnList.Add(buttonWin3);
			btnList.Add(buttonFail);
		}

		toShow = true;

		// Marks the option scene as current; the close paths below switch back to the previous
		// scene state.
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.OptionScene);
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		// Only the close and reset-achievement branches return true. The other branches fall
		// through to the checks below and end at return false.
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			
			// send message
			MessageData msg = new MessageData();
			msg.To = MessageDestination.SceneManager;
			msg.From = MessageDestination.PopupManager;
			msg.EventType = SceneEvent.Close;
			SceneManager.inst.PushMessageData(msg);
			SceneStateManager.SwitchToPreviousScene();
			
			return true;
		}

		if (buttonDebugConsole != null && buttonDebugConsole.ProcessInput(pressed, hold, released, ray))
		{
			// This branch also spawns the share popup along with flipping the console flag, and it
			// rewrites the label so it matches the new value.
			PopupManager.inst.SpawnPopup(POPUP_TYPE.SHAREPOPUP);
			HUDFPS.ShowConsole = !HUDFPS.ShowConsole;
			buttonDebugConsole.SetText("DEBUG CONSOLE : " + (HUDFPS.ShowConsole ? "ON" : "OFF"));
		}

		if (buttonTutorial != null && buttonTutorial.ProcessInput(pressed, hold, released, ray))
		{
			TutorialManager.IsAlwaysShow = !TutorialManager.IsAlwaysShow;
			buttonTutorial.SetText("SHOW TUTORIALS : " + (TutorialManager.IsAlwaysShow ? "ON" : "OFF"));
		}

		if (buttonNoti != null && buttonNoti.ProcessInput(pressed, hold, released, ray))
		{
			LocalNotificationUtility.IsDebug = !LocalNotificationUtility.IsDebug;
			buttonNoti.SetText("NOTIFICATION : " + (LocalNotificationUtility.IsDebug ? "ON" : "OFF"));
		}

		if (buttonUnlocked != null && buttonUnlocked.ProcessInput(pressed, hold, released, ray))
		{
			// Marks every saved level as unlocked and saves. It then reloads LevelSelect so the
			// list is rebuilt from the changed data.
			foreach (UserLevelData level in Main.inst.userInfo.userLevelData)
				level.unlocked = true;

			UserInfoManager.Save();

			SceneManager.inst.LoadScene("LevelSelect");
		}

		if (buttonClear != null && buttonClear.ProcessInput(pressed, hold, released, ray))
		{
			Main.inst.userInfo.FullfillTicket();
			ServerUserManager.inst.CleanLogout();
			SceneManager.inst.LoadScene("WelcomeScreen");
		}

		if (buttonWin1 != null && buttonWin1.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			// Each Win button sets the board score to one entry of scoreTarget: Win1 to index 0,
			// Win2 to 1 and Win3 to 2. It then pushes LevelEndActionGame, so the level ends with
			// exactly that score.
			GameSceeneManager.boardManager.Score = GameSceeneManager.inst.CurrentLevelData.scoreTarget[0];
			MessageData msg = new MessageData();
			msg.To = MessageDestination.SceneManager;
			msg.From = MessageDestination.SceneManager;
			msg.EventType = SceneEvent.LevelEndActionGame;
			SceneManager.inst.PushMessageData(msg);
		}

		if (buttonWin2 != null && buttonWin2.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			GameSceeneManager.boardManager.Score = GameSceeneManager.inst.CurrentLevelData.scoreTarget[1];
			MessageData msg = new MessageData();
			msg.To = MessageDestination.SceneManager;
			msg.From = MessageDestination.SceneManager;
			msg.EventType = SceneEvent.LevelEndActionGame;
			SceneManager.inst.PushMessageData(msg);
		}

		if (buttonWin3 != null && buttonWin3.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			GameSceeneManager.boardManager.Score = GameSceeneManager.inst.CurrentLevelData.scoreTarget[2];
			MessageData msg = new MessageData();
			msg.To = MessageDestination.SceneManager;
			msg.From = MessageDestination.SceneManager;
			msg.EventType = SceneEvent.LevelEndActionGame;
			SceneManager.inst.PushMessageData(msg);
		}

		if (buttonFail != null && buttonFail.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			MessageData msg = new MessageData();
			msg.To = MessageDestination.SceneManager;
			msg.From = MessageDestination.SceneManager;
			msg.EventType = SceneEvent.LevelFailActionGame;
			SceneManager.inst.PushMessageData(msg);
		}

		if(buttonSearch != null && buttonSearch.ProcessInput(pressed, hold, released, ray))
		{
			// Toggles between 20 and 8 * 3600 = 28800. For example, 28800 becomes 20 (label ON)
			// and 20 becomes 28800 (label OFF). Any other value, such as 100, becomes 20.
			if (GameConfig.inst.LottoCountDown != 20)
				GameConfig.inst.LottoCountDown = 20;
			else
				GameConfig.inst.LottoCountDown = 8 * 3600;

			// The label reads ON for any value of 20 or less, which matches the test in
			// SetAllText.
			buttonSearch.SetText("QUICK SEARCH : " + (GameConfig.inst.LottoCountDown <= 20 ? "ON" : "OFF"));
		}

		if (buttonResetAchievement != null && buttonResetAchievement.ProcessInput(pressed, hold, released, ray))
		{
			AchievementManager.ResetAchievementStatusForDebug();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Requires the buttons to be assigned, so it must run after Start has looked them up. The
	/// label formats here must match the ones set in ProcessInput.
	/// </summary>
	public override void SetAllText()
	{
		buttonDebugConsole.SetText("DEBUG CONSOLE : " + (HUDFPS.ShowConsole ? "ON" : "OFF"));
		buttonTutorial.SetText("SHOW TUTORIALS : " + (TutorialManager.IsAlwaysShow ? "ON" : "OFF"));
		buttonNoti.SetText("NOTIFICATION : " + (LocalNotificationUtility.IsDebug ? "ON" : "OFF"));
		buttonSearch.SetText("QUICK SEARCH : " + (GameConfig.inst.LottoCountDown <= 20 ? "ON" : "OFF"));
	}

	/// <summary>
	/// Immediate-mode buttons are drawn every frame while the popup exists. Their positions and
	/// sizes are multiplied by Main.APP_SCALE, so at a scale of 2 the first button sits at (20,
	/// 140) with a size of 200 by 60. The first shows the "RewardVideo" ad and the second refreshes
	/// it.
	/// </summary>
	public void OnGUI()
	{
		if (GUI.Button(new Rect(10 * Main.APP_SCALE, 70 * Main.APP_SCALE, 100 * Main.APP_SCALE, 30 * Main.APP_SCALE), "RewardVideo"))
			MilenorAds.ShowAd("RewardVideo");

		if (GUI.Button(new Rect(10 * Main.APP_SCALE, 110 * Main.APP_SCALE, 100 * Main.APP_SCALE, 30 * Main.APP_SCALE), "Get RewardVideo"))
			MilenorAds.Refresh("RewardVideo");
	}

	private void CheckSceneStateMessage()
	{
		// This popup listens on the OptionPopup destination, and the log lines below use that
		// name.
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(MessageDestination.OptionPopup);
		
		if (msgList != null && msgList.Count > 0)
		{
			Utils.LogWarning("OptionPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			
			foreach (MessageData msg in msgList)
			{
				if (msg.EventType == SceneEvent.Close)
				{
					Utils.LogWarning("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					// Besides despawning and rolling back the scene state as the close button
					// does, this path also resumes the paused game.
					PopupManager.inst.DespawnPopup(this, false, true);
					
					// send message
					MessageData msg2 = new MessageData();
					msg2.To = MessageDestination.SceneManager;
					msg2.From = MessageDestination.PopupManager;
					msg2.EventType = SceneEvent.Close;
					SceneManager.inst.PushMessageData(msg2);
					SceneStateManager.SwitchToPreviousScene();

					GameSceeneManager.inst.Resume();
				}
			}
			
			// The whole queue for the destination is cleared after the pass, including messages
			// that were not Close.
			SceneStateManager.ClearMessageDataFromDestination(MessageDestination.OptionPopup);
		}
	}
	
	public override void Update()
	{
		base.Update();
		CheckSceneStateMessage();
	}
}
