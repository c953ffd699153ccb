/*
 * A confirmation popup shown when a level is about to be lost. Init turns a string parameter into
 * a fail type and title, and Start reads both, so Init has to be called first. Start fills the
 * objective rows with score, jelly and target progress, and picks a five-more-moves or
 * ten-more-seconds booster from the level constraint. For move, bomb and time fails, Update runs a
 * countdown that keeps the objective rows hidden until it passes zero. The play-on button either
 * requests a shuffle or buys the booster, whose callback GetMore extends the game; the end button
 * pushes a game-over message.
 */
using UnityEngine;
using System.Linq;
using System;
using GameScene;
using GameScene.Utils.Board;

public class FailConfirmPopup : BasePopup {

	private Button buttonPlayOn;
	private Button buttonEnd;

	private tk2dTextMesh titleText;
	/// <summary>
	/// Chosen in Start from the level constraint and used by ProcessInput when buying the booster.
	/// </summary>
	private BoosterTypeDef boosterType;

	private string theTitle;
	private FailType failType;
	/// <summary>
	/// Holds the CountDownGrp object while a countdown runs; Update ticks only while it is not
	/// null, and activateStats clears it.
	/// </summary>
	private GameObject counter;
	private float elapsedTime;
	
	private enum FailType {
		QUIT		= 0,
		TIME 		= 1,
		MOVE		= 2,
		BOMB		= 3,
		SHUFFLE 	= 4
	}

	/// <summary>
	/// Set to false while a booster purchase is pending and back to true in GetMore, so
	/// ProcessInput ignores input in between.
	/// </summary>
	private bool canBeClicked = true;

