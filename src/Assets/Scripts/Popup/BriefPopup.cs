/*
 * Shows the briefing for the current level before play: title, objective icon, earned stars,
 * target score, start-game booster buttons and the gold left after their costs. The gold field is
 * a working value: UpdateCost recomputes it from the user's gold minus every booster button's
 * current cost, and this class writes it back to the user only when Play spends a ticket.
 * ProcessInput routes presses to Play, Close, Info, Gold, the booster buttons and finally the
 * friend panel, while Update polls scene state messages each frame. A successful friend login or
 * ReStartPopup reruns Start to rebuild the view.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriefPopup : BasePopup {
	
	private Button buttonClose;
	private Button buttonPlay;
	private Button buttonInfo;
	private Button buttonGold;
	private Switch switchSound;
	
	private List<BoosterButton> boosterButtonList;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	private tk2dTextMesh currentGoldText;
	
	private int gold;
	
	public bool IsInGame = false;
    /// <summary>
    /// Cleared after the first successful Play so a repeated press cannot spend a second ticket
    /// while the popup despawns.
    /// </summary>
    private bool validClick = true;
	private bool waitingToPlay = false;
    private string param;
	
	FriendPanel friendPanel;
    private PromotionEvent currentPromotion;
	
	// Use this for initialization
	void Start () 
	{
        bool isInTime = GoogleTime.inst.IsLocalTimeMeetPromotion();
        if (isInTime)
        {
            currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
        }
        // The holiday layout is used only during a matching promotion and when the country check
        // passes; if TransformNode2 is missing, the normal node is kept.
        if (currentPromotion != null && currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass == true)
        {
            transform.FindChild("TransformNode").gameObject.SetActive(false);
            node = transform.FindChild("TransformNode2");
            if (node != null)
            {
                node.gameObject.SetActive(true);
                node.animation.Play();
            }
            else
            {
                node = transform.FindChild("TransformNode");
            }
        }
        else
        {
            node = transform.FindChild("TransformNode"); 
        }
        Input.ResetInputAxes();
        Debug.LogWarning("BriefPopup.Start() : ResetInput");

        // Multi-touch stays off while the briefing is open; Close or a Close message re-enables it
        // when not in game.
        Input.multiTouchEnabled = false;
        Input.ResetInputAxes();
        
        friendNode = transform.FindChild("FriendTransformNode");
        friendPanel = friendNode.GetComponent<FriendPanel>();

        // Rebuilds the whole popup after a login by rerunning Start.
        friendPanel.LoginSuccessEvent = LoginSuccess;
		
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonPlay = node.FindChild("ButtonPlay").gameObject.GetComponent<Button>();
		buttonInfo = node.FindChild("ButtonInfo").gameObject.GetComponent<Button>();
		buttonGold = node.FindChild("ButtonGold").gameObject.GetComponent<Button>();
		
		LevelData l = Main.inst.currentLevelData;
		
		buttonPlay.SetText(Localization.res.Play.ToUpper());
		
		Localization.setLocalizeText(friendNode.transform, "HighscoreText", Localization.res.Hiscores.ToUpper());

        Localization.setLocalizeText(node, "Title", Localization.res.Level.ToUpper() + " " + l.id);
        
        currentGoldText = node.FindChild("MyCurrencyNode").FindChild("Text").GetComponent<tk2dTextMesh>();
		
		Localization.setLocalizeText(node, "Text1", Localization.res.Target.ToUpper());
		
		tk2dSprite objectiveImage = buttonInfo.GetComponentInChildren<tk2dSprite>();
		switch( l.objective )
		{
			case LevelData.OBJECTIVE.DestroyGel:
				objectiveImage.SetSprite("Helper_Clear");
				break;
			case LevelData.OBJECTIVE.DropToBottom:
				objectiveImage.SetSprite("Helper_Bringdown");
				break;
			case LevelData.OBJECTIVE.ReachScore:
				objectiveImage.SetSprite("Helper_Score");
				break;
			case LevelData.OBJECTIVE.DestroyCube:
				objectiveImage.SetSprite("Helper_Order");
				break;
		}
		
		
		int myHiscore = Main.inst.userInfo.GetLevelHiscore(l.id);
		int currentStar = Main.inst.userInfo.GetLevelStar(l.id);
		
        Transform starGrp = node.FindChild("StarGrp");
        // Lights Star1 up to StarN for N earned stars; zero stars leaves all of them unlit.
        for (int i = 1; i <= currentStar; i++)
        {
            tk2dAnimatedSprite anim = starGrp.FindChild("Star" + i).GetComponent<tk2dAnimatedSprite>();
            anim.Play("enable");
        }
		
		tk2dTextMesh targetScore = node.FindChild("TargetScore").gameObject.GetComponent<tk2dTextMesh>();
		// Shows the larger of the personal hiscore and the first score target, e.g. hiscore 12500
		// against target 10000 shows 12,500 with the localized group separator.
		targetScore.text = myHiscore > l.scoreTarget[0] ? myHiscore.ToString("N0", Localization.ci) : l.scoreTarget[0].ToString("N0", Localization.ci);
		targetScore.Commit();
		
		LevelData lv = Main.inst.currentLevelData;

		List<BoosterTypeDef> availableBoosterList = BoosterManager.inst.GetAvailableBooster(lv.objective, lv.constraint, BoosterUsageTypeDef.StartGame);
		
		boosterButtonList = new List<BoosterButton>();
		
		// The i-th available booster, counting from 1, goes into the child BoosterPanel{i}, so the
		// layout needs at least as many panels as boosters.
		for(int i=1;i<=availableBoosterList.Count;++i)
		{
			boosterButtonList.Add(node.FindChild("BoosterPanel" + i).FindChild("Button").GetComponent<BoosterButton>());
			boosterButtonList[i-1].Setup(availableBoosterList[i-1],OnFinishBuyGold);
		}
		
		btnList.Add(buttonClose);
		btnList.Add(buttonInfo);
		btnList.Add(buttonPlay);
		
		// With no extra constraint gift the icon is hidden by zero scale; the TimeAttack clip
		// below still plays on it.
		if (GiftManager.inst.GetGiftCount(l.id, GiftTypeDef.MoreConstraintOne) <= 0)
        {
            node.FindChild("ExtraIcon").localScale = Vector3.zero;
        }

        if (l.constraint == LevelData.CONSTRAINT.TimeAttack)
        {
            node.FindChild("ExtraIcon").GetComponent<tk2dAnimatedSprite>().Play("time");
        }

        UpdateCost();
	
		toShow = true;
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BriefingScene);
	}
	
    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;
    }


	
	/// <summary>
	/// Callback given to each booster button in Setup; gold is recomputed before SwitchButton uses
	/// it and again after, so the display reflects the button's new state.
	/// </summary>
	void OnFinishBuyGold( BoosterButton bb )
	{
		UpdateCost();
		bb.SwitchButton(gold,false);
		bb.DisplayUpdate();
		
        UpdateCost();
	}
	
    public void LoginSuccess(string message)
    {
        Start();
    }

	/// <summary>
	/// Worked example: 500 user gold with buttons costing 100 and 150 gives gold 250. The string
	/// parameter lets this method be passed as a popup callback.
	/// </summary>
	void UpdateCost(string param = "")
	{
		gold = Main.inst.userInfo.gold;
		foreach(BoosterButton bb in boosterButtonList)
		{
			gold -= bb.GetCurrentCost();
		}
		currentGoldText.text = gold.ToString("N0", Localization.ci);
		currentGoldText.Commit();
		
        // Update Booster Button State
        foreach (BoosterButton b in boosterButtonList)
        {
        	b.DisplayUpdate();
        }
	}
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{

		// No input is taken while despawning or while the friend panel is logging in.
		if( toDestroy )
		{
			return false;
		}

        if (friendPanel.IsLoggingIn == true)
        {
            return false;
        }
		
		if( buttonPlay != null && validClick && buttonPlay.ProcessInput(pressed,hold,released,ray) )
		{
			if( Main.inst.userInfo.ticket > 0 )
            {
        		// Checked before the decrement, so lastPlayTime is stamped only when a full ticket
        		// count drops below full.
        		if( Main.inst.userInfo.IsTicketFull() == true )
        		{
        			Main.inst.userInfo.lastPlayTime = System.DateTime.Now.ToFileTime();
        		}


				// Minus a ticket
				Main.inst.userInfo.ticket--;
        		Main.inst.userInfo.InscreaseLevelPlayCount( Main.inst.userInfo.levelId );
				// Minus gold
				Main.inst.userInfo.gold = gold;
				UserInfoManager.Save();
				
				Debug.Log ("Ticket :" + Main.inst.userInfo.ticket );


                PopupManager.inst.DespawnPopup(this);
                validClick = false;

                AudioManager.inst.PlayGUISfx(GUI_SFX.POPUP);

                SceneManager.inst.LoadScene("GameScreen", false, true);
			}
			else
			{
        		// Without a ticket, every booster is deselected and the cost recomputed before the
        		// no-ticket popup opens, which gets UpdateCost as its callback.
        		foreach(BoosterButton bb in boosterButtonList)
      			{
        		    bb.Selected = false;
      			}
      			UpdateCost();
				PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.NO_TICKET,string.Empty,UpdateCost,false);
			}
			
			return true;
		}
		
		
		if( buttonClose != null && buttonClose.ProcessInput(pressed,hold,released,ray) )
		{	
            PopupManager.inst.DespawnPopup(this);

            SceneStateManager.SwitchToPreviousScene();

			// Each selected booster other than FreezeTime is passed to SwitchButton, and the
			// working gold is recomputed.
			foreach( BoosterButton b in boosterButtonList )
			{
				if( b.Selected && b.getBoosterType() != BoosterTypeDef.FreezeTime )
				{
					b.SwitchButton(gold,true);
					UpdateCost();	
				}
			}
			// In game the level select scene is reloaded; otherwise only multi-touch is restored.
			if( IsInGame )
			{
				SceneManager.inst.LoadScene("LevelSelect", true, true);
			}
            else
            {
                Input.multiTouchEnabled = true;
            }
			return true;

		}


        if (buttonInfo != null && buttonInfo.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.INFO, string.Empty, null);
            return true;
        }

        if (buttonGold != null && buttonGold.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.GET_GOLD, "KeepShadow", UpdateCost);
            return true;
        }

        int operationValue;
        foreach (BoosterButton bb in boosterButtonList)
        {
            // The info button reports 1 to show booster info, or 2 to stop and leave the press
            // unhandled, which skips the remaining boosters and the friend panel.
            operationValue = bb.InfoButton.ProcessInputInt(pressed, hold, released, ray);

            if (operationValue == 1)
            {
                bb.ShowInfo(gold, UpdateCost);
                return true;
            }
            else if (operationValue == 2)
            {
                return false;
            }
            // update for booster panel popup
            if (bb != null && bb.ProcessInput(pressed, hold, released, ray))
            {
                bb.SwitchButton(gold, true);
                UpdateCost();
                return true;
            }
        }

        // Presses that no button took fall through to the friend panel.
        return friendPanel.ProcessInput(pressed, hold, released, ray);
	}
	
	private void CheckSceneStateMessage()
	{
		List<MessageData> msgDataList;
		// Reads queued messages addressed to the briefing dialog state and clears them afterwards,
		// so each is handled once.
		msgDataList= SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BriefDialogScene);
		if(msgDataList!= null&&msgDataList.Count>0)
		{
			Utils.LogWarning("BriefPopup.CheckSceneStateMessage() MSG.Count: "+msgDataList.Count);
			foreach(MessageData msg in msgDataList)
			{	
				if(msg.EventType == (int)SceneStateManager.SceneEvent.Close)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					
					PopupManager.inst.DespawnPopup(this,false,true);
                
					// Both branches return to the previous scene state; only in game is level
					// select loaded, otherwise multi-touch is re-enabled.
					if (IsInGame)
					{
						SceneStateManager.SwitchToPreviousScene();
						SceneManager.inst.LoadScene("LevelSelect", false, true);
					}
					else 
					{
						SceneStateManager.SwitchToPreviousScene();
						Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close IsInGame=False");
						Input.multiTouchEnabled = true;
				    }
				}
				else if (msg.EventType == (int)SceneStateManager.SceneEvent.Open)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Open");
					PopupManager.inst.SpawnPopup(POPUP_TYPE.INFO, string.Empty, null);
				}
				else if (msg.EventType == (int)SceneStateManager.SceneEvent.GotoScene)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.GotoScene");
					SceneManager.inst.LoadScene("LevelSelect", false, true);
				}
				
			}
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BriefDialogScene);
		}
		
	}

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }


    public override void ReStartPopup()
    {
        // Rebuilds the popup via Start, then restarts the friend panel if present.
        Start();
        if (friendPanel != null)
        {
            friendPanel.ReStartPopup();
        }
    }

}
