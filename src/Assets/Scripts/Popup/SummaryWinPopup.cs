/*
 * Shows the level-cleared summary: a running score counter, zero to three stars from the level's
 * score targets, and a Next button. When the user info says the level was not passed, it also adds
 * a Retry button cloned from Next. If the level was passed, Next either announces a booster
 * unlocked at this level or opens a reward popup for a redeemed reward. Otherwise, or when neither
 * applies, Next returns to level select. Setup is wrapped in try blocks that log exceptions, so
 * toShow is still set when a step fails, and unhandled input goes to the friend panel.
 */
using UnityEngine;
using System.Collections;

public class SummaryWinPopup : BasePopup 
{
    //For WEB
	private bool isWeb;
	
	private Button buttonRetry;
	private Button buttonNext;
	private Button buttonQuit;
	
	private Switch switchSound;
	/// <summary>
	/// PlayStampAnimation activates this transition's "Start" node after a delay.
	/// </summary>
	private Transition stamp;
	
	private tk2dTextMesh scoreText;
	private tk2dTextMesh titleText;

	private FriendPanel friendPanel;

	/// <summary>
	/// Looked up in Start only when the level is passed; when it is not null, Next opens the reward
	/// popup.
	/// </summary>
	private Reward currentReward;

	void Start ()
	{
		this.node = base.transform.FindChild("TransformNode");
		this.friendNode = base.transform.FindChild("FriendTransformNode");
		this.friendPanel = this.friendNode.GetComponent<FriendPanel>();
		this.friendPanel.LoginSuccessEvent = LoginSucccess;

		this.buttonNext = node.FindChild("ButtonNext").gameObject.GetComponent<Button>();
		this.buttonQuit = node.FindChild("ButtonQuit").gameObject.GetComponent<Button>();

		this.scoreText = node.FindChild("ScoreText").gameObject.GetComponent<tk2dTextMesh>();
		this.titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
		
		LevelData currentLevel = null;
		
		try
		{
			Localization.setLocalizeText(this.node, "Title", Localization.res.Level.ToUpper() + " " +
			                             Main.inst.currentLevelData.id);
			
			Localization.setLocalizeText(this.friendNode.transform, "HighscoreText", Localization.res.Hiscores.ToUpper());

			// Counts the score text up from 0 to the final score over 1 second, formatted with
			// "#,0".
			AnimationDriver.SetupRunningText(node.FindChild("ScoreText").gameObject, 0, GameScene.GameSceeneManager.Score, 1.0f, "#,0");
			
			currentLevel = Main.inst.currentLevelData;
			
			int numStar = 0;
			
			if(currentLevel != null)
			{
				// For example, with scoreTarget [1000, 2000, 3000] and a score of 2500, numStar is
				// 2. A score below 1000, or a null level, gives 0 stars.
				if(GameScene.GameSceeneManager.Score >= currentLevel.scoreTarget[2])
				{
					numStar = 3;
				}
				else if(GameScene.GameSceeneManager.Score >= currentLevel.scoreTarget[1])
				{
					numStar = 2;
				}
				else if(GameScene.GameSceeneManager.Score >= currentLevel.scoreTarget[0])
				{
					numStar = 1;
				}
			}
			
			Transform starGrp = node.FindChild("StarGrp");
			
			// Only stars 1 to numStar are added to the base popup's showList.
			for(int i = 1; i <= numStar; i++)
			{
				tk2dSprite star = starGrp.FindChild("Star" + i).GetComponentInChildren<tk2dSprite>();
				showList.Add(star.transform);
			}
			
			this.buttonNext.SetText(Localization.res.Next.ToUpper());
			
			// The null check keeps reruns of Start through ReStartPopup from cloning a second
			// Retry button. Retry and Quit are added to btnList only on this path.
			if(!Main.inst.userInfo.isPassLevel && this.buttonRetry == null)
			{
				// The clone copies the Next button. Its animation is stopped, it is parented under
				// node at the same y and z, and it is relabelled with the retry icon; x is 220 for
				// web and 0 otherwise.
				this.buttonRetry = Object.Instantiate(this.buttonNext, Vector3.zero, Quaternion.identity)as Button;
				
				this.buttonRetry.gameObject.GetComponent<Animation>().Stop();
				this.buttonRetry.transform.parent = node;
				this.buttonRetry.transform.localPosition = this.buttonNext.transform.localPosition;
				this.buttonRetry.transform.localScale = Vector3.one;
				
				this.buttonRetry.SetText(Localization.res.Retry.ToUpper());
				
				this.buttonRetry.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().Play("retry");
				Vector3 originPosition = this.buttonNext.transform.localPosition;
				
				//For web
				if(isWeb)
				{
					this.buttonRetry.transform.localPosition = new Vector3(220, originPosition.y, originPosition.z);
				}
				else
				{
					this.buttonRetry.transform.localPosition = new Vector3(0, originPosition.y, originPosition.z);
				}
				
				//Add button to manager
				this.btnList.Add(buttonRetry);
				this.btnList.Add(buttonQuit);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
		
		//Add button to manager
		if(Main.inst.userInfo.isPassLevel)
			this.btnList.Add(buttonNext);

		this.toShow = true;
		
		try
		{
			if(currentLevel != null)
			{
				SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.WinPopupSummary);
				
				// When CurrentHiScore is 0, the app-review alert helper is called with the level
				// id.
				if(GameScene.GameSceeneManager.CurrentHiScore == 0)
				{
					ReviewAppNotificationUtility.ShowAlertPopupAtLevel(currentLevel.id);
				}	
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}

		if(Main.inst.userInfo.isPassLevel)
		{
			this.currentReward = RewardManager.inst.GetRewardRedeemed(Main.inst.userInfo.levelId);
		}
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (this.toDestroy)
			return false;

		if(this.friendPanel.IsLoggingIn)
			return false;

		if (this.buttonNext != null && this.buttonNext.ProcessInput(pressed, hold, released, ray)) 
		{
			if(Main.inst.userInfo.isPassLevel)
			{
				// Walks every BoosterTypeDef value but considers only the four listed types. The
				// first one whose AvailableAfterLevel equals the current levelId replaces this
				// popup with the unlocked-booster popup and returns, so that press skips the
				// reward popup.
				foreach(BoosterTypeDef bootsterType in System.Enum.GetValues(typeof(BoosterTypeDef)))
				{
					if(bootsterType != BoosterTypeDef.ShuffleGameBoard &&  bootsterType != BoosterTypeDef.RemoveOneFruit
                        && bootsterType != BoosterTypeDef.DestroyCastle && bootsterType != BoosterTypeDef.SwitchTwoFruits)
						continue;
					
					Booster newBooster = BoosterManager.inst.GetBooster(bootsterType);
					if(newBooster != null)
					{
						if(newBooster.AvailableAfterLevel == Main.inst.userInfo.levelId)
						{
							PopupManager.inst.DespawnPopup(this, false, true);

							if(ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
							{
								((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostUnlockBooster(ServerUserManager.inst.fbUser.Name, bootsterType);
							}

							PopupManager.inst.SpawnPopup(POPUP_TYPE.UNLOCKED_BOOSTER, bootsterType.ToString());

							return true;
						}
					}
				}

				if(this.currentReward != null)
				{
					PopupManager.inst.DespawnPopup(this, false, true);

					// Stays "0" unless the reward is gold, in which case it is the gold amount;
					// for example, a gold reward of 50 gives "50".
					string rewardParam = "0";
					
					if(this.currentReward != null)
					{
						switch(this.currentReward.RewardType)
						{
						case RewardTypeSet.RewardType.Gold:
							rewardParam = this.currentReward.Value.ToString();
							break;
						}

						PopupManager.inst.SpawnPopup(POPUP_TYPE.REWARD, rewardParam);
					}

					return true;
				}
			}

			// Reached when the level was not passed, or when it was passed but there is no booster
			// unlock and no reward.
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}
		
		// Fades out the music, then replaces this popup with the brief popup in "RetryInstant"
		// mode.
		if (this.buttonRetry != null && this.buttonRetry.ProcessInput(pressed, hold, released, ray)) 
		{
			AudioManager.inst.FadeOutBGM();
			PopupManager.inst.DespawnPopup(this, false, false);
			PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_IN_GAME, "RetryInstant");
			return true;
		}

		if (this.buttonQuit != null && this.buttonQuit.ProcessInput(pressed, hold, released, ray)) 
		{
			FlurryCustomEventManager.inst.LogEventWithLevelNumber("GiveUp");

			SceneStateManager.IsLoading = false;
			
			// Pushes the same Back message from the in-game scene to the multiplayer score scene
			// as the fail popup's Quit, before LevelSelect loads.
			MessageData msgData = new MessageData
			{
				To = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.CurrentSceneType.MultiPlayerScore,
				From = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.CurrentSceneType.Ingame,
				EventType = (int)Facebook.FriendPopup.MultiPlayerScore.MultiPlayerScoreManager.SceneEventType.Back
			};
			
			SceneManager.inst.PushMessageData(msgData);
			
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}

		return friendPanel.ProcessInput(pressed, hold, released, ray);
	}

	public void LoginSucccess(string param)
	{

	}
	
	/// <summary>
	/// Waits delay seconds, then activates the stamp's "Start" node; as an iterator it only runs
	/// when driven as a coroutine, for example with StartCoroutine.
	/// </summary>
	private IEnumerator PlayStampAnimation(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		this.stamp.ActivateNode("Start");
	}

    /// <summary>
    /// Reruns Start, which refreshes the texts and stars and skips the Retry clone if it exists,
    /// then restarts the friend panel if one was found.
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
