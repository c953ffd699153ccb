/*
 * Runs the in-game boosters on the board: shuffle, swap two cubes, remove one cube, destroy
 * obstacles, and turning random fruits into bombs. ActiveInGameBooster first switches a booster
 * mode flag on or off. Later, one of the Result methods receives the purchase outcome. On success
 * it starts the matching coroutine and logs an analytics event; on failure it clears the flag,
 * resumes the scene and unselects the booster in the GUI. The coroutines share state with the rest
 * of BoardManager: PathList[0] is the tile the player picked, swapingCube holds the two swap
 * positions, and each tile's LayerCubeData[0] and [1] are its top and middle layers. Most
 * coroutines pause the scene while they animate, then reset flags and the path list before
 * resuming.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.GameObject.Cubes;
using UnityEngine;
using GameScene.Data.Board;
using GameScene.Utils.Board;
using GameScene.Data.Board.Interface;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		public void ActiveInGameBooster(BoosterTypeDef bt, bool active)
		{
			// Each case stores the new on or off state in its own mode flag, and some cases also
			// tear down pending selections or visuals.
			switch(bt)
			{
			case BoosterTypeDef.ShuffleGameBoard:
				isShuffleBoardBooster = active;
				break;
			case BoosterTypeDef.SwitchTwoFruits:
				// Turning the swap booster off clears the switch effects before the flag changes.
				// The pending selection is dropped in either direction, and the cancel sound plays
				// only if at least one cube had been picked.
				if(!active) SFXManager.inst.ClearSwitchCubeFx();
				isSwapingCubeBooster = active;
				if(swapingCube.Count>0)
				{
					swapingCube.Clear();
					AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_CANCLE);
				}
				ResetPathTileList();
				break;
			case BoosterTypeDef.RemoveOneFruit:
				isRemoveingCubeBooster = active;
				break;
			case BoosterTypeDef.DestroyCastle:
				// Activating the obstacle booster starts the aiming coroutine. Deactivating it
				// removes aiming effects by passing null, whereas DestroyObstacles passes the
				// chosen tile.
				if(active)
					StartCoroutine(InitializeObstacleDestroyer());
				else
				{
					SFXManager.inst.RemoveAimingFx(null);
					ResetPathTileList();
				}
				isDestroyObstacleBooster = active;
				break;
			}
		}

		public void ResultShuffleGameBoard(bool success)
		{
			if(success)
			{
				GameSceeneManager.inst.Pause();
				// PathList[0] must be read here, before ResetPathTileList below clears the path.
				StartCoroutine(ShuffleCubesBooster(PathList[0].PositionInBoard));
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetShuffleBoard");
			}
			else GameSceeneManager.inst.Resume();
			ResetPathTileList();
			isShuffleBoardBooster = false;
			GUIManager.inst.UnSelectAllBooster();
		}

		public void ResultSwitchTwoFruits(bool success)
		{
			// On success nothing is reset here, because ProcessSwapCube clears the swap flag,
			// selection and path itself once the swap animation ends.
			if(success)
			{
				StartCoroutine(ProcessSwapCube());
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetSwitchFruits");
			}
			else
			{
				AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_CANCLE);
				swapingCube.Clear();
				SFXManager.inst.ClearSwitchCubeFx();
				ResetPathTileList();
				isSwapingCubeBooster = false;
				GameSceeneManager.inst.Resume();
				GUIManager.inst.UnSelectAllBooster();
			}
		}

		public void ResultRemoveOneFruit(bool success)
		{
			// The success path leaves isRemoveingCubeBooster set, and RemoveOneCube clears it when
			// it finishes.
			if(success)
			{
				StartCoroutine(RemoveOneCube());
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetRemoveFruit");
			}
			else
			{
				GameSceeneManager.inst.Resume();
				GUIManager.inst.UnSelectAllBooster();
				isRemoveingCubeBooster = false;
			}
		}

		public void ResultDestroyCastle(bool success)
		{
			Debug.Log("ResultDestroyCastle Called : success = "+success);
			// Success defers the flag reset and resume to DestroyObstacles, while failure does
			// both immediately.
			if(success)
			{
				StartCoroutine(DestroyObstacles());
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetDestroyObstacles");
			}
			else
			{
				isDestroyObstacleBooster = false;
				GameSceeneManager.inst.Resume();
				GUIManager.inst.UnSelectAllBooster();
				Debug.Log("ResultDestroyCastle finish : success = "+success);
			}
		}



		/// <summary>
		/// Picks up to two distinct free fruit tiles and turns each fruit into a bomb variant by
		/// shifting its CubeType value. The cube then plays a transform animation, and after 0.35 s
		/// it is despawned and respawned as the new type with boom and sparkle effects.
		/// </summary>
		private IEnumerator ReplaceVHBombBooster()
		{
			List<Vector2> posList = new List<Vector2>();
			UnityEngine.Random.seed = DateTime.Now.Second;

			// The bound i < CountFreeFruitTiles() stops the loop from seeking a second tile when
			// only one qualifies, because the rejection loop below could never end otherwise. With
			// exactly one free tile, i < 1 allows a single pick.
			for(int i=0; i<2 && i<CountFreeFruitTiles(); i++)
			{
				Vector2 tmppos = new Vector2();
				// Random.Range with ints excludes the upper bound, so coordinates run from 0 to 8
				// and index into TileList[y][x].
				tmppos.x = UnityEngine.Random.Range(0,9);
				tmppos.y = UnityEngine.Random.Range(0,9);
				// A position is redrawn while it is already chosen, is not a normal tile, has no
				// middle cube, has a top-layer cube, or holds a type above Mango. This is the same
				// test CountFreeFruitTiles uses.
				while( posList.Contains(tmppos) || !(boardData.TileList[(int)tmppos.y][(int)tmppos.x] is NormalBoardTile)
						|| ((NormalBoardTile)boardData.TileList[(int)tmppos.y][(int)tmppos.x]).LayerCubeData[1] == null
						|| ((NormalBoardTile)boardData.TileList[(int)tmppos.y][(int)tmppos.x]).LayerCubeData[0] != null
						|| ((NormalBoardTile)boardData.TileList[(int)tmppos.y][(int)tmppos.x]).LayerCubeData[1].Type > CubeType.Mango )
				{
					tmppos.x = UnityEngine.Random.Range(0,9);
					tmppos.y = UnityEngine.Random.Range(0,9);
				}
				posList.Add(tmppos);
			}

			foreach(Vector2 pos in posList)
			{
				GenericBoardTileData tmpTile =  boardData.TileList[(int) pos.y][(int) pos.x];
							
				// bomb is 1 or 2, so the type is shifted by 7 + 7 * bomb, which is 14 or 21 enum
				// steps from the original fruit type.
				int bomb = UnityEngine.Random.Range(1,3);
				GenericCube f= tmpTile.LayerCubeData[1];
				tmpTile.LayerCubeData[1].Type = f.Type+(7+(7*bomb));
				CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_CUBE,tmpTile.LayerCubeData[1]);
			}

			AudioManager.inst.PlayBoardSfx(BOARD_SFX.CUBE_TRANSFROM);
			yield return new WaitForSeconds(0.35F);

			// Only the Type field changed above; this pass replaces the scene object so it matches
			// the new type, after the transform animation has had 0.35 s to play.
			foreach(Vector2 pos in posList)
			{
				GenericBoardTileData tmpTile =  boardData.TileList[(int) pos.y][(int) pos.x];

				CubeType type = tmpTile.LayerCubeData[1].Type;
				CubeManager.inst.DeSpawnCube(tmpTile.LayerCubeData[1]);
							
				CubeManager.inst.SpawnCubeInTile(type,tmpTile);
				
				SFXManager.inst.PlaySpriteFX( SPRITE_FX_TYPE.BOOMPARTICLE, 
				tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
				SFXManager.inst.PlaySparkleFX(tmpTile.TileSceneObject.transform.position);
							
				CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_BOMB, tmpTile.LayerCubeData[1]);
			}
		}

		/// <summary>
		/// Turns one random free fruit tile into a ColorBomb, using the same rejection sampling and
		/// the same transform and respawn sequence as ReplaceVHBombBooster.
		/// </summary>
		private IEnumerator ReplaceColorBombBooster()
		{
			// With no qualifying tile the while loop below would spin forever, so the coroutine
			// exits early.
			if(CountFreeFruitTiles() == 0) yield break;
			UnityEngine.Random.seed = DateTime.Now.Second;
			int x = UnityEngine.Random.Range(0,9);
			int y = UnityEngine.Random.Range(0,9);

			while( !(boardData.TileList[y][x] is NormalBoardTile)
					|| ((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[1] == null
				 || ((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[0] != null
				 || ((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[1].Type > CubeType.Mango )
			{
				x = UnityEngine.Random.Range(0,9);
				y = UnityEngine.Random.Range(0,9);
			}
			GenericBoardTileData tile =  boardData.TileList[y][x];
			tile.LayerCubeData[1].Type = CubeType.ColorBomb;
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.CUBE_TRANSFROM);
			CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_CUBE,tile.LayerCubeData[1]);
			yield return new WaitForSeconds(0.35F);
			CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);
							
			CubeManager.inst.SpawnCubeInTile(CubeType.ColorBomb,tile);
				
			SFXManager.inst.PlaySpriteFX( SPRITE_FX_TYPE.BOOMPARTICLE, 
			tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y);
			SFXManager.inst.PlaySparkleFX(tile.TileSceneObject.transform.position);
							
			CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_BOMB, tile.LayerCubeData[1]);
		}
		
		/// <summary>
		/// Counts normal tiles with a middle cube, no top-layer cube, and a type at or below Mango.
		/// It is the termination guard for both random tile pickers.
		/// </summary>
		private int CountFreeFruitTiles()
		{
			int count = 0;
			foreach(List<GenericBoardTileData> row in boardData.TileList)
			{
				foreach(GenericBoardTileData tile in row)
				{
					if(tile is NormalBoardTile && tile.LayerCubeData[1] != null && tile.LayerCubeData[0] == null && tile.LayerCubeData[1].Type <= CubeType.Mango)
						count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Waits until the board is idle, then collects every tile an obstacle booster could target
		/// and plays aiming effects on them in random order. GUIManager.IsBoosterAimReady stays
		/// false until every aim effect has started.
		/// </summary>
		private IEnumerator InitializeObstacleDestroyer()
		{
			if(boardData != null)
			{
				// The state is saved into PrevioustState only when it is not already
				// LockInputState, so repeated iterations do not overwrite the real previous state
				// with the lock. The loop checks again every MAXRESET_CROSSCOUNT seconds.
				while(CheckAllCubeIsMoving() ||isDelayAfterDestroyPathLine
					|| isDelayBeachBallDrop || isDelayAfterCrossCube || !isBoardIdle)
				{
					if(CurrentState != BoardState.LockInputState)
						PrevioustState = CurrentState;
					CurrentState = BoardState.LockInputState;
					yield return new WaitForSeconds(MAXRESET_CROSSCOUNT);
				}
				CurrentState = BoardState.PlayState;
				
				List<NormalBoardTile> blockTiles = new List<NormalBoardTile>();

				int maxY = boardData.TileList.Count;
				
				// Columns are scanned left to right and rows bottom to top. A tile qualifies if
				// its middle cube is in the Block to Chocolate range or the CrackedIceMaker to
				// IceMaker range, or if it has any top-layer cube; tiles without a middle cube are
				// skipped.
				for (int x = 0; x < boardData.TileList[0].Count; x++)
				{
					for (int y = maxY - 1; y >= 0; y--)
					{
						if(boardData.TileList[y][x] is NormalBoardTile)
						{
							NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];

							var midLayerCube = tile.LayerCubeData[1];
							var topLayerCube = tile.LayerCubeData[0];

							if(midLayerCube != null)
							{
                                if((midLayerCube.Type >= CubeType.Block && midLayerCube.Type <= CubeType.Chocolate) || (midLayerCube.Type >= CubeType.CrackedIceMaker && midLayerCube.Type <= CubeType.IceMaker) || topLayerCube != null)
								{
									blockTiles.Add(tile);
								}
							}
						}
					}
				}
				
				GameSceeneManager.inst.Pause();

				// Shuffle here
				System.Random rng = new System.Random();
				// Fisher–Yates shuffle: n walks down from Count - 1 to 1, swapping slot n with a
				// random slot k in 0..n. With three tiles, n becomes 2 then 1, giving two swaps.
				int n = blockTiles.Count;
				
				while (n > 1)
				{
					n--;
					int k = rng.Next(n + 1);
					NormalBoardTile tmp = blockTiles[k];
					blockTiles[k] = blockTiles[n];
					blockTiles[n] = tmp;
				}

				GUIManager.inst.IsBoosterAimReady = false;

				if(blockTiles.Count>0)
				AudioManager.inst.PlayBoardSfx(BOARD_SFX.OBSTACLE_ENGAGE);

				foreach(var tile in blockTiles)
				{
					SFXManager.inst.PlayAimingFx(tile);
					// The aim effects start 0.02 s apart, so 50 tiles take about one second before
					// the scene resumes.
					yield return new WaitForSeconds(.02F);
				}
				GameSceeneManager.inst.Resume();
				GUIManager.inst.IsBoosterAimReady = true;
			}
		}
		
		/// <summary>
		/// Destroys every obstacle of the same kind as the tile in PathList[0], with a one-frame
		/// gap between tiles in random order. It then clears the booster flags, resumes the scene
		/// and unselects the booster.
		/// </summary>
		private IEnumerator DestroyObstacles()
		{
			if(boardData != null)
			{	
				GameSceeneManager.inst.Pause();
				
				// Stop aiming fx before destrroy
				SFXManager.inst.RemoveAimingFx((NormalBoardTile)PathList[0]);

				yield return new WaitForSeconds(0.3f);
				
				List<NormalBoardTile> blockTiles = new List<NormalBoardTile>();
				
				CubeType targetDestroy;

				// The target kind must be taken from PathList[0] before ResetPathTileList clears
				// it. Any top-layer cube makes the target Cage; otherwise the middle cube's type
				// is used.
				if(PathList[0].LayerCubeData[0] != null)
					targetDestroy = CubeType.Cage;
				else
					targetDestroy = PathList[0].LayerCubeData[1].Type;
				
				ResetPathTileList();

				int maxY = boardData.TileList.Count;
				
				for (int x = 0; x < boardData.TileList[0].Count; x++)
				{
					for (int y = maxY - 1; y >= 0; y--)
					{
						if(boardData.TileList[y][x] is NormalBoardTile)
						{
							NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];

							var midLayerCube = tile.LayerCubeData[1];
							var topLayerCube = tile.LayerCubeData[0];

							if(midLayerCube != null)
							{
								// Matching is by group: an exact type match always counts, any
								// Block to Block4 cube matches a block target, any tile with a top
								// layer matches Cage, and any CrackedIceMaker to IceMaker cube
								// matches an ice maker target.
								if(midLayerCube.Type == targetDestroy)
								{
									blockTiles.Add(tile);
								}
								else if(targetDestroy >= CubeType.Block && targetDestroy <= CubeType.Block4)
								{
									if(midLayerCube.Type >= CubeType.Block && midLayerCube.Type <= CubeType.Block4)
									{
										blockTiles.Add(tile);
									}
								}
								else if(targetDestroy == CubeType.Cage && topLayerCube != null)
								{
									blockTiles.Add(tile);
								}
                                else if(targetDestroy >= CubeType.CrackedIceMaker && targetDestroy <= CubeType.IceMaker)
                                {
                                    if(midLayerCube.Type >= CubeType.CrackedIceMaker && midLayerCube.Type <= CubeType.IceMaker)
                                    {
                                        blockTiles.Add(tile);
                                    }
                                }
							}
						}
					}
				}
				
				// Shuffle here
				System.Random rng = new System.Random();
				int n = blockTiles.Count;
				
				while (n > 1)
				{
					n--;
					int k = rng.Next(n + 1);
					NormalBoardTile tmp = blockTiles[k];
					blockTiles[k] = blockTiles[n];
					blockTiles[n] = tmp;
				}

				AudioManager.inst.PlayBoardSfx(BOARD_SFX.OBSTACLE_EXECUTE);

				foreach(var tile in blockTiles)
				{
					
					GenericCube midLayerCube = tile.LayerCubeData[1];
					GenericCube topLayerCube = tile.LayerCubeData[0];
					
					// A tile with a top-layer cube loses only that layer, and its middle cube is
					// left in place.
					if(topLayerCube != null)
					{
						SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.ICE_CAGE, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y);
						AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
						topLayerCube.Destroy();
					}
					else
					{
						midLayerCube = tile.LayerCubeData[1];
					
						// The config, and so the score, is read from the cube's original type
						// before the type is reset to the first member of its range for Destroy.
						// For example, Block4 scores as Block4 but is destroyed as Block.
						CubeConfig config = CubeManager.inst.cubeConfigList[midLayerCube.Type];
						
						if(midLayerCube.Type >= CubeType.Block && midLayerCube.Type <= CubeType.Block4)
						{
							midLayerCube.Type = CubeType.Block;
						}
						else if(midLayerCube.Type >= CubeType.CrackedIceMaker && midLayerCube.Type <= CubeType.IceMaker)
						{
							midLayerCube.Type = CubeType.CrackedIceMaker;
						}

						if(config.CombineScore > 0)
						{
							SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, 
													tile.TileSceneObject.transform.position.x, 
													tile.TileSceneObject.transform.position.y, 
													config.CombineScore.ToString());
						}
						
						Score += config.CombineScore;
						
						SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOM, 
													tile.TileSceneObject.transform.position.x, 
													tile.TileSceneObject.transform.position.y);
					
						midLayerCube.Destroy();
					}

					// Yielding 0 waits one frame, so the tiles break one per frame.
					yield return 0;
				}

				isUpdateHintLastMove = false;
				isDestroyObstacleBooster = false;
				isSpawnChocolateNextTurn = false;

				GameSceeneManager.inst.Resume();
				GUIManager.inst.UnSelectAllBooster();
			}
		}
		
		/// <summary>
		/// Swaps the middle-layer cubes of the two tiles in swapingCube, carrying time-bomb
		/// countdowns across. It only acts when exactly two positions are selected, and the cast to
		/// NormalBoardTile requires both to be normal tiles.
		/// </summary>
		private IEnumerator ProcessSwapCube()
		{
			if(swapingCube.Count == 2)
			{
				GameSceeneManager.inst.Pause();
				// rest Cube Type for update new cube
				ChangingCubeTypeList = new Dictionary<Vector2, CubeType>();
				NormalBoardTile tileFirst = (NormalBoardTile)boardData.TileList[(int)swapingCube[0].y][(int)swapingCube[0].x];
				NormalBoardTile tileSecond = (NormalBoardTile)boardData.TileList[(int)swapingCube[1].y][(int)swapingCube[1].x];
				// If either tile is empty, the scene resumes and the coroutine polls every 0.5 s
				// until isUpdateHintLastMove becomes true, presumably so the board can refill,
				// then pauses again.
				if((tileFirst.LayerCubeData[1] == null ||
					tileSecond.LayerCubeData[1] == null))
				{
					GameSceeneManager.inst.Resume();
					while(!isUpdateHintLastMove)
					{
						yield return new WaitForSeconds(0.5f);
					}
					GameSceeneManager.inst.Pause();
				}
				SFXManager.inst.PlaySwitchCubeFx(tileSecond, false);
				AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_EXECUTE);
				yield return new WaitForSeconds(0.5f);
				
				// DummyBomb is the marker for a tile with no cube, and the spawn steps below skip
				// it.
				CubeType firstType = CubeType.DummyBomb, secondType = CubeType.DummyBomb;
				if(tileFirst.LayerCubeData[1] != null)
					firstType = tileFirst.LayerCubeData[1].Type;
				if(tileSecond.LayerCubeData[1] != null)
					secondType = tileSecond.LayerCubeData[1].Type;
				
				// -1 marks a cube that is not in the AppleTimeBomb to MangoTimeBomb range. Any
				// other value is a countdown to re-apply after the swap.
				int countTimeBombFirst = -1;
				int countTimeBombSecond = -1;
				if(tileFirst.LayerCubeData[1] != null)
				{
					CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_IN, tileFirst.LayerCubeData[1]);
					if(tileFirst.LayerCubeData[1].Type >= CubeType.AppleTimeBomb && tileFirst.LayerCubeData[1].Type <= CubeType.MangoTimeBomb)
						countTimeBombFirst = CubeManager.inst.GetTimeBombCountDown(tileFirst.LayerCubeData[1]);
				}
				if(tileSecond.LayerCubeData[1] != null)
				{
					CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_IN, tileSecond.LayerCubeData[1]);
					if(tileSecond.LayerCubeData[1].Type >= CubeType.AppleTimeBomb && tileSecond.LayerCubeData[1].Type <= CubeType.MangoTimeBomb)
						countTimeBombSecond = CubeManager.inst.GetTimeBombCountDown(tileSecond.LayerCubeData[1]);
				}

				yield return new WaitForSeconds(0.5f);

				// Both cubes are despawned before either spawn. Each tile then receives the other
				// tile's old type, and the other tile's countdown if it had one.
				if(tileFirst.LayerCubeData[1] != null) CubeManager.inst.DeSpawnCube(tileFirst.LayerCubeData[1]);
				if(tileSecond.LayerCubeData[1] != null) CubeManager.inst.DeSpawnCube(tileSecond.LayerCubeData[1]);

				if(firstType != CubeType.DummyBomb)
				{
					CubeManager.inst.SpawnCubeInTile(firstType,tileSecond);
					CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_OUT, tileSecond.LayerCubeData[1]);
				}
				if(secondType != CubeType.DummyBomb)
				{
					CubeManager.inst.SpawnCubeInTile(secondType,tileFirst);
					CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_OUT, tileFirst.LayerCubeData[1]);
				}
				if(countTimeBombFirst != -1) CubeManager.inst.SetTimeBomb(tileSecond.LayerCubeData[1],countTimeBombFirst);
				if(countTimeBombSecond != -1) CubeManager.inst.SetTimeBomb(tileFirst.LayerCubeData[1],countTimeBombSecond);
				
				yield return new WaitForSeconds(0.7f);
				

				if(tileSecond.LayerCubeData[1] != null)
				{
					// A carried countdown of 3 or less makes the moved bomb shake, while anything
					// else returns to IDLE. For example, a bomb at 2 moved to the second tile
					// shakes there.
					if(countTimeBombFirst != -1 && countTimeBombFirst <= 3)
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, tileSecond.LayerCubeData[1]);
					}
					else
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.IDLE, tileSecond.LayerCubeData[1]);
					}
				}
				if(tileFirst.LayerCubeData[1] != null)
				{
					if(countTimeBombSecond != -1 && countTimeBombSecond <= 3)
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, tileFirst.LayerCubeData[1]);
					}
					else
					{
						CubeManager.inst.SetAnimState(ANIM_STATE.IDLE, tileFirst.LayerCubeData[1]);
					}
				}
				
				// Cleanup happens only when two positions were selected. With any other count, the
				// flags set by the booster stay as they are.
				isSwapingCubeBooster = false;
				swapingCube.Clear();
				ResetPathTileList();
				isUpdateHintLastMove = false;
				isSpawnChocolateNextTurn = false;
				GameSceeneManager.inst.Resume();
				GUIManager.inst.UnSelectAllBooster();
			}

		}
		
		/// <summary>
		/// Removes the cube in PathList[0] when it has a middle cube and no top layer. It plays the
		/// bomb or fruit effect, adds score, and queues any bomb sequence keyed at that tile. The
		/// cleanup after the if block runs even when cubes were still moving and nothing was
		/// removed.
		/// </summary>
		private IEnumerator RemoveOneCube()
		{
			UpdateChangingCube();
			if(!CheckAllCubeIsMoving())
			{
				int totalScore = 0;
				NormalBoardTile tile = null;

				if(isAlreadyShowHint)
				{
					ResetShowHint();
				}

				// Blast bookkeeping is reset to the temporary copies, and TilePathBombSequenceList
				// is rebuilt from TileBlastList before the removal.
				StartTileBlast = TempStartTileBlast;
				StartTileBlast = new BombNoneSequenceData();
				BombSequencePool = TempBombSequencePool;
				
				TilePathBombSequenceList = TileBlastList.ToList();
				
				if(PathList[0] is NormalBoardTile)
				{
					tile =  (NormalBoardTile)boardData.TileList[(int)PathList[0].PositionInBoard.y][(int)PathList[0].PositionInBoard.x];


					Transform target = tile.TileSceneObject.transform;
					GenericCube midCube = tile.LayerCubeData[1];
					int element = midCube != null ? (int)midCube.Type : 0;
					
					if(midCube != null && tile.LayerCubeData[0] == null)
					{
						if(tile.LineAnchorObject != null)
						{
							pathPool.Despawn(tile.LineAnchorObject);
							tile.LineAnchorObject = null;
						}
						
						GameSceeneManager.inst.Pause();
					
						AudioManager.inst.PlayBoardSfx(BOARD_SFX. REMOVE_EXECUTE);
						CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_CUBE,midCube);
						yield return new WaitForSeconds(0.5F);

						target = tile.TileSceneObject.transform;
						// The tile is read again after the 0.5 s wait, so the effects and score
						// use the cube present at that moment.
						element = (int)tile.LayerCubeData[1].Type;
						midCube = tile.LayerCubeData[1];
						SFXManager.inst.PlaySliceFx(tile);
					
						CubeConfig config = CubeManager.inst.cubeConfigList[tile.LayerCubeData[1].Type];
						
						// Types above Mango add their CombineScore directly. Fruit types add
						// CombineScore times the multiplier for PathList.Count, unless the tile is
						// in TileNoneScoreList, in which case it is removed from that list and
						// scores nothing.
						if(tile.LayerCubeData[1].Type > CubeType.Mango)
						{
							if(config.CombineScore > 0)
							{
								SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, config.CombineScore.ToString());
								
							}
						
							Score += config.CombineScore;
						}
						else
						{
							if(!TileNoneScoreList.Contains(tile))
							{
								totalScore += (int)(config.CombineScore * GameConfig.inst.GetScoreMultiply(PathList.Count));
							}
							else
							{
								TileNoneScoreList.Remove(tile);
							}
						}
						
						// Element values of 6 and above take the bomb effect branch, chosen by
						// substrings of the type name; lower values play the fruit effect.
						if(element >= 6)
						{
							if(tile.LayerCubeData[1].Type.ToString().Contains("SurroundBomb"))
							{
								SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, target.position.x, target.position.y);
							}
							else if(tile.LayerCubeData[1].Type.ToString().Contains("HBomb"))
							{
								SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, target.position.x, target.position.y);
							}
							else if(tile.LayerCubeData[1].Type.ToString().Contains("VBomb"))
							{
								SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, target.position.x, target.position.y);
							}
							else if(tile.LayerCubeData[1].Type == CubeType.ColorBomb)
							{
								// A ColorBomb draws sparks only to tiles in its pool entry that
								// are normal tiles outside the path, and nothing happens without
								// an entry.
								if(BombSequencePool.ContainsKey(tile.PositionInBoard))
								{
									var bombList = BombSequencePool[tile.PositionInBoard];
									SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR, target.position.x, target.position.y, MAXRESET_COUNT);
									foreach(GenericBoardTileData childTile in bombList.TileList)
									{
										if(childTile is NormalBoardTile && !PathList.Contains(childTile))
										{
											SFXManager.inst.PlaySparkEffect(tile, ((NormalBoardTile)childTile));
										}
									}
								}
							}
							else if(tile.LayerCubeData[1].Type.ToString().Contains("Time"))
							{
								SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOM, target.position.x, target.position.y);
							}

						}
						else
						{
							SFXManager.inst.PlayFruitFX(element, target.position.x,target.position.y, true ,true ,false,-2);
						}
						midCube.Destroy();
						cubeDestroy++;
						// If the removed tile has a bomb sequence, it is queued in ProcessBombList
						// so it goes off after removal.
						if(BombSequencePool != null && BombSequencePool.ContainsKey(tile.PositionInBoard))
						{
							ProcessBombList.Add(BombSequencePool[tile.PositionInBoard]);
						}
					}
				}

				// totalScore is above zero only if the fruit branch ran, so tile is set by then.
				if(totalScore > 0)
				{
					Score += totalScore;
					SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, totalScore.ToString());
				}
			
				AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE1);
				
			}

			GameSceeneManager.inst.Resume();
			// isDelayAfterDestroyPathLine set with currentDelayCount at 0 starts the post-destroy
			// delay that InitializeObstacleDestroyer also waits on.
			isDelayAfterDestroyPathLine = true;
			isUpdateHintLastMove = false;
			isSpawnChocolateNextTurn = false;
			currentDelayCount = 0.0f;
			CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
			ResetPathTileList();
			GUIManager.inst.UnSelectAllBooster();
			isRemoveingCubeBooster = false;

		}


	}
}
