/*
 * Builds, for one bomb on a 9 by 9 board, the list of tiles it will blast, then follows any bombs
 * found in that list and records one sequence entry per bomb position in TempBombSequencePool.
 * CheckBombCubeSequence is the entry point and calls itself for each chained bomb.
 * CheckIsBombInside decides which hit tiles start a further call. The colour-bomb branch picks its
 * target type from CheckCubeTypeInPathList, from the calling bomb's type, or from
 * GetSurroundCubeType. The calls share AllBlastListForCheck, TileNoneScoreList,
 * TempBombSequencePool and TempStartTileBlast with the rest of the class; these are only added to
 * here, so their contents carry over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameScene.Utils.Board {
	public partial class BoardManager : MonoBehaviour {
		/// <summary>
		/// ดึง cube type มาเพื่อใช้แสดง effect ของ color bomb
		/// code จะค้นหา cube type ตามลำดับ : บน ขวา ซ้าย ล่าง
		/// ถ้าไม่เจอจะสุ่ม cube type ปกติ
		/// </summary>
		private int GetSurroundCubeType(Vector2 position) {
			// The position is cut to whole board indices. Neighbours are tried in this order: top
			// (y - 1), right (x + 1), left (x - 1), bottom (y + 1). The first neighbour holding a
			// Layer1 cube whose type is at or below ColorBomb wins, and its type is returned after
			// ChangeBombTypeToNormal. The bounds checks assume indices 0 to 8 on both axes.
			int x = (int)position.x, y = (int)position.y;

			//top
            if (y > 0) {
                Vector2 v1 = new Vector2(x, (y - 1));
                // A null tile, a tile that is not a NormalBoardTile, an empty Layer1, or a cube
                // type above ColorBomb all pass this direction over. The same four tests repeat
                // for the other three directions.
                if (boardData.TileList[(int)v1.y][(int)v1.x] != null && boardData.TileList[(int)v1.y][(int)v1.x] is GameScene.Data.Board.NormalBoardTile) {
                    GameScene.Data.Board.NormalBoardTile v1Tile = (GameScene.Data.Board.NormalBoardTile)boardData.TileList[(int)v1.y][(int)v1.x];
                    if (v1Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                        if ((int)v1Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type <= (int)CubeType.ColorBomb) {
                            return (int)CubeManager.ChangeBombTypeToNormal(v1Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type);
                        }
                    }
                }
            }

            //right
            if (x < 8) {
                Vector2 v2 = new Vector2((x + 1), y);
                if (boardData.TileList[(int)v2.y][(int)v2.x] != null && boardData.TileList[(int)v2.y][(int)v2.x] is GameScene.Data.Board.NormalBoardTile) {
                    GameScene.Data.Board.NormalBoardTile v2Tile = (GameScene.Data.Board.NormalBoardTile)boardData.TileList[(int)v2.y][(int)v2.x];
                    if (v2Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                        if ((int)v2Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type <= (int)CubeType.ColorBomb) {
                            return (int)CubeManager.ChangeBombTypeToNormal(v2Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type);
                        }
                    }
                }
            }

            //left
            if (x > 0) {
                Vector2 v3 = new Vector2((x - 1), y);
                if (boardData.TileList[(int)v3.y][(int)v3.x] != null && boardData.TileList[(int)v3.y][(int)v3.x] is GameScene.Data.Board.NormalBoardTile) {
                    GameScene.Data.Board.NormalBoardTile v3Tile = (GameScene.Data.Board.NormalBoardTile)boardData.TileList[(int)v3.y][(int)v3.x];
                    if (v3Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                        if ((int)v3Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type <= (int)CubeType.ColorBomb) {
                            return (int)CubeManager.ChangeBombTypeToNormal(v3Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type);
                        }
                    }
                }
            }

            //bottom
            if (y < 8) {
                Vector2 v4 = new Vector2(x, (y + 1));
                if (boardData.TileList[(int)v4.y][(int)v4.x] != null && boardData.TileList[(int)v4.y][(int)v4.x] is GameScene.Data.Board.NormalBoardTile) {
                    GameScene.Data.Board.NormalBoardTile v4Tile = (GameScene.Data.Board.NormalBoardTile)boardData.TileList[(int)v4.y][(int)v4.x];
                    if (v4Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                        if ((int)v4Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type <= (int)CubeType.ColorBomb) {
                            return (int)CubeManager.ChangeBombTypeToNormal(v4Tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type);
                        }
                    }
                }
            }

			// This point is reached only when no neighbour qualifies. Seeding with the current UTC
			// second resets the shared UnityEngine.Random state, so calls within the same second
			// draw the same value. Range with int arguments excludes its upper bound, so the
			// result is 0 to 6.
			UnityEngine.Random.seed = DateTime.UtcNow.Second;
			int replaceType = UnityEngine.Random.Range(0, 7);

			return replaceType;
		}

		/// <summary>
		/// หา cube type ปกติตัวแรกใน PathList ถ้าเป็น bomb จะแปลงเป็น type ปกติก่อน ถ้าไม่เจอคืนค่า -1
		/// </summary>
		private int CheckCubeTypeInPathList() {
            // Walks PathList in order and returns the first Layer1 cube type that lies in Apple to
            // Mango, either directly or after ChangeBombTypeToNormal. Tiles with an empty Layer1
            // are skipped, and so are tiles whose converted type still falls outside that range.
            // An empty PathList or no match gives -1, which the colour-bomb branch treats as not
            // found.
            for (int PathPointer = 0; PathPointer < PathList.Count; PathPointer++) {
                if (PathList[PathPointer].LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                    GameScene.Data.GameObject.Cubes.GenericCube cube = PathList[PathPointer].LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1];
                    if ((int)cube.Type >= (int)CubeType.Apple && (int)cube.Type <= (int)CubeType.Mango) {
                        return (int)cube.Type;
                    } else {
                        CubeType selectedType = CubeManager.ChangeBombTypeToNormal(cube.Type);

                        if ((int)selectedType >= (int)CubeType.Apple && (int)selectedType <= (int)CubeType.Mango) {
                            return (int)selectedType;
                        } else {
                            continue;
                        }
                    }
                }
            }

			return -1;
		}

        /// <summary>
        /// ตัวอย่าง code แบบ recursive
        /// </summary>
        private List<int> testRecursive(List<int> tmpData) {
            // Appends Count + 1 on each call and recurses until the list holds five entries.
            // Starting from null it returns [1, 2, 3, 4, 5]. A list that already holds five or
            // more entries gets one more entry and is returned at once.
            if (tmpData == null) {
                tmpData = new List<int>();
            }

            tmpData.Add(tmpData.Count + 1);

            if (tmpData.Count < 5) {
                return testRecursive(tmpData);
            }

            return tmpData;
        }

        /// <summary>
        /// ตรวจสอบว่า tile มี bomb ใน Layer1 ไหม
        /// ใช้ตอน CheckBombCubeSequence เพื่อประกาศหา bomb ตัวต่อ ๆ ไป
        /// </summary>
        private bool CheckIsBombInside(GameScene.Data.Board.NormalBoardTile tile) {
            // An empty Layer1 counts as no bomb. The test matches on the lower-cased enum name, so
            // any type whose name contains one of the four fragments qualifies. For example, a
            // name ending in HBomb lowers to "...hbomb" and returns true, while a name without any
            // of the fragments returns false.
            if (tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                GameScene.Data.GameObject.Cubes.GenericCube checkCube = tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1];
                if (checkCube.Type.ToString().ToLowerInvariant().Contains("surroundbomb") ||
                    checkCube.Type.ToString().ToLowerInvariant().Contains("hbomb") ||
                    checkCube.Type.ToString().ToLowerInvariant().Contains("vbomb") ||
                    checkCube.Type.ToString().ToLowerInvariant().Contains("colorbomb")) {

                  return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ตรวจสอบหา sequence ของ bomb ที่เกิด recursive
        /// </summary>
        /// <param name="currentCubeType">cube type ของ bomb ก่อนหน้า หรือ -1</param>
        private void CheckBombCubeSequence(GameScene.Data.Board.NormalBoardTile tile, int currentCubeType) {
            // Layer1 of the given tile must hold a cube, because its Type is read at once.
            // currentCubeType is -1 for the first bomb and the calling bomb's type in recursive
            // calls. It drives both the surround-bomb override below and the colour bomb's target
            // type.
            GameScene.Data.GameObject.Cubes.GenericCube tmpCube = tile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1];
            CubeConfig tmpConfig;
            GameScene.Data.Board.GenericBoardTileData tmpTile;
            GameScene.Data.Board.Interface.IBombSequence tmpData = null;
            string cubeTypeStr = tmpCube.Type.ToString();

            // A cube whose type lies outside AppleSurroundBomb to ColorBomb, reached from a
            // surround bomb and not itself a colour bomb, takes the calling bomb's type name and
            // is expanded as a 3 by 3 blast; tmpData.Type still records its own type. Example:
            // with currentCubeType equal to MangoSurroundBomb, the string becomes
            // "MangoSurroundBomb" and the first branch runs.
            if (
                 ((int)tmpCube.Type < (int)CubeType.AppleSurroundBomb) ||
                 ((int)tmpCube.Type > (int)CubeType.ColorBomb)
                )
            {
                if (
                    (currentCubeType >= (int)CubeType.AppleSurroundBomb && currentCubeType <= (int)CubeType.MangoSurroundBomb) &&
                    cubeTypeStr.ToLowerInvariant().Contains("colorbomb") == false
                )
                {
                    cubeTypeStr = ((CubeType)currentCubeType).ToString();
                }
            }

            // The branch is chosen by a substring of the type name. SurroundBomb, HBomb and VBomb
            // are matched case-sensitively and in that order; ColorBomb is matched
            // case-insensitively. A name matching none of them leaves the method without recording
            // anything.
            if (cubeTypeStr.Contains("SurroundBomb")) {
                tmpData = new GameScene.Data.Board.BombSequenceData();
                tmpData.BombStep = 9;
                tmpData.OriginateTile = tile;
                tmpData.Type = tmpCube.Type;
                tmpData.IsDelayForOriginalTile = true;
                // Adding the origin before the scan makes the centre cell fail the Contains test
                // below. It also keeps later calls in the chain from picking this tile up again.
                AllBlastListForCheck.Add(tile);
                // Scans the 3 by 3 block column by column (_x outer, _y inner), clipped to indices
                // 0 to 8; at corner (0, 0) only four cells are in range. Tiles that are not
                // NormalBoardTile, are already in AllBlastListForCheck, or are empty in both
                // layers are passed over. Neighbours are not marked here, only collected.
                for (int _x = -1; _x <= 1; _x += 1) {
                    for (int _y = -1; _y <= 1; _y += 1) {
                        if (tile.PositionInBoard.y + _y >= 0 && tile.PositionInBoard.y + _y < 9 && tile.PositionInBoard.x + _x >= 0 && tile.PositionInBoard.x + _x < 9) {
                            tmpTile = boardData.TileList[(int)tile.PositionInBoard.y + _y][(int)tile.PositionInBoard.x + _x];
                            if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                                if (AllBlastListForCheck.Contains(tmpTile) || 
                                    (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null && tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] == null)
                                ) {
                                    continue;
                                }

                                if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                                    // With Layer1 empty, the Layer2 cube's config decides. With
                                    // Layer1 present, only its config is read and Layer2 is
                                    // ignored. Either way a tile is added only when IsDesBlast is
                                    // set, and its radius entry is appended in the same step, so
                                    // TileList and TileRaduisList stay index-aligned.
                                    if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null) {
                                        if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] != null) {
                                            tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2].Type];
                                            if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                                tmpData.TileList.Add(tmpTile);
                                                tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)tmpTile));
                                            }
                                        }
                                    } else {
                                        tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type];
                                        if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                            // Only tiles whose Layer1 type compares at or below
                                            // Mango are also recorded in TileNoneScoreList. Other
                                            // blastable tiles go only into the blast lists.
                                            if ((int)tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type <= (int)CubeType.Mango) {
                                                //---------------------------------
                                                // Add tile that have cube union to NoneScoreList
                                                //---------------------------------
                                                TileNoneScoreList.Add(tmpTile);
                                            }
                                            tmpData.TileList.Add(tmpTile);
                                            tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)tmpTile));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Registers the blast under the bomb's board position. The pool is created on
                // first use. The ContainsKey guard keeps the first entry when the same position is
                // reached again, so Add never throws on a duplicate key.
                if (tmpData != null) {
                    //--------------
                    // ------- บันทึกข้อมูล recursive และ sequence  data -----
                    //--------------
                    if (TempBombSequencePool == null) {
                        TempBombSequencePool = new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard)) {
                        TempBombSequencePool.Add(tile.PositionInBoard, tmpData);
                    }
                }

                // Each hit tile that holds a bomb and is not on PathList starts its own call,
                // passing this bomb's type as currentCubeType. Each call adds its own tile to
                // AllBlastListForCheck before scanning, so a bomb that was already expanded is
                // skipped by later scans.
                for (int i = 0; i < tmpData.TileList.Count; i++) {
                    tmpTile = tmpData.TileList[i];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (PathList.Contains(tmpTile) == false && CheckIsBombInside((GameScene.Data.Board.NormalBoardTile)tmpTile)) {
                            
                            CheckBombCubeSequence((GameScene.Data.Board.NormalBoardTile)tmpTile, (int)tmpCube.Type);
                        }                        
                    }                    
                }
            } else if (cubeTypeStr.Contains("HBomb")) {
                // Horizontal blast. The origin is marked below before either row scan, so both
                // scans pass over it.
                tmpData = new GameScene.Data.Board.BombSequenceData();
                tmpData.BombStep = 2;
                tmpData.OriginateTile = tile;
                tmpData.Type = tmpCube.Type;
                List<GameScene.Data.Board.GenericBoardTileData> leftList = new List<GameScene.Data.Board.GenericBoardTileData>();
                List<GameScene.Data.Board.GenericBoardTileData> rightList = new List<GameScene.Data.Board.GenericBoardTileData>();
                AllBlastListForCheck.Add(tile);

                // Scans the row from the bomb's column toward higher x and collects tiles into
                // leftList. Tiles already marked are passed over without stopping the scan. A
                // Layer1 cube whose config has IsBlockBlast ends the scan after it has been
                // considered, so a blocker that is also IsDesBlast is included. A tile with only a
                // Layer2 cube, or a non-NormalBoardTile, never stops the scan.
                for (int i = (int)tile.PositionInBoard.x; i < 9; i++) {
                    tmpTile = boardData.TileList[(int)tile.PositionInBoard.y][i];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (AllBlastListForCheck.Contains(tmpTile)) {
                            continue;
                        }

                        if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null) {
                            if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] != null) {
                                tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2].Type];
                                if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                    leftList.Add(tmpTile);
                                }
                            }
                        } else {
                            tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type];
                            if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                leftList.Add(tmpTile);
                            }
                            if (tmpConfig.IsBlockBlast) {
                                break;
                            }
                        }
                    }
                }

                // Same scan toward lower x, collected in rightList. The start index repeats the
                // origin column, which is already marked and therefore skipped.
                for (int i = (int)tile.PositionInBoard.x; i >= 0; i -= 1) {
                    tmpTile = boardData.TileList[(int)tile.PositionInBoard.y][i];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (AllBlastListForCheck.Contains(tmpTile)) {
                            continue;
                        }

                        if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null) {
                            if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] != null) {
                                tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2].Type];
                                if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                    rightList.Add(tmpTile);
                                }
                            }
                        } else {
                            tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type];
                            if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                rightList.Add(tmpTile);
                            }
                            if (tmpConfig.IsBlockBlast) {
                                break;
                            }
                        }
                    }
                }

                // maxIndex is the length of the longer side, so the interleave below reaches every
                // tile on both sides.
                int maxIndex = 0;
                if (rightList.Count > leftList.Count) {
                    maxIndex = rightList.Count;
                } else {
                    maxIndex = leftList.Count;
                }

                // Interleaves the two sides one step at a time, rightList entry first. A missing
                // side is padded with null in both lists, so each step takes exactly two slots.
                // Example: rightList with 3 tiles and leftList with 1 gives TileList [r0, l0, r1,
                // null, r2, null], with nulls in the same places in the radius list.
                for (int i = 0; i < maxIndex; i++) {
                    if (i < rightList.Count) {
                        tmpData.TileList.Add(rightList[i]);
                        tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)rightList[i]));
                    } else {
                        tmpData.TileList.Add(null);
                        tmpData.TileRaduisList.Add(null);
                    }

                    if (i < leftList.Count) {
                        tmpData.TileList.Add(leftList[i]);
                        tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)leftList[i]));
                    } else {
                        tmpData.TileList.Add(null);
                        tmpData.TileRaduisList.Add(null);
                    }
                }

                // Pooled under the bomb's position with the same first-entry-wins rule as the
                // surround blast.
                if (tmpData != null) {
                    //--------------
                    // ------- บันทึกข้อมูล recursive และ sequence  data -----
                    //--------------
                    if (TempBombSequencePool == null) {
                        TempBombSequencePool = new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard)) {
                        TempBombSequencePool.Add(tile.PositionInBoard, tmpData);
                    }
                }

                // Null padding entries fail the NormalBoardTile test, so only real hit tiles can
                // start a recursive call.
                for (int i = 0; i < tmpData.TileList.Count; i++) {
                    tmpTile = tmpData.TileList[i];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (PathList.Contains(tmpTile) == false && CheckIsBombInside((GameScene.Data.Board.NormalBoardTile)tmpTile)) {
                            
                            CheckBombCubeSequence((GameScene.Data.Board.NormalBoardTile)tmpTile, (int)tmpCube.Type);
                        }
                    }
                }
            } else if (cubeTypeStr.Contains("VBomb")) {
                // Vertical version of the HBomb branch. It scans the bomb's column instead of its
                // row and marks the origin before scanning.
                tmpData = new GameScene.Data.Board.BombSequenceData();
                tmpData.BombStep = 2;
                tmpData.OriginateTile = tile;
                tmpData.Type = tmpCube.Type;
                List<GameScene.Data.Board.GenericBoardTileData> upList = new List<GameScene.Data.Board.GenericBoardTileData>();
                List<GameScene.Data.Board.GenericBoardTileData> downList = new List<GameScene.Data.Board.GenericBoardTileData>();
                AllBlastListForCheck.Add(tile);

                // Scans toward higher y into downList. It uses the same skip rules and the same
                // IsBlockBlast stopping rule as the row scans.
                for (int i = (int)tile.PositionInBoard.y; i < 9; i++) {
                    tmpTile = boardData.TileList[i][(int)tile.PositionInBoard.x];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (AllBlastListForCheck.Contains(tmpTile)) {
                            continue;
                        }

                        if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null) {
                            if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] != null) {
                                tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2].Type];
                                if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                    downList.Add(tmpTile);
                                }
                            }
                        } else {
                            tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type];
                            if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                downList.Add(tmpTile);
                            }
                            if (tmpConfig.IsBlockBlast) {
                                break;
                            }
                        }
                    }
                }

                // Scans toward lower y into upList. The origin row is already marked, so it is
                // skipped.
                for (int i = (int)tile.PositionInBoard.y; i >= 0; i -= 1) {
                    tmpTile = boardData.TileList[i][(int)tile.PositionInBoard.x];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (AllBlastListForCheck.Contains(tmpTile)) {
                            continue;
                        }
                        
                        if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] == null) {
                            if (tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2] != null) {
                                tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer2].Type];
                                if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                    upList.Add(tmpTile);
                                }
                            }
                        } else {
                            tmpConfig = CubeManager.inst.cubeConfigList[tmpTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type];
                            if (tmpConfig.IsDesBlast && !AllBlastListForCheck.Contains(tmpTile)) {
                                upList.Add(tmpTile);
                            }
                            if (tmpConfig.IsBlockBlast) {
                                break;
                            }
                        }
                    }
                }

                int maxIndex = 0;
                if (upList.Count > downList.Count) {
                    maxIndex = upList.Count;
                } else {
                    maxIndex = downList.Count;
                }

                // Interleaves upList before downList, so even slots hold the lower-y side and odd
                // slots the higher-y side. Null padding fills in where one side runs out. Example:
                // up 2 and down 0 gives [u0, null, u1, null].
                for (int i = 0; i < maxIndex; i++) {
                    if (i < upList.Count) {
                        tmpData.TileList.Add(upList[i]);
                        tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)upList[i]));
                    } else {
                        tmpData.TileList.Add(null);
                        tmpData.TileRaduisList.Add(null);
                    }

                    if (i < downList.Count) {
                        tmpData.TileList.Add(downList[i]);
                        tmpData.TileRaduisList.Add(GetRadianceBlast((GameScene.Data.Board.NormalBoardTile)downList[i]));
                    } else {
                        tmpData.TileList.Add(null);
                        tmpData.TileRaduisList.Add(null);
                    }
                }

                if (tmpData != null) {
                    //--------------
                    // ------- บันทึกข้อมูล recursive และ sequence  data -----
                    //--------------
                    if (TempBombSequencePool == null) {
                        TempBombSequencePool = new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard)) {
                        TempBombSequencePool.Add(tile.PositionInBoard, tmpData);
                    }
                }

                // As in the other branches, nulls are skipped, and each unvisited bomb tile not on
                // PathList recurses with this bomb's type.
                for (int i = 0; i < tmpData.TileList.Count; i++) {
                    tmpTile = tmpData.TileList[i];
                    if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                        if (PathList.Contains(tmpTile) == false && CheckIsBombInside((GameScene.Data.Board.NormalBoardTile)tmpTile)) {
                            
                            CheckBombCubeSequence((GameScene.Data.Board.NormalBoardTile)tmpTile, (int)tmpCube.Type);
                        }
                    }
                }
            } else if (cubeTypeStr.ToLowerInvariant().Contains("colorbomb")) {
                // The target type comes from PathList when this is the first bomb (currentCubeType
                // -1); otherwise it is the calling bomb's type. If it is still -1 after that, it
                // comes from the neighbours or from a random pick.
                int cubeType = -1;
                //-----------------
                // ค่า cube type ใหม่ที่ถูกดึงออกมาใช้ในการวนลูปหา cube type เพื่อใส่ effect การ blast
                //-----------------
                if (currentCubeType == -1) {
                    cubeType = CheckCubeTypeInPathList();
                } else {
                    cubeType = currentCubeType;
                }

                if (cubeType == -1) {
                    cubeType = GetSurroundCubeType(tile.PositionInBoard);
                }

                // A type in the AppleTimeBomb to ColorBomb range, such as one passed down from a
                // calling bomb, is reduced to its normal type. The board comparison below then
                // works on plain cube types.
                if (cubeType >= (int)CubeType.AppleTimeBomb && cubeType <= (int)CubeType.ColorBomb) {
                    cubeType = (int)CubeManager.ChangeBombTypeToNormal((CubeType)cubeType);
                }

                // This branch uses BombNoneSequenceData and, unlike the other branches, does not
                // add its own tile to AllBlastListForCheck before scanning.
                tmpData = new GameScene.Data.Board.BombNoneSequenceData();
                tmpData.BombStep = 8;
                tmpData.OriginateTile = tile;
                tmpData.Type = tmpCube.Type;
                tmpData.IsDelayForOriginalTile = true;
                // ---------------
                // recursive หา tiles ที่เป็น cube type เดียวกันทั้งหมดใน boardData
                // และหา bomb ข้างใน
                // ---------------
                if (cubeType != -1) {
                    // Scans the whole board row by row. Each Layer1 type is normalised the same
                    // way as cubeType. A tile matches when it equals cubeType and is not yet
                    // marked. Matched tiles are marked as they are added, so a later colour bomb
                    // in the chain cannot claim them again.
                    for (int i = 0; i < boardData.TileList.Count; i++) {
                        for (int j = 0; j < boardData.TileList[i].Count; j++) {
                            if (boardData.TileList[i][j] is GameScene.Data.Board.NormalBoardTile) {
                                GameScene.Data.Board.NormalBoardTile normalTile = (GameScene.Data.Board.NormalBoardTile)boardData.TileList[i][j];
                                
                                if (normalTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1] != null) {
                                    int _type = (int)normalTile.LayerCubeData[(int)GameScene.Data.Board.LayerType.Layer1].Type;
                                    if (_type >= (int)CubeType.AppleTimeBomb && _type <= (int)CubeType.ColorBomb) {
                                        _type = (int)CubeManager.ChangeBombTypeToNormal((CubeType)_type);
                                    }
                                    if (_type == cubeType && !AllBlastListForCheck.Contains(normalTile)) {
                                        if (TempBombSequencePool != null && TempBombSequencePool.Keys.Count > 0) {
                                            //--------------
                                            // ถ้าเป็น bomb ตัวสุดท้ายที่แตก วน recursive เราจะแยกไม่เข้าว่าอันไหนเป็น bomb อันสุดท้ายที่แตก code ข้างล่างเลยตรวจ cube type ก่อน recursive จะเปลี่ยนเลยข้ามไม่ให้วน
                                            //--------------

                                            Vector2 lastPosition = TempBombSequencePool.Keys.Last();
                                            // When the pool already has entries, the position from
                                            // Keys.Last() is looked up in ChangingCubeTypeList. If
                                            // that position has a pending type whose normal type
                                            // equals cubeType, this matching tile is left out of
                                            // the blast and stays unmarked.
                                            if (ChangingCubeTypeList.ContainsKey(lastPosition)) {
                                                CubeType changingType = CubeManager.ChangeBombTypeToNormal(ChangingCubeTypeList[lastPosition]);
                                                if ((int)changingType == cubeType) {
                                                    continue;
                                                }
                                            }
                                        }

                                        AllBlastListForCheck.Add(normalTile);

                                        tmpData.TileList.Add(normalTile);
                                        tmpData.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                    }
                                }
                            }
                        }
                    }

                    // Registration happens only inside the cubeType != -1 block, so a colour bomb
                    // with no target type leaves no pool entry. Otherwise the first entry for a
                    // position is kept.
                    if (tmpData != null) {
                        //--------------
                        // ------- บันทึกข้อมูล recursive และ sequence  data -----
                        //--------------
                        if (TempBombSequencePool == null) {
                            TempBombSequencePool = new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                        }

                        if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard)) {
                            TempBombSequencePool.Add(tile.PositionInBoard, tmpData);
                        }
                    }

                    // Recursion passes the colour bomb's own type. A chained colour bomb then runs
                    // that type through the same range check and ChangeBombTypeToNormal. A chained
                    // surround bomb does not take the override path, because ColorBomb is outside
                    // the surround range.
                    for (int i = 0; i < tmpData.TileList.Count; i++) {
                        tmpTile = tmpData.TileList[i];
                        if (tmpTile is GameScene.Data.Board.NormalBoardTile) {
                            if (PathList.Contains(tmpTile) == false && CheckIsBombInside((GameScene.Data.Board.NormalBoardTile)tmpTile)) {
                                //--------------
                                // ------- TempStartTileBlast เก็บไว้เช็กนิดหน่อย ตอนแสดง effect หน้าจอ parse แยก จะได้รู้ว่า bomb เกิดจากอะไร --------------
                                //--------------
                                if (TempStartTileBlast == null) {
                                    if (tmpData != null) {
                                        TempStartTileBlast = tmpData;
                                    }
                                }
                                if (PathList.Contains(tmpTile) == false) {
                                    CheckBombCubeSequence((GameScene.Data.Board.NormalBoardTile)tmpTile, (int)tmpCube.Type);
                                }                                
                            }
                        }
                    }
                }
            }
        }
    }
}
