using System.Linq;
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Utils.Board;

namespace GameScene
{

	public class GameSceeneManager : BaseScene
	{
		public const int GAMESCENEMANAGER_QUIT = 0;
		private bool onSummaryPopup = false;

		public static GUIManager mGUIManager = null;
		public static GameScene.Utils.Board.BoardManager boardManager;
		
		public Transform[] BackgroundPrefabs;
		private bool GUIShowing = false;
		
		public	float FinalDelay;
		public	float EndGameDelay;
		
		// for fly
		private BasePopup flyingPopup = null;

		public static int Score
		{
			get
			{
				return boardManager.Score;
			}
		}

		public static int CurrentHiScore { get; private set; }
		public static List<int> GameTarget { get { return boardManager.GameTarget; } }
		//scene message
		public List<MessageData> MessageList { get; set; }
		public LevelData CurrentLevelData { get; private set;}
		public static int JellyCount { get { return boardManager.JellyCount; } }
		public static int JellyMaxCount { get { return boardManager.JellyMaxCount; } }
		public static float GameConstraint { get { return boardManager.GameConstraint; } }
		public string LevelName { get; private set; }
		public static bool IsRunning { get; private set;}
		public static GameSceeneManager inst;
		
		public GameSceeneManager() {
			inst = this;
		}
		public static bool OnTutorial = false;
		public bool pressedTile;

		public bool isStartGameBooster = false;
		
		public override void Start()
		{
			base.Start();

			var prefab = BackgroundPrefabs.First(m => m.name == Main.inst.currentLevelData.backgroundName);

			Vector3 pos = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, 900.0f);

			Transform background = Instantiate(prefab) as Transform;
			background.transform.parent = this.transform;
			background.transform.position = pos;
			
			background.transform.localScale = new Vector3(1f,1.109f,1f);
			
			SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);
			
			#if UNITY_ANDROID
			Input.ResetInputAxes();
			Debug.LogWarning("GameSceneManager.Start() : ResetInput");
			Input.multiTouchEnabled = false;
			#endif
			
