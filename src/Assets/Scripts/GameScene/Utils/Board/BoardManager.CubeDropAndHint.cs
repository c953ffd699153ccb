/*
 * Runs the board's falling-cube cycle and its move hints for the partial BoardManager class.
 * InitialiseCubeDropPoint and InitialiseCubeButtomPoint record, for each column, the row where new
 * cubes enter and the lowest normal tile. ScanBoardColumn walks each column from the bottom up: it
 * pulls a cube down into an empty tile, handles destroy and portal messages, and shows sprites
 * that have fallen into view. DropCubeFromPoolToBoard then fills the empty tiles under each drop
 * point from the cube pool and may turn some of them into a beach ball or time bombs. Every moving
 * cube goes into cubeAnimList, where CheckCubeAnimDrop later sets its landing animation.
 * FindBoardHint, ShowHint and ResetShowHint share hintList and shownHintList.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;
using GameScene.Data.GameObject;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
    /// <summary>
    /// Board manager.
    /// 
    /// Take the responsible of control the game flow at board object.
    /// From spawning of cube to replace beachball and so on, all by this class to operate in a list of sequence.
    /// </summary>
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Checks the cube anim drop.
        /// 
        /// Add cube that have finished animation into the destory list.
        /// Remove them from the list.
        /// </summary>
        void CheckCubeAnimDrop()
        {
            // Finished cubes are collected here and removed after the loop, because a foreach
            // cannot change cubeAnimList while it is being enumerated.
            List<GenericCube> removeList = new List<GenericCube>();

            // flag records whether at least one cube landed during this call, and soundLv counts
            // those landings so that a single fall sound can be chosen at the end.
            bool flag = false;
            int soundLv = 0;
            foreach (GenericCube cube in cubeAnimList)
            {
                // Null entries, cubes with no scene object and inactive objects are dropped from
                // the list without any landing animation and without counting toward the sound.
                if (cube == null)
                {
                    removeList.Add(cube);
                    continue;
                }
                if (cube.SceneObject == null)
                {
                    removeList.Add(cube);
                    continue;
                }
                // activeInHierarchy is also false when a parent object is inactive, so checking
                // both flags catches a cube that was switched off either directly or through its
                // parent.
                if (!cube.SceneObject.gameObject.activeInHierarchy||!cube.SceneObject.gameObject.activeSelf)
                {
                    removeList.Add(cube);
                    continue;
                }
			    // A cube counts as landed once AnimationDriver.IsMoving reports that its
			    // Transition is no longer moving.
			    Transition transition = cube.SceneObject.gameObject.GetComponent<Transition>();
			   
                //If not moving, prepare to delete
                if (!AnimationDriver.IsMoving(transition))
                {
                    removeList.Add(cube);

                    //Add back the state.
                    if (cube.Type >= CubeType.AppleTimeBomb && cube.Type <= CubeType.MangoTimeBomb)
                    {
                        // A time bomb whose countdown is 3 or less lands straight into its shaking
                        // state, for example at countdown 2. At countdown 4 or more it bounces
                        // like any other cube.
                        if (CubeManager.inst.GetTimeBombCountDown(cube) <= 3)
                        {
                            CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, cube);
                        }
                        else
                        {
                            CubeManager.inst.SetAnimState(ANIM_STATE.BOUNCE, cube);
                        }
                    }
                    else
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.BOUNCE, cube);
                    }
                    flag = true;
                    soundLv++;
                }
            }
            if (flag)
            {
                // Only one sound plays per call, however many cubes landed. For example, 4 cubes
                // landing in the same call play FALL_MULTI, while 1 to 3 cubes play FALL_SINGLE.
                if (soundLv > 3)
                {
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FALL_MULTI);
                }
                else
                {
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FALL_SINGLE);
                }

            }
            // Enumerable.Except returns only distinct elements, so a cube that was added to
            // cubeAnimList twice is left in it just once.
            cubeAnimList = cubeAnimList.Except(removeList).ToList();
        }


        /// <summary>
        /// Drops the cube from pool to board.
        /// 
        /// Get the cube from cube pool.
        /// Check whether the cube is dropping at the drop point Y, if so then use that Y as the new starting Y, other wise the drop Y position will be top most border.
        /// The cube from drop point will be calculated before choosen which 9 drop point is not blocked.
        /// 
        /// Create the cube at that drop point and create the drop animation.
        /// 	
        /// Place the cube into the new tile layer.
        /// </summary>
        void DropCubeFromPoolToBoard()
        { 
            // isThereMissingNormalTile becomes true only when some column records an empty tile to
            // fill, and it gates all of the spawning below.
            bool isThereMissingNormalTile = false;
            // timeBombNeedToSpawn is shared by all columns, so any bombs a column could not take
            // carry over to the columns after it.
            int timeBombNeedToSpawn = 0;
            // Holds one list per column, so the index matches the column index. Each list holds
            // the row indices to fill, in increasing row order starting at the drop point.
            List<List<int>> DroppingNormalTileList = new List<List<int>>();
                    // The column count is taken from row 0, so every row is expected to have at
                    // least that many tiles.
                    for (int c =0; c<boardData.TileList[0].Count;c++)
                    {
                        List<int> DroppingVerticalNormalTileList = new List<int>();
                        bool flag1=false;
                        // A column with no drop-point entry, or with -1, still gets an empty list,
                        // which keeps the list indices in line with the columns.
                        if (cubeDropPointDictionary.ContainsKey(c))
                        {
                            int dropPoint = cubeDropPointDictionary[c] ;
                            if (dropPoint != -1)
                            {
                                int b = 0;
                                flag1 = true;
                                // The scan runs from the drop-point row down to row 8. flag1 stays
                                // true only while the tiles are empty without a break, so a run
                                // ends at the first occupied normal tile. For example, with drop
                                // point 0, rows 0 and 1 empty, row 2 filled and row 3 empty, the
                                // list is {0,1}. An empty block tile ends the scan by setting r to
                                // 9.
                                for (int r= dropPoint;r<9;r++)
                                {
                                    if (boardData.TileList[r][c] is NormalBoardTile)
                                    {
                                        if (((NormalBoardTile)boardData.TileList[r][c]).LayerCubeData[(int)TileLayer.Mid] == null)
                                        {
                                            if (flag1)
                                            {
                                                isThereMissingNormalTile = true;
                                                DroppingVerticalNormalTileList.Add(r);
                                                b++;
                                            }
                                        }
                                        else
                                            flag1 = false;
                                    }else if (boardData.TileList[r][c] is EmpthyBlockBoardTile)
                                        r = 9;
                                    
                                }
                            }
                        }
                        DroppingNormalTileList.Add(DroppingVerticalNormalTileList);
                    }
            
                    if (isThereMissingNormalTile)
                    {
                        // A column is picked at random until it has tiles to fill. This loop ends
                        // because isThereMissingNormalTile is true only after at least one column
                        // list has been given a row.
                        int GetBeachBallColumn =UnityEngine.Random.Range(0,DroppingNormalTileList.Count); 
                       
                        while (DroppingNormalTileList[GetBeachBallColumn].Count <= 0)
                        {
                            GetBeachBallColumn = UnityEngine.Random.Range(0, DroppingNormalTileList.Count);
                        }

                        // n starts at the number of time bombs already on the board, so each extra
                        // bomb must pass the next threshold in TimeBombChange, and the first
                        // failed roll stops the loop. For example, with one bomb present and
                        // thresholds [.., 30, 10], a roll below 30 adds one bomb, and a second
                        // roll below 10 adds another.
                        for (int n = CubeManager.inst.timeBombList.Keys.Count; n < boardData.TimeBombChange.Count; n++)
                        {
                            // With integer arguments, Random.Range(0,101) returns a whole number
                            // from 0 to 100 inclusive, which is then stored as a float.
                            float randomNumber = UnityEngine.Random.Range(0,101);
                            float nextThreshold = boardData.TimeBombChange[n];
                            // The BombSpawnMultiple boost applies only to the first threshold
                            // checked after a bomb was destroyed, because the flag is cleared at
                            // once.
                            if(isDestroyBombLastTurn)
                            {
                                nextThreshold*=boardData.BombSpawnMultiple;
                                isDestroyBombLastTurn = false;
                            }
                            if (randomNumber < nextThreshold)
                            {
                                timeBombNeedToSpawn++;
                            }
                            else
                                break;
                        }
                

                        for (int j = 0; j < DroppingNormalTileList.Count; j++)
                        {
                            int DroppingNormalTileCount = DroppingNormalTileList[j].Count;
                            int dropPointYIndex = -1;
                            float dropPointY = -1;
                            // dropPointY is the scene y of the column's drop tile. It stays -1
                            // when the column has no usable drop point, but such columns have no
                            // rows to fill and are skipped.
                            if (cubeDropPointDictionary.ContainsKey(j))
                            {

                                dropPointYIndex = cubeDropPointDictionary[j];
                                if (dropPointYIndex != -1)
                                {
                                    Vector3 pos = boardData.TileList[dropPointYIndex][j].PositionInScene;
                                    dropPointY = pos.y;
                                }
                            }

                            if (DroppingNormalTileCount != 0)
                            {
                                // The popped type list is indexed in step with
                                // DroppingNormalTileList[j] in the spawn loop, so it must not be
                                // longer than the number of rows recorded for this column.
                                List<CubeType> dropPointCubesType = boardData.PopCubesFromCubePool(j, DroppingNormalTileCount);
                                bool checkBeachballColumn = false;
                                // Searches the live cube list so that a second beach ball is never
                                // dropped into a column that already holds one.
                                foreach (GenericCube drop in CubeManager.inst.cubeList)
                                {
                                    if (drop.Type == CubeType.BeachBall)
                                    {
                                        Vector2 DropPoint = drop.PositionInBoard;
                                        if (DropPoint.x == j)
                                            checkBeachballColumn = true;
                                    }
                                }
                                // Beach balls spawn only in DropToBottom levels. The first one is
                                // dropped as soon as currentObjective is 0. Later ones wait until
                                // cubeDestroy exceeds NormalTileCount times
                                // DestroyPercentToSpawnBall; for example, 60 tiles at 0.5 needs
                                // more than 30 destroyed cubes.
                                if (!checkBeachballColumn && Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom)
                                {
                                    if (currentObjective == 0)
                                    {
                                        // The sum of GameTarget[0] and currentObjective must stay
                                        // below the level's targetNumber[0]. The ball takes slot
                                        // 0, which is the top tile being filled in this column and
                                        // is spawned highest above the drop point.
                                        if (j == GetBeachBallColumn && GameSceeneManager.GameTarget[0] + currentObjective < Main.inst.currentLevelData.targetNumber[0])
                                        {
                                            dropPointCubesType[0] = CubeType.BeachBall;
                                            cubeDestroy = 0;
                                            currentObjective++;
                                        }
                                    }
                                    else if (cubeDestroy > NormalTileCount * GameConfig.inst.DestroyPercentToSpawnBall)
                                    {
                                        if (j == GetBeachBallColumn && GameSceeneManager.GameTarget[0] + currentObjective < Main.inst.currentLevelData.targetNumber[0])
                                        {
                                            dropPointCubesType[0] = CubeType.BeachBall;
                                            cubeDestroy = 0;
                                            currentObjective++;
                                        }
                                    }
                                }
                                // Time bombs are placed from the last slot upward, in the lowest
                                // tiles first, and only on types up to Mango. Because i must stay
                                // below Count, slot 0 is never converted. For example, with 3
                                // slots, i=1 converts slot 2, i=2 converts slot 1, and i=3 breaks.
                                for (int i = 1; i < 8; i++)
                                {

                                    if (i < dropPointCubesType.Count)
                                    {
                                        if (timeBombNeedToSpawn > 0 && dropPointCubesType[dropPointCubesType.Count - i] <= CubeType.Mango)
                                        {
                                            // Adding 7 moves the cube type seven places along the
                                            // CubeType enum.
                                            dropPointCubesType[dropPointCubesType.Count - i] = dropPointCubesType[dropPointCubesType.Count-i] + 7;
                                            timeBombNeedToSpawn--;
                                        } 
                                        if (timeBombNeedToSpawn <= 0)
                                            break;
                                    }
									else
										break;
              
                                }
                                // Each cube starts above the drop point at dropPointY +
                                // 80*(Count-k) - 40. For example, with 3 cubes, k=0 starts at
                                // +200, k=1 at +120 and k=2 at +40, so the stack keeps the same
                                // order as the rows it falls to.
                                for (int k = 0; k < dropPointCubesType.Count; k++)
                                {
                                    CubeType type = dropPointCubesType[k];
                                    // DroppingNormalTileList[j][k] is the target row for slot k,
                                    // so slot 0 lands in the topmost empty row.
                                    int yIndex = DroppingNormalTileList[j][k];
                                    float fDropOffSet = 80 * (dropPointCubesType.Count - k);
                                    GenericCube result = CubeManager.inst.SpawnCubeForDropAtDropPoint(type,
                                        new Vector2(j, yIndex),
                                        dropPointY + (fDropOffSet - 40f));
                                    result.PositionInBoard = new Vector2(j, yIndex);
                                    // Any spawn clears isUpdateHintLastMove. FindBoardHint is the
                                    // method that sets it back to true.
                                    isUpdateHintLastMove = false;
                                    if (result.SceneObject != null)
                                    {
                                        Vector3 dropSpawnPosition = result.PositionInScene;
                                        result.PositionInBoard = new Vector2(j, yIndex);
                                    }
                                    Transition transition = result.SceneObject.gameObject.GetComponent<Transition>();
								    result.PositionInScene = new Vector3(result.PositionInScene.x, result.PositionInScene.y, result.PositionInScene.z);
								    Vector3 DestinationPosition = new Vector3(((NormalBoardTile)boardData.TileList[yIndex][j]).PositionInScene.x,((NormalBoardTile)boardData.TileList[yIndex][j]).PositionInScene.y,result.PositionInScene.z);
                                    // The fall distance is measured from the cube's current local
                                    // y down to the tile's y, and PhysicsUtil converts that
                                    // distance into the tween duration.
                                    float fDistanceTravel = (result.SceneObject.localPosition.y - DestinationPosition.y);
									
                                    float t = PhysicsUtil.GetTimeFromDistance(fDistanceTravel);
                                    
                                    // The destination keeps the cube's own z, so only x and y move
                                    // toward the tile.
                                    AnimationDriver.SetupMovingSprite(transition, DestinationPosition ,t, Mathf.Lerp);
                                    // The tile's mid layer holds the cube right away, before the
                                    // fall ends. cubeAnimList lets CheckCubeAnimDrop set the
                                    // landing animation once the Transition stops.
                                    cubeAnimList.Add(result);
                                    ((NormalBoardTile)boardData.TileList[yIndex][j]).LayerCubeData[(int)TileLayer.Mid] = result;
                                    isThereMissingNormalTile = true;
                                }
                            }
                        }

                    }
        }
        #region Debug
        /// <summary>
        /// Logs three text grids, one line per row, with cells separated by '|': cube type names,
        /// cube board positions and tile board positions. Tiles that are not normal tiles add no
        /// cell, so columns after such a tile shift left in the output.
        /// </summary>
        void DebugBoardData()
        {
            if (boardData != null)
            {
                string cubeName = string.Empty;
                string cubePosition = string.Empty;
                string tilePosition = string.Empty;
                for (int i = 0; i < boardData.TileList.Count; i++)
                {
                    string cubeInforow = string.Empty;
                    string cubePositionrow = string.Empty;
                    string tilePositionrow = string.Empty;
                    for (int j = 0; j < boardData.TileList[i].Count; j++)
                    {
                        if (boardData.TileList[i][j] is NormalBoardTile)
                        {
                            NormalBoardTile nTile = (NormalBoardTile)boardData.TileList[i][j];
                            if (nTile.LayerCubeData[(int)TileLayer.Mid] != null)
                            {
                                cubeInforow += nTile.LayerCubeData[(int)TileLayer.Mid].TypeName + "|";
                                cubePositionrow += nTile.LayerCubeData[(int)TileLayer.Mid].PositionInBoard.x + "," + nTile.LayerCubeData[(int)TileLayer.Mid].PositionInBoard.y + "|";
                                tilePositionrow += nTile.PositionInBoard.x + "," + nTile.PositionInBoard.y + "|";
                            }
                            else
                            {
                                cubeInforow += " |";
                                cubePositionrow += " |";
                                tilePositionrow += " |";
                            }
                        }
                    }
                    cubeInforow += "\n";
                    cubePositionrow += "\n";
                    tilePositionrow += "\n";

                    cubeName += cubeInforow;
                    cubePosition += cubePositionrow;
                    tilePosition += tilePositionrow;
                }
                Debug.LogWarning("Cube Name \n" + cubeName);
                Debug.LogWarning("Cube Position \n" + cubePosition);
                Debug.LogWarning("Tile Position \n" + tilePosition);
            }
        }
        #endregion

        /// <summary>
        /// Initialiases the cube drop point.
        /// 
        /// Mark the 9 drop point at each column, if the column is block by portal then mark as -1;
        /// </summary>
        void InitialiseCubeDropPoint()
        {
            // Rows are scanned from index 0 upward, and the first qualifying tile claims each
            // column's entry. A normal tile with no portal stores its row. A normal tile with a
            // PortalOut stores -1. A normal tile with any other portal is skipped, so a later row
            // can still claim the column. An empty block tile stores -1 if nothing claimed the
            // column earlier.
            if (boardData != null)
            {
                //Go through the whole tile list
                for (int i = 0; i < boardData.TileList.Count; i++)//Row
                {
                    for (int j = 0; j < boardData.TileList[i].Count; j++)//Column
                    {
                        if (boardData.TileList[i][j] is NormalBoardTile)
                        {
                            // The dictionary is not cleared here, so entries from an earlier call
                            // are kept and are never overwritten.
                            if (!cubeDropPointDictionary.ContainsKey(j))
                            {
                                if (boardData.TileList[i][j].PortalData == null)
                                {
                                    cubeDropPointDictionary.Add(j, i);
                                }
                                else
                                {
                                    if (boardData.TileList[i][j].PortalData is PortalOut)
                                    {
                                        cubeDropPointDictionary.Add(j, -1);
                                    }
                                }
                            }
                        }
                        else if (boardData.TileList[i][j] is EmpthyBlockBoardTile)
                        {
                            if (!cubeDropPointDictionary.ContainsKey(j))
                            {
                                cubeDropPointDictionary.Add(j, -1);
                            }
                        }
                    }
                }
            }
        }
	
        /// <summary>
        /// Scans rows 0 to 8 of every column. Each beach ball found adds to both Count and
        /// currentObjective, and each CrusherClam mid cube is appended to crusherClamList. If no
        /// ball is found in a DropToBottom level, one is placed on a column's drop tile.
        /// </summary>
        void ReplaceBeachBall()
        {                     
            int Count=0;
            for (int c =0; c<boardData.TileList[0].Count;c++)
            {
                // dropPoint is fixed at 0, so every column is scanned from row 0.
                int dropPoint = 0;
                if (dropPoint != -1)
                {
                    for (int r= dropPoint;r<9;r++)
                    {
                        if (boardData.TileList[r][c] is NormalBoardTile)
                        {
                             if(((NormalBoardTile)boardData.TileList[r][c]).LayerCubeData[(int)TileLayer.Mid] != null)
                             {
                                if(((NormalBoardTile)boardData.TileList[r][c]).LayerCubeData[(int)TileLayer.Mid].Type == CubeType.BeachBall)
                                {
                                    Count++;
                                    currentObjective++;
                                }
								if(((NormalBoardTile)boardData.TileList[r][c]).LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrusherClam)
								{
									crusherClamList.Add(((NormalBoardTile)boardData.TileList[r][c]).LayerCubeData[(int)TileLayer.Mid]);
								}
							 
							}
							
						}
					}
				}
				
			}
            
            if(Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom)
            {
                if(Count == 0)
                {
                    // Reseeds Unity's random generator from the current clock second before the
                    // random column is picked.
                    UnityEngine.Random.seed = DateTime.Now.Second;
                    int XRandom = UnityEngine.Random.Range(0, 9);
                    int YRandom = 0;
                    GenericBoardTileData selectedTile = new EmpthyBlockBoardTile();
                    // The loop runs only when HasBeachBallDropTile found at least one valid
                    // column. This guarantees that the random search below can end.
                    bool hasDropTile = HasBeachBallDropTile();
                    while(hasDropTile)
                    {
                        XRandom = UnityEngine.Random.Range(0, 9);
                        // A column qualifies when it has a drop point, its drop tile has an empty
                        // top layer, and its mid layer is either empty or holds a cube type up to
                        // Mango. These are the same rules that HasBeachBallDropTile checks.
                        if(cubeDropPointDictionary.ContainsKey(XRandom))
                        {
                            if(cubeDropPointDictionary[XRandom] != -1)
                            {
                                YRandom = cubeDropPointDictionary[XRandom];
                                selectedTile = boardData.TileList[YRandom][XRandom];
                                if(selectedTile.LayerCubeData[(int)TileLayer.Top] == null)
                                {
                                    if(selectedTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        if(selectedTile.LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.Mango)
                                            break;
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                    }
                    // Any ordinary cube on the chosen tile is despawned first, so that the beach
                    // ball can take its mid layer.
                    if(hasDropTile)
                    {
                        if(selectedTile.LayerCubeData[(int)TileLayer.Mid] != null)
                            CubeManager.inst.DeSpawnCube(selectedTile.LayerCubeData[(int)TileLayer.Mid]);
                    
                        CubeManager.inst.SpawnCubeInTile(CubeType.BeachBall,selectedTile);
                        currentObjective++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any of columns 0 to 8 has a drop tile that ReplaceBeachBall
        /// could use: a drop point other than -1, an empty top layer, and a mid layer that is empty
        /// or holds a type up to Mango.
        /// </summary>
        private bool HasBeachBallDropTile()
        {
            for(int x = 0; x < 9; x++)
            {
                if(cubeDropPointDictionary.ContainsKey(x) && cubeDropPointDictionary[x] != -1)
                {
                    GenericBoardTileData tile = boardData.TileList[cubeDropPointDictionary[x]][x];
                    if(tile.LayerCubeData[(int)TileLayer.Top] == null && (tile.LayerCubeData[(int)TileLayer.Mid] == null || tile.LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.Mango))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Initialiases the cube buttom point.
        /// 
        /// Mark the 9 buttom point at each column.
        /// </summary>
        void InitialiseCubeButtomPoint()
        {
            if (boardData != null)
            {
                // Rows are walked from the last index down to 0, so the first normal tile found in
                // each column is its highest-indexed one. Existing keys are kept, as in
                // InitialiseCubeDropPoint.
                for (int i = boardData.TileList.Count-1; i >= 0; i--)
                {
                    for (int j = 0; j < boardData.TileList[i].Count; j++)
                    {
                        if (boardData.TileList[i][j] is NormalBoardTile)
                        {
                            if (!cubeButtomPointDictionary.ContainsKey(j))
                            {
                                cubeButtomPointDictionary.Add(j, i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the board coloumn.
        /// 
        /// Go through each column, and then go through all the NormalBoardTiles in the column from down upwards.
        /// Scan the NormalBoardTiles from bottom row to the top row, and perform the following actions:
        /// 1. See if the tile is empty, move the cube from the next upper tile into it.
        /// 2. define the cube behaviour (eg. ingredient or not), the action to the cube when it is standing on the NormalTile (eg. gel is replace)
        /// </summary>
        void ScanBoardColumn()
        {
            //number of jellybean counter
            int numOfCollectableCubes = 0;

            // numOfCollectableCubes is declared outside the column loop, so it keeps a running
            // total across all columns. JellyCount is refreshed after each column and holds the
            // whole-board count only after the last column.
            if (boardData != null)
            {
                int topBorder = boardData.TileList.Count;

                //Go through the whole tile list column by column
                //Column Loop
                for (int columnIndex = 0; columnIndex < boardData.TileList[0].Count; columnIndex++)//Column
                {
                    //list of move tween need to play simutaneously
                    List<Transition> transitionList = new List<Transition>();
                    List<Vector3> destinationList = new List<Vector3>();
                    //Move Cubes Loop
                    for (int rowIndex = topBorder - 1; rowIndex >= 0; rowIndex--)//Row				
					{
						
                        if (boardData.TileList[rowIndex][columnIndex] is NormalBoardTile)
                        {
                            Vector3 tilePosition;
                            NormalBoardTile currentTile = (NormalBoardTile)boardData.TileList[rowIndex][columnIndex];
                            
							// Each tile's board position gets a slide-available entry, which
							// starts as true the first time the tile is seen.
							if(!_slideAvaliableAtColumn.ContainsKey(currentTile.PositionInBoard))
                            	_slideAvaliableAtColumn.Add(currentTile.PositionInBoard,true);
							
							GenericCube cubeOnTop = currentTile.LayerCubeData[(int)TileLayer.Mid];
                            
							// A beach ball on an ObjectiveBoardTile without a portal tweens to
							// scene y -60, with z raised by 5, over 0.5 seconds using EaseInSine.
							// ReachButtomObject then handles it by its lowercase type name. The
							// tile is cleared at once, so the empty-tile branch below can refill
							// it in the same pass.
							if(cubeOnTop != null && cubeOnTop.Type == CubeType.BeachBall && currentTile.PortalData == null && boardData.TileList[rowIndex][columnIndex] is ObjectiveBoardTile)
							{
								Transition transition = cubeOnTop.SceneObject.gameObject.GetComponent<Transition>();
								tilePosition = new Vector3(currentTile.PositionInScene.x,
								                                                           -60, 
								                                                           currentTile.PositionInScene.z+5);
								AnimationDriver.SetupMovingSprite(transition,tilePosition,0.5f,MathUtils.EaseInSine);
								StartCoroutine(ReachButtomObject(cubeOnTop,cubeOnTop.Type.ToString().ToLowerInvariant()));
								currentTile.LayerCubeData[(int)TileLayer.Mid] = null;
								isUpdateHintLastMove = false;
                                isDelayBeachBallDrop = true;
								currentBeachballCount = 0;
                                currentHintCount = 0;
							}
							
							// Refilling is skipped while isDelayAfterDestroyPathLine is set. A
							// cube is pulled down only if it has a scene object, has no pending
							// output messages and is not already moving.
							if (currentTile.LayerCubeData[(int)TileLayer.Mid] == null && !isDelayAfterDestroyPathLine)
							{
                                tilePosition = currentTile.PositionInScene;
                                NormalBoardTile upperTile = (NormalBoardTile)FindUpperTile((int)currentTile.PositionInBoard.x, (int)currentTile.PositionInBoard.y);
                                if (upperTile != null)
                                {
                                    float distance = upperTile.PositionInScene.y - currentTile.PositionInScene.y;
                                    float time = PhysicsUtil.GetTimeFromDistance(distance);
                                    if (upperTile.LayerCubeData[(int)TileLayer.Mid] != null && upperTile.LayerCubeData[(int)TileLayer.Mid].SceneObject != null && upperTile.LayerCubeData[(int)TileLayer.Mid].OutputMessageList.Count == 0)
                                    {
                                        Transition transition = upperTile.LayerCubeData[(int)TileLayer.Mid].SceneObject.gameObject.GetComponent<Transition>();
                                        if (!AnimationDriver.IsMoving(transition))
                                        {
                                            // The destination is the tile position with z raised
                                            // by 50.
                                            tilePosition += new Vector3(0, 0, 50);
                                            AnimationDriver.SetupMovingSprite(transition, tilePosition, time, Mathf.Lerp);
                                            // The moved cube joins cubeAnimList, and both
                                            // board-data references are updated before the tween
                                            // finishes. The cube now belongs to the lower tile,
                                            // and the upper tile is empty.
                                            cubeAnimList.Add(upperTile.LayerCubeData[(int)TileLayer.Mid]);
                                            upperTile.LayerCubeData[(int)TileLayer.Mid].SetBoardPosition(columnIndex, rowIndex);
                                            ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid] = upperTile.LayerCubeData[(int)TileLayer.Mid];
                                            ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SetBoardPosition(columnIndex, rowIndex);
                                            upperTile.LayerCubeData[(int)TileLayer.Mid] = null;
                                            isUpdateHintLastMove = false;

                                            //add range status
                                            GenericCube cub = boardData.TileList[rowIndex][columnIndex].LayerCubeData[(int)TileLayer.Mid];
                                            // Passes the new x and y and the old x and y of the
                                            // moved cube to AddMoveMentRangeStatus.
                                            AddMoveMentRangeStatus(cub, currentTile.PositionInBoard.x, upperTile.PositionInBoard.x, currentTile.PositionInBoard.y, upperTile.PositionInBoard.y, false);
                                        }
                                    }
                                }
                                else
                                {
                                    currentTile.LayerCubeData[(int)TileLayer.Mid] = null;
                                }
							}
							else
							{
							    Vector2 destination = (new Vector2(columnIndex, rowIndex));
							    // A cube that is still moving marks its slide entry false. A
							    // settled cube marks it true and then removes its slide status.
							    if(currentTile.LayerCubeData[(int)TileLayer.Mid]!= null&&currentTile.LayerCubeData[(int)TileLayer.Mid].SceneObject!=null)
							    {
							        Transition transition = currentTile.LayerCubeData[(int)TileLayer.Mid].SceneObject.gameObject.GetComponent<Transition>();
							        if(AnimationDriver.IsMoving(transition))
							        {
							            UpdateSlideDictionaryStatus(currentTile.LayerCubeData[(int)TileLayer.Mid], false);   
							        }
							        else
							        {
							            UpdateSlideDictionaryStatus(currentTile.LayerCubeData[(int)TileLayer.Mid], true); 
							            RemoveSlideDictionaryStatus(currentTile.LayerCubeData[(int)TileLayer.Mid]);
							        }
							    }

							    bool isSettled = true;

							    //Cube Logic
							    foreach(TileLayer layer in Enum.GetValues(typeof(TileLayer))) //Layer
							    {
								    // The layer's enum value is its index into LayerCubeData, and
								    // area destruction uses the same index on the target tiles.
								    int j = (int)layer;
								    GenericCube cube = ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[j];

								    if(cube == null)
								        continue;
								
								    CubeConfig config = CubeManager.inst.cubeConfigList[cube.Type];
								
								    //Go through the cube output message
				                    //Process the cube message
								    List<MessageData> outputMessageList = cube.OutputMessageList;
								
								    if(outputMessageList!= null)
								    {
									    foreach(MessageData child in outputMessageList)
									    {
										    // REQUEST_DESTROY_AREA data is a list of Vector2
										    // values as (column, row). Positions outside 0 to 8 on
										    // either axis, or positions that are not on normal
										    // tiles, are ignored.
										    if(child.EventType == (int)CUBE_MESSAGE.REQUEST_DESTROY_AREA)
										    {
											    if(child.Data!= null)
											    {
												    foreach(Vector2 positionToDestroy in child.Data)
												    {   
		                                                Debug.Log("Type" + child.EventType + " Pos " + positionToDestroy);
                                                        if (positionToDestroy.x >= 0&&positionToDestroy.x<9&&positionToDestroy.y>=0&& positionToDestroy.y<9  && boardData.TileList[(int)(positionToDestroy.y)][(int)(positionToDestroy.x)] is NormalBoardTile)
                                                        {
                                                            NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)(positionToDestroy.y)][(int)(positionToDestroy.x)];
                                                            Transform t = tile.TileSceneObject.transform;
                                                            GenericCube areaCube = tile.LayerCubeData[j];
                                                            if(areaCube != null)
                                                            {
                                                            // Target counting happens only in DestroyCube
                                                            // levels, and the achievement event is sent for
                                                            // every destroyed cube.
                                                            if(Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
                                                            {
                                                                ProcessTargetCube(areaCube.Type);
                                                            }
														    AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.DestroyCubes, areaCube.Type.ToString());
                                                            CubeManager.inst.DeSpawnCube(areaCube);
                                                            // The tile is cleared and a replacement is spawned
                                                            // only if the tile still refers to this cube after
                                                            // DeSpawnCube. A non-empty DestroySwap names the
                                                            // CubeType that takes its place.
                                                            if(tile.LayerCubeData[j] == areaCube)
                                                            {
                                                                tile.LayerCubeData[j] = null;
                                                                CubeConfig areaConfig = CubeManager.inst.cubeConfigList[areaCube.Type];
                                                                if(areaConfig.DestroySwap != string.Empty)
                                                                {
																    // Enum.Parse throws if DestroySwap does not name a
																    // CubeType value.
																    CubeType switchType =(CubeType) Enum.Parse(typeof(CubeType), areaConfig.DestroySwap);
                                                                    CubeManager.inst.SpawnCubeInTile(switchType,tile);
                                                                }
                                                            }
                                                            }
												            if(j == 0)
                                                                isSettled = false;
                                                        }
                                                    }
                                                }
                                            
                                            }
										    else if(child.EventType == (int)CUBE_MESSAGE.REQUEST_DESTROY_SELF)
										    {
								                // REQUEST_DESTROY_SELF removes the sending cube
								                // itself, following the same clear-and-swap steps as
								                // area destruction.
								                Transform t = boardData.TileList[rowIndex][columnIndex].TileSceneObject.transform;
												
    		                                    if(j == 0)
                                                    isSettled = false;
                                            
                                                AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.DestroyCubes, cube.Type.ToString());
                                                CubeManager.inst.DeSpawnCube(cube);
											    if(Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
											    {
												    ProcessTargetCube(cube.Type);
											    }
                                                if(boardData.TileList[rowIndex][columnIndex].LayerCubeData[j] == cube)
                                                {	
									    		    // A sand effect plays when the destroyed cube's type
									    		    // lies in the range from Block to Block4.
									    		    if(boardData.TileList[rowIndex][columnIndex].LayerCubeData[j] != null && boardData.TileList[rowIndex][columnIndex].LayerCubeData[j].Type >= CubeType.Block && boardData.TileList[rowIndex][columnIndex].LayerCubeData[j].Type <= CubeType.Block4)
									    		    {
												        SFXManager.inst.PlaySandFX(boardData.TileList[rowIndex][columnIndex].TileSceneObject.transform.position);
									    		    }
		                                            boardData.TileList[rowIndex][columnIndex].LayerCubeData[j] = null;
	                                                if(config.DestroySwap != string.Empty)
	                                                {
													    CubeType switchType = (CubeType) Enum.Parse(typeof(CubeType), config.DestroySwap);
		                                                CubeManager.inst.SpawnCubeInTile(switchType,boardData.TileList[rowIndex][columnIndex]);
	                                                }
	                                            }
									        }
									    }
								    }
							    }
						
                                if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData != null)
                                {
								    // A PortalIn sends its mid cube only when the top layer is
								    // empty, the cube's config is movable and its tween has
								    // stopped. The cube's position and type are passed to
								    // ExecutePortal.
								    if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData is PortalIn)
								    {			
									    if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid] != null
										    &&((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Top] == null)
									    {
									
										    CubeConfig config = CubeManager.inst.cubeConfigList[((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].Type];
										
										    if(config.IsMovable)
									        {
			                                    if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject!= null)
			                                    {
  												    Transition transition = ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject.gameObject.GetComponent<Transition>();
												
  												    if(!AnimationDriver.IsMoving(transition))
  												    {
											    	    ((PortalIn)((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData).ExecutePortal(
											    	                                             				((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PositionInBoard,
											    	                                             				((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].Type
											            															);	
											        }
											    } 
											}
									    }
								    }
                                
                                    // The portal's output messages carry the cube's type in
                                    // Data[3] and its position in Data[2]. Board messages carry
                                    // position in Data[0] and type in Data[1].
                                    List<MessageData> msgList = ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData.OutputMessageList;
                                    int k = 0;
								    // When a board message has the same position but a different
								    // type, the portal message's type is overwritten. k follows
								    // the index of portalMSG, so msgList[k] is that same message.
								    foreach(MessageData portalMSG in msgList)
								    {
									    foreach(MessageData boardMessage in boardMessageData)
									    {
										    CubeType msgType = (CubeType)portalMSG.Data[3];
										    CubeType boardMsgType = (CubeType)boardMessage.Data[1];
										    Vector2 msgPosition = (Vector2)portalMSG.Data[2];
										    Vector2 boardMsgPosition = (Vector2)boardMessage.Data[0];
										    if(msgType != boardMsgType && msgPosition == boardMsgPosition)
										    {
											    msgList[k].Data[3] = boardMessage.Data[1];
										    }
									    }
									    k++;
                                
		                                if(portalMSG.EventType == (int)CUBE_MESSAGE.EXECUTE)						
		                                {
		                                    List<object> msgDic = portalMSG.Data;
                                            // EXECUTE data is read through MESSAGE_DATA indices.
                                            // The type is stored as a boxed int, so the cast to
                                            // int must unbox an int.
                                            string command = msgDic[(int)MESSAGE_DATA.COMMAND_TYPE].ToString();
										    int targetId = Convert.ToInt32(msgDic[(int)MESSAGE_DATA.TARGET_ID]);
										    Vector2 position = (Vector2) msgDic[(int)MESSAGE_DATA.POSITION];
										    CubeType type = (CubeType) ((int)msgDic[(int)MESSAGE_DATA.TYPE]);
											
											    // The warp runs only when the target id has a
											    // PortalOut position. A successful warp appends
											    // PortalManager's messages to boardMessageData, and
											    // PortalManager's messages are cleared in every
											    // case.
											    if(PortalManager.GetPortalOutPosition(targetId).HasValue)
											    {	
												    Vector2 pos = PortalManager.GetPortalOutPosition(targetId).Value;
												    if(PortalManager.WarpCubeOut(boardData.TileList, targetId, type))
												    {	
													    boardMessageData.AddRange(PortalManager.OutputMessageList);
												    }
											    }
											    PortalManager.ClearMessageData();
				                        }
                                    }
								    ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData.ClearOutputMessageList();
							    }
				
							    //Check if the cube is stand on top of the tile.
							    //Calculate the correct offset between tile and cube

			                  if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid] != null)
			                  {
								    if (((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject !=null)
								    {
									    // The mid cube's sprite renderer is switched on once its
									    // local y is at or below buttomBorder, and it is never
									    // switched off here. When the column has a drop point, the
									    // border is the drop tile's y plus TILE_HEIGHT*0.88, each
									    // truncated to int; for example, 300 plus 80*0.88 gives
									    // 370.
									    float buttomBorder = 742f;
                               
									    // This indexer throws if the column has no drop-point
									    // entry, so InitialiseCubeDropPoint must already have
									    // given every column a key.
									    if (cubeDropPointDictionary[columnIndex] != -1)
									    {
										    int value = cubeDropPointDictionary[columnIndex];
										    Vector2 dropPointPosition = (Vector2)boardData.TileList[value][columnIndex].PositionInScene;
										
										    buttomBorder = (int)dropPointPosition.y + (int)(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].TILE_HEIGHT * 0.88f);
									
									    }
                                        // On a portal tile, the border is replaced by the portal
                                        // tile's y plus 40.
                                        if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PortalData !=null)
                                        {
									        Vector2 portalTilePosition = (Vector2)((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).PositionInScene;
                                            buttomBorder = portalTilePosition.y+40f;
                                        }
                                        if (((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject.localPosition.y <= buttomBorder &&((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject.GetComponentInChildren<tk2dSprite>()!= null)
										    ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Mid].SceneObject.GetComponentInChildren<tk2dSprite>().renderer.enabled = (true);
								    }
							    }
							}

							// The count includes every Gel and DoubleGel on a bottom layer,
							// whether or not the tile is otherwise occupied.
							if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Bottom] != null)
							{
								//Jelly Logic replacement
								if(((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Bottom].Type == CubeType.DoubleGel || ((NormalBoardTile)boardData.TileList[rowIndex][columnIndex]).LayerCubeData[(int)TileLayer.Bottom].Type == CubeType.Gel)
								{
									numOfCollectableCubes++;
								}	
							}
							
						}
                    }		

                    //Only count the Jelly for Collect Jelly Objective

                    if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.CollectJelly)
                    {
                        // JellyMaxCount only ever increases, so it holds the highest jelly count
                        // reached.
                        this.JellyCount = numOfCollectableCubes;
                        if (JellyCount > this.JellyMaxCount)
                        {
                            JellyMaxCount = numOfCollectableCubes;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds hintList from scratch. For each column, it calls FindHintHelper on every normal
        /// tile with a mid cube, from the bottom row up, and keeps the groups it returns. Groups of
        /// three or more are always kept.
        /// </summary>
        void FindBoardHint()
        {
            if (boardData != null)
            {
                int topBorder = boardData.TileList.Count;
                hintList = new List<List<NormalBoardTile>>();
                for (int j = 0; j < boardData.TileList[0].Count; j++)//Column
                {
                    for (int i = topBorder - 1; i >= 0;i--)
                    {
                        if (boardData.TileList[i][j] is NormalBoardTile)
                        {
                            NormalBoardTile tile = (NormalBoardTile)boardData.TileList[i][j];
                           
                                bool flag = false;
                                if (tile.LayerCubeData[(int)TileLayer.Mid] != null&&!flag)
                                {
                                    List<NormalBoardTile> result0 = FindHintHelper(tile);
                                    if (result0 != null)
                                    {
                                        if(result0.Count >= 3)
                                        {
                                            hintList.Add(result0);
                                        }
                                        else if(result0.Count == 2)
                                        {
                                            // A pair is kept only when both of its cubes have
                                            // types from AppleHBomb to ColorBomb in enum order.
                                            bool flag2 = true;
                                            foreach(NormalBoardTile tile2 in result0)
                                            {
                                                if(tile2.LayerCubeData[(int)TileLayer.Mid].Type < CubeType.AppleHBomb || tile2.LayerCubeData[(int)TileLayer.Mid].Type > CubeType.ColorBomb)
                                                {
                                                    flag2 = false;
                                                }
                                            }
											// Pairs are also rejected while the player's last
											// unlocked level is 3 or lower, unless the current
											// level id is 3.
											if(Main.inst.userInfo.GetLastUnlockedLevel(true) <= 3 && GameSceeneManager.inst.CurrentLevelData.id != 3)
												flag2 = false;
											if (flag2)
                                                hintList.Add(result0);
                                        }
                                    }
                                }
                        }
                    }
                }

                //Sorted by lenght
                hintList.Sort(delegate(List<NormalBoardTile> a, List<NormalBoardTile> b)
                {
                    // Sorting by count puts the smallest groups first. List.Sort is not stable, so
                    // groups of equal size can come out in any order.
                    return (a.Count.CompareTo(b.Count));
                });

                // Sets the flags that mark the hints as fresh and restarts the hint counter.
                // isAlreadyShowHint is cleared so that ShowHint can run again.
                isUpdateHintLastMove = true;
                isDelayAfterHint = true;
                currentHintCount = 0;
                isAlreadyShowHint = false;
            }
        }
    
		
        /// <summary>
        /// With no hints, it pushes a shuffle notice and starts ShuffleCubesInBoard. Otherwise it
        /// takes the first group of three or more, which is the smallest such group after sorting.
        /// If there is none, it takes the last entry: counts [2,2,3,5] pick index 2, and [2,2] pick
        /// index 1.
        /// </summary>
        void ShowHint()
        {
            int i = 0;
            if (hintList.Count == 0)
            {
                MessageData handlerInput = new MessageData();
                handlerInput.To = (int)GAME_OBJECT_CONSTANT.GAME_SCENE;
                handlerInput.From = (int)GAME_OBJECT_CONSTANT.GAME_SCENE;
                handlerInput.EventType = (int)LOGIC_NOTI.SHUFFLE_GAME_BOARD;
                SceneManager.inst.PushMessageData(handlerInput);
                StartCoroutine(ShuffleCubesInBoard());
                return;
            }

            List<NormalBoardTile> selectedList = hintList[i];
            while(selectedList.Count <3 && hintList.Count > (i+1))
            {
                i++;
                selectedList = hintList[i];
            }

            // Only tiles that still hold a mid cube get the HINT animation.
            foreach (NormalBoardTile tile in selectedList)
            {
                if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                {
                    CubeManager.inst.SetAnimState(ANIM_STATE.HINT, tile.LayerCubeData[(int)TileLayer.Mid]);
                }
            }
            isAlreadyShowHint = true;
            shownHintList = selectedList;
        }
        /// <summary>
        /// shownHintList holds the last group that ShowHint animated. It stays null until the first
        /// ShowHint, and ResetShowHint does not clear it.
        /// </summary>
        List<NormalBoardTile> shownHintList = null;
        void ResetShowHint()
        {
            // If no hint has been shown yet, this falls back to hintList[0], which throws when
            // hintList is empty.
            List<NormalBoardTile> selectedList = shownHintList != null ? shownHintList : hintList[0];
            foreach (NormalBoardTile tile in selectedList)
            {
                CubeManager.inst.SetAnimState(ANIM_STATE.IDLE, tile.LayerCubeData[(int)TileLayer.Mid]);
            }
        }
	}

}
