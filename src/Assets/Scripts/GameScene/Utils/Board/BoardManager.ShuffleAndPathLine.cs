/*
 * Partial BoardManager logic for shuffling the board and for the player's drawn path.
 * ShuffleCubesInBoard is a coroutine that reshuffles the mid-layer cubes in the board data and
 * asks FindBoardHint for a hint. If none comes back, it builds a new layout that tries to place
 * three matching cubes, or bombs, near a spot FindHintHelper picks. It then despawns and respawns
 * the cubes one frame at a time and messages the game-play scene. GenerateConnectionLine,
 * TrimTilePathAt and CheckAddTileDataToTilePath share PathList and pathPool: line and anchor
 * objects are spawned from the "LinePath" pool, stored on each path tile, and despawned when the
 * path is trimmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using UnityEngine;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Destroys the four named pools through PoolManager.Pools, by the same names used when
		/// spawning cubes, tiles, path lines and consequence objects.
		/// </summary>
		public void DestroyPool()
		{
			PoolManager.Pools.Destroy("CubePool");
			PoolManager.Pools.Destroy("TilePool");
			PoolManager.Pools.Destroy("LinePath");
			PoolManager.Pools.Destroy("ConsequencePool");
		}

		/// <summary>
		/// Coroutine, so callers must run it with StartCoroutine; it does nothing when boardData is
		/// null.
		/// </summary>
		public IEnumerator ShuffleCubesInBoard()
		{
			if (boardData != null)
			{
				// Maps board position to the type that will be spawned there. Tiles with a layer-0
				// cube are put here first with their own type, so they keep their contents.
				Dictionary<Vector2, CubeType> reShuffleList = new Dictionary<Vector2, CubeType>();
				List<CubeType> listOfCubeCanPlace = new List<CubeType>();
				List<CubeType> tempCubes = new List<CubeType>();
				Dictionary<CubeType, int> groupOfCubes = new Dictionary<CubeType, int>();
				List<CubeType> bombList = new List<CubeType>();
				// Positions of uncovered tiles whose cube can be shuffled; entries are removed as
				// they get a fixed type, and the rest are filled randomly at the end.
				List<Vector2> tempPos = new List<Vector2>();
				int maxY = boardData.TileList.Count;
				// Seeds UnityEngine.Random from the wall-clock second, so only 60 seeds are
				// possible; it drives the group picks below, while System.Random drives the rest.
				UnityEngine.Random.seed = DateTime.Now.Second;
				for (int x = 0; x < boardData.TileList[0].Count; x++)
				{
					for (int y = maxY - 1; y >= 0; y--)
					{
						if (boardData.TileList[y][x] is NormalBoardTile)
						{
							NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
							GenericCube midLayerCube = tile.LayerCubeData[1];
							// Skips empty tiles and any type above MangoSurroundBomb in the enum
							// order; those never move.
							if (midLayerCube == null || midLayerCube.Type > CubeType.MangoSurroundBomb)
							{
								continue;
							}
							// Time bombs (AppleTimeBomb to MangoTimeBomb) are left where they are,
							// which keeps their countdown on the same tile.
							if (midLayerCube.Type < CubeType.AppleTimeBomb || midLayerCube.Type > CubeType.MangoTimeBomb)
							{
								if (tile.LayerCubeData[0] == null)
								{
									tempPos.Add(new Vector2(x, y));
									tempCubes.Add(midLayerCube.Type);
								}
								else
								{
									reShuffleList.Add(new Vector2(x, y), midLayerCube.Type);
								}
							}
						}
					}
				}
				System.Random rand = new System.Random();
				// Draws without replacement from the collected types, so the multiset of types is
				// kept and tempCubes ends empty. This writes into the board data only; scene
				// objects are replaced later.
				foreach (Vector2 pos in tempPos)
				{
					int randNumber = rand.Next(tempCubes.Count);
					boardData.TileList[(int)pos.y][(int)pos.x].LayerCubeData[1].Type = tempCubes[randNumber];
					tempCubes.RemoveAt(randNumber);
				}
				FindBoardHint();
				// No hint after a plain shuffle: rebuild the layout from the same cubes, splitting
				// them into bombs and normal types and counting each normal type.
				if (hintList.Count == 0)
				{
					foreach (Vector2 pos in tempPos)
					{
						NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
						GenericCube midLayerCube = tile.LayerCubeData[1];
						// Because time bombs were excluded above, anything landing in bombList is
						// in this range but above MangoTimeBomb.
						if (midLayerCube.Type >= CubeType.AppleTimeBomb && midLayerCube.Type <= CubeType.MangoSurroundBomb)
						{
							bombList.Add(midLayerCube.Type);
						}
						else if (midLayerCube.Type < CubeType.AppleTimeBomb || midLayerCube.Type > CubeType.MangoTimeBomb)
						{
							tempCubes.Add(midLayerCube.Type);
							if (groupOfCubes.ContainsKey(midLayerCube.Type))
							{
								groupOfCubes[midLayerCube.Type]++;
							}
							else
							{
								groupOfCubes.Add(midLayerCube.Type, 1);
							}
						}
						// Every collected tile is set to Apple in the data before the group scan
						// below; the real types are written back later from reShuffleList.
						midLayerCube.Type = CubeType.Apple;
					}
					// A type is placeable when at least 3 cubes can form it. Example: 2 Apple
					// cubes plus one bomb whose ChangeBombTypeToNormal gives Apple reach 3, so
					// Apple is added.
					foreach (KeyValuePair<CubeType, int> pair in groupOfCubes)
					{
						if (pair.Value >= 3)
						{
							listOfCubeCanPlace.Add(pair.Key);
						}
						else
						{
							int numCube = pair.Value;
							foreach (CubeType type in bombList)
							{
								CubeType normalType = CubeManager.ChangeBombTypeToNormal(type);
								if (normalType == pair.Key)
								{
									numCube++;
									if (numCube >= 3)
									{
										listOfCubeCanPlace.Add(pair.Key);
										break;
									}
								}
							}
						}
					}
					// Building a forced match needs either a placeable type or at least two bombs;
					// otherwise only the random fill in the last branch runs.
					if (listOfCubeCanPlace.Count > 0 || bombList.Count >= 2)
					{
						maxY = boardData.TileList.Count;
						List<List<NormalBoardTile>> tmpHintList = new List<List<NormalBoardTile>>();
						List<List<NormalBoardTile>> twoHintList = new List<List<NormalBoardTile>>();
						for (int x = 0; x < boardData.TileList[0].Count; x++)
						{
							for (int y = maxY - 1; y >= 0; y--)
							{
								if (boardData.TileList[y][x] is NormalBoardTile)
								{
									NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
									if (tile.LayerCubeData[1] == null)
									{
										continue;
									}
									List<NormalBoardTile> hintResult = FindHintHelper(tile);
									if (hintResult == null)
									{
										continue;
									}
									// Groups of 3 or more become candidates for a triple. Groups
									// of exactly 2 are kept only when neither tile has a layer-0
									// cube, because those two tiles will receive bombs.
									if (hintResult.Count >= 3)
									{
										tmpHintList.Add(hintResult);
									}
									else if (hintResult.Count == 2)
									{
										bool canAdd = true;
										foreach (NormalBoardTile hintTile in hintResult)
										{
											if (hintTile.LayerCubeData[0] != null)
											{
												canAdd = false;
											}
										}
										if (canAdd)
										{
											twoHintList.Add(hintResult);
										}
									}
								}
							}
						}
						if (tmpHintList.Count > 0)
						{
							int rnd = UnityEngine.Random.Range(0, tmpHintList.Count);
							Vector2 lastReplace = default(Vector2);
							List<Vector2> replaceList = new List<Vector2>();
							List<NormalBoardTile> hintResult = tmpHintList[rnd];
							int attempts = 0;
							// Tries up to hintResult.Count random start tiles to collect three
							// positions: the start tile, then its eight neighbours found in
							// tempPos, then neighbours of the last neighbour added.
							while (replaceList.Count < 3 && attempts++ < hintResult.Count)
							{
								int rndPos = UnityEngine.Random.Range(0, hintResult.Count);
								replaceList = new List<Vector2>();
								replaceList.Add(new Vector2((int)hintResult[rndPos].PositionInBoard.x, (int)hintResult[rndPos].PositionInBoard.y));
								for (int i = -1; i <= 1; i++)
								{
									if (replaceList.Count == 3)
									{
										break;
									}
									for (int j = -1; j <= 1; j++)
									{
										if (i == 0 && j == 0)
										{
											continue;
										}
										Vector2 checkPos = new Vector2((int)hintResult[rndPos].PositionInBoard.x + i, (int)hintResult[rndPos].PositionInBoard.y + j);
										if (tempPos.Contains(checkPos))
										{
											replaceList.Add(checkPos);
											lastReplace = checkPos;
											if (replaceList.Count == 3)
											{
												break;
											}
										}
									}
								}
								if (replaceList.Count >= 3)
								{
									// With three positions found, continue goes back to the while
									// check, which now fails and ends the search.
									continue;
								}
								for (int i = -1; i <= 1; i++)
								{
									if (replaceList.Count == 3)
									{
										break;
									}
									for (int j = -1; j <= 1; j++)
									{
										if (i != 0 || j != 0)
										{
											Vector2 checkPos = new Vector2(lastReplace.x + (float)i, lastReplace.y + (float)j);
											if (tempPos.Contains(checkPos) && !replaceList.Contains(checkPos))
											{
												replaceList.Add(checkPos);
												if (replaceList.Count == 3)
												{
													break;
												}
											}
										}
									}
								}
							}
							if (replaceList.Count >= 3)
							{
								// Places the chosen type on each uncovered picked tile, using a
								// normal cube while tempCubes still has one, else a bomb of the
								// same normal type. Each placed tile leaves tempPos so the final
								// fill skips it.
								if (listOfCubeCanPlace.Count > 0)
								{
									CubeType randCubeType = listOfCubeCanPlace[rand.Next(listOfCubeCanPlace.Count)];
									foreach (Vector2 pos in replaceList)
									{
										NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
										if (tile.LayerCubeData[0] == null)
										{
											if (tempCubes.Contains(randCubeType))
											{
												reShuffleList[pos] = randCubeType;
												tempCubes.Remove(randCubeType);
												tempPos.Remove(pos);
											}
											else
											{
												bool doRemove = false;
												foreach (CubeType type in bombList)
												{
													CubeType normalType = CubeManager.ChangeBombTypeToNormal(type);
													if (normalType == randCubeType)
													{
														reShuffleList[pos] = type;
														tempPos.Remove(pos);
														doRemove = true;
														break;
													}
												}
												if (doRemove)
												{
													// Remove drops the first bomb equal to the placed
													// type, one bomb for each tile filled this way.
													bombList.Remove(reShuffleList[pos]);
												}
											}
										}
									}
									// canDraw stays true only if all three picked positions hold
									// the same type as the first.
									bool canDraw = true;
									CubeType replaceType = reShuffleList[replaceList[0]];
									foreach (Vector2 pos in replaceList)
									{
										if (replaceType == reShuffleList[pos])
										{
											continue;
										}
										canDraw = false;
									}
									// Mixed types with at least two bombs left: normal entries are
									// swapped for random bombs while more than one remains, and
									// the displaced normal types go back to tempCubes.
									if (!canDraw && bombList.Count >= 2)
									{
										foreach (Vector2 pos in replaceList)
										{
											NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
											if ((reShuffleList[pos] < CubeType.AppleTimeBomb || reShuffleList[pos] > CubeType.MangoSurroundBomb) && tile.LayerCubeData[0] == null && bombList.Count > 1)
											{
												tempCubes.Add(reShuffleList[pos]);
												int randNum = rand.Next(bombList.Count);
												reShuffleList[pos] = bombList[randNum];
												bombList.RemoveAt(randNum);
											}
										}
									}
								}
								else if (bombList.Count >= 2)
								{
									// With no placeable type, the first remaining bomb goes on at
									// most two uncovered picked tiles, using i to stop after the
									// second.
									int i = 0;
									foreach (Vector2 pos2 in replaceList)
									{
										NormalBoardTile tile2 = (NormalBoardTile)boardData.TileList[(int)pos2.y][(int)pos2.x];
										if (tile2.LayerCubeData[0] == null)
										{
											reShuffleList[pos2] = bombList[0];
											tempPos.Remove(pos2);
											bombList.Remove(reShuffleList[pos2]);
											i++;
										}
										if (i == 2)
										{
											break;
										}
									}
								}
							}
							// Any bombs not yet placed go to random leftover positions.
							foreach (CubeType type2 in bombList)
							{
								int randPos = rand.Next(tempPos.Count);
								Vector2 randomKey = tempPos[randPos];
								reShuffleList[randomKey] = type2;
								tempPos.RemoveAt(randPos);
							}
						}
						else if (twoHintList.Count > 0 && bombList.Count >= 2)
						{
							int rnd = UnityEngine.Random.Range(0, twoHintList.Count);
							List<NormalBoardTile> hintResult = twoHintList[rnd];
							// Only when there are enough free positions: the first two bombs go on
							// the two tiles of the chosen pair, and the rest are scattered at
							// random.
							if (bombList.Count <= tempPos.Count)
							{
								int i = 0;
								foreach (CubeType type3 in bombList)
								{
									if (i < 2)
									{
										reShuffleList[hintResult[i].PositionInBoard] = type3;
										tempPos.Remove(hintResult[i].PositionInBoard);
										i++;
										continue;
									}
									int randPos = rand.Next(tempPos.Count);
									Vector2 randomKey = tempPos[randPos];
									reShuffleList[randomKey] = type3;
									tempPos.RemoveAt(randPos);
								}
							}
						}
						else
						{
							foreach (CubeType type4 in bombList)
							{
								int randPos = rand.Next(tempPos.Count);
								Vector2 randomKey = tempPos[randPos];
								reShuffleList[randomKey] = type4;
								tempPos.RemoveAt(randPos);
							}
						}
						Debug.Log("reShuffleList " + reShuffleList.Count + " tempCubes " + tempCubes.Count);
						// Fills every position still in tempPos by drawing from tempCubes without
						// replacement.
						foreach (Vector2 pos3 in tempPos)
						{
							int randNumber2 = rand.Next(tempCubes.Count);
							reShuffleList[pos3] = tempCubes[randNumber2];
							tempCubes.RemoveAt(randNumber2);
						}
					}
					else
					{
						foreach (CubeType type5 in bombList)
						{
							int randPos = rand.Next(tempPos.Count);
							Vector2 randomKey = tempPos[randPos];
							reShuffleList[randomKey] = type5;
							tempPos.RemoveAt(randPos);
						}
						foreach (Vector2 pos4 in tempPos)
						{
							int randNumber2 = rand.Next(tempCubes.Count);
							reShuffleList[pos4] = tempCubes[randNumber2];
							tempCubes.RemoveAt(randNumber2);
						}
					}
				}
				else
				{
					// A hint exists, so the shuffled data is kept; each shuffleable tile's current
					// type is copied into reShuffleList, overwriting covered entries with the same
					// value.
					for (int x = 0; x < boardData.TileList[0].Count; x++)
					{
						for (int y = maxY - 1; y >= 0; y--)
						{
							if (boardData.TileList[y][x] is NormalBoardTile)
							{
								NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
								GenericCube midLayerCube = tile.LayerCubeData[1];
								if (midLayerCube != null && midLayerCube.Type <= CubeType.MangoSurroundBomb && (midLayerCube.Type < CubeType.AppleTimeBomb || midLayerCube.Type > CubeType.MangoTimeBomb))
								{
									reShuffleList[new Vector2(x, y)] = midLayerCube.Type;
								}
							}
						}
					}
				}
				// First pass despawns the uncovered cubes, one per frame; covered tiles keep their
				// cube object. delayTime adds up the frame times.
				float delayTime = 0f;
				for (int x = 0; x < boardData.TileList[0].Count; x++)
				{
					for (int y = maxY - 1; y >= 0; y--)
					{
						if (reShuffleList.ContainsKey(new Vector2(x, y)))
						{
							NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
							GenericCube midLayerCube = tile.LayerCubeData[1];
							if (tile.LayerCubeData[0] == null)
							{
								CubeManager.inst.DeSpawnCube(midLayerCube);
							}
							delayTime += Time.deltaTime;
							yield return 0;
						}
					}
				}
				// Second pass walks the same order: uncovered tiles get a new cube, and covered
				// tiles only have their type changed.
				for (int x = 0; x < boardData.TileList[0].Count; x++)
				{
					for (int y = maxY - 1; y >= 0; y--)
					{
						if (!reShuffleList.ContainsKey(new Vector2(x, y)))
						{
							continue;
						}
						NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
						if (tile.LayerCubeData[0] == null)
						{
							CubeManager.inst.SpawnCubeInTile(reShuffleList[new Vector2(x, y)], tile);
						}
						else
						{
							tile.LayerCubeData[1].Type = reShuffleList[new Vector2(x, y)];
						}
						// Time bombs whose countdown is not -1 and is 3 or less get the shake
						// animation.
						if (tile.LayerCubeData[1].Type >= CubeType.AppleTimeBomb && tile.LayerCubeData[1].Type <= CubeType.MangoTimeBomb && CubeManager.inst.GetTimeBombCountDown(tile.LayerCubeData[1]) != -1 && CubeManager.inst.GetTimeBombCountDown(tile.LayerCubeData[1]) <= 3)
						{
							CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, tile.LayerCubeData[1]);
						}
						delayTime += Time.deltaTime;
						yield return 0;
					}
				}
				// Pads the shuffle to at least 2 seconds in 0.1 s steps. Example: if the two
				// passes took 0.55 s, the loop waits 15 times before delayTime reaches 2.05.
				while (delayTime < 2f)
				{
					delayTime += 0.1f;
					yield return new WaitForSeconds(0.1f);
				}
				isUpdateHintLastMove = false;
				isSpawnChocolateNextTurn = false;
				// Notifies the game-play scene state through SceneManager that the shuffle has
				// finished.
				MessageData msg = new MessageData();
				msg.To = (int)SceneStateManager.SceneStateType.GamePlayScene;
				msg.From = 4;
				msg.EventType = 1;
				SceneManager.inst.PushMessageData(msg);
			}
		}

		/// <summary>
		/// Creates the visuals for the current PathList: a connector from each tile to the next
		/// one, and an anchor on each tile, reusing objects already stored on the tiles.
		/// </summary>
		private void GenerateConnectionLine()
		{
			Transform lineGroup = UnityEngine.GameObject.Find("05_LinePath").transform;
			// The pool is looked up once and reparented under the "05_LinePath" object, whose
			// scale follows shareScale.
			if (pathPool == null)
			{
				pathPool = PoolManager.Pools["LinePath"];
				pathPool.transform.parent = lineGroup;
				pathPool.transform.localScale = Vector3.one;
			}
			lineGroup.localScale = new Vector3(shareScale, shareScale, 1f);
			for (int i = 0; i < PathList.Count; i++)
			{
				if (!(PathList[i] is NormalBoardTile))
				{
					continue;
				}
				// The last tile has no next tile, so it gets no connector; tiles that already have
				// one are skipped, so a repeat call only adds the new segment.
				if (((NormalBoardTile)PathList[i]).LineConnectObject == null && i < PathList.Count - 1)
				{
					float x = PathList[i].TileSceneObject.position.x;
					float y = PathList[i].TileSceneObject.position.y;
					float z = 6f;
					Vector3 position = new Vector3(x, y, z);
					// The z of 6 passed to Spawn is replaced by linePathZPos two lines down.
					Transform lineConnect = pathPool.Spawn(LinePrefab, position, Quaternion.identity);
					lineConnect.parent = lineGroup;
					lineConnect.position = new Vector3(lineConnect.position.x, lineConnect.position.y, linePathZPos);
					tk2dAnimatedSprite sprite = lineConnect.GetComponent<tk2dAnimatedSprite>();
					if (sprite != null)
					{
						// The line animation is named after the path's cube type when it is Mango
						// or lower in the enum; -1 plays "Rainbow", and any other value keeps the
						// current animation.
						if (CheckCubeTypeInPathList() != -1 && CheckCubeTypeInPathList() <= (int)CubeType.Mango)
						{
							sprite.Play(((CubeType)CheckCubeTypeInPathList()).ToString());
						}
						else if (CheckCubeTypeInPathList() == -1)
						{
							sprite.Play("Rainbow");
						}
					}
					float rotationAngle = 0f;
					lineConnect.localScale = Vector3.one;
					// The angle points toward the next tile in board coordinates. For example, a
					// next tile at (x+1, y-1) gives 45°, and one at (x, y+1) gives 270°.
					if (PathList[i].PositionInBoard.x < PathList[i + 1].PositionInBoard.x)
					{
						if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 45f;
						}
						else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 315f;
						}
						else
						{
							rotationAngle = 0f;
						}
					}
					else if (PathList[i].PositionInBoard.x > PathList[i + 1].PositionInBoard.x)
					{
						if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 135f;
						}
						else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 225f;
						}
						else
						{
							rotationAngle = 180f;
						}
					}
					else if (PathList[i].PositionInBoard.x == PathList[i + 1].PositionInBoard.x)
					{
						if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 90f;
						}
						else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
						{
							rotationAngle = 270f;
						}
					}
					lineConnect.Rotate(new Vector3(0f, 0f, rotationAngle));
					// Diagonal neighbours are √2 times as far apart as orthogonal ones, so
					// diagonal connectors are stretched by about 1.414 along x.
					if (rotationAngle == 45f || rotationAngle == 135f || rotationAngle == 225f || rotationAngle == 315f)
					{
						lineConnect.localScale = new Vector3(1.414f * lineConnect.localScale.x, 1f * lineConnect.localScale.y, 1f * lineConnect.localScale.z);
					}
					((NormalBoardTile)PathList[i]).LineConnectObject = lineConnect;
				}
				// Only tiles without an anchor go on, so the sound plays once for each tile newly
				// added to the path.
				if (!(((NormalBoardTile)PathList[i]).LineAnchorObject == null) || PathList.Count <= 0)
				{
					continue;
				}
				AudioManager.inst.PlayBoardSfx(BOARD_SFX.POP_ADD);
				if (PathList.Count == 1)
				{
					AudioManager.inst.PlayBoardSfx(BOARD_SFX.DRAWSTART);
				}
				if (PathList.Count > 1)
				{
					// The sound rises with path length: a 3-tile path plays value 10, and paths
					// longer than NoOfCubeComboColorBomb play 15.
					int startPop = 8;
					int num = startPop + PathList.Count - 1;
					if (PathList.Count > NoOfCubeComboColorBomb)
					{
						num = 15;
					}
					AudioManager.inst.PlayBoardSfx((BOARD_SFX)num);
				}
				float x2 = PathList[i].TileSceneObject.position.x;
				float y2 = PathList[i].TileSceneObject.position.y;
				float z2 = -12f;
				Vector3 position2 = new Vector3(x2, y2, z2);
				Transform lineAnchor = pathPool.Spawn(LineAnchorPrefab, position2, Quaternion.identity);
				lineAnchor.localScale = Vector3.one;
				lineAnchor.position = new Vector3(lineAnchor.position.x, lineAnchor.position.y, linePathZPos);
				lineAnchor.parent = lineGroup;
				((NormalBoardTile)PathList[i]).LineAnchorObject = lineAnchor;
			}
		}

		/// <summary>
		/// Cuts the path back so the given tile becomes its last entry; when the tile is not in the
		/// path, nothing is despawned or removed.
		/// </summary>
		private void TrimTilePathAt(GenericBoardTileData tile)
		{
			if (PathList != null)
			{
				int tileIndex = -1;
				for (int i = 0; i < PathList.Count; i++)
				{
					// Anchors are despawned only after the match, so the kept tile keeps its
					// anchor. Connectors from the match onward are despawned, since the kept last
					// tile's connector pointed to a removed tile.
					if (tileIndex != -1 && PathList[i].LineAnchorObject != null)
					{
						pathPool.Despawn(PathList[i].LineAnchorObject);
						((NormalBoardTile)PathList[i]).LineAnchorObject = null;
					}
					if (PathList[i].PositionInBoard == tile.PositionInBoard)
					{
						tileIndex = i;
						lastPathtilePosition = PathList[i].PositionInBoard;
					}
					if (tileIndex == -1)
					{
						continue;
					}
					if (PathList[i].LineConnectObject != null)
					{
						pathPool.Despawn(PathList[i].LineConnectObject);
						((NormalBoardTile)PathList[i]).LineConnectObject = null;
					}
				}
				if (tileIndex != -1)
				{
					// Example: in a 5-tile path trimmed at index 1, RemoveRange(2, 3) leaves 2
					// tiles.
					int numTorRemove = PathList.Count - 1 - tileIndex;
					PathList.RemoveRange(tileIndex + 1, numTorRemove);
					// All state worked out from the old path is cleared and the current cube type
					// reset to -1, so ProcessDraw works it out again for the shorter path.
					TileDrawRadiantList.Clear();
					TilePathBombNoneSequenceList.Clear();
					TilePathBombSequenceList.Clear();
					ResetChangingCube();
					TempStartTileBlast = null;
					AllBlastListForCheck.Clear();
					TempBombSequencePool = null;
					_currentCubeType = -1;
					ProcessDraw();
				}
			}
		}

		/// <summary>
		/// Decides whether a tile may be appended to PathList; each early return gives false, apart
		/// from the bomb-to-bomb and ColorBomb cases that can return true.
		/// </summary>
		private bool CheckAddTileDataToTilePath(GenericBoardTileData tile)
		{
			bool ret = true;
			if (PathList != null)
			{
				foreach (GenericBoardTileData pathTile in PathList)
				{
					if (pathTile.PositionInBoard == tile.PositionInBoard)
					{
						ret = false;
						// isAddNewTile makes the warning log once; it is cleared on every
						// rejection here.
						if (isAddNewTile)
						{
							Debug.LogWarning("Cannot Add PathList X:" + tile.PositionInBoard.x + " Y:" + tile.PositionInBoard.y);
						}
						isAddNewTile = false;
						return ret;
					}
				}
				GenericCube midLayerCube = ((NormalBoardTile)tile).LayerCubeData[1];
				if (midLayerCube == null)
				{
					ret = false;
					return ret;
				}
				// A path cannot start on a tile with a layer-0 cube, though such tiles can be
				// added later.
				if (PathList.Count == 0 && ((NormalBoardTile)tile).LayerCubeData[0] != null)
				{
					return ret = false;
				}
				if (midLayerCube.Type > CubeType.MangoSurroundBomb)
				{
					return ret = false;
				}
				if (PathList.Count > 0 && PathList[0] is NormalBoardTile && ((NormalBoardTile)tile).LayerCubeData[1] != null)
				{
					if (((NormalBoardTile)tile).LayerCubeData[1].SceneObject != null)
					{
						Transition tran = ((Component)((NormalBoardTile)tile).LayerCubeData[1].SceneObject).gameObject.GetComponent<Transition>();
						// A cube still being animated into place cannot be added.
						if (AnimationDriver.IsMoving(tran))
						{
							ret = false;
							return ret;
						}
					}
					NormalBoardTile tile2 = (NormalBoardTile)PathList[0];
					NormalBoardTile tileTmp = (NormalBoardTile)tile;
					NormalBoardTile lastPathTileTmp = (NormalBoardTile)PathList[PathList.Count - 1];
					CubeType startCubeType = tile2.LayerCubeData[1].Type;
					CubeType tmpSCubeType = tile2.LayerCubeData[1].Type;
					CubeType tmpTCubeType = tileTmp.LayerCubeData[1].Type;
					// Squared distance from the last path tile must be at most 2, which allows
					// only the eight neighbours: (1,1) gives 2, but (2,0) gives 4 and is rejected.
					float disCrossTile = Mathf.Pow(lastPathTileTmp.PositionInBoard.x - tileTmp.PositionInBoard.x, 2f) + Mathf.Pow(lastPathTileTmp.PositionInBoard.y - tileTmp.PositionInBoard.y, 2f);
					if (disCrossTile > 2f)
					{
						ret = false;
						return ret;
					}
					// These bomb rules apply only past level 3 of unlocked progress or on the
					// level with id 3.
					if (Main.inst.userInfo.GetLastUnlockedLevel(true) > 3 || GameSceeneManager.inst.CurrentLevelData.id == 3)
					{
						if (tmpSCubeType >= CubeType.AppleHBomb && tmpSCubeType <= CubeType.ColorBomb)
						{
							// A path starting on a bomb in the AppleHBomb to ColorBomb range may
							// take a second bomb of that range as its next tile.
							if (PathList.Count == 1)
							{
								if (tmpTCubeType >= CubeType.AppleHBomb && tmpTCubeType <= CubeType.ColorBomb)
								{
									return ret;
								}
							}
							else if (PathList.Count > 1 && ((NormalBoardTile)PathList[1]).LayerCubeData[1].Type >= CubeType.Apple && ((NormalBoardTile)PathList[1]).LayerCubeData[1].Type <= CubeType.MangoSurroundBomb)
							{
								// Once a bomb start has a second tile, two ColorBombs may not lead
								// the path, and other bomb starts must share the second tile's
								// normal type, unless that tile is a ColorBomb.
								if (tmpSCubeType == CubeType.ColorBomb)
								{
									if (((NormalBoardTile)PathList[1]).LayerCubeData[1].Type == CubeType.ColorBomb)
									{
										ret = false;
										return ret;
									}
								}
								else if (((NormalBoardTile)PathList[1]).LayerCubeData[1].Type != CubeType.ColorBomb)
								{
									if (CubeManager.ChangeBombTypeToNormal(tmpSCubeType) != CubeManager.ChangeBombTypeToNormal(((NormalBoardTile)PathList[1]).LayerCubeData[1].Type))
									{
										ret = false;
										return ret;
									}
								}
								else if (tmpTCubeType == CubeType.ColorBomb)
								{
									ret = false;
									return ret;
								}
							}
						}
					}
					// Surround and time bombs in this range are matched by their normal fruit
					// type.
					if (startCubeType >= CubeType.AppleTimeBomb && startCubeType <= CubeType.MangoSurroundBomb)
					{
						startCubeType = CubeManager.ChangeBombTypeToNormal(startCubeType);
					}
					// A path starting on a ColorBomb takes its type from the first added tile, and
					// later from the last path tile once CheckCubeTypeInPathList returns a type.
					if (startCubeType == CubeType.ColorBomb)
					{
						if (PathList.Count == 1)
						{
							startCubeType = midLayerCube.Type;
						}
						else
						{
							int cubeType = CheckCubeTypeInPathList();
							if (cubeType != -1)
							{
								startCubeType = PathList[PathList.Count - 1].LayerCubeData[1].Type;
								if (startCubeType >= CubeType.AppleTimeBomb && startCubeType <= CubeType.MangoSurroundBomb)
								{
									startCubeType = CubeManager.ChangeBombTypeToNormal(startCubeType);
								}
							}
						}
					}
					// A ColorBomb target matches any type and needs only to be adjacent to the
					// last path tile.
					if (((NormalBoardTile)tile).LayerCubeData[1].Type == CubeType.ColorBomb)
					{
						NormalBoardTile lastPathTile = (NormalBoardTile)PathList[PathList.Count - 1];
						float dis = Mathf.Pow(lastPathTile.PositionInBoard.x - tileTmp.PositionInBoard.x, 2f) + Mathf.Pow(lastPathTile.PositionInBoard.y - tileTmp.PositionInBoard.y, 2f);
						Debug.LogWarning("Distance : " + dis);
						if (dis > 2f)
						{
							ret = false;
						}
						return ret;
					}
					// Any other target must have the path's type, or be a bomb that
					// CheckBombSameType matches to it.
					if (tileTmp.LayerCubeData[1].Type != startCubeType && !CubeManager.CheckBombSameType(tileTmp.LayerCubeData[1].Type, startCubeType))
					{
						ret = false;
						if (isAddNewTile)
						{
							Debug.LogWarning("Cannot Add PathList X:" + tile.PositionInBoard.x + " Y:" + tile.PositionInBoard.y);
						}
						isAddNewTile = false;
						return ret;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Per-step board update: scans columns, checks drop animations, then runs the bomb
		/// sequence only when it is not delayed and ProcessBombList has entries.
		/// </summary>
		private void UpdateMoveMent()
		{
			ScanBoardColumn();
			CheckCubeAnimDrop();
			if (!isDelayForBombSequence && ProcessBombList.Count != 0)
			{
				ProcessBombSequence();
			}
		}
	}
}