			Input.ResetInputAxes();
			
		}
		
		public override void Init()
		{
			Input.ResetInputAxes();
			Debug.LogWarning("GameSceneManager.Init() : ResetInput");
			BoosterManager.inst.RemoveAllInGameBooster();
			LoadLevel();

			if (TutorialManager.IsAlwaysShow ||  Main.inst.userInfo.GetLevelStar(Main.inst.currentLevelData) == 0)
			{
				if (!TutorialManager.inst.StartTutorial("Level" + this.CurrentLevelData.id + "Brief", FinishBriefTutorial))
				{
					FinishBriefTutorial();
				}
			}
			else
			{
				FinishBriefTutorial();
			}
		}
		
		public	void	FinishBriefTutorial()
		{
			StartCoroutine(FlyBoard(true));
		}
		
		public void StartTutorial()
		{
			if (!TutorialManager.inst.StartTutorial("Level" + this.CurrentLevelData.id + "Brief", this.FinishBriefTutorial))
			{
				this.FinishBriefTutorial();
			}
		}
		
		public void SetShowGUI(bool show) {
			if (show && !GUIShowing) {
				GUIShowing = true;
				StartCoroutine(SetShowGUI(true, 0.5f));
			} else if (!show) {
				GUIShowing = false;
				StartCoroutine(SetShowGUI(false,0));
			}
		}
		
		public IEnumerator SetShowGUI(bool show,float delay) {
			
			yield return new WaitForSeconds(delay);
			if (show) {
				
				mGUIManager.topGUI.animation.Play("BARtop-In");
				mGUIManager.bottomGUI.animation.Play("BARbottom-In");
				transform.FindChild("GameScreenElements").animation.Play("BARRight-In");
				
			}
			else {
				
				mGUIManager.topGUI.animation.Play("BARtop-Out");
				mGUIManager.bottomGUI.animation.Play("BARbottom-Out");
				transform.FindChild("GameScreenElements").animation.Play("BARRight-Out");
			}
				
			if (!isStartGameBooster) {
				boardManager.StartGameBooster();
				boardManager.StartGiftBooster();
				isStartGameBooster = true;
			}
		}
		
		
		private	IEnumerator	FlyBoard(bool flyIn)
		{
			
			yield return new WaitForSeconds(0.5f);
			flyingPopup = PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_MSG, string.Empty, null);
			yield return new WaitForSeconds(2.5f);
			flyingPopup = null;
		}

		public bool LoadLevel() {
			CurrentLevelData = Main.inst.currentLevelData;
			
			if (CurrentLevelData != null)
			{
				boardManager.LoadBoardData(CurrentLevelData.boardName);
				boardManager.GameConstraint = CurrentLevelData.objConfig;

				if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom 
					|| Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube) {
					foreach (int i in Main.inst.currentLevelData.targetNumber) {
						boardManager.GameTarget.Add(0);
					}
				}
				return true;
			}
			return false;
		}
		
		public override void Destroy()
		{
			boardManager.DestroyPool();
		}
		
		void Awake()
		{
			#if UNITY_ANDROID
			Input.multiTouchEnabled = false;
			#endif
			
			mGUIManager = transform.FindChild("GUIManager").GetComponent<GUIManager>();
			boardManager = transform.FindChild("GameScreenElements").GetComponent<GameScene.Utils.Board.BoardManager>();
			IsRunning = false;
			GameScene.Utils.Board.BoardSymbolUtil.InitialBoardSymbolData();
			CurrentHiScore = 	Main.inst.userInfo.GetLevelHiscore(Main.inst.userInfo.levelId);
		}
		
		public void StartGame()
		{
			if (TutorialManager.IsAlwaysShow || Main.inst.userInfo.GetLevelStar(Main.inst.currentLevelData) == 0)
			{
				OnTutorial = true;
				if (!TutorialManager.inst.StartTutorial("Level" + this.CurrentLevelData.id + "GamePlay", this.Resume))
				{
					if(SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene)
						this.Resume();
				}
			}
			else
			{
				if(SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene)
					Resume();
			}
			IsRunning = true;
		}
		
		public void Pause()
		{
			IsRunning = false;
		}
		
		public void Reset()
		{
		}
		
		public void Resume()
		{
			OnTutorial = false;
			IsRunning = true;
		}
		
		public void Update()
		{
			if (IsRunning)
			{
				if (!onSummaryPopup)
				{
					if (boardManager.UpdateData())
					{
						if ((int)boardManager.GameConstraint <= 0 || CubeManager.inst.CheckBombGameEnd())
						{
							if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore) {
								if (boardManager.CheckFinalizeSequence()
									&& (!CubeManager.inst.CheckBombGameEnd() || (CubeManager.inst.CheckBombGameEnd() && GameConstraint <= 0)))
								{
									boardManager.CurrentState = BoardManager.BoardState.FinalizeState;
									boardManager.PrevioustState = BoardManager.BoardState.FinalizeState;
									if (FinalDelay == 0) PopupManager.inst.SpawnPopup(POPUP_TYPE.BONUS, string.Empty, null);
									if (FinalDelay < 1.0f)
									{
										FinalDelay += Time.deltaTime;
										return;
									}
									if (boardManager.ProcessFinalizeSequence())
									{
										if (EndGameDelay < GameConfig.inst.EndGameDelay)
										{
											EndGameDelay += Time.deltaTime;
											return;
										}
										bool winCondition = WinConditionChecker(false) && !(boardManager.Score < Main.inst.currentLevelData.scoreTarget[0]);
										if (winCondition && boardManager.GameConstraint <= 0)
										{
											EndGame(winCondition);
											return;
										}
										if (boardManager.GameConstraint > 0)
										{
											winCondition = winCondition && !CubeManager.inst.CheckBombGameEnd();
											EndGame(winCondition);
										}
										else
										{
											EndGame(false);
										}
										return;
									}
								}
								else
								{
									if (EndGameDelay < GameConfig.inst.EndGameDelay)
									{
										EndGameDelay += Time.deltaTime;
										return;
									}
									if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
									{
										EndGame(WinConditionChecker(false) && boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0] && !CubeManager.inst.CheckBombGameEnd());
									}
									else
									{
										bool winCondition = WinConditionChecker(false) && !(boardManager.Score < Main.inst.currentLevelData.scoreTarget[0]);
										if (winCondition && boardManager.GameConstraint <= 0)
										{
											EndGame(winCondition);
											return;
										}
										if (boardManager.GameConstraint > 0)
										{
											winCondition = winCondition && !CubeManager.inst.CheckBombGameEnd();
											EndGame(winCondition);
										}
										else
										{
											EndGame(false);
										}
										return;
									}
								}
							}
							else if (WinConditionChecker(true))
							{
								if (boardManager.CheckFinalizeSequence())
								{
									if (boardManager.ProcessFinalizeSequence())
									{
										if (EndGameDelay < GameConfig.inst.EndGameDelay)
										{
											EndGameDelay += Time.deltaTime;
											return;
										}
										EndGame(WinConditionChecker(false) && boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0] && !CubeManager.inst.CheckBombGameEnd());
										return;
									}
								}
							}
							else
							{
								if (EndGameDelay < GameConfig.inst.EndGameDelay)
								{
									EndGameDelay += Time.deltaTime;
									return;
								}
								EndGame(WinConditionChecker(false) && boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0] && !CubeManager.inst.CheckBombGameEnd());
								return;
							}
						}
						if (WinConditionChecker(true))
						{
							UnityEngine.Debug.Log("Win");
							if (boardManager.CheckFinalizeSequence() || boardManager.GameConstraint > 0)
							{
								boardManager.CurrentState = BoardManager.BoardState.FinalizeState;
								boardManager.PrevioustState = BoardManager.BoardState.FinalizeState;
								if (FinalDelay == 0) PopupManager.inst.SpawnPopup(POPUP_TYPE.BONUS, string.Empty, null);
								if (FinalDelay < 1.0f)
								{
									FinalDelay += Time.deltaTime;
									return;
								}
								if (boardManager.ProcessFinalizeSequence())
								{
									if (boardManager.GameConstraint > 0)
									{
										bool c = boardManager.ProcessMoveCompensation();
										if (c)
										{
											return;
										}
									}
									if (EndGameDelay < GameConfig.inst.EndGameDelay)
									{
										EndGameDelay += Time.deltaTime;
										return;
									}
									EndGame(boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0]);
								}
							}
							else
							{
								if (EndGameDelay < GameConfig.inst.EndGameDelay)
								{
									EndGameDelay += Time.deltaTime;
									return;
								}
								EndGame(boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0]);
							}
						}
					}
				}
			}
			ProcessInput();
			CheckSceneStateMessage();
		}


		public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
		{
			Ray ray = GetRay(inputPosition);

			if(TutorialManager.inst.ProcessInput(pressed, hold, released, ray))
			{
				return true;
			}
			PopupManager.inst.ProcessInput(pressed, hold, released, ray);
			if (IsRunning && boardManager.IsBoardReady() && boardManager.CurrentState == BoardManager.BoardState.InputState)
			{
				if (mGUIManager.ProcessInput(pressed, hold, released, ray))
				{
					return true;
				}

				if(hold && boardManager != null && !WinConditionChecker(true) && !CubeManager.inst.CheckBombGameEnd() && this.pressedTile){
					boardManager.HitTest(inputPosition,ray);
				}
					
				if(pressed && !pressedTile && boardManager != null && !WinConditionChecker(true) && !CubeManager.inst.CheckBombGameEnd())
				{
						pressedTile = boardManager.HitTest(inputPosition,ray);
				}
				
				if(released && pressedTile){
					boardManager.DestroyCubeInPathLine();
					pressedTile = false;
				}
				else if(released && !pressedTile){
					GUIManager.inst.UnSelectAllBooster();
				}
				
				if(pressed){
					TutorialManager.inst.HideGuide();
				}
				if(released){
					TutorialManager.inst.ShowGuide();	
				}
				
				if(!pressed && !released && !hold){
					boardManager.DestroyCubeInPathLine();
				}
			}
			
			return false;
		}
		
		public override bool MessageReciever(MessageData data)
		{
			if (data.To != (int)SceneStateManager.SceneStateType.GamePlayScene) return false;
			
			switch (data.EventType)
			{
				case (int)BaseScene.MessageEventType.OPTION:
					
					if(!OnTutorial)	{
						this.Pause();
						MessageData op = new MessageData() { To = (int)SceneStateManager.SceneStateType.PopupManager, From = (int)SceneStateManager.SceneStateType.GamePlayScene, EventType = (int)BaseScene.MessageEventType.OPTION };
						op.Data.Add(POPUP_TYPE.OPTION);
						SceneManager.inst.PushMessageData(op);	
					}
					break;
				case (int)BaseScene.MessageEventType.NO_MOVE:
					mGUIManager.PlayNoMove();
					this.Pause();
					break;
				case (int)BaseScene.MessageEventType.READY:	
					this.StartGame();
					break;
				case  (int)BaseScene.MessageEventType.RESUME:	
					this.Resume();
					break;
				case (int)BaseScene.MessageEventType.HIGHLIGHTBOMB:	
					StartCoroutine(boardManager.PlayTimeBombSequence());
					break;
				case (int)BaseScene.MessageEventType.WIN:
					this.Pause();
					
					FlurryCustomEventManager.inst.LogWinEvent(boardManager);
					
					bool isSetNewHighScore = 	Main.inst.userInfo.SetLevelHiscore(Main.inst.userInfo.levelId, boardManager.Score);
					
					if(isSetNewHighScore){
						ServerUserManager.inst.AddServerActivity(ActivityType.finishLevel, new string[2] {Main.inst.userInfo.levelId.ToString(), boardManager.Score.ToString()});
					}
					
					if (Main.inst.userInfo.GetLevelStar(Main.inst.userInfo.levelId) == 3)
					{
						AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.Attain3Stars, Main.inst.userInfo.levelId.ToString());
					}
					
					BorderLevel chapterBorder = LevelDataManager.GetChapterBorder(Main.inst.userInfo.levelId);
					int chapterNo = LevelDataManager.GetCurrentChapterNo(Main.inst.userInfo.levelId) + 10000;
					if (chapterBorder.level == Main.inst.userInfo.levelId && chapterBorder.passportNeeded)
					{
						if (!Main.inst.userInfo.GetLevelUnlocked(chapterNo))
						{
							Main.inst.userInfo.SetLevelUnlocked(chapterNo, true);
							if(chapterNo != 10001)
								ServerUserManager.inst.AddServerActivity(ActivityType.unlockGate, new string[1] {(chapterNo).ToString()});
							
							if(ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
							{
								((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostCompletedLevel(Main.inst.userInfo.levelId,Main.inst.userInfo.GetLevelStar(Main.inst.userInfo.levelId), boardManager.Score,ServerUserManager.inst.fbUser.Name);
							}
							
							Main.inst.userInfo.isPassLevel	= true;
							RewardManager.inst.RedeemReward(RewardTypeSet.ActionType.FIRST_FINISH_LEVEL, Main.inst.userInfo.levelId);
							
							FlurryCustomEventManager.inst.LogSuccessFirstEvent();
						}
					}
					else if (!Main.inst.userInfo.GetLevelUnlocked(Main.inst.userInfo.levelId + 1))
					{
						Main.inst.userInfo.SetLevelUnlocked(Main.inst.userInfo.levelId + 1, true);
						ServerUserManager.inst.AddServerActivity(ActivityType.unlockLevel, new string[1] {(Main.inst.userInfo.levelId + 1).ToString()});
						if(ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
						{
							((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostCompletedLevel(Main.inst.userInfo.levelId,Main.inst.userInfo.GetLevelStar(Main.inst.userInfo.levelId), boardManager.Score,ServerUserManager.inst.fbUser.Name);
						}
						Main.inst.userInfo.isPassLevel 	= true;
						RewardManager.inst.RedeemReward(RewardTypeSet.ActionType.FIRST_FINISH_LEVEL, Main.inst.userInfo.levelId);
						FlurryCustomEventManager.inst.LogSuccessFirstEvent();
						
						string levelId = (Main.inst.userInfo.levelId + 1).ToString();
						AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.UnlockLevel, levelId);
					}
					
					Main.inst.userInfo.AddTicket(true);
					
					UserInfoManager.Save();
					AchievementManager.SaveAchievementStatus();
					
					onSummaryPopup = true;
					PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, "Win", null);
					break;
					
				case (int)BaseScene.MessageEventType.LOSE:
					this.Pause();
					AchievementManager.ClearMessage();
				
					if (Main.inst.userInfo.ticket == 0)
					{
						System.Random r = new  System.Random();
						int _rand = r.Next(0,100);
						Debug.Log("[MilenorAds]: Show Ad :"+_rand);
						if (_rand < 50)
						{
							PlayerPrefs.SetInt("ShowVideoReward", 1);
							int _VideoAdsCount = PlayerPrefs.GetInt("AlreadyShowVideoAds");
							PlayerPrefs.SetInt("AlreadyShowVideoAds", _VideoAdsCount + 1);
						}
						
					}
					
					string constraintTag = (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) ? "Move" : "Time";
					if (CubeManager.inst.CheckBombGameEnd()) constraintTag = "Bomb";
					
					onSummaryPopup = true;
					PopupManager.inst.SpawnSpecialPopup(FailConfirmPopup.GetMatchedPopupType(GameTarget.Count, JellyMaxCount), constraintTag, null, false);
					break;
				case (int)BaseScene.MessageEventType.SHUFFLE: 
					this.Pause();
					PopupManager.inst.SpawnSpecialPopup(FailConfirmPopup.GetMatchedPopupType(GameTarget.Count, JellyMaxCount), "Shuffle", null, false);
					break;

			}
			
			return true;
		}
		
		
		
		private void ResetPathList()
		{
		}
		
		private void EndGame(bool win)
		{
			MessageData mData = new MessageData() { To = (int)SceneStateManager.SceneStateType.GamePlayScene, From = (int)SceneStateManager.SceneStateType.GamePlayScene, EventType = (win) ? (int)BaseScene.MessageEventType.WIN : (int)BaseScene.MessageEventType.LOSE };
			SceneManager.inst.PushMessageData(mData);
		}
		
		private bool WinConditionChecker(bool toEndGame)
		{
			if (!toEndGame && (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore))
			{
				 return boardManager.Score >= Main.inst.currentLevelData.scoreTarget[0];
			}
			else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.TargetJelly)
			{
				return boardManager.JellyCount <= 0;
			}
			else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom || Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
			{
				bool win = true;
				for (int i = 0; i < GameTarget.Count; i++) {
					if (GameTarget[i] < Main.inst.currentLevelData.targetNumber[i]) {
						win = false;
					}
				}
				return win;
			}
			return false;
		}
		
		public void SetOnSummaryPopup(bool param)
		{
			this.onSummaryPopup = param;
		}
		
		private void CheckSceneStateMessage()
		{
			List<MessageData> data = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.GamePlayScene);
			if (data != null && data.Count > 0)
			{
				if (!OnTutorial && IsRunning)
				{
					foreach (var item in data)
					{
						if (item.EventType == (int)BaseScene.MessageEventType.CHANGE_SCENE)
						{
							List<object> raw_data = item.Data;
							SceneStateManager.SceneStateType nextScenState = (SceneStateManager.SceneStateType)(int)raw_data[0];
							if (nextScenState == SceneStateManager.SceneStateType.OptionScene)
							{
								if (PopupManager.inst.CheckIsGameCanPause(POPUP_TYPE.OPTION))
								{
									Pause();
								}
								PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.OPTION, string.Empty, null, false);
							}
							else if (nextScenState == SceneStateManager.SceneStateType.FailConfirmation)
							{
								string constraintTag = (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) ? "Move" : "Time";
								PopupManager.inst.SpawnSpecialPopup(FailConfirmPopup.GetMatchedPopupType(GameTarget.Count, JellyMaxCount), constraintTag, null, false);
								SceneStateManager.ResetSceneState();
							}
						}
					}
				}
				SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.GamePlayScene);
			}
		}
	}
}