	void Start() {
		LevelData theMap = Main.inst.currentLevelData;

		node = transform.FindChild("TransformNode");
		buttonPlayOn = node.FindChild("Panel1").FindChild("ButtonContinue").gameObject.GetComponent<Button>();
		buttonEnd = node.FindChild("ButtonEnd").gameObject.GetComponent<Button>();

		Localization.setLocalizeText(node, "Title", theTitle);

		// Quit and shuffle fails offer no booster, so Panel1 with the booster icon is pushed far
		// outside the view.
		if (failType == FailType.QUIT || failType == FailType.SHUFFLE) {
			node.FindChild("Panel1").transform.localPosition = new Vector3(99999, 9999, -0.1f);
			buttonPlayOn.transform.localPosition = new Vector3(0, buttonPlayOn.transform.localPosition.y, -0.1f);
		}

		Localization.setLocalizeText(node.FindChild("CountDownGrp").transform, "Text", Localization.res.ContinuePlaying.ToUpper());
		Localization.setLocalizeText(node, "Text", Localization.res.FailProgress.ToUpper() + " :");

		// Move, bomb and time fails start with the objective and text children hidden and the
		// countdown shown. The object is looked up in the scene by name rather than through node.
		if (failType == FailType.MOVE || failType == FailType.BOMB || failType == FailType.TIME) {
			GameObject objUIPanel = GameObject.Find("TransformNode");

			foreach (Transform child in objUIPanel.transform) {
				if (child.name.Contains("Objective") || child.name.Contains("Text")) {
					child.gameObject.SetActive(false);
				}else if (child.name.Contains("CountDownGrp")) {
					child.gameObject.SetActive(true);
					counter = child.gameObject;
				}
			}
		}

		Transform objectiveGrp1 = node.FindChild("Objective1");
		tk2dTextMesh objective1Stats = objectiveGrp1.FindChild("Text").GetComponent<tk2dTextMesh>();

		// Row one always compares score with the first score target, formatted through
		// Localization.ci, for example "12,500 / 20,000".
		objective1Stats.text = GameScene.GameSceeneManager.Score.ToString("N0", Localization.ci) + " / " + theMap.scoreTarget[0].ToString("N0", Localization.ci);
		objective1Stats.Commit();

		tk2dAnimatedSprite objective1State = objectiveGrp1.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
		if (GameScene.GameSceeneManager.Score >= theMap.scoreTarget[0]) {
			objective1State.Play("enable");
		} else {
			objective1State.Play("disablecross");
		}

		// Counts the rows already filled, so target rows start at Objective(i + 1).
		int i = 1;

		if (theMap.objective == LevelObjectiveDef.JELLY) {
			Transform objectiveGrp2 = node.FindChild("Objective2");
			tk2dTextMesh objective2Stats = objectiveGrp2.FindChild("Text").GetComponent<tk2dTextMesh>();
			tk2dAnimatedSprite objective2Image = objectiveGrp2.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();

			// Shows jellies cleared, not remaining: with a maximum of 10 and 3 left it reads "7 /
			// 10". The box is ticked only once JellyCount is zero or less.
			objective2Stats.text = (GameScene.GameSceeneManager.JellyMaxCount - GameScene.GameSceeneManager.JellyCount) + " / " + GameScene.GameSceeneManager.JellyMaxCount;

			tk2dAnimatedSprite objective2State = objectiveGrp2.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
			
			objective2Image.Play("sand");

			if (GameScene.GameSceeneManager.JellyCount <= 0) {
				objective2State.Play("enable");
			} else {
				objective2State.Play("disablecross");
			}

			objective2Stats.Commit();

			i++;
		}

		// Target j goes to row Objective(j + i): with a jelly objective i is 2, so target 1 lands
		// in Objective3. Rows not found in the prefab are skipped, and j - 1 indexes GameTarget,
		// targetNumber and targetType in parallel.
		for (int j = 1; j <= GameScene.GameSceeneManager.GameTarget.Count; ++j) {
			Transform objectiveGrp = node.FindChild("Objective" + (j + i));
			if (objectiveGrp != null) {
				tk2dTextMesh targetStats = objectiveGrp.FindChild("Text").GetComponent<tk2dTextMesh>();
				tk2dAnimatedSprite targetImage = objectiveGrp.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();
				tk2dAnimatedSprite targetState = objectiveGrp.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
				
				targetStats.text = GameScene.GameSceeneManager.GameTarget[j-1] + " / " + theMap.targetNumber[j-1];
				targetImage.Play(Main.inst.currentLevelData.targetType[j-1].ToString());

				if (GameScene.GameSceeneManager.GameTarget[j-1] >= theMap.targetNumber[j-1]) {
					targetState.Play("enable");
				} else {
					targetState.Play("disablecross");
				}

				targetStats.Commit();
			}
		}

		// Levels limited by moves get FiveMoreMove; any other constraint gets TenMoreSecond.
		boosterType = Main.inst.currentLevelData.constraint == LevelConstraintDef.NUM_OF_MOVES ? BoosterTypeDef.FiveMoreMove : BoosterTypeDef.TenMoreSecond;

		tk2dAnimatedSprite boosterImage = node.FindChild("Panel1").FindChild("Booster").FindChild("Icon").GetComponent<tk2dAnimatedSprite>();
		boosterImage.Play(boosterType.ToString());

		GUIManager.inst.UnSelectAllBooster();

		buttonPlayOn.SetText(Localization.res.PLayOn.ToUpper());
		buttonEnd.SetText(Localization.res.GiveUp.ToUpper());

		btnList.Add(buttonPlayOn);
		btnList.Add(buttonEnd);

		toShow = true;
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.FailConfirmation);
	}

	/// <summary>
	/// Unknown strings match no case, leaving failType at its default QUIT and theTitle unset.
	/// </summary>
	public override void Init(string param) {
		base.Init(param);

		switch (param) {
			case "Quit": {
				failType = FailType.QUIT;
				theTitle = Localization.res.FailQuit.ToUpper();
			}
			break;
			case "Move": {
				failType = FailType.MOVE;
				theTitle = Localization.res.FailMove.ToUpper();
			}
			break;
			case "Time": {
				failType = FailType.TIME;
				theTitle = Localization.res.FailTime.ToUpper();
			}
			break;
			case "Bomb": {
				failType = FailType.BOMB;
				theTitle = Localization.res.FailBomb.ToUpper();
			}
			break;

			case "Shuffle": {
				failType = FailType.SHUFFLE;
				theTitle = Localization.res.FailShuffle.ToUpper();
			}
			break;

		}		
	}

	public override void Update(){
		base.Update();

		if (counter != null) {
			elapsedTime += Time.deltaTime;

			// Counts down from 9: at 0.5 s it shows 9, at 9.5 s it shows 0, and at 10 s countnum
			// is -1, which ends the countdown.
			int countnum = 9 - (int)(elapsedTime);
			tk2dTextMesh countNum = counter.transform.FindChild("countnum").GetComponent<tk2dTextMesh>();

			countNum.text = countnum.ToString();
			countNum.Commit();

			if(countnum < 0) {
				activateStats();
			}
		}
	}

	/// <summary>
	/// Reverses the hiding done in Start. counter is cleared at the end so Update stops counting.
	/// </summary>
	private void activateStats(){
		GameObject objUIPanel = GameObject.Find("TransformNode");

		foreach (Transform child in objUIPanel.transform) {
			if (child.name.Contains("Objective") || child.name.Contains("Text")) {
				child.gameObject.SetActive(true);
			}else if (child.name.Contains("CountDownGrp")) {
				child.gameObject.SetActive(false);
				counter = child.gameObject;
			}
		}

		counter = null;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		// Input is ignored while a booster purchase is pending or once the popup is marked for
		// destruction.
		if (!canBeClicked) {
			return false;
		}

		if (toDestroy) {
			return false;
		}

		if (buttonPlayOn != null && buttonPlayOn.ProcessInput(pressed, hold, released, ray)) {
			

			// Quit and shuffle fails close the popup and ask the scene to shuffle. Other fails
			// select, log and use the booster with GetMore as its callback, and block clicks until
			// that callback runs.
			if (failType == FailType.QUIT || failType == FailType.SHUFFLE) {
				PopupManager.inst.DespawnPopup(this, false, false);

				MessageData message = new MessageData(); 
				message.To = MsgDestination.SceneMsg; 
				message.From = MsgDestination.PopupMsg;
				message.EventType = SceneEventType.TriggerShuffle;
				SceneManager.inst.PushMessageData(message);
			} else {
				BoosterManager.inst.SelectInGameBooster(boosterType);
				
				if (boosterType == BoosterTypeDef.FiveMoreMove) {
					FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddFiveMoves");
				}else if(boosterType == BoosterTypeDef.TenMoreSecond) {
					FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddTenSeconds");
				}

				BoosterManager.inst.UseInGameBooster(boosterType, GetMore);
				canBeClicked = false;
			}

			// The scene state returns to gameplay in both branches, before the booster callback
			// has answered.
			SceneStateManager.ResetSceneState();
			SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);

			return true;
		} else if (buttonEnd != null && buttonEnd.ProcessInput(pressed, hold, released, ray)) {
			

			// Giving up from a quit fail skips the EndGameFail event.
			if (failType == FailType.QUIT) {
				
			} else {
				FlurryCustomEventManager.inst.LogEventWithLevelNumber("EndGameFail");
			}

			// HeartRanOut is logged only once: the flag is cleared the first time tickets are
			// found at zero.
			if (Main.inst.userInfo.ticket == 0 && Main.inst.userInfo.isRanOutHeartFirstTime) {
				Main.inst.userInfo.isRanOutHeartFirstTime = false;
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("HeartRanOut");
			}

			 // A bomb game end sends GameOverTimeBomb. Otherwise GameOverLose is sent and the
			 // debrief popup opens with the fail type name, such as "MOVE".
			 if(CubeManager.inst.CheckBombGameEnd()){
			 	PopupManager.inst.DespawnPopup (this, false, true);
				MessageData message = new MessageData(); 
				message.To = MsgDestination.SceneMsg; 
				message.From = MsgDestination.PopupMsg;
				message.EventType = SceneEventType.GameOverTimeBomb;
				SceneManager.inst.PushMessageData(message);
			}else{
				MessageData message = new MessageData(); 
				message.To = MsgDestination.SceneMsg; 
				message.From = MsgDestination.PopupMsg;
				message.EventType = SceneEventType.GameOverLose;
				SceneManager.inst.PushMessageData(message);

				PopupManager.inst.DespawnPopup (this, false, true);
				PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, failType.ToString());
			}
		}

		// Only the play-on path returns true; the end-button path also falls through to here.
		return false;
	}

	/// <summary>
	/// Picks the popup variant by how many objective rows follow the score row, with jelly counting
	/// as one more. For example, 2 targets plus jelly give 3, which is FAIL_CONFIRM4; values above
	/// 3 or below 0 also fall back to FAIL_CONFIRM4.
	/// </summary>
	public static POPUP_TYPE GetMatchedPopupType(int targetNumber, int jellyMax = 0) {
		if (jellyMax > 0) {
			targetNumber++;
		}

		if (targetNumber == 0) {
			return POPUP_TYPE.FAIL_CONFIRM1;
		} else if (targetNumber == 1) {
			return POPUP_TYPE.FAIL_CONFIRM2;
		} else if (targetNumber == 2) {
			return POPUP_TYPE.FAIL_CONFIRM3;
		} else if (targetNumber == 3) {
			return POPUP_TYPE.FAIL_CONFIRM4;
		}

		return POPUP_TYPE.FAIL_CONFIRM4;
	}

	/// <summary>
	/// The booster callback clears the in-game boosters and re-enables clicks whatever the outcome.
	/// On success it adds 5 to the constraint for move levels or 10 otherwise, calling
	/// UpdateTimeBomb(5) in both cases, then closes the popup and resumes play.
	/// </summary>
	public void GetMore(bool success) {
		BoosterManager.inst.RemoveAllInGameBooster();
		canBeClicked = true;

		if (success) {

			if (Main.inst.currentLevelData.constraint == LevelConstraintDef.NUM_OF_MOVES) {
				GameScene.GameSceeneManager.boardManager.GameConstraint += 5f;
				CubeManager.inst.UpdateTimeBomb(5);

				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
			} else {
				GameScene.GameSceeneManager.boardManager.GameConstraint += 10f;
				CubeManager.inst.UpdateTimeBomb(5);

				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddTenSeconds");
			}
			
			PopupManager.inst.DespawnPopup(this, false, false);

			GameScene.GameSceeneManager.inst.SetOnSummaryPopup(false);
			GameScene.GameSceeneManager.inst.Resume();

			SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);
			GameScene.GameSceeneManager.boardManager.CurrentState = GameScene.Utils.Board.BoardManager.BoardState.PlayState;

			// Both end-of-game delays are reset to zero after play resumes.
			GameScene.GameSceeneManager.inst.FinalDelay = 0;
			GameScene.GameSceeneManager.inst.EndGameDelay = 0;
		}
	}
}
