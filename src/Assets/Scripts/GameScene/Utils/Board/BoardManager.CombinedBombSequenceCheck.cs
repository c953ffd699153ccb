/*
 * Works out which tiles a combined special bomb will hit and stores the result as an IBombSequence
 * in TempBombSequencePool, keyed by board position. A large surround blast, a cross, a grand
 * cross, a cross-colour conversion, a whole-screen colour sweep and a double colour blast each
 * build their tile lists in their own way. The lists may hold null placeholders that keep the
 * entries at fixed positions. Tiles already handled are tracked in the shared
 * AllBlastListForCheck, so overlapping blasts do not claim a tile twice. Any bomb caught in a
 * blast is then passed to CheckBombCubeSequence, which can add further sequences to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.Board;
using GameScene.Data.Board.Interface;
using GameScene.Utils;
using Facebook.MiniJSON;

namespace GameScene.Utils
{
    namespace Board
    {
        public partial class BoardManager : MonoBehaviour
        {
				/// <summary>
				/// Picks the blast pattern from currentCubeType and fills one BombSequenceData for
				/// it. When nothing is registered yet at the key, the sequence goes into
				/// TempBombSequencePool; otherwise the existing entry stays. Types other than the
				/// six handled here do nothing. The shared lists AllBlastListForCheck,
				/// TileNoneScoreList and ChangingCubeTypeList are changed as side effects, so their
				/// contents depend on which checks ran earlier in the same pass.
				/// </summary>
				private void CheckBombCubeCombineSequence (NormalBoardTile tile, CubeType currentCubeType)
				{
						// The type of the origin tile's layer-1 cube is what every chained
						// CheckBombCubeSequence call in this method receives, whatever bomb it
						// finds.
						GenericCube originCube = tile.LayerCubeData [1];
						
						// Large surround: every tile up to two steps away, diagonals included,
						// which is at most a 5x5 square of 24 tiles around the origin.
						if (currentCubeType == CubeType.LargeSurroundBomb) {
								IBombSequence bombData = new BombSequenceData ();
								// Step and modifier settings travel with the sequence to whatever
								// plays it back; this method does not read them.
								bombData.BombStep = 8;
								bombData.ModifierOperator = SequenceModifier.Operator.Multiply;
								bombData.ModifierStep = 2;
								bombData.OriginateTile = tile;
								bombData.Type = CubeType.LargeSurroundBomb;
								// The origin goes in first, so the ring scans below skip it
								// through the Contains check.
								AllBlastListForCheck.Add (tile);
								// Ring i scans the square from -i to +i. Ring 1 is the 3x3 block.
								// Ring 2 is the 5x5 block, whose inner tiles are already in
								// AllBlastListForCheck, so only its 16 outer tiles are new. The
								// list therefore holds the nearer tiles first.
								for (int i = 1; i <= 2; i++) {
										for (int j = -1 * i; j <= i; j++) {
												for (int k = -1 * i; k <= i; k++) {
														// The board is indexed TileList[y][x] over 0..8 on
														// both axes. Near an edge the square is clipped: at
														// (0,0), ring 1 adds 3 tiles and ring 2 adds 5 more.
														if ((tile.PositionInBoard.y + k >= 0) && (tile.PositionInBoard.y + k < 9) &&
															(tile.PositionInBoard.x + j >= 0) && (tile.PositionInBoard.x + j < 9)) {
																GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y + k] [(int)tile.PositionInBoard.x + j];
																if (nextTile is NormalBoardTile) {
																		// A tile claimed earlier, in this or any other
																		// check, is skipped. This also stops ring 2 from
																		// re-adding ring 1 tiles.
																		if (AllBlastListForCheck.Contains (nextTile))
																				continue;
																		if (nextTile is NormalBoardTile) {
																				// With no layer-1 cube, the layer-2 cube decides. A
																				// tile with neither layer is left out.
																				if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
																						if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																								CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																								// Only cubes whose config sets IsDesBlast are hit.
																								// The tile is marked in AllBlastListForCheck right
																								// away so later scans ignore it.
																								if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																										AllBlastListForCheck.Add (nextTile);
																										bombData.TileList.Add (nextTile);
																										// TileRaduisList is kept index-aligned with
																										// TileList: each entry is GetRadianceBlast of the
																										// same tile, or null where TileList holds null.
																										bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																								}
																						}
																				} else {
																						CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
																						if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																								// Only layer-1 cubes whose type comes before
																								// AppleTimeBomb in the enum are added to
																								// TileNoneScoreList. Layer-2 hits are never added.
																								if (((NormalBoardTile)nextTile).LayerCubeData [1].Type < CubeType.AppleTimeBomb) {
																										TileNoneScoreList.Add (nextTile);
																								}
																								AllBlastListForCheck.Add (nextTile);
																								bombData.TileList.Add (nextTile);
																								bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																						}
																				}
																		}
																}
														}
												}
										}
								}
								// Registration is first-come: if a sequence already exists at this
								// position, this one is dropped from the pool, though its chained
								// checks below still run.
								if (bombData != null) {
				
										if (TempBombSequencePool == null) {
												TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
										}
										if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
												TempBombSequencePool.Add (tile.PositionInBoard, bombData);
										}
								}
								// Each blasted tile that holds a bomb and is not part of the
								// player's path is checked for its own sequence, which can recurse
								// back into this file through CheckBombCubeSequence.
								for (int i = 0; i < bombData.TileList.Count; i++) {
										GenericBoardTileData nextBlastCube = bombData.TileList [i];
										
										
										if (nextBlastCube is NormalBoardTile) {
												if (!PathList.Contains (nextBlastCube) && CheckIsBombInside ((NormalBoardTile)nextBlastCube)) {
														CheckBombCubeSequence ((NormalBoardTile)nextBlastCube, (int)originCube.Type);
												}
										}
								}
						} else if (currentCubeType == CubeType.CrossBomb) {
								// Cross: four straight scans from the origin along its row and
								// column, each stopping at a blocking cube.
								IBombSequence bombData = new BombSequenceData ();
								bombData.BombStep = 4;
								bombData.OriginateTile = tile;
								bombData.Type = currentCubeType;
								List<GenericBoardTileData> rightBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> leftBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> topBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> buttomBlastTileList = new List<GenericBoardTileData> ();
								// Unlike the surround case, the scanned tiles are collected in
								// local lists and not added to AllBlastListForCheck.
								AllBlastListForCheck.Add (tile);
								// The right scan starts at the origin's own column. The origin is
								// already in AllBlastListForCheck, so it is skipped and the scan
								// continues outward.
								for (int i = (int)tile.PositionInBoard.x; i < 9; i++) {
										GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y] [i];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		rightBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																rightBlastTileList.Add (nextTile);
														}
														// A layer-1 cube whose config sets IsBlockBlast ends
														// the scan in this direction, after the cube itself
														// has been added if it is destroyable. Layer-2-only
														// tiles and tiles that are not NormalBoardTile never
														// stop a scan.
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								// Left scan: same rules, moving from the origin's column down to
								// column 0.
								for (int i = (int)tile.PositionInBoard.x; i >= 0; i--) {
										GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y] [i];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		leftBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																leftBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								// This list scans toward higher row indices along the origin's
								// column.
								for (int i = (int)tile.PositionInBoard.y; i < 9; i++) {
										GenericBoardTileData nextTile = boardData.TileList [i] [(int)tile.PositionInBoard.x];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		topBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																topBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								// This list scans toward lower row indices, down to row 0.
								for (int i = (int)tile.PositionInBoard.y; i >= 0; i--) {
										GenericBoardTileData nextTile = boardData.TileList [i] [(int)tile.PositionInBoard.x];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		buttomBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																buttomBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								// The longest of the four arms sets how many interleaved rounds
								// follow.
								int maxBlastCount = (new List<int> (){rightBlastTileList.Count,leftBlastTileList.Count,buttomBlastTileList.Count,topBlastTileList.Count}).Max ();
								// Each round appends one entry per arm in the order left, right,
								// bottom, top, so entry 4*i+d is step i of arm d. Example: arms of
								// 2, 5, 3 and 0 tiles give 5 rounds and 20 entries, 10 of them
								// null.
								for (int i = 0; i < maxBlastCount; i++) {
										if (i < leftBlastTileList.Count) {
												bombData.TileList.Add (leftBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)leftBlastTileList [i]));
										} else {
												// A null keeps the slot when an arm is shorter than
												// the longest one, so the four-per-round layout
												// holds.
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < rightBlastTileList.Count) {
												bombData.TileList.Add (rightBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)rightBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < buttomBlastTileList.Count) {
												bombData.TileList.Add (buttomBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)buttomBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < topBlastTileList.Count) {
												bombData.TileList.Add (topBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)topBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
				
								}
								if (bombData != null) {
				
										if (TempBombSequencePool == null) {
												TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
										}
										if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
												TempBombSequencePool.Add (tile.PositionInBoard, bombData);
										}
								}
								// The null placeholders fail the NormalBoardTile test and are
								// skipped, so only real tiles can start a chained check.
								for (int i = 0; i < bombData.TileList.Count; i++) {
										GenericBoardTileData nextBlastCube = bombData.TileList [i];
										
										
										if (nextBlastCube is NormalBoardTile) {
												if (!PathList.Contains (nextBlastCube) && CheckIsBombInside ((NormalBoardTile)nextBlastCube)) {
														CheckBombCubeSequence ((NormalBoardTile)nextBlastCube, (int)originCube.Type);
												}
										}
								}
						} else if (currentCubeType == CubeType.GrandCross) {
								// Grand cross: the same four arms as the cross, plus the 3x3 block
								// around the origin.
								IBombSequence bombData = new BombSequenceData ();
								bombData.BombStep = 4;
								bombData.OriginateTile = tile;
								bombData.Type = CubeType.GrandCross;
								// The origin tile is flagged for delay here; the plain cross
								// leaves this flag unset.
								bombData.IsDelayForOriginalTile = true;
								List<GenericBoardTileData> rightBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> leftBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> topBlastTileList = new List<GenericBoardTileData> ();
								List<GenericBoardTileData> buttomBlastTileList = new List<GenericBoardTileData> ();
								// Holds the 3x3 neighbours. They go into TileList ahead of the
								// interleaved arms, so they do not fit the four-per-round layout.
								List<GenericBoardTileData> expendIncaseNullCount = new List<GenericBoardTileData> ();
								AllBlastListForCheck.Add (tile);
								for (int i = (int)tile.PositionInBoard.x; i < 9; i++) {
										GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y] [i];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		rightBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																rightBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								for (int i = (int)tile.PositionInBoard.x; i >= 0; i--) {
										GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y] [i];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		leftBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																leftBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								for (int i = (int)tile.PositionInBoard.y; i < 9; i++) {
										GenericBoardTileData nextTile = boardData.TileList [i] [(int)tile.PositionInBoard.x];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		topBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																topBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								for (int i = (int)tile.PositionInBoard.y; i >= 0; i--) {
										GenericBoardTileData nextTile = boardData.TileList [i] [(int)tile.PositionInBoard.x];
										if (nextTile is NormalBoardTile) {
												if (AllBlastListForCheck.Contains (nextTile)) {
														continue;
												}
												if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
														if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																		buttomBlastTileList.Add (nextTile);
																}
														}
												} else {
														CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
														if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																buttomBlastTileList.Add (nextTile);
														}
														if (nextConfig.IsBlockBlast)
																break;
												}
										}
								}
								// row offsets the x coordinate and col offsets the y coordinate.
								// The origin itself is skipped because it is already in
								// AllBlastListForCheck.
								for (int row = -1; row <= 1; row++) {
										for (int col = -1; col <= 1; col++) {
												if ((tile.PositionInBoard.y + col >= 0) && (tile.PositionInBoard.y + col < 9) &&
													(tile.PositionInBoard.x + row >= 0) && (tile.PositionInBoard.x + row < 9)) {

														GenericBoardTileData nextTile = boardData.TileList [(int)tile.PositionInBoard.y + col] [(int)tile.PositionInBoard.x + row];
														if (nextTile is NormalBoardTile) {
																if (AllBlastListForCheck.Contains (nextTile))
																		continue;
																if (nextTile is NormalBoardTile) {
																		if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
																				if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																						CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																						if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																								expendIncaseNullCount.Add (nextTile);
																						}
																				}
																		} else {
																				CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
																				if (nextConfig.IsDesBlast && !AllBlastListForCheck.Contains (nextTile)) {
																						// As in the surround case, only layer-1 cubes before
																						// AppleTimeBomb go into TileNoneScoreList, and the
																						// 3x3 tiles are not marked in AllBlastListForCheck.
																						if (((NormalBoardTile)nextTile).LayerCubeData [1].Type < CubeType.AppleTimeBomb) {
																								TileNoneScoreList.Add (nextTile);
																						}
																						expendIncaseNullCount.Add (nextTile);
																				}
																		}
																}
														}
												}
										}
								}
								int maxBlastCount = (new List<int> (){rightBlastTileList.Count,leftBlastTileList.Count,buttomBlastTileList.Count,topBlastTileList.Count}).Max ();
								// The 3x3 tiles come first, then the arms in rounds. Example: 8
								// neighbours and a longest arm of 4 give 8 + 16 = 24 entries.
								for (int i = 0; i < expendIncaseNullCount.Count; i++) {
										bombData.TileList.Add (expendIncaseNullCount [i]);
										bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)expendIncaseNullCount [i]));
								}
								for (int i = 0; i < maxBlastCount; i++) {
										if (i < leftBlastTileList.Count) {
												bombData.TileList.Add (leftBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)leftBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < rightBlastTileList.Count) {
												bombData.TileList.Add (rightBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)rightBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < buttomBlastTileList.Count) {
												bombData.TileList.Add (buttomBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)buttomBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
					
										if (i < topBlastTileList.Count) {
												bombData.TileList.Add (topBlastTileList [i]);
												bombData.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)topBlastTileList [i]));
										} else {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}
				
								}
								if (bombData != null) {
				
										if (TempBombSequencePool == null) {
												TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
										}
										if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
												TempBombSequencePool.Add (tile.PositionInBoard, bombData);
										}
								}
								// Chained checks run over both the 3x3 tiles and the arm tiles,
								// skipping nulls and tiles on the path.
								for (int i = 0; i < bombData.TileList.Count; i++) {
										GenericBoardTileData nextBlastCube = bombData.TileList [i];
										
										
										if (nextBlastCube is NormalBoardTile) {
												if (!PathList.Contains (nextBlastCube) && CheckIsBombInside ((NormalBoardTile)nextBlastCube)) {
														CheckBombCubeSequence ((NormalBoardTile)nextBlastCube, (int)originCube.Type);
												}
										}
								}
						} else if (currentCubeType == CubeType.CrossColor) {
								// Cross colour: every board cube matching the path's colour is
								// converted to a bomb type. The new types are collected here, and
								// this dictionary is replaced on every cross-colour check.
								ChangingCubeTypeList = new Dictionary<Vector2, CubeType> ();
								int currentType = -1;
				
								// find color in
								currentType = CheckCubeTypeInPathList ();
								// Both bounds are ColorBomb, so only ColorBomb itself is mapped to
								// its plain type before comparing.
								if (currentType >= (int)CubeType.ColorBomb && currentType <= (int)CubeType.ColorBomb) {
										currentType = (int)CubeManager.ChangeBombTypeToNormal ((CubeType)currentType);
								}
				
								IBombSequence bombData = new BombSequenceData ();
								bombData.BombStep = 1;
								bombData.OriginateTile = tile;
								bombData.Type = CubeType.CrossColor;
								bombData.IsDelayForOriginalTile = true;
								bombData.IsDelayForEffectTile = true;
								// The sequence starts with 12 null entries, so the matched tiles
								// begin at index 12.
								for (int i = 0; i < 12; i++) {
										bombData.TileList.Add (null);
										bombData.TileRaduisList.Add (null);
								}
								int randomCount = 0;
								
								// When CheckCubeTypeInPathList gives -1, nothing is matched and no
								// sequence is registered for this tile.
								if (currentType != -1) {
										for (int i = 0; i < boardData.TileList.Count; i++) {
												for (int j = 0; j < boardData.TileList [i].Count; j++) {
														if (boardData.TileList [i] [j] is NormalBoardTile) {
																NormalBoardTile nextTile = (NormalBoardTile)boardData.TileList [i] [j];
																if (nextTile.LayerCubeData [1] != null) {
																		int nextType = (int)nextTile.LayerCubeData [1].Type;
																		// Board cubes are mapped the same way, so a
																		// ColorBomb on the board counts as its plain type.
																		if (nextType >= (int)CubeType.ColorBomb && nextType <= (int)CubeType.ColorBomb) {
																				nextType = (int)CubeManager.ChangeBombTypeToNormal ((CubeType)nextType);
																		}
																		// A tile matches only if its layer-1 type equals the
																		// path colour, it is not on the path and no earlier
																		// check claimed it. It is marked at once, so no
																		// other scan can take it.
																		if (nextType == currentType && !PathList.Contains (nextTile) && !AllBlastListForCheck.Contains (nextTile)) {
																				AllBlastListForCheck.Add (nextTile);
																				// Only types up to MangoTimeBomb are converted.
																				// Matches above it are still blasted but keep their
																				// type.
																				if (nextTile.LayerCubeData [1].Type <= CubeType.MangoTimeBomb) {
																						int rdTypeCrossColor = 0;
																						// randomCrossColorBomb holds the draws in order, and
																						// randomCount indexes it. A later check with the
																						// same order of conversions reuses the stored draws
																						// and only draws new ones past the end of the list.
																						if (randomCrossColorBomb.Count > randomCount) {
																								rdTypeCrossColor = randomCrossColorBomb [randomCount];
																						} else {
																								// The integer overload of Random.Range excludes its
																								// upper bound, so the draw is 0 or 1.
																								rdTypeCrossColor = UnityEngine.Random.Range (0, 2);
																								randomCrossColorBomb.Add (rdTypeCrossColor);
																						}
																						// The formula reduces to type + 14 or type + 21.
																						// Example: type value 3 gives 17 for a draw of 0 and
																						// 24 for a draw of 1.
																						int rdType = (int)nextTile.LayerCubeData [1].Type + 7 + rdTypeCrossColor * 7 + 7;
																						// For AppleTimeBomb through MangoTimeBomb the draw
																						// is ignored and the offset is always +21.
																						if (nextTile.LayerCubeData [1].Type >= CubeType.AppleTimeBomb && nextTile.LayerCubeData [1].Type <= CubeType.MangoTimeBomb) {
																								rdType = (int)nextTile.LayerCubeData [1].Type + 21;
																						}

																						// The new type is keyed by the cube's own
																						// PositionInBoard. CheckBombCubeSequence is then run
																						// as if the tile already held that type.
																						ChangingCubeTypeList [nextTile.LayerCubeData [1].PositionInBoard] = (CubeType)rdType;
																						CheckBombCubeSequence (nextTile, rdType);
																						randomCount++;
																				}
																				bombData.TileList.Add (nextTile);
																				bombData.TileRaduisList.Add (GetRadianceBlast (nextTile));
																				bombData.EffectTile.Add (nextTile);
																		}
																}
														}
												}
										}
										if (bombData != null) {
				
												if (TempBombSequencePool == null) {
														TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
												}
												if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
														TempBombSequencePool.Add (tile.PositionInBoard, bombData);
												}
										}
										for (int i = 0; i < bombData.TileList.Count; i++) {
												GenericBoardTileData nextCube = bombData.TileList [i];
												// A bomb left in a matched tile chains here. This is
												// the only pattern that also sets
												// TempStartTileBlast, and only when no earlier check
												// has set it.
												if (nextCube is NormalBoardTile && CheckIsBombInside ((NormalBoardTile)nextCube)) {
														if (TempStartTileBlast == null && bombData != null) {
																TempStartTileBlast = bombData;
														}
														CheckBombCubeSequence ((NormalBoardTile)nextCube, (int)originCube.Type);
												}
										}
								}
				
						} else if (currentCubeType == CubeType.ScreenBomb) {
								// Screen bomb: the whole board is grouped by plain colour, and
								// each group becomes its own colour-bomb sequence.
								IBombSequence bombData = new BombSequenceData ();
								bombData.BombStep = 1;
								bombData.IsDelayForOriginalTile = true;
								bombData.OriginateTile = tile;
								// Every path tile and the origin are excluded from the sweep.
								// Tiles taken by the sweep are not marked in AllBlastListForCheck.
								AllBlastListForCheck.AddRange (PathList);
								AllBlastListForCheck.Add (tile);
								Dictionary<int,IBombSequence> listData = new Dictionary<int, IBombSequence> ();
								for (int j = 0; j < boardData.TileList.Count; j++) {
										for (int i = 0; i < boardData.TileList[j].Count; i++) {
												// The group key is reset for every tile, so a tile
												// that matches neither branch joins no group.
												int yPositionMerger = -1;
												GenericBoardTileData nextTile = boardData.TileList [j] [i];
												if (nextTile is NormalBoardTile) {
														if (AllBlastListForCheck.Contains (nextTile)) {
																continue;
														}
														if (nextTile is NormalBoardTile) {
																if (((NormalBoardTile)nextTile).LayerCubeData [1] == null) {
																		if (((NormalBoardTile)nextTile).LayerCubeData [2] != null) {
																				CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [2].Type];
																				// Gel and DoubleGel layer-2 cubes are excluded even
																				// when they are destroyable.
																				if (nextConfig.IsDesBlast && ((NormalBoardTile)nextTile).LayerCubeData [2].Type != CubeType.Gel &&
																			((NormalBoardTile)nextTile).LayerCubeData [2].Type != CubeType.DoubleGel && !AllBlastListForCheck.Contains (nextTile) && !PathList.Contains (nextTile)) {
																						// Layer-2 tiles are grouped by their raw type value.
																						yPositionMerger = (int)((NormalBoardTile)nextTile).LayerCubeData [2].Type;
																						// The first tile of a key creates a
																						// BombNoneSequenceData typed ColorBomb, and later
																						// tiles with that key are appended to it.
																						if (!listData.Keys.Contains (yPositionMerger)) {
																								IBombSequence dataChild = new BombNoneSequenceData ();
																								dataChild.OriginateTile = tile;
																								dataChild.TileList.Add (nextTile);
																								dataChild.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																								dataChild.Type = CubeType.ColorBomb;
																								listData.Add (yPositionMerger, dataChild);
																						} else {
																								IBombSequence dataChild = listData [yPositionMerger];
																								dataChild.TileList.Add (nextTile);
																								dataChild.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																						}
																				}
																		}
																} else {
																		CubeConfig nextConfig = CubeManager.inst.cubeConfigList [((NormalBoardTile)nextTile).LayerCubeData [1].Type];
																		// Layer-1 cubes must be both destroyable and movable
																		// to join a group.
																		if (nextConfig.IsDesBlast && nextConfig.IsMovable && !AllBlastListForCheck.Contains (nextTile) && !PathList.Contains (nextTile)) {
																				// Layer-1 tiles use the plain type value. Both kinds
																				// of key share one dictionary, so equal integer
																				// values from the two layers merge into one group.
																				yPositionMerger = (int)CubeManager.ChangeBombTypeToNormal (((NormalBoardTile)nextTile).LayerCubeData [1].Type);
																				if (!listData.Keys.Contains (yPositionMerger)) {
																						IBombSequence dataChild = new BombNoneSequenceData ();
																						dataChild.OriginateTile = tile;
																						dataChild.TileList.Add (nextTile);
																						dataChild.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																						dataChild.Type = CubeType.ColorBomb;
																						listData.Add (yPositionMerger, dataChild);
																				} else {
																						IBombSequence dataChild = listData [yPositionMerger];
																						dataChild.TileList.Add (nextTile);
																						dataChild.TileRaduisList.Add (GetRadianceBlast ((NormalBoardTile)nextTile));
																				}
																		}
																}
														}
												}
										}
								}
		
								foreach (int yPosition in listData.Keys) {
										// The key maps to a negative diagonal position that cannot
										// collide with a board position: key 2 gives (-30, -30).
										float tilePos = -10 * ((float)yPosition + 1);
										Vector2 positionSnap = new Vector2 (tilePos, tilePos);
										IBombSequence value = listData [yPosition];
										NormalBoardTile centerCube = new NormalBoardTile ();
										centerCube.LayerCubeData = new GenericCube[3];
										GenericCube cube = new GenericCube ();
										cube.Type = CubeType.ColorBomb;
										centerCube.LayerCubeData [1] = cube;
										centerCube.PositionInBoard = positionSnap;


										bombData.TileList.Add (centerCube);
										bombData.TileRaduisList.Add (null);
										for (int i = 0; i < 7; i++) {
												bombData.TileList.Add (null);
												bombData.TileRaduisList.Add (null);
										}

										if (value != null) {
						
												if (TempBombSequencePool == null) {
														TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
												}
												if (!TempBombSequencePool.ContainsKey (positionSnap)) {
														if(value.TileList.Count > 0)
														TempBombSequencePool.Add (positionSnap, value);
														for (int i = 0; i < value.TileList.Count; i++) {
																GenericBoardTileData nextCube = value.TileList [i];
																if (nextCube is NormalBoardTile && !PathList.Contains (nextCube) && CheckIsBombInside ((NormalBoardTile)nextCube)) {
																		CheckBombCubeSequence ((NormalBoardTile)nextCube, (int)originCube.Type);
																}
														}
												}
					
										}
								}



								// The main screen-bomb sequence is registered after all its
								// groups.
								if (bombData != null) {
				
										if (TempBombSequencePool == null) {
												TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
										}
										if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
												TempBombSequencePool.Add (tile.PositionInBoard, bombData);
										}
								}
						} else if (currentCubeType == CubeType.DoubleColor) {
								IBombSequence bombData = new BombSequenceData ();
								bombData.BombStep = 1;
								bombData.OriginateTile = tile;
								bombData.Type = CubeType.DoubleColor;
								
								// Fresh lists are assigned before the entries are added.
								bombData.TileList = new List<GenericBoardTileData> ();
								bombData.TileRaduisList = new List<List<GenericBoardTileData>> ();

								NormalBoardTile centerCube = new NormalBoardTile ();
								centerCube.LayerCubeData = new GenericCube[3];
								GenericCube cube = new GenericCube ();
								cube.Type = CubeType.ColorBomb;
								centerCube.LayerCubeData [1] = cube;
								centerCube.PositionInBoard = new Vector2 (-1, -1);
								
								bombData.TileList.Add (centerCube);
								bombData.TileRaduisList.Add (null);
								for (int i = 0; i < 12; i++) {
										bombData.TileList.Add (null);
										bombData.TileRaduisList.Add (null);
								}

								NormalBoardTile rightCenter = new NormalBoardTile ();
								rightCenter.LayerCubeData = new GenericCube[3];
								GenericCube rightCube = new GenericCube ();
								rightCube.Type = CubeType.ColorBomb;
								rightCenter.LayerCubeData [1] = rightCube;
								rightCenter.PositionInBoard = new Vector2 (-2, -2);
								
								bombData.TileList.Add (rightCenter);
								bombData.TileRaduisList.Add (null);



								// Assumes at least two path tiles, each with a layer-1 cube. The
								// first one's raw type picks the branch.
								int currentType = (int)PathList [0].LayerCubeData [1].Type;

								// If the first path cube is a ScreenBomb, its colour comes from
								// the cubes around it, and the second colour comes from the second
								// path cube.
								if (currentType == (int)CubeType.ScreenBomb) {
										currentType = GetSurroundCubeType (PathList [0].PositionInBoard);
										CheckBombCubeSequence (centerCube, currentType);
										// Unity's shared generator is reseeded from the current
										// UTC second (0 to 59) before any draw.
										UnityEngine.Random.seed = DateTime.UtcNow.Second;
										int secondType = (int)CubeManager.ChangeBombTypeToNormal (PathList [1].LayerCubeData [1].Type);
										int breakLoop = 0;
										// Rerolls while both colours match. A successful draw
										// stays in randomDoubleColorBomb and is reused by later
										// calls until it is reset to -1.
										while (currentType == secondType) {
												if (randomDoubleColorBomb == -1) {
														randomDoubleColorBomb = UnityEngine.Random.Range (0, 7);
												}
												secondType = randomDoubleColorBomb;
												// The loop gives up after 100 rerolls, leaving
												// secondType as it is, which may still equal the
												// first colour.
												if (breakLoop < 100) {
														// A drawn colour counts only if CubeManager holds at
														// least one cube of that plain type. Otherwise it
														// falls back to the first colour, which forces
														// another reroll.
														List<GenericCube> checkZeroItemExisted = CubeManager.inst.cubeList.FindAll (item => (int)CubeManager.ChangeBombTypeToNormal (item.Type) == secondType);
														if (checkZeroItemExisted.Count == 0 || secondType == currentType) {
																secondType = currentType;
																randomDoubleColorBomb = -1;
														}
														breakLoop++;
												} else {
														break;
												}
												// A pick that still matches clears the cache, so the
												// next round draws again.
												if (currentType == secondType) {
														randomDoubleColorBomb = -1;
												}
										}
										CheckBombCubeSequence (rightCenter, secondType);
								} else {
										CheckBombCubeSequence (centerCube, currentType);
										currentType = GetSurroundCubeType (PathList [1].PositionInBoard);
										UnityEngine.Random.seed = DateTime.UtcNow.Second;
										int breakLoop = 0;
										// The reroll compares against the first path cube's plain
										// type and follows the same cache, existence check and
										// 100-round cap as the other branch.
										while (currentType == (int)CubeManager.ChangeBombTypeToNormal (PathList [0].LayerCubeData [1].Type)) {
												if (randomDoubleColorBomb == -1) {
														randomDoubleColorBomb = UnityEngine.Random.Range (0, 7);
												}
												currentType = randomDoubleColorBomb;
												if (breakLoop < 100) {
														List<GenericCube> checkZeroItemExisted = CubeManager.inst.cubeList.FindAll (item => (int)CubeManager.ChangeBombTypeToNormal (item.Type) == currentType);
														// When no cube of the drawn colour exists, the value
														// falls back to the first cube's plain type, which
														// keeps the loop going.
														if (checkZeroItemExisted.Count == 0) {
																currentType = (int)CubeManager.ChangeBombTypeToNormal (PathList [0].LayerCubeData [1].Type);
																randomDoubleColorBomb = -1;
														}
														breakLoop++;
												} else {
														break;
												}
												if (currentType == (int)CubeManager.ChangeBombTypeToNormal (PathList [0].LayerCubeData [1].Type)) {
														randomDoubleColorBomb = -1;
												}
										}
										CheckBombCubeSequence (rightCenter, currentType);
								} 
				
								// Registered under the origin tile's position, the same first-come
								// rule as every other pattern.
								if (bombData != null) {
				
										if (TempBombSequencePool == null) {
												TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
										}
										if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
												TempBombSequencePool.Add (tile.PositionInBoard, bombData);
										}
								}
						}
				}
		}
    }
}
