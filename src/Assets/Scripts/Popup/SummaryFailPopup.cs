/*
 * Shows the level-failed summary with the level title, the score and a localized reason for the
 * failure. The reason depends on Init's parameter, the board's shuffle count, the level objective
 * and constraint, and whether the first score target was reached. Start also logs an analytics
 * event matching the chosen reason and sets SceneStateManager.IsLoading; pressing Retry or Quit
 * clears it again. Retry restarts the level when a ticket is available, Quit returns to level
 * select, and any other input goes to the friend panel. A successful friend panel login reruns
 * Start to rebuild the popup.
 */
using UnityEngine;

public class SummaryFailPopup : BasePopup
{
	private Button buttonRetry;
	private Button buttonQuit;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;

	/// <summary>
	/// Set by Init for the "Quit" parameter; Start then shows the quit reason whatever the
	/// objective.
	/// </summary>
	private bool isQuit;
	/// <summary>
	/// Set by Init for the "Boom" parameter; it only changes the reason text on ReachScore levels.
	/// </summary>
	private bool isBoom;

	private FriendPanel friendPanel;

    /// <summary>
    /// Set when Retry succeeds or Quit is pressed; from then on ProcessInput returns false for all
    /// input.
    /// </summary>
    private Button pressedButton;
    
    /// <summary>
    /// Also run again by LoginSuccess and ReStartPopup, which rebuilds the texts and refreshes the
    /// failure reason. isQuit and isBoom are read here, so they only take effect if Init has set
    /// them before Start runs.
    /// </summary>
    void Start ()
	{
		this.node = base.transform.FindChild("TransformNode");
		this.friendNode = base.transform.FindChild("FriendTransformNode");
		this.friendPanel = this.friendNode.GetComponent<FriendPanel>();
		// A successful login in the friend panel calls LoginSuccess, which reruns Start.
		this.friendPanel.LoginSuccessEvent = LoginSuccess;

		this.buttonRetry = node.FindChild("ButtonRetry").gameObject.GetComponent<Button>();
		this.buttonQuit = node.FindChild("ButtonQuit").gameObject.GetComponent<Button>();

		Localization.setLocalizeText(this.node, "Title", Localization.res.Level.ToUpper() + " " +
		                             Main.inst.currentLevelData.id);
		
		tk2dTextMesh hscoreLabel = this.friendNode.FindChild("HighscoreText").GetComponent<tk2dTextMesh>();
		hscoreLabel.text = Localization.res.Hiscores.ToUpper();
		hscoreLabel.Commit();

		tk2dTextMesh failMsgEn = this.node.FindChild("Text1").gameObject.GetComponent<tk2dTextMesh>();
        TextMesh failMsgKrOutside = this.node.FindChild("Text1_kr").gameObject.GetComponent<TextMesh>();
        TextMesh failMsgKrShadow = this.node.FindChild("Text1_kr").FindChild("shadow").gameObject.GetComponent<TextMesh>();
        {
            // The same localized failure string goes to the tk2d mesh and both Korean TextMeshes;
            // the language check further down decides which set renders.
            failMsgEn.text = failMsgKrShadow.text = failMsgKrOutside.text = failMsgEn.text = Localization.res.YouFailed.ToUpper();
            failMsgEn.Commit();
        }

		tk2dTextMesh scoreText = this.node.FindChild("ScoreText").GetComponent<tk2dTextMesh>();
		// "N0" formatting with Localization.ci adds group separators and no decimals, so 12345
		// becomes "12,345" under an English culture.
		scoreText.text = GameScene.GameSceeneManager.Score.ToString("N0", Localization.ci);
		scoreText.Commit();
		
		this.objectiveText = this.node.FindChild("Text2").gameObject.GetComponent<tk2dTextMesh>();
		TextMesh objectiveOutsideTxtMesh = this.node.FindChild("Text2_kr").gameObject.GetComponent<TextMesh>();
        TextMesh objectiveShadowTxtMesh = this.node.FindChild("Text2_kr").FindChild("shadow").gameObject.GetComponent<TextMesh>();

		tk2dAnimatedSprite brokenObjective = this.node.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();
			
		// Stays empty when no branch below sets it, for example for an objective other than the
		// four handled.
		string reason = string.Empty;
		
		// Found by GameObject name; its resetBoardCount picks the shuffle reason, and the manager
		// itself is passed to the analytics calls.
		GameScene.Utils.Board.BoardManager boardManager = GameObject.Find("GameScreenElements").GetComponent<GameScene.Utils.Board.BoardManager>();
		
		if(this.isQuit)
		{
			reason = Localization.res.FailQuit.ToUpper();
			brokenObjective.renderer.enabled = false;
			
			FlurryCustomEventManager.inst.LogFailGameAndQuitEvent(boardManager);
		}
		else
		{
			LevelData level = Main.inst.currentLevelData;
			
            // Three or more board resets take precedence over every objective. On this path no
            // fail event is logged and the objective sprite is left unchanged.
            if(boardManager.resetBoardCount > 2)
            {
                reason = Localization.res.FailShuffle.ToUpper();
            }
            else
            {
				// DestroyGel, DropToBottom and DestroyCube all use the same three-way choice. A
				// score at or above scoreTarget[0] gives the objective-specific reason, logged as
				// "Constraint Expire". Otherwise the moves or time score reason follows the
				// constraint and is logged as "Score". For example, a score of 5000 against a
				// target of 4000 takes the first branch.
				if(level.objective == LevelData.OBJECTIVE.DestroyGel)
				{
					if(GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                    {
                        reason = Localization.res.FailSand.ToUpper();

                        FlurryCustomEventManager.inst.LogSandFailEvent(boardManager, "Constraint Expire");
                    }	
                    else if(level.constraint == LevelData.CONSTRAINT.HighestMoves)
                    {
                        reason = Localization.res.FailMoveScore.ToUpper();

                        FlurryCustomEventManager.inst.LogSandFailEvent(boardManager, "Score");
                    }
                    else
                    {
                        reason = Localization.res.FailTimeScore.ToUpper();

                        FlurryCustomEventManager.inst.LogSandFailEvent(boardManager, "Score");
                    }

                    // Sand levels always play the "sand" clip; the other two objectives play a
                    // clip named after targetType[0].
                    brokenObjective.Play("sand");
				}
				else if(level.objective == LevelData.OBJECTIVE.DropToBottom)
				{
					if(GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                    {
                        reason = Localization.res.FailBringDown.ToUpper();

                        FlurryCustomEventManager.inst.LogCocktailFailEvent(boardManager, "Constraint Expire");
                    }	
                    else if(level.constraint == LevelData.CONSTRAINT.HighestMoves)
                    {
                        reason = Localization.res.FailMoveScore.ToUpper();

                        FlurryCustomEventManager.inst.LogCocktailFailEvent(boardManager, "Score");
                    }
                    else
                    {
                        reason = Localization.res.FailTimeScore.ToUpper();

                        FlurryCustomEventManager.inst.LogCocktailFailEvent(boardManager, "Score");
                    }
                    
					brokenObjective.Play(Main.inst.currentLevelData.targetType[0].ToString());
				}
				else if(level.objective == LevelData.OBJECTIVE.DestroyCube)
				{
                    if(GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                    {
                        reason = Localization.res.FailOrder.ToUpper();

                        FlurryCustomEventManager.inst.LogOrderFailEvent(boardManager, "Constraint Expire");
                    }	
					else if(level.constraint == LevelData.CONSTRAINT.HighestMoves)
                    {
						reason = Localization.res.FailMoveScore.ToUpper();

                        FlurryCustomEventManager.inst.LogOrderFailEvent(boardManager, "Score");
                    }
					else
                    {
						reason = Localization.res.FailTimeScore.ToUpper();

                        FlurryCustomEventManager.inst.LogOrderFailEvent(boardManager, "Score");
                    }
						
					brokenObjective.Play(Main.inst.currentLevelData.targetType[0].ToString());
				}
				else if(level.objective == LevelData.OBJECTIVE.ReachScore)
				{
					// isBoom only swaps the displayed text to the bomb reason; the logged event
					// still depends only on the constraint, "MoveFail" or "TimeFail".
					if(level.constraint == LevelData.CONSTRAINT.HighestMoves)
                    {
						if(this.isBoom)
                        {
                            reason = Localization.res.FailBombDetail.ToUpper();
                        }
						else
                        {
							reason = Localization.res.FailMoveScore.ToUpper();
                        }

                        FlurryCustomEventManager.inst.LogTimeOrMoveFailEvent("MoveFail", boardManager);
                    }
					else
                    {
						if(this.isBoom)
						{
                            reason = Localization.res.FailBombDetail.ToUpper();
						}
						else
                        {
							reason = Localization.res.FailTimeScore.ToUpper();
                        }

                        FlurryCustomEventManager.inst.LogTimeOrMoveFailEvent("TimeFail", boardManager);
                    }
                    
					brokenObjective.renderer.enabled = false;
				}
            }
		}

        // The same reason is written to the tk2d mesh and both Korean TextMeshes, so either set is
        // ready whichever one renders.
        this.objectiveText.text = objectiveShadowTxtMesh.text = objectiveOutsideTxtMesh.text = this.objectiveText.text = reason;
		this.objectiveText.Commit();


        // For "ko", the Korean TextMesh pairs (outline and shadow) render and the tk2d meshes are
        // hidden; every other language code does the reverse.
        if(Localization.code == "ko")
        {
            this.objectiveText.renderer.enabled = false;
            failMsgEn.renderer.enabled = false;

            failMsgKrShadow.renderer.enabled = failMsgKrOutside.renderer.enabled 
                = objectiveShadowTxtMesh.renderer.enabled = objectiveOutsideTxtMesh.renderer.enabled = true;
        }
        else
        {
            this.objectiveText.renderer.enabled = true;
            failMsgEn.renderer.enabled = true;

            failMsgKrShadow.renderer.enabled = failMsgKrOutside.renderer.enabled 
                = objectiveShadowTxtMesh.renderer.enabled = objectiveOutsideTxtMesh.renderer.enabled = false;
        }
        
		this.buttonRetry.SetText(Localization.res.Retry.ToUpper());
		
		//Add button to manager
		this.btnList.Add(buttonQuit);
		this.btnList.Add(buttonRetry);

		this.toShow = true;

		// Stays true while this popup is shown; Retry and Quit set it back to false before
		// leaving.
		SceneStateManager.IsLoading = true;
	}
	
	/// <summary>
	/// The param comparison is exact and case-sensitive; any other value leaves both flags false,
	/// so a regular reason is shown. param must not be null, because Equals is called on it.
	/// </summary>
	public override void Init(string param)
	{
		base.Init(param);
		
		if(param.Equals("Quit"))
			this.isQuit = true;
		else if(param.Equals("Boom"))
			this.isBoom = true;
	}

	/// <summary>
	/// Input is ignored while the popup is being destroyed, after Retry or Quit has already acted,
	/// or while the friend panel is logging in.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (this.toDestroy)
			return false;

        if(this.pressedButton != null)
            return false;

		if(this.friendPanel.IsLoggingIn)
			return false;

		if (this.buttonRetry != null && this.buttonRetry.ProcessInput(pressed, hold, released, ray)) 
		{
			// The ticket count is refreshed before it is checked.
			Main.inst.userInfo.UpdateTicket();

			SceneStateManager.IsLoading = false;

			// With a ticket, the popup is replaced by the brief popup in "RetryInstant" mode.
			// Without one, the no-ticket popup opens and pressedButton stays null, so Retry can be
			// pressed again.
			if(Main.inst.userInfo.ticket > 0)
			{
			    this.pressedButton = this.buttonRetry;
				PopupManager.inst.DespawnPopup(this, false, false);
				PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_IN_GAME, "RetryInstant");
				
				AudioManager.inst.FadeOutBGM();
			}
			else
			{
				PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.NO_TICKET);
			}

			return true;
		}

		if (this.buttonQuit != null && this.buttonQuit.ProcessInput(pressed, hold, released, ray)) 
		{
			FlurryCustomEventManager.inst.LogEventWithLevelNumber("GiveUp");

			SceneStateManager.IsLoading = false;

			// A Back event from the in-game scene to the multiplayer score scene is pushed before
			// LevelSelect loads, so the message is waiting for that scene.
			MessageData msgData = new MessageData
			{
				To = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.CurrentSceneType.MultiPlayerScore,
				From = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.CurrentSceneType.Ingame,
				EventType = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.SceneEventType.Back
			};

			SceneManager.inst.PushMessageData(msgData);

			this.pressedButton = this.buttonQuit;
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}

		// Input that neither button consumed is forwarded to the friend panel, and its result is
		// returned.
		return friendPanel.ProcessInput(pressed, hold, released, ray);
	}

	public void LoginSuccess(string param)
	{
		this.Start();
	}

	public void LoginFail(string message)
	{
		PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, message);
	}

    /// <summary>
    /// Rebuilds this popup by rerunning Start, then restarts the friend panel if one was found.
    /// </summary>
    public override void ReStartPopup()
    {
        this.Start();

        if(this.friendPanel != null)
        {
            this.friendPanel.ReStartPopup();
        }
    }
}
