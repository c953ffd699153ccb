/*
 * Finds groups of matching cubes for hints, spreads chocolate onto neighbouring cubes, builds the
 * board's tile, portal, teleport and mine factory scene objects, spawns pooled cubes and lets
 * cubes settle into empty tiles. All of it reads and writes boardData.TileList indexed as
 * [row][column], where a NormalBoardTile keeps a covering layer in LayerCubeData[0] and the cube
 * itself in LayerCubeData[1]. ScanBoardForCrossTile drives the settling: for each tile it first
 * tries a move given by FindCrossTile, then refills any empty tile from above through
 * FindUpperTile, writing board data at once and starting tweens through AnimationDriver. Cubes
 * leave the scene through CubeManager.DeSpawnCube, directly or after a delay.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;
using System.Collections;
using GameScene.Data.Board.Interface;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Grows from firstNode the group of tiles a hint would show, or returns null when no
		/// usable group exists. A first pass checks the eight neighbours of firstNode and decides
		/// which bombs or same-type cubes may join. A breadth-first pass then spreads from those
		/// tiles. Finally some groups that rest on covered tiles are rejected.
		/// </summary>
		private List<NormalBoardTile> FindHintHelper(NormalBoardTile firstNode)
		{
			List<NormalBoardTile> outHintCompareList = new List<NormalBoardTile>();
			List<NormalBoardTile> tmpNodeList = new List<NormalBoardTile>();
			List<NormalBoardTile> outHintList = new List<NormalBoardTile>();
			List<NormalBoardTile> hintListExceptYellowIceNode = new List<NormalBoardTile>();
			NormalBoardTile tmpNode;
			CubeType tmpCubeType;
			NormalBoardTile curretNode = firstNode;

			outHintList.Add(firstNode);
			// The code counts a set LayerCubeData[0] as yellow ice.
			CubeType firstType = firstNode.LayerCubeData[1].Type;
			int yellowIceCount = 0;
			int filledCount = 0;
			bool isAllYellowIce = false;

			// A firstNode of type ColorBomb or above, or one whose layer 0 is occupied, never
			// starts a hint.
			if ((firstType >= CubeType.ColorBomb) || (firstNode.LayerCubeData[0] != null))
			{
				return null;
			}

			// k and l run over -1..1 and the centre is skipped, so all eight surrounding tiles,
			// diagonals included, are checked. Positions outside the fixed 9 by 9 range are
			// dropped.
			for (int k = -1; k <= 1; k++)
			{
				for (int l = -1; l <= 1; l++)
				{
					if (k != 0 || l != 0)
					{
						Vector2 boardPos = new Vector2((int)curretNode.PositionInBoard.x + k, (int)curretNode.PositionInBoard.y + l);
						if (boardPos.x >= 0 && boardPos.x < 9 &&
							boardPos.y >= 0 && boardPos.y < 9)
						{
							//check node is normal node
							if (boardData.TileList[(int)boardPos.y][(int)boardPos.x] is NormalBoardTile)
							{
								tmpNode = (NormalBoardTile)boardData.TileList[(int)boardPos.y][(int)boardPos.x];
								if (tmpNode.LayerCubeData[1] != null)
								{
									tmpCubeType = tmpNode.LayerCubeData[1].Type;

									//User Behaviour matching type with bomb
									if (firstType >= CubeType.AppleHBomb && firstType <= CubeType.ColorBomb)
									{
										// While only firstNode is listed, a bomb neighbour of any
										// kind is accepted and becomes outHintList[1], which later
										// neighbours are compared against.
										if (outHintList.Count == 1)
										{
											if (tmpCubeType >= CubeType.AppleHBomb && tmpCubeType <= CubeType.ColorBomb)
											{
												outHintCompareList.Add(tmpNode);
												outHintList.Add(tmpNode);
												continue;
											}
										}
										else if (outHintList.Count > 1)
										{
											// Once a second tile is listed, the search stops with
											// the tiles gathered so far if firstType and the type
											// of outHintList[1] do not map to the same type under
											// ChangeBombTypeToNormal.
											if (CubeManager.ChangeBombTypeToNormal(firstType) != CubeManager.ChangeBombTypeToNormal(outHintList[1].LayerCubeData[1].Type))
											{
												return outHintList;
											}
											if (firstType == CubeType.ColorBomb && outHintList[1].LayerCubeData[1].Type == CubeType.ColorBomb)
											{
												return outHintList;
											}
											else
											{
												//always match colorbomb
												if (tmpCubeType == CubeType.ColorBomb)
												{
													outHintCompareList.Add(tmpNode);
													outHintList.Add(tmpNode);
													continue;
												}
												else if (tmpCubeType >= CubeType.AppleHBomb && tmpCubeType <= CubeType.ColorBomb)
												{
													// A bomb neighbour joins only when CheckBombSameType
													// pairs it with firstType. The continue skips the
													// normal-type test for every bomb, matched or not.
													if (CubeManager.CheckBombSameType(tmpCubeType, firstType))
													{
														outHintCompareList.Add(tmpNode);
														outHintList.Add(tmpNode);
													}
													continue;
												}
											}
										}
									}
									else
									{
										//always match colorbomb
										if (tmpCubeType == CubeType.ColorBomb)
										{
											outHintCompareList.Add(tmpNode);
											outHintList.Add(tmpNode);
											continue;
										}
										else if (tmpCubeType >= CubeType.AppleHBomb && tmpCubeType <= CubeType.ColorBomb)
										{
											if (CubeManager.CheckBombSameType(tmpCubeType, firstType))
											{
												outHintCompareList.Add(tmpNode);
												outHintList.Add(tmpNode);
											}
											continue;
										}
									}

									//Match Normal type
									if (tmpCubeType == firstType)
									{
										// yellowIceCount counts only these same-type neighbours,
										// while outHintCompareList also holds the bombs added
										// above.
										if (tmpNode.LayerCubeData[0] != null)
										{
											yellowIceCount++;
										}
										outHintCompareList.Add(tmpNode);
										outHintList.Add(tmpNode);
									}
								}
							}
						}
					}
				}
			}
			// Example: two same-type neighbours that are both covered give 2 == 2, so the group
			// counts as all ice. With no neighbours at all, 0 == 0 also sets the flag, the loop
			// below never runs, and null is returned.
			if (yellowIceCount == outHintCompareList.Count)
			{
				isAllYellowIce = true;
			}
			// This copy of the first-pass result is restored below when an all-ice group cannot be
			// extended.
			hintListExceptYellowIceNode = new List<NormalBoardTile>(outHintList);

			// outHintCompareList works as a queue. Each dequeued tile adds its unlisted matching
			// neighbours at the back, and the Contains checks on outHintList keep a tile from
			// being queued twice, so the loop ends once no new tile turns up.
			while (outHintCompareList.Count != 0)
			{
				curretNode = outHintCompareList[0];
				outHintCompareList.RemoveAt(0);
				//find next, add
				for (int k = -1; k <= 1; k++)
				{
					for (int l = -1; l <= 1; l++)
					{
						if (k != 0 || l != 0)
						{
							Vector2 boardPos = new Vector2((int)curretNode.PositionInBoard.x + k, (int)curretNode.PositionInBoard.y + l);
							if (boardPos.x >= 0 && boardPos.x < 9 &&
								boardPos.y >= 0 && boardPos.y < 9)
							{
								//check node is normal node
								if (boardData.TileList[(int)boardPos.y][(int)boardPos.x] is NormalBoardTile)
								{
									tmpNode = (NormalBoardTile)boardData.TileList[(int)boardPos.y][(int)boardPos.x];
									if (tmpNode.LayerCubeData[1] != null)
									{
										tmpCubeType = tmpNode.LayerCubeData[1].Type;
										//User Behaviour matching type with bomb
										if (tmpCubeType == CubeType.ColorBomb)
										{
											if (outHintList.Contains(tmpNode) == false)
											{
												outHintCompareList.Add(tmpNode);
												outHintList.Add(tmpNode);
											}
										}
										else if (tmpCubeType >= CubeType.AppleHBomb && tmpCubeType <= CubeType.ColorBomb)
										{
											if (outHintList.Contains(tmpNode) == false && CubeManager.CheckBombSameType(tmpCubeType, firstType))
											{
												outHintCompareList.Add(tmpNode);
												outHintList.Add(tmpNode);
											}
										}
										//Match Normal type
										else if (tmpCubeType == firstType)
										{
											if (outHintList.Contains(tmpNode) == false)
											{
												outHintCompareList.Add(tmpNode);
												outHintList.Add(tmpNode);
												// filledCount counts the same-type neighbours met
												// during the spread, including ones already listed,
												// but never firstNode itself.
												filledCount++;
											}
											else if (tmpNode.PositionInBoard != firstNode.PositionInBoard)
											{
												filledCount++;
											}
										}
									}
								}
							}
						}
					}
				}
				// For an all-ice start, one dequeued tile with at least one same-type neighbour is
				// enough to clear the flag. Otherwise the list goes back to the first-pass copy.
				if (isAllYellowIce)
				{
					if (filledCount >= 1)
					{
						isAllYellowIce = false;
					}
					else
					{
						filledCount = 0;
						outHintList = hintListExceptYellowIceNode;
					}
				}
			}
			// If the flag is still set after the queue drains, no dequeued tile found a same-type
			// neighbour, so no hint is given.
			if (isAllYellowIce)
			{
				return null;
			}
			// A group of exactly three is rejected when two or more of its tiles are covered and
			// no covered tile touches another covered member. A single covered tile, or two
			// adjacent covered tiles, keep the group.
			if (outHintList.Count == 3)
			{
				bool isHaveIceNear = false;
				int yellowIceCount2 = 0;
				foreach (NormalBoardTile node in outHintList)
				{
					if (node.LayerCubeData[0] != null)
					{
						yellowIceCount2 += 1;
						for (int k = -1; k <= 1; k++)
						{
							for (int l = -1; l <= 1; l++)
							{
								if (k != 0 || l != 0)
								{
									Vector2 boardPos = new Vector2((int)node.PositionInBoard.x + k, (int)node.PositionInBoard.y + l);

									if (boardPos.x >= 0 && boardPos.x < 9 &&
										boardPos.y >= 0 && boardPos.y < 9)
									{
										//check node is normal node
										if (boardData.TileList[(int)boardPos.y][(int)boardPos.x] is NormalBoardTile)
										{
											tmpNode = (NormalBoardTile)boardData.TileList[(int)boardPos.y][(int)boardPos.x];
											if (outHintList.Contains(tmpNode) == true && tmpNode.LayerCubeData[0] != null)
											{
												isHaveIceNear = true;
											}
										}
									}
								}
							}
						}
					}
				}

				if (!isHaveIceNear && yellowIceCount2 >= 2)
				{
					return null;
				}
			}
			return outHintList;
		}
		/// <summary>
		/// Turns one cube next to chocolate into chocolate, at most once per call. It acts only
		/// while isSpawnChocolateNextTurn is set and no bomb sequence is pending. If no candidate
		/// is found the flag stays set, so the attempt repeats on a later call.
		/// </summary>
		void ProcessSpawnCreep()
		{
			if (!isSpawnChocolateNextTurn)
			{
				return;
			}

			NormalBoardTile boardTile;
			List<NormalBoardTile> chocoArea = new List<NormalBoardTile>();
			List<NormalBoardTile> chocoMakerArea = new List<NormalBoardTile>();

			int index = 0;

			// Spreading waits while bombs are still queued or their delay is running.
			if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
			{
				// Every column and all nine rows are scanned; l is always 0, so the inner loop
				// starts at row 0.
				for (int j = 0; j < boardData.TileList[0].Count; j++)
				{
					int l = 0;
					if (l >= 0)
					{
						for (int k = l; k < 9; k++)
						{
							if (boardData.TileList[k][j] is NormalBoardTile)
							{
								boardTile = (NormalBoardTile)boardData.TileList[k][j];
								if (boardTile.LayerCubeData[1] != null)
								{
									if (boardTile.LayerCubeData[1].Type == CubeType.Chocolate)
									{
										chocoArea.Add(boardTile);
									}
									if (boardTile.LayerCubeData[1].Type == CubeType.ChocoMaker)
									{
										chocoMakerArea.Add(boardTile);
									}
								}
							}
						}
					}
				}

				List<NormalBoardTile> sourceList;
				// Existing chocolate spreads first. Makers are used only when there is no
				// chocolate, and only after chocolateMakerCount has been counted down to zero, one
				// step per call. Example: with a count of 2 and no chocolate, two calls return
				// early and the third spreads from a maker.
				if (chocoArea.Count > 0)
				{
					sourceList = chocoArea;
				}
				else if (chocoMakerArea.Count > 0)
				{
					if (chocolateMakerCount > 0)
					{
						chocolateMakerCount--;
						return;
					}
					else
					{
						sourceList = chocoMakerArea;
						// Starting at index 1 runs the loop below once, over makers only. Starting
						// at 0 tries chocolate first and then, once sourceList is switched, the
						// makers.
						index = 1;
					}
				}
				else
				{
					return;
				}

				// The first source tile with a candidate neighbour wins, so source tiles later in
				// the list spread only when earlier ones have none.
				for (; index < 2; index++)
				{
					foreach (NormalBoardTile node in sourceList)
					{
						//find emply and respawn
						List<NormalBoardTile> hintList = new List<NormalBoardTile>();
						for (int k = -1; k <= 1; k++)
						{
							for (int l = -1; l <= 1; l++)
							{
								// The test passes whenever k or l is zero, which gives the four
								// orthogonal neighbours. The source tile's own position also
								// passes and is then held to the same cube checks.
								if (k == 0 || (l == 0 && (k != 0 || l != 0)))
								{
									Vector2 boardPos = new Vector2((int)node.PositionInBoard.x + k, (int)node.PositionInBoard.y + l);

									if (boardPos.x >= 0 && boardPos.x < 9 &&
										boardPos.y >= 0 && boardPos.y < 9)
									{
										//check node is normal node
										if (boardData.TileList[(int)boardPos.y][(int)boardPos.x] is NormalBoardTile)
										{
											boardTile = (NormalBoardTile)boardData.TileList[(int)boardPos.y][(int)boardPos.x];
											// A candidate holds a cube of type ColorBomb or lower
											// and has nothing in layer 0.
											if (boardTile.LayerCubeData[1] != null && boardTile.LayerCubeData[0] == null &&
											    boardTile.LayerCubeData[1].Type <= CubeType.ColorBomb && boardTile.LayerCubeData[0] == null)
											{
												hintList.Add(boardTile);
											}
										}
									}
								}
							}
						}
						if (hintList.Count > 0)
						{
							// Random.Range with int arguments excludes the upper bound, so i is
							// always a valid index.
							int i = UnityEngine.Random.Range(0, hintList.Count);
							//remove cube
							GenericCube cubeTmp = hintList[i].LayerCubeData[1];
							// If the replaced cube is part of a swap in progress, the swap effect
							// is cleared and a cancel sound plays before the cube is removed.
							if (swapingCube.Contains(cubeTmp.PositionInBoard))
							{
								//stop
								SFXManager.inst.ClearSwitchCubeFx();
								swapingCube.Clear();
								AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_CANCLE);
							}
							// The old cube's scene object is removed only after a delay, but its
							// data slot is cleared at once so SpawnCubeInTile can place chocolate
							// there.
							StartCoroutine(DelayDespawnCube(cubeTmp));
							hintList [i].LayerCubeData [1] = null;

							NormalBoardTile tmpNode = (NormalBoardTile)CubeManager.inst.SpawnCubeInTile(CubeType.Chocolate, hintList [i]);
							tmpNode.LayerCubeData [1].SceneObject.FindChild("Sprite").localPosition = new Vector3 (0f, 0f, -.5f);
							tmpNode.LayerCubeData [1].SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;

							tmpNode.LayerCubeData[1].SceneObject.FindChild("back").GetComponent<tk2dAnimatedSprite>().Play("back");
							tmpNode.LayerCubeData[1].SceneObject.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().Play("front");

							// Clearing the flag and returning limits the spread to one tile per
							// turn.
							isSpawnChocolateNextTurn = false;
							return;
						}
					}
					sourceList = chocoMakerArea;
				}
			}
		}
		/// <summary>
		/// Waits MAXRESET_COUNT seconds before handing the cube back to CubeManager, so its scene
		/// object stays visible while the board data already holds something else.
		/// </summary>
		private IEnumerator DelayDespawnCube(GenericCube cube)
		{
			yield return new WaitForSeconds(MAXRESET_COUNT);

			CubeManager.inst.DeSpawnCube(cube);
		}


		/// <summary>
		/// Returns the nearest cube above (boardPosX, boardPosY) that may fall into it, or null.
		/// Smaller row indexes lie higher, and the search stops at the column's entry row from
		/// cubeDropPointDictionary. A column without an entry always gives null.
		/// </summary>
		private GenericBoardTileData FindUpperTile(int boardPosX, int boardPosY)
		{
			if ((cubeDropPointDictionary != null) && cubeDropPointDictionary.ContainsKey(boardPosX))
			{
				// When the target is the entry row itself, its cube's scene object is despawned.
				// The loop below then has no rows to check, so null is returned.
				if (boardPosY == cubeDropPointDictionary[boardPosX])
				{
					if (boardData.TileList[boardPosY][boardPosX] is NormalBoardTile)
					{
						NormalBoardTile item = (NormalBoardTile)boardData.TileList[boardPosY][boardPosX];
						if (item.LayerCubeData[1] != null && item.LayerCubeData[1].SceneObject != null)
						{
							CubeManager.inst.DeSpawnCube(item.LayerCubeData[1]);
						}
					}
				}

				// Example: target row 5 with entry row 2 checks rows 4, 3 and 2 in that order.
				// Tiles without a cube, and tile kinds other than the two tested, are passed over.
				for (int i = boardPosY - 1; i >= cubeDropPointDictionary[boardPosX]; i--)
				{
					if (i >= 0)
					{
						if (boardData.TileList[i][boardPosX] is NormalBoardTile)
						{
							NormalBoardTile item = (NormalBoardTile)boardData.TileList[i][boardPosX];
							if (item.LayerCubeData[1] != null)
							{
								CubeConfig config = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];

								// The first cube met decides the result: a movable, uncovered cube
								// is returned, while a covered or unmovable cube blocks the
								// column.
								if (config.IsMovable)
								{
									if (item.LayerCubeData[0] != null)
									{
										return null;
									}
									else
									{
										return item;
									}
								}
								else
								{
									return null;
								}
							}
						}
						else if (boardData.TileList[i][boardPosX] is EmpthyBlockBoardTile)
						{
							// An EmpthyBlockBoardTile also blocks the column.
							return null;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Creates a scene object for each normal and objective tile, plus any portal, teleport or
		/// mine factory on it, all from tilePool. It then centres and scales the whole board
		/// parent.
		/// </summary>
		void GenerateBoardTranformInScene()
		{

			Transform parentTransform = UnityEngine.GameObject.Find("1_BoardTile").transform;
			// The pool is fetched and parented only once, so later calls reuse it.
			if (tilePool == null)
			{
				tilePool = PoolManager.Pools["TilePool"];
				tilePool.transform.parent = parentTransform;
				tilePool.transform.localScale = Vector3.one;
			}

			//swap to draw begin from left bottom square
			for (int y = 0; y < boardData.TileList.Count; y++)
			{
				for (int x = 0; x < boardData.TileList[y].Count; x++)
				{
					GenericBoardTileData tmpTile = boardData.TileList[y][x];
					if ((tmpTile is NormalBoardTile) || (tmpTile is ObjectiveBoardTile))
					{
						// ScanBoardBoundary runs for each drawn tile, so the boundaries are
						// complete before CenterBoard uses them after the loops.
						ScanBoardBoundary(x, y);
						NormalTileCount++;
						Vector3 pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 0);
						int xBoard = (int)tmpTile.PositionInScene.x;
						int yBoard = (int)tmpTile.PositionInScene.y;

						if (tmpTile is ObjectiveBoardTile)
						{
							// Objective tiles use TilePrefab[1] and normal tiles use
							// TilePrefab[0]. Both are then moved to local z 20.
							Transform tile = tilePool.Spawn(TilePrefab[1], pos, Quaternion.identity).transform;
							tile.localScale = Vector3.one;
							pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 20f);
							tile.localPosition = pos;
							boardData.TileList[y][x].TileSceneObject = tile;
						}
						else
						{
							Transform tile = tilePool.Spawn(TilePrefab[0], pos, Quaternion.identity).transform;
							tile.localScale = Vector3.one;
							pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 20f);
							tile.localPosition = pos;
							boardData.TileList[y][x].TileSceneObject = tile;
						}

						if (tmpTile.PortalData != null)
						{
							// Portals sit at z 6. A PortalIn is shifted 40 down; any other portal
							// is shifted 40 up and 125 lower in z.
							pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 6);
							Transform portal;
							if (tmpTile.PortalData is PortalIn)
							{
								portal = tilePool.Spawn(PortalPrefab[0], pos, Quaternion.identity).transform;
								pos += new Vector3(0, -40f, 0);
							}
							else
							{
								portal = tilePool.Spawn(PortalPrefab[1], pos, Quaternion.identity).transform;
								pos += new Vector3(0, 40f, -125f);
							}
							portal.localScale = Vector3.one;
							portal.localPosition = pos;
							boardData.TileList[y][x].PortalData.SceneObject = portal;
						}

						if (tmpTile.TeleportData != null)
						{
							pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 6);

							// The position of the teleport group letter in the alphabet picks the
							// colour pair, so group 'a' uses TeleportColors[0] and group 'c' uses
							// TeleportColors[2].
							string alphabet = "abcdefghijklmnopqrstuvwxyz";
							int index = (alphabet.ToList().FindIndex(ch => ch == tmpTile.TeleportData.TeleportGroupId));

							Transform tele = tilePool.Spawn(TeleportPrefab, pos, Quaternion.identity).transform;
							tele.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().color = TeleportColors[index];
							tele.FindChild("Anim").FindChild("Highlight").GetComponent<tk2dAnimatedSprite>().color = TeleportHighlightColors[index];

							tele.localScale = Vector3.one;
							tele.localPosition = pos;
							boardData.TileList[y][x].TeleportData.SceneObject = tele;
						}

						if (tmpTile.MineFactoryData != null)
						{
							pos = new Vector3(tmpTile.PositionInScene.x, tmpTile.PositionInScene.y, 6);
							Transform factory = tilePool.Spawn(MineFactoryPrefab, pos, Quaternion.identity).transform;
							factory.localScale = new Vector3(.6f, .6f, 1f);
							factory.localPosition = pos;
							boardData.TileList[y][x].MineFactoryData.SceneObject = factory;
						}
					}
					else // Empthy Block
					{
						
					}

				}
			}

			// After all tiles are placed the board is centred and the parent gets its scale and
			// offsets. Its world z is then set to boardTileZPos, replacing the local z of 20 set
			// just before.
			CenterBoard(topBoundary, bottomBoundary, leftBoundary, rightBoundary);
			isInitTile = true;
			parentTransform.localScale = new Vector3(shareScale, shareScale, 1f);
			parentTransform.localPosition = new Vector3(offsetX, offsetY, 20f);
			parentTransform.position = new Vector3 (parentTransform.position.x, parentTransform.position.y, boardTileZPos);
		}

		/// <summary>
		/// Spawns one cube for every entry in boardData.CubePoolList, list by list, each at (0, 0).
		/// Nothing happens when the board or the list is null.
		/// </summary>
		void GenertateAllCubePoolInScene()
		{
			if (boardData != null && boardData.CubePoolList != null)
			{
				for (int j = 0; j < boardData.CubePoolList.Count; j++)
				{
					for (int i = 0; i < boardData.CubePoolList[j].Count; i++)
					{
						GenerateCubePoolInScene(j, i);
					}
				}
			}
		}

		void RegenerateAllCubePoolInScene()
		{
		}

		/// <summary>
		/// Hands each cube in the list back to CubeManager in order.
		/// </summary>
		void DestroyCubeTransform(List<GenericCube> destroyList)
		{
			for (int i = 0; i < destroyList.Count; i++)
			{
				CubeManager.inst.DeSpawnCube(destroyList[i]);
			}
		}

		void RegenerateAllCubePoolInSceneAtColumn(int x)
		{
		}

		void GenerateCubePoolInScene(int x, int y)
		{
			CubeType type = boardData.CubePoolList[x][y];
			CubeManager.inst.SpawnCube(type, new Vector2(0,0));
		}

		/// <summary>
		/// Runs one settling step, column by column and, within a column, from the last row up to
		/// row 0. Each cube may first move to the tile FindCrossTile gives; any tile then left
		/// empty is refilled with the cube FindUpperTile finds above it. Board data changes at
		/// once, while cubes that are still tweening are left for a later call.
		/// </summary>
		private void ScanBoardForCrossTile()
		{
			if (boardData != null)
			{
				// Despite its name, boardSizeX holds the row count (TileList.Count) and bounds the
				// row loop. The column count comes from TileList[0].
				int boardSizeX = boardData.TileList.Count;

				List<UnityEngine.Vector2> newPosList = new List<Vector2>();
				Dictionary<Vector2, bool> swapBackDict = new Dictionary<Vector2, bool>();

				//Loop from bottom to up
				for (int boardPosX = 0; boardPosX < boardData.TileList[0].Count; boardPosX++)
				{
					bool isMove = false;
					for (int boardPosY = boardSizeX - 1; boardPosY >= 0; boardPosY--)
					{
						if (boardData.TileList[boardPosY][boardPosX] is NormalBoardTile)
						{
							NormalBoardTile currentNormalTile = (NormalBoardTile)boardData.TileList[boardPosY][boardPosX];
							// newPosList holds the tiles already chosen as targets in this call,
							// so a cube that has just moved in is not moved again in the same
							// pass.
							if ((currentNormalTile.LayerCubeData[1] != null) &&
							    (currentNormalTile.LayerCubeData[1].SceneObject != null) &&
							    (newPosList.Contains(currentNormalTile.PositionInBoard) == false))
							{
								NormalBoardTile nearestCrossTile = (NormalBoardTile)FindCrossTile((int)currentNormalTile.PositionInBoard.x, (int)currentNormalTile.PositionInBoard.y); //get nearest cross path down
								if (nearestCrossTile != null)
								{
									if (newPosList.Contains(nearestCrossTile.PositionInBoard) == false)
									{
										newPosList.Add(nearestCrossTile.PositionInBoard);
									}

									Vector3 newPos = nearestCrossTile.PositionInScene;

									// The tween time comes from the vertical scene distance only.
									// For example, a source at y 300 and a target at y 200 give a
									// distance of 100 for GetTimeFromDistance.
									float distance = currentNormalTile.PositionInScene.y - nearestCrossTile.PositionInScene.y;
									float second = PhysicsUtil.GetTimeFromDistance(distance);
									CubeConfig config = CubeManager.inst.cubeConfigList[currentNormalTile.LayerCubeData[1].Type];
									// Only an uncovered, movable cube with no pending output
									// messages moves.
									if ((currentNormalTile.LayerCubeData[1] != null) && 
										(currentNormalTile.LayerCubeData[0] == null) &&
										(currentNormalTile.LayerCubeData[1].OutputMessageList.Count == 0) && config.IsMovable)
									{
										Transition trans = currentNormalTile.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();
										if (AnimationDriver.IsMoving(trans) == false)
										{
											RemoveSlideDictionaryStatus(currentNormalTile.LayerCubeData[1]);
											RemoveSlideDictionaryStatus(nearestCrossTile.PositionInBoard);

											// The moving sprite's destination is 50 units further
											// along z than the tile's scene position.
											newPos += new Vector3(0, 0, 50f);
											AnimationDriver.SetupMovingSprite(trans, newPos, second, new MathUtils.EaseEquation(Mathf.Lerp));

											//Change Data
											cubeAnimList.Add(currentNormalTile.LayerCubeData[1]);

											int boardPosX2 = (int)nearestCrossTile.PositionInBoard.x;
											int boardPosY2 = (int)nearestCrossTile.PositionInBoard.y;

											// The cube takes its new position, the target tile
											// takes the cube and the source slot is emptied, so
											// the empty-tile check below treats this tile as free.
											currentNormalTile.LayerCubeData[1].SetBoardPosition(boardPosX2, boardPosY2);
											Debug.LogWarning("ScanBoard SetTarget CubePosition X:" + boardPosX2 + " Y:" + boardPosY2);

											((NormalBoardTile)boardData.TileList[boardPosY2][boardPosX2]).LayerCubeData[1] = currentNormalTile.LayerCubeData[1];
											((NormalBoardTile)boardData.TileList[boardPosY2][boardPosX2]).LayerCubeData[1].SetBoardPosition(boardPosX2, boardPosY2);
											currentNormalTile.LayerCubeData[1] = null;
											currentHintCount = 0;
											Vector2 compare = new Vector2(currentNormalTile.PositionInBoard.x, currentNormalTile.PositionInBoard.y);
											isMove = true;
										}
										else
										{
										}
									}
								}
							}

							// This runs after the cross move, so a tile emptied by that move is
							// refilled from above in the same step.
							if (currentNormalTile.LayerCubeData[1] == null)
							{
								Vector3 newPos = currentNormalTile.PositionInScene;
								GenericBoardTileData upTile = FindUpperTile((int)currentNormalTile.PositionInBoard.x, (int)currentNormalTile.PositionInBoard.y);
								if (upTile != null)
								{
									// The distance is positive when the upper tile has the larger
									// scene y, and it again sets the tween time.
									float distance = ((NormalBoardTile)upTile).PositionInScene.y - currentNormalTile.PositionInScene.y;
									float second = PhysicsUtil.GetTimeFromDistance(distance);

									if (((NormalBoardTile)upTile).LayerCubeData[1] != null && ((NormalBoardTile)upTile).LayerCubeData[1].SceneObject != null && ((NormalBoardTile)upTile).LayerCubeData[1].OutputMessageList.Count == 0)
									{
										Transition trans = ((NormalBoardTile)upTile).LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();

										if (AnimationDriver.IsMoving(trans) == false)
										{
											RemoveSlideDictionaryStatus(((NormalBoardTile)upTile).LayerCubeData[1]);
											RemoveSlideDictionaryStatus(currentNormalTile.PositionInBoard);

											newPos += new Vector3(0, 0, 50f);
											AnimationDriver.SetupMovingSprite(trans, newPos, second, new MathUtils.EaseEquation(Mathf.Lerp));

											//Change Data
											cubeAnimList.Add(((NormalBoardTile)upTile).LayerCubeData[1]);
											((NormalBoardTile)upTile).LayerCubeData[1].SetBoardPosition(boardPosX, boardPosY);
											((NormalBoardTile)boardData.TileList[boardPosY][boardPosX]).LayerCubeData[1] = ((NormalBoardTile)upTile).LayerCubeData[1];
											((NormalBoardTile)boardData.TileList[boardPosY][boardPosX]).LayerCubeData[1].SetBoardPosition(boardPosX, boardPosY);
											((NormalBoardTile)upTile).LayerCubeData[1] = null;
											// A fall clears isUpdateHintLastMove and resets
											// currentHintCount. AddMoveMentRangeStatus then
											// receives the target and source x and y of the fall,
											// with false as its last argument.
											isUpdateHintLastMove = false;
											currentHintCount = 0;

											AddMoveMentRangeStatus(boardData.TileList[boardPosY][boardPosX].LayerCubeData[1], currentNormalTile.PositionInBoard.x,
												((NormalBoardTile)upTile).PositionInBoard.x, currentNormalTile.PositionInBoard.y, ((NormalBoardTile)upTile).PositionInBoard.y, false);
										}
									}
								}
							}
							if (isMove)
							{
							}
						}

					}
				}
			}
		}
	}
}
