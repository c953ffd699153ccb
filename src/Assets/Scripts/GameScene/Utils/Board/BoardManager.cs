/*
 * Holds the board's state and per-frame flow. Awake and LoadBoardData build the collections and
 * load tile data; Update advances countdown timers whose flags pause the board; UpdateData uses
 * those flags to decide when to drop cubes, scan matches, run end-of-turn obstacles, reshuffle and
 * show hints, returning false while the board is busy. HitTest turns touch rays into a drawn path
 * of tiles, ProcessDraw and ProcessConsequence preview what that path would blast, and
 * ProcessFinalizeSequence and CheckFinalizeSequence look for bomb cubes left on the board.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Data.Board;
using GameScene.Utils.Board;
using GameScene.Data.Board.Interface;
using System;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Timers work in pairs: zeroing a counter and raising its flag starts a pause, and Update
		/// clears the flag once the counter, grown by Time.deltaTime, reaches its constant in
		/// seconds.
		/// </summary>
		private const float MAXRESET_COUNT = 0.4f; // add delay after complete path
		private float currentDelayCount = 0f;
		private bool isDelayAfterDestroyPathLine = false;
		//for cross bomb destroy
		private const float MAXRESET_CROSSCOUNT = 0.1f;
		private float currentDelayCrossCount = 0f;
		private bool isDelayAfterCrossCube = false;
		/// <summary>
		/// Seconds after the last path change before the hint may show again.
		/// </summary>
		private const float MAXRESET_HINTCOUNT = 5f;
		private float currentHintCount = 0f;
		private bool isDelayAfterHint = false;
		private bool isFallToLeftSide = false;

		//for reset board
		private const int MAXRESET_BOARDCOUNT = 20;

		//for beachball
		private const float MAXRESET_BEACHBALLDROP = 1f;
		private float currentBeachballCount = 0f;
		private bool isDelayBeachBallDrop = false;
		/// <summary>
		/// Counts up to MAXRESET_BOMBSEQUENCECOUNT; while below it, Update keeps
		/// isDelayAfterDestroyPathLine raised.
		/// </summary>
		private float currentBombSequenceCount = 0f;

		private const float MAX_MOVECOMPENSATION_TIME = 5f;
	    private float moveCompensationDelayTime = -1f;
		/// <summary>
		/// UpdateData starts the mine factories at the end of a turn only when mineFactoryCountDown
		/// is 0 or less; it starts at MINE_FACTORY_MAXCOUNT.
		/// </summary>
		private const int MINE_FACTORY_MAXCOUNT = 2;
		private int mineFactoryCountDown = MINE_FACTORY_MAXCOUNT;

		private bool isDelayForBombSequence = false;
		private const int BOMBSEQUENCE_NUMBER = 2;
		private const float MAXRESET_BOMBSEQUENCECOUNT = 0.05f;
		private const int MAX_CHOCOLATE_COUNT = 1;
		private const int MOVE_COMPENSATION_SCORE = 3000;

		/// <summary>
		/// Path-length thresholds for ProcessDraw's animations: 4 to 7 tiles wiggle, 8 or more
		/// switch to the hint animation.
		/// </summary>
		private int NoOfCubeCombo = 4;
		private int NoOfCubeComboColorBomb = 8;
		private List<int> randomCrossColorBomb;
		private int randomDoubleColorBomb = -1;

		private bool isBoardIdle = true;

		//variable use when load board data
		private BoardData boardData;

		/// <summary>
		/// -1 means unset; ScanBoardBoundary fills these from tile coordinates.
		/// </summary>
		private int leftBoundary = -1;
		private int rightBoundary = -1;
		private int topBoundary = -1;
		private int bottomBoundary = -1;

		private Dictionary<int, int> cubeDropPointDictionary;
		private Dictionary<int, int> cubeButtomPointDictionary;

		private bool isInitTile = false;
		private bool isInitCube = false;
		private bool isInitObstacle = false;
		private bool isAddNewTile = false;

		public Transform[] TilePrefab;
		public Transform[] CubePrefab;
		public Transform[] ObstaclePrefab;
		public Transform[] PortalPrefab;
		public Transform TeleportPrefab;
		public Transform MineFactoryPrefab;

		public Color[] TeleportColors;
		public Color[] TeleportHighlightColors;

		public Transform LinePrefab;
		public Transform LineAnchorPrefab;
		public Transform ConsequencePrefab;

		private List<int> totalDropForEachColumn;
		Vector2 lastPathtilePosition;
		private float offsetX = 0;
		private float offsetY = 0;

		//already add z position.

		private int boardTileZPos = 850;
		/// <summary>
		/// Depth values per kind of object: tiles 850, line path 775, cubes 700, consequence
		/// markers 650.
		/// </summary>
		private int cubeZPos = 700;
		private int linePathZPos = 775;
		private int consequenceZPos = 650;

		//pool
		private SpawnPool tilePool;

		//positionOnScreen = n * shareScale * tileSize
		private static float tileSize = 80;
		/// <summary>
		/// With tileSize 80 and shareScale 0.88 one tile spans 70.4 units, the step CenterBoard
		/// uses.
		/// </summary>
		private static float shareScale = 0.88f;

		//score
		public int Score = 0;

		/// <summary>
		/// UpdateData lowers this in TimeAttack levels; HitTest accepts input only while it is
		/// positive.
		/// </summary>
		public float GameConstraint = 0.0f;

		public int JellyCount = 0;
		public int JellyMaxCount = 0;

		//currently exist path during player draw 
		public List<GenericBoardTileData> PathList { get; private set; }
		public List<GenericBoardTileData> TileDrawRadiantList { get; private set; }
		public List<GenericBoardTileData> TilePathBombSequenceList { get; private set; }
		public List<GenericBoardTileData> TileBlastList { get; private set; }
		public List<GenericBoardTileData> TilePathBombNoneSequenceList { get; private set; }
		/// <summary>
		/// ProcessBombSequence detonates only while this is set.
		/// </summary>
		public IBombSequence StartTileBlast { get; private set; }
		/// <summary>
		/// Tiles whose mid cube gives no points when blasted by a sequence that is not
		/// BombSequenceData; cleared when a blast chain finishes.
		/// </summary>
		public List<GenericBoardTileData> TileNoneScoreList { get; private set; }
		public IBombSequence TempStartTileBlast { get; private set; }

		//hint board
		private List<List<NormalBoardTile>> hintList;
		/// <summary>
		/// While true, UpdateData skips end-of-turn processing, hint search and reshuffling.
		/// </summary>
		private bool isUpdateHintLastMove = false;

		/// <summary>
		/// Blasting chocolate sets this to false and chocolateMakerCount to 1.
		/// </summary>
		private bool isSpawnChocolateNextTurn = false;
		private int chocolateMakerCount = 0;
		/// <summary>
		/// When true, UpdateData runs ice makers, mine factories, teleports and crusher clams, then
		/// clears it so they run once per turn.
		/// </summary>
		private bool isEndingTurn = false;

        private bool isAlreadyShowHint = false;

        private bool isProcessMoveConsation = false;

	    public List<GenericBoardTileData> AllBlastListForCheck { get; private set; }
		public List<GenericBoardTileData> AllBlastListForCheckSpecial { get; private set; }

		private List<MessageData> boardMessageData = new List<MessageData>();

		/// <summary>
		/// ProcessBombSequence saves the state here before locking input and restores it when the
		/// blast chain ends.
		/// </summary>
		public BoardState PrevioustState { get; set;}
		public BoardState CurrentState { get; set;}

		private bool isRemoveingCubeBooster;
		private bool isSwapingCubeBooster;
		private bool isShuffleBoardBooster;
		private bool isDestroyObstacleBooster;
		private bool isDestroyBombLastTurn;

		private int currentObjective = 0;
		private int cubeDestroy = 0;
		private int NormalTileCount = 0;

		public float TimeSpent = 0.0f;
		public int MoveUsed = 0;

		public List<int> GameTarget = new List<int>();

		public int resetBoardCount = 0;

		private List<GenericCube> cubeAnimList;

		private SpawnPool pathPool;
		private SpawnPool consequencePool;

		//bomb sequence pool
		public Dictionary<Vector2, IBombSequence> BombSequencePool;
		/// <summary>
		/// Preview sequences for the path being drawn; setting it to null makes ProcessConsequence
		/// remove every marker.
		/// </summary>
		public Dictionary<Vector2, IBombSequence> TempBombSequencePool;
		/// <summary>
		/// Sequences being detonated by ProcessBombSequence; replaced with an empty list when the
		/// chain ends.
		/// </summary>
		public List<IBombSequence> ProcessBombList;
		/// <summary>
		/// One marker Transform per board position, so markers are not stacked.
		/// </summary>
		public Dictionary<Vector2, Transform> ConsequenceList;

        /// <summary>
        /// Tiles whose mid cube was already destroyed in the current blast chain.
        /// </summary>
        private List<GenericBoardTileData> _destroyTileList;
	    private Dictionary<Vector2, bool> _slideAvaliableAtColumn;

	    private Dictionary<Vector2, List<Vector2>> _cubeMovementRange;

	    private List<Vector2> swapingCube = new List<Vector2>();
	    private int _currentCubeType = -1;

	    //use for crusher clams
	    private List<GenericCube> crusherClamList;
		private List<NormalBoardTile> crusherClamDestroyList;
		private Dictionary<Vector2, CubeType> ChangingCubeTypeList;

		void Start () 
		{
			
		}

		/// <summary>
		/// Creates every collection so the board can be queried before a level is loaded, and
		/// starts both states in PlayState.
		/// </summary>
		void Awake()
		{
			PortalManager.InitPortalManager();
			TeleportManager.InitTeleportManager();
			MineFactoryManager.InitMineFactoryManager();

			PathList = new List<GenericBoardTileData>();
			TileDrawRadiantList = new List<GenericBoardTileData>();
			TilePathBombSequenceList = new List<GenericBoardTileData>();
			TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
			TileNoneScoreList = new List<GenericBoardTileData>();
			cubeAnimList = new List<GenericCube>();

			cubeDropPointDictionary = new Dictionary<int, int>();
			cubeButtomPointDictionary = new Dictionary<int, int>();
			
			isDelayAfterDestroyPathLine = false;

			isSpawnChocolateNextTurn = false;
			isEndingTurn = false;

			TileBlastList = new List<GenericBoardTileData>();
			BombSequencePool = new Dictionary<Vector2, IBombSequence>();
			TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
			ConsequenceList = new Dictionary<Vector2, Transform>();
			ProcessBombList = new List<IBombSequence>();
			AllBlastListForCheck = new List<GenericBoardTileData>();
			AllBlastListForCheckSpecial = new List<GenericBoardTileData>();
			_slideAvaliableAtColumn = new Dictionary<Vector2, bool>();
			_destroyTileList = new List<GenericBoardTileData>();
			_cubeMovementRange = new Dictionary<Vector2, List<Vector2>>();

			_currentCubeType = -1;
			CurrentState = BoardState.PlayState;
			PrevioustState = BoardState.PlayState;

		}

		/// <summary>
		/// Widens the bounds with one tile coordinate: left keeps the smallest x, right the largest
		/// x, bottom the largest y, while top keeps the first y passed in. Example: (2,1), (5,1),
		/// (3,7) give left 2, right 5, top 1, bottom 7.
		/// </summary>
		private void ScanBoardBoundary(int x, int y)
		{
			if(x < leftBoundary || leftBoundary == -1)
			{
				leftBoundary = x;
			}

			if(topBoundary == -1)
			{
				topBoundary = y;
			}

			if(x > rightBoundary)
			{
				rightBoundary = x;
			}

			if(y > bottomBoundary)
			{
				bottomBoundary = y;
			}
		}

		private void CenterBoard(int topBoundary, int bottomBoundary, int leftBoundary, int rightBoundary)
		{
			// Centres the board's bounds on index 4. Example: left 1 and right 6 give a middle of
			// 3.5, so offsetX = 0.5 + (4 - 3.5) × 70.4 = 35.7.
			float horzBoundaryMid = (leftBoundary + rightBoundary) * 0.5f;
			float vertBoundaryMid = (topBoundary + bottomBoundary) * 0.5f;

			offsetX = 0.5f;
			// The vertical start is half the screen height in app units minus 4.5 tiles, 316.8
			// units.
			offsetY = Screen.height / (2.0f * Main.APP_SCALE) - ((tileSize * 4.5f) * shareScale);

			//set start point acording to board
			offsetX += (4 - horzBoundaryMid) * (tileSize * shareScale);
			offsetY += (vertBoundaryMid - 4) * (tileSize * shareScale);
		}

		//by future dev
		private void CenterRightBoard(int topBoundary, int bottomBoundary, int leftBoundary, int rightBoundary)
		{
			// Same arithmetic as CenterBoard, but starting from offsetX 126 instead of 0.5, which
			// shifts the board right.
			float horzBoundaryMid = (leftBoundary + rightBoundary) * 0.5f;
			float vertBoundaryMid = (topBoundary + bottomBoundary) * 0.5f;

			offsetX = 126.0f; 
			offsetY = Screen.height / (2.0f * Main.APP_SCALE) - ((tileSize * 4.5f) * shareScale);

			//set start point acording to board
			offsetX += (4 - horzBoundaryMid) * (tileSize * shareScale);
			offsetY += (vertBoundaryMid - 4) * (tileSize * shareScale);
		}

		//=============================================================
		//Board Initialization
		//========================

		public bool IsBoardReady()
		{
			// True once LoadBoardData has parsed a board successfully.
			if(boardData != null)
			{
				return true;	
			}
			return false;
		}

		public void LoadBoardData(String boardName)
		{
			// On a failed load the error is logged and every existing field is left as it was.
			boardData = BoardDataFilesUtil.LoadBoardDataFromFile(boardName);
			if (boardData == null)
			{
				Debug.LogError("BoardManager.LoadBoardData() " + boardName + " : " + BoardDataFilesUtil.ErrorMessage);
				return;
			}
            CubeManager.inst.TimeBombCountDown = boardData.TimeBombCountDown;
			// Scene transforms are built first; drop and bottom points and beach-ball replacement
			// follow before the path, bomb and movement collections are recreated and both states
			// return to PlayState.
			GenerateBoardTranformInScene();

			PathList = new List<GenericBoardTileData>();
			crusherClamList = new List<GenericCube>();
			crusherClamDestroyList = new List<NormalBoardTile>();

			TilePathBombSequenceList = new List<GenericBoardTileData>();
			TilePathBombNoneSequenceList = new List<GenericBoardTileData>();

			cubeDropPointDictionary = new Dictionary<int, int>();
			cubeButtomPointDictionary = new Dictionary<int, int>();

			InitialiseCubeDropPoint();
			InitialiseCubeButtomPoint();
			ReplaceBeachBall();

			DebugBoardData();

			isDelayAfterDestroyPathLine = false;
			currentDelayCount = 0;

			TileBlastList = new List<GenericBoardTileData>();
			randomCrossColorBomb = new List<int>();

			BombSequencePool = new Dictionary<Vector2, IBombSequence>();
			TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
			ProcessBombList = new List<IBombSequence>();
			AllBlastListForCheck = new List<GenericBoardTileData>();
			_destroyTileList = new List<GenericBoardTileData>();

			_currentCubeType = -1;
			CurrentState = BoardState.PlayState;
			PrevioustState = BoardState.PlayState;
			_slideAvaliableAtColumn = new Dictionary<Vector2, bool>();
			_cubeMovementRange = new Dictionary<Vector2, List<Vector2>>();
		}




		void Update()
		{
			//player's movement able to smash block after reset
			if(isInitTile && !isInitCube)
			{
				// Runs once tiles exist and cubes are not yet generated; a board with no possible
				// move is shuffled straight away.
				GenerateAllCubeTranformInScene();
			    FindBoardHint();
			    if (hintList.Count == 0)
			    {
			        StartCoroutine(ShuffleCubesInBoard());
			    }
                    
			}

			//stop moving before blast
			if(currentDelayCount < MAXRESET_COUNT)
			{
				// Each timer counts up by frame time and clears its flag once it passes its limit.
				currentDelayCount += Time.deltaTime;
			}
			else
			{
				isDelayAfterDestroyPathLine = false;
			}

			//stop moving before blast
			if(currentDelayCrossCount < MAXRESET_CROSSCOUNT)
			{
				currentDelayCrossCount += Time.deltaTime;
			}
			else
			{
				isDelayAfterCrossCube = false;
			}

			//stop display board hint when play
			if(currentHintCount < MAXRESET_HINTCOUNT)
			{
				currentHintCount += Time.deltaTime;
			}
			else
			{
				isDelayAfterHint = false;
			}

			//beachball
			if(currentBeachballCount < MAXRESET_BEACHBALLDROP)
			{
				currentBeachballCount += Time.deltaTime;
			}
			else
			{
				isDelayBeachBallDrop = false;
			}

			// While the bomb-sequence timer runs it holds the path-line delay up and keeps that
			// delay's counter at zero, so its 0.4 s only starts after the 0.05 s bomb pause.
			if(currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT)
			{
				currentBombSequenceCount += Time.deltaTime;
				isDelayAfterDestroyPathLine = true;
				currentDelayCount = 0;
			}
			else
			{
				isDelayForBombSequence = false;
			}
		}
			

		//Desc : Put Everything in Update inside here. 
		//1 Tansformer.cs depend on Update 
		//2 Time.deltaTime. 
		//This function must call in Update as well.
		//Return : False = Block UpdateComponent.cs depend on Update.
		//Return :  True = Unblock UpdateComponent.cs depend on Update.

		public bool UpdateData()
		{
		    // Nothing runs until cubes have been generated; before that the method returns true.
		    if (isInitCube)
		    {
		        UpdateMoveMent();

		        bool isCubeStillMove = CheckAllCubeIsMoving();

		        if (!GameSceeneManager.OnTutorial)
		        {
		            // In TimeAttack levels the clock runs unless freeze time is on and the board
		            // is fully idle: any delay, moving cube or drawn path keeps it running even
		            // under freeze.
		            if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack && GameConstraint > 0.0f)
		            {
		                if (!Main.inst.userInfo.freezeTime || isDelayForBombSequence || isDelayAfterDestroyPathLine ||
		                    isDelayBeachBallDrop || isDelayAfterCrossCube || isCubeStillMove || PathList.Count > 0)
		                {
		                    GameConstraint -= Time.deltaTime;
		                    TimeSpent += Time.deltaTime;
		                }
		            }
		        }

		        if (Main.inst.userInfo.freezeTime && Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
		        {
		            GUIManager.inst.SwitchIceBlender = true;
		        }

		        //=================Send signal to GUI==========================
		        ProcessBoardManagerMessage();
		        //=================Send signal to GUI==========================

		        //==============================================================
		        //Logic Update Fuction ===
		        //isdelay > must to wait for blast
		        //isCrossDelay > must to wait for scan blast
		        //==============================================================
		        if (!isDelayAfterDestroyPathLine && !isDelayBeachBallDrop)
		        {
		            DropCubeFromPoolToBoard();

		            if (!isDelayAfterCrossCube)
		            {
		                ScanBoardForCrossTile();

		                // Moving or animating cubes, and a pending bomb-sequence delay, also block
		                // the turn logic.
		                if (isCubeStillMove || cubeAnimList.Count > 0)
		                {
		                    return false;
		                }

		                if (isDelayForBombSequence)
		                {
		                    return false;
		                }

		                if (!isUpdateHintLastMove)
		                {
		                    if (CurrentState == BoardState.PlayState ||
		                        CurrentState == BoardState.LockInputState)
		                    {
		                        // Creep spawning runs in both play and locked states; end-of-turn
		                        // obstacles need isEndingTurn.
		                        ProcessSpawnCreep();

		                        if (isEndingTurn)
		                        {
		                            ProcessIceMaker();

		                            if (mineFactoryCountDown <= 0)
		                            {
		                                StartCoroutine(ProcessMineFactory());
		                            }

		                            StartCoroutine(ProcessTeleportTile());

		                            StartCoroutine(ProcessCrusherClam());
		                        }
		                    }

		                    FindBoardHint();

		                    // With no possible move on an idle board, resetBoardCount counts
		                    // reshuffles in a row: the first two send a reset message and shuffle,
		                    // the third shows a play-again dialog. Any board with a hint sets it
		                    // back to 0.
		                    if (CurrentState == BoardState.PlayState)
		                    {
		                        if (hintList.Count == 0 && isBoardIdle)
		                        {
		                            resetBoardCount++;
		                            if (resetBoardCount > 2)
		                            {
		                                MessageData serverMessage = new MessageData();
		                                serverMessage.To = (int) BOARD_MESSAGE.GUI;
		                                serverMessage.From = (int) BOARD_MESSAGE.GUI;
		                                serverMessage.EventType = (int) BOARD_MESSAGEDATA.SHOW_PLAYAGAIN_DIALOG;
		                                SceneManager.inst.PushMessageData(serverMessage);
		                            }
		                            else
		                            {
		                                MessageData serverMessage = new MessageData();
		                                serverMessage.To = (int) BOARD_MESSAGE.GUI;
		                                serverMessage.From = (int) BOARD_MESSAGE.GUI;
		                                serverMessage.EventType = (int) BOARD_MESSAGEDATA.RESET_BOARD;
		                                SceneManager.inst.PushMessageData(serverMessage);

		                                ResetPathTileList();
		                                StartCoroutine(ShuffleCubesInBoard());
		                            }
		                        }
		                        else
		                        {
		                            resetBoardCount = 0;
		                        }
		                    }

		                    isEndingTurn = false;
		                }
		            }
		            else
		            {
		                return false;
		            }
		        }
		        else
		        {
		            return false;
		        }

		        //not block game screen
		        //=======================hint system======================================	

		        if (PathList.Count > 0)
		        {
		            // Drawing hides any shown hint and restarts the 5 s hint timer; the hint
		            // reappears only after that timer runs out with no path.
		            if (isAlreadyShowHint)
		            {
		                ResetShowHint();
		            }

		            currentHintCount = 0.0f;
		            isDelayAfterHint = true;
		            isAlreadyShowHint = false;
		        }
		        else if (!isDelayAfterHint && !isAlreadyShowHint)
		        {
		            ShowHint();
		        }

		        //=======================hint system======================================
		    }
		    return true;
		}

		public bool HitTest(Vector2 touch, Ray ray)
		{
			// Returns whether the ray hit any tile collider; each hit tile goes through the path
			// rules below, and afterwards the path and preview are checked against moving cubes.
			bool isIntersectTile = false;

			// Input is ignored until a board is loaded and while GameConstraint is 0 or less.
			if(boardData != null && GameConstraint > 0)
			{
				foreach(List<GenericBoardTileData> listCol in boardData.TileList)
				{
					foreach(GenericBoardTileData tileData in listCol)
					{
						if(tileData.TileSceneObject != null)
						{
							Bounds b = tileData.TileSceneObject.collider.bounds;

							if(b.IntersectRay(ray))
							{
								isIntersectTile = true;

								// Booster modes clear any drawn path first, and are refused while
								// crusher clams are pending destruction.
								if (isRemoveingCubeBooster || isSwapingCubeBooster || isDestroyObstacleBooster || isShuffleBoardBooster)
								{
									if(crusherClamDestroyList.Count > 0)
									{
										return false;
									}

									ResetPathTileList();
								} 

								// The tutorial can reject a tile by name for the current level.
								if (!TutorialManager.inst.IsInputValid("Level" + Main.inst.currentLevelData.id + "GamePlay", tileData.TileName))
								{
									return false;
								}

									if(!PathList.Contains(tileData) && isDestroyObstacleBooster) 
									{
										// With the obstacle booster a tile is taken when its
										// index-1 cube lies in the Block..Chocolate enum range or
										// is a BeachBall, or when index 0 holds a cube.
										var layerCubeData = tileData.LayerCubeData[1];
										var layer1CubeData = tileData.LayerCubeData[0];
										if (layerCubeData != null || layer1CubeData != null)
										{
											if ((layerCubeData != null && ((layerCubeData.Type >= CubeType.Block) && (layerCubeData.Type <= CubeType.Chocolate)
												|| layerCubeData.Type == CubeType.BeachBall || layerCubeData.Type == CubeType.BeachBall)) || layer1CubeData != null)
											{
												PathList.Add(tileData);
												ProcessDraw();

												lastPathtilePosition = tileData.PositionInBoard;
											}
										}
								}
								else if(!PathList.Contains(tileData) && CheckAddTileDataToTilePath(tileData)) 
								{
									// A new tile joins the path when CheckAddTileDataToTilePath
									// allows it; lastPathtilePosition tracks the newest tile.
									Debug.LogWarning("Current CubeType :" + tileData.LayerCubeData[1].Type.ToString());
									PathList.Add(tileData);
									ProcessDraw();
									lastPathtilePosition = tileData.PositionInBoard;
								}
								else if(lastPathtilePosition != tileData.PositionInBoard && PathList.Contains(tileData))
								{
									AudioManager.inst.PlayBoardSfx(BOARD_SFX.POP_REMOVE, 0f);
									// Touching a path tile other than the newest trims the path
									// back to it.
									TrimTilePathAt(tileData);
								}
								else if(PathList.Count > 0)
								{
									// Touching the newest tile again, or a tile that cannot be
									// added, asks FindDirectLink to connect it to the path's last
									// tile.
									FindDirectLink(PathList[PathList.Count-1], tileData);
									ProcessDraw();
								}

                                if (!isRemoveingCubeBooster && !isSwapingCubeBooster && !isDestroyObstacleBooster && !isShuffleBoardBooster)
                                    GenerateConnectionLine();


							}
						}
					}
				}
			}

			// A path tile whose index-1 cube is still moving, or that has no cube there, clears
			// the whole path.
			foreach(GenericBoardTileData tile in PathList)
			{
				if(tile.LayerCubeData[1] != null)
				{
					if(tile.LayerCubeData[1].SceneObject != null)
					{
						Transition moveComponent = tile.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();

						if(AnimationDriver.IsMoving(moveComponent))
						{
							ResetPathTileList();
							break;
						}
					}
				}
				else
				{
					ResetPathTileList();
					break;
				}
			}

			// A preview sequence is redrawn when one of its tiles holds a moving cube or no cube;
			// the break ends only that sequence's scan, so ProcessDraw can run once per sequence.
			if(TempBombSequencePool != null)
			{
				foreach(KeyValuePair<Vector2,IBombSequence> keyPair in TempBombSequencePool)
				{
					foreach(GenericBoardTileData tileData in keyPair.Value.TileList)
					{
						if(!(tileData is NormalBoardTile))
						{
							continue;
						}

						if(tileData.LayerCubeData[1] != null)
						{
							if(tileData.LayerCubeData[1].SceneObject != null)
							{
								Transition moveComponent = tileData.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();

								if(AnimationDriver.IsMoving(moveComponent))
								{
									ProcessDraw();
									break;
								}
							}
						}
						else
						{
							ProcessDraw();
							break;
						}
					}
				}
			}

			return isIntersectTile;
		}

		public void ProcessDraw()
		{
			// Previews need at least two path tiles, except with the remove-cube booster, where
			// one tile is enough.
			if(PathList.Count >= 2 || isRemoveingCubeBooster)
			{
				ResetChangingCube();

				// AllBlastListForCheckSpecial is appended to AllBlastListForCheck on every redraw.
				foreach(var dataTile in AllBlastListForCheckSpecial)
				{
					AllBlastListForCheck.Add(dataTile);
				}

				foreach (var tile in PathList)
				{
					// Tiles already in TileDrawRadiantList, and tiles without an index-1 cube, are
					// not rechecked.
					if (!TileDrawRadiantList.Contains(tile))
					{
						if (tile is NormalBoardTile)
						{
							GenericCube cubeData = tile.LayerCubeData[1];
							if (cubeData == null)
							{
								continue;
							}

							CheckRadianceCombineCube((NormalBoardTile)tile);

							// Per-tile bomb sequences are built only when the path is not a
							// combined bomb; a two-tile combined bomb is handled as a whole just
							// below.
							if (!IsCombineBomb())
							{
								if (CheckIsBombInside((NormalBoardTile)tile))
								{
									CheckBombCubeSequence((NormalBoardTile)tile, -1);
								}
							}
						}
					}
				}

				//if becombinebomb then process the explosion
				if (PathList.Count == 2 && IsCombineBomb())
				{
					ProcessCombineBomb();
				}
			}

			ProcessConsequence();

			if(PathList.Count > 0)
			{
				//for not displaying non blast cube
				List<GenericCube> listD2 = new List<GenericCube>(CubeManager.inst.cubeList);

				//for display blast cube
				int i = 0;
				// Skips leading color bombs but never past the last tile; a path ColorBomb,
				// ColorBomb, Apple gives i = 2, and a path of only color bombs stops at its last
				// one.
				for (; PathList[i].LayerCubeData[1] != null && PathList[i].LayerCubeData[1].Type == CubeType.ColorBomb && PathList.Count > (i + 1); i++) { }  //ignore colorbombs on list front-most
				if (PathList[i].LayerCubeData[1] == null) return;	// a cover over an empty tile: no cube to show

				List<List<NormalBoardTile>> hintListsWithPath = new List<List<NormalBoardTile>>();

				// Hint lists holding both the first non-color-bomb tile and the newest tile decide
				// which cubes light up; without one, FindHintHelper builds a list from that first
				// tile.
				foreach (List<NormalBoardTile> list in hintList)
				{
					//find hint list which contains first|and|last tiles in current path
					if (list.Contains((NormalBoardTile)PathList[i]) && list.Contains((NormalBoardTile)PathList[PathList.Count - 1]))
					{
						hintListsWithPath.Add(list);
					}
				}

				if (hintListsWithPath.Count == 0)
				{
					hintListsWithPath.Add(FindHintHelper((NormalBoardTile)PathList[i]));   //path not in hint List, find new one
				}

				ProcessTileCollider(hintListsWithPath);

				// Cubes in the chosen hint lists are set to ACTIVE_DRAW and removed from the copy
				// of cubeList, so every other cube is dimmed to ACTIVE_NODRAW.
				foreach (List<NormalBoardTile> list in hintListsWithPath)
				{
					if (list == null) { continue; }
					foreach (NormalBoardTile tileData in list)
					{
						//not add color bomb cube into blast list
						if (listD2.Contains(tileData.LayerCubeData[1]))
						{
							listD2.Remove(tileData.LayerCubeData[1]);
							CubeManager.inst.SetAnimState(ANIM_STATE.ACTIVE_DRAW, tileData.LayerCubeData[1]);
						}
					}
				}

				//for normal blast cube except colorbomb
				foreach (GenericCube cubeData in listD2)
				{
					CubeManager.inst.SetAnimState(ANIM_STATE.ACTIVE_NODRAW, cubeData);
				}

				//wiggle animation
				if (PathList.Count >= NoOfCubeCombo && PathList.Count < NoOfCubeComboColorBomb)
				{
					// Paths of 4 to 7 tiles wiggle; 8 or more switch to the hint animation.
					foreach (NormalBoardTile tileData in PathList)
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.WIGGLE_MORE, tileData.LayerCubeData[1]);
					}
				}
				else if (PathList.Count >= NoOfCubeCombo)
				{
					foreach (NormalBoardTile tileData in PathList)
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.HINT, tileData.LayerCubeData[1]);
					}
				}
			}
		}

		private void ProcessConsequence()
		{
			// Places a marker on each normal tile the preview sequences would blast; the pool is
			// fetched on first use.
			if(consequencePool == null)
			{
				consequencePool = PoolManager.Pools["ConsequencePool"];
			}

			if(TempBombSequencePool == null)
			{
				consequencePool.DespawnAll();
				ConsequenceList.Clear();
				return;
			}

			// A plain two-tile path adds no markers and leaves existing ones in place.
			if(PathList.Count == 2 && !IsCombineBomb())
			{
				return;
			}

			if(PathList.Count >= 2 || isRemoveingCubeBooster)
			{
				foreach(var bombElement in TempBombSequencePool)
				{
					foreach(var bombData in bombElement.Value.TileList)
					{
						if(!(bombData is NormalBoardTile))
						{
							continue;
						}

						// Markers are keyed by board position, so overlapping sequences share one;
						// each sits at z 20 with unit scale.
						if(!ConsequenceList.ContainsKey(bombData.PositionInBoard))
						{
							Transform spawnTrans = consequencePool.Spawn(ConsequencePrefab, bombData.PositionInScene, Quaternion.identity);
							Vector3 pos = new Vector3(bombData.PositionInScene.x, bombData.PositionInScene.y, 20.0f);

							spawnTrans.localScale = Vector3.one;
							spawnTrans.localPosition = pos;

							ConsequenceList.Add(bombData.PositionInBoard, spawnTrans);
						}
					}
				}
			}
		}

		public bool ProcessFinalizeSequence()
		{
			// Returns false while work remains: during move compensation, or right after setting
			// off a leftover bomb. Only one bomb is set off per call.
			if(isProcessMoveConsation)
			{
				return false;
			}

			//if bomb list still empty, check board not empty cause we might empty the board list 
			//if game screen still alive
			if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
			{
				// Scans column by column over 9 rows, with the column count taken from the first
				// row; the first cube in the AppleHBomb..ColorBomb enum range is detonated.
				for(int col = 0; col < boardData.TileList[0].Count; col++)
				{
					for(int row = 0; row < 9; row++)
					{
						if(boardData.TileList[row][col] is NormalBoardTile)
						{
							if (((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1] != null)
							{
								if (((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1].Type >= CubeType.AppleHBomb
									&& ((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1].Type <= CubeType.ColorBomb)
								{
									// The preview pool is dropped before the real sequence is
									// built.
									TempBombSequencePool = null;
									int bombType = -1;
									// Color bombs are given the cube type found around their
									// position; other bombs pass -1.
									if (((NormalBoardTile) boardData.TileList[row][col]).LayerCubeData[1].Type.ToString()
										.ToLowerInvariant().Contains("colorbomb"))
									{
										bombType = GetSurroundCubeType(boardData.TileList[row][col].PositionInBoard);
									}

                                    CheckBombCubeSequence((NormalBoardTile)boardData.TileList[row][col], bombType);

                                    DestroyBombInList(boardData.TileList[row][col].PositionInBoard);

									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}

		public bool CheckFinalizeSequence()
		{
			// Same scan as ProcessFinalizeSequence but only reports: true, after deselecting all
			// boosters, when an idle board still holds a bomb cube; false otherwise, including
			// while sequences are processing.
			if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
			{
				for (int col = 0; col < boardData.TileList[0].Count; col++)
				{
					for (int row = 0; row < 9; row++)
					{
						if (boardData.TileList[row][col] is NormalBoardTile)
						{
							if (((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1] != null)
							{
								if (((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1].Type >= CubeType.AppleHBomb
									&& ((NormalBoardTile)boardData.TileList[row][col]).LayerCubeData[1].Type <= CubeType.ColorBomb)
								{
									//Destroy the selected booster when there are still bomb cube inside
									GUIManager.inst.UnSelectAllBooster();
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}
	}
}
