/*
 * Handles radiance checks and two-bomb combinations on the board, and clears everything once a
 * path ends. The three radiance methods scan the same five cells around a tile whose layer-1 cube
 * emits: the tile itself and its four orthogonal neighbours on a fixed 9x9 grid. Neighbours whose
 * cube config accepts the effect are collected, either into shared lists or into a returned list.
 * IsCombineBomb decides whether a two-tile path qualifies, and ProcessCombineBomb maps the two
 * cube types to a combined bomb type applied at the second tile. ResetPathTileList returns pooled
 * path visuals to their pool, empties the shared lists and then calls ResetChangingCube, which
 * clears combine state and runs ProcessConsequence.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.Board.Interface;
using GameScene.Data;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Does its work only once ProcessCombineBomb has created ChangingCubeTypeList. The
        /// dictionary is cleared here rather than set to null, so every later call still clears the
        /// combine state and calls ProcessConsequence again.
        /// </summary>
        void ResetChangingCube()
        {
            if (ChangingCubeTypeList != null)
            {
                ChangingCubeTypeList.Clear();
                TempStartTileBlast = null;
                TempBombSequencePool = null;
                AllBlastListForCheck.Clear();
                ProcessConsequence();
            }
        }

        void UpdateChangingCube()
        {

        }

        /// <summary>
        /// Adds to TilePathBombNoneSequenceList, without duplicates, each tile in the five-cell
        /// cross whose layer-1 cube config has IsDesBlastRd. It does this only when this tile's own
        /// layer-1 cube has IsEmitBlastRd. The list is not cleared here, so results from several
        /// calls accumulate.
        /// </summary>
        void CheckRadianceBlastCube(NormalBoardTile tile)
        {
            GenericCube cube1 = tile.LayerCubeData[1];
            CubeConfig cb1 = CubeManager.inst.cubeConfigList[cube1.Type];
            if (cb1.IsEmitBlastRd)
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        // For i == 0 this passes j = -1, 0 and 1, and for any other i it passes
                        // only j == 0. The loop therefore visits the tile itself plus its four
                        // orthogonal neighbours and skips the diagonals. Because the centre is
                        // included, the tile adds itself when its own cube also has IsDesBlastRd.
                        if (i == 0 || (j == 0 && (i != 0 || j != 0)))
                        {
                            Vector2 pos = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            // Bounds are a fixed 9x9 grid. For example, a tile at (4,0) keeps
                            // (3,0), (5,0), (4,0) and (4,1), while (4,-1) is dropped.
                            if (pos.x >= 0 && pos.x < 9 &&
                                pos.y >= 0 && pos.y < 9)
                            {
                                // TileList is indexed row first, so y picks the row and x the
                                // column, and tiles that are not NormalBoardTile are skipped.
                                if (boardData.TileList[(int)pos.y][(int)pos.x] is NormalBoardTile)
                                {
                                    NormalBoardTile tileDes = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
                                    if (tileDes.LayerCubeData[1] != null)
                                    {
                                        CubeConfig cb2 = CubeManager.inst.cubeConfigList[tileDes.LayerCubeData[1].Type];

                                        if (cb2.IsDesBlastRd)
                                        {
                                            if (!TilePathBombNoneSequenceList.Contains(tileDes))
                                            {
                                                TilePathBombNoneSequenceList.Add(tileDes);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same cross scan and emitter check as CheckRadianceBlastCube, but the neighbour
        /// test is IsDesCombineRd and hits go into TileDrawRadiantList, which ResetPathTileList
        /// clears.
        /// </summary>
        void CheckRadianceCombineCube(NormalBoardTile tile)
        {
            GenericCube cube1 = tile.LayerCubeData[1];
            CubeConfig cb1 = CubeManager.inst.cubeConfigList[cube1.Type];
            if (cb1.IsEmitBlastRd)
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 || (j == 0 && (i != 0 || j != 0)))
                        {
                            Vector2 pos = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            if (pos.x >= 0 && pos.x < 9 &&
                                pos.y >= 0 && pos.y < 9)
                            {
                                if (boardData.TileList[(int)pos.y][(int)pos.x] is NormalBoardTile)
                                {
                                    NormalBoardTile tileDes = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
                                    if (tileDes.LayerCubeData[1] != null)
                                    {
                                        CubeConfig cb2 = CubeManager.inst.cubeConfigList[tileDes.LayerCubeData[1].Type];

                                        if (cb2.IsDesCombineRd)
                                        {
                                            if (!TileDrawRadiantList.Contains(tileDes))
                                            {
                                                TileDrawRadiantList.Add(tileDes);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a fresh list instead of shared state, so repeated calls do not affect each other.
        /// It returns the list empty when the tile has no layer-1 cube or when that cube does not
        /// emit.
        /// </summary>
        List<GenericBoardTileData> GetRadianceBlast(NormalBoardTile tile)
        {
            List<GenericBoardTileData> result = new List<GenericBoardTileData>();

            if (tile.LayerCubeData[1] == null)
            {
                return result;
            }

            GenericCube cube1 = tile.LayerCubeData[1];
            CubeConfig cb1 = CubeManager.inst.cubeConfigList[cube1.Type];
            if (cb1.IsEmitBlastRd)
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 || (j == 0 && (i != 0 || j != 0)))
                        {
                            Vector2 pos = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            if (pos.x >= 0 && pos.x < 9 &&
                                pos.y >= 0 && pos.y < 9)
                            {
                                if (boardData.TileList[(int)pos.y][(int)pos.x] is NormalBoardTile)
                                {
                                    NormalBoardTile tileDes = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
                                    if (tileDes.LayerCubeData[1] != null)
                                    {
                                        CubeConfig cb2 = CubeManager.inst.cubeConfigList[tileDes.LayerCubeData[1].Type];

                                        if (cb2.IsDesBlastRd)
                                        {
                                            if (!result.Contains(tileDes))
                                            {
                                                result.Add(tileDes);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Creates a new ChangingCubeTypeList, which makes later ResetChangingCube calls do their
		/// work. It then picks the combined type from the first two path tiles and passes it, with
		/// the second tile, to CheckBombCubeCombineSequence. The range checks depend on the
		/// declaration order of CubeType.
		/// </summary>
		void ProcessCombineBomb()
        {
            ChangingCubeTypeList = new Dictionary<Vector2, CubeType>();

            // PathList[0] and PathList[1] are read directly, so the path needs at least two tiles
            // that hold layer-1 cubes.
            CubeType cube1 = PathList[0].LayerCubeData[1].Type;
            CubeType cube2 = PathList[1].LayerCubeData[1].Type;
            // The table is symmetric, with range A being AppleHBomb..MangoSurroundBomb and range B
            // being CrossBomb..GrandCross. A+A gives CrossBomb, A+B gives GrandCross, A+ColorBomb
            // gives CrossColor, B+B gives LargeSurroundBomb, B+ColorBomb gives DoubleColor, and
            // ColorBomb+ColorBomb gives ScreenBomb. Any other pair makes no call, leaving the
            // dictionary empty.
            if (cube1 >= CubeType.AppleHBomb && cube1 <= CubeType.MangoSurroundBomb)
            {
                if (cube2 >= CubeType.AppleHBomb && cube2 <= CubeType.MangoSurroundBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossBomb);
                }
                else if (cube2 >= CubeType.CrossBomb && cube2 <= CubeType.GrandCross)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.GrandCross);
                }
                else if (cube2 == CubeType.ColorBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossColor);
                }
            }
            else if (cube1 >= CubeType.CrossBomb && cube1 <= CubeType.GrandCross)
            {
                if (cube2 >= CubeType.CrossBomb && cube2 <= CubeType.GrandCross)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.LargeSurroundBomb);
                }
                else if (cube2 == CubeType.ColorBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.DoubleColor);
                }
                else if (cube2 >= CubeType.AppleHBomb && cube2 <= CubeType.MangoSurroundBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.GrandCross);
                }
            }
            else if (cube1 == CubeType.ColorBomb)
            {
                if (cube2 >= CubeType.CrossBomb && cube2 <= CubeType.GrandCross)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.DoubleColor);
                }
                else if (cube2 == CubeType.ColorBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.ScreenBomb);
                }
                else if (cube2 >= CubeType.AppleHBomb && cube2 <= CubeType.MangoSurroundBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossColor);
                }
            }
        }

        /// <summary>
        /// Returns true only for a path of exactly two tiles whose layer-1 types both fall in
        /// AppleHBomb..GrandCross. When the count is two, both tiles must hold a layer-1 cube,
        /// since their types are read directly.
        /// </summary>
        bool IsCombineBomb()
        {
			// This gate is checked before the path is looked at. While the last unlocked level is
			// at or below GameRule.UnlockAllBuil, combining stays off except on the level whose id
			// is 3.
			if (Main.inst.userInfo.GetLastUnlockedLevel(true) <= (int)GameRule.UnlockAllBuil && GameSceeneManager.inst.CurrentLevelData.id != 3) {
				return false;
			}

            if (PathList == null)
            {
                return false;
            }
            
            if (PathList.Count == 2)
            {
                CubeType cube1 = PathList[0].LayerCubeData[1].Type;
                CubeType cube2 = PathList[1].LayerCubeData[1].Type;
                if (cube1 >= CubeType.AppleHBomb && cube1 <= CubeType.GrandCross &&
                cube2 >= CubeType.AppleHBomb && cube2 <= CubeType.GrandCross)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Reports true as soon as any cube animation is queued or any layer-1 cube's Transition is
        /// still moving. It returns false when boardData is null or when nothing is moving.
        /// </summary>
        public bool CheckAllCubeIsMoving()
        {
            bool result = false;
            if (boardData != null)
            {
                if (cubeAnimList.Count > 0)
                {
                    return true;
                }

                // The column count is taken from row 0, so every row is expected to have that
                // length. Rows are walked bottom to top within each column, and the first moving
                // cube ends the scan.
                int ROW = boardData.TileList.Count;

                // each column
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    // each row
                    for (int y = ROW - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            NormalBoardTile tile = (NormalBoardTile)boardData.TileList[y][x];
                            GenericCube cube = tile.LayerCubeData[1];

                            if (cube != null && cube.SceneObject != null)
                            {
                                Transition transition = cube.SceneObject.GetComponent<Transition>();

                                if (AnimationDriver.IsMoving(transition))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                }
                return false;
            }

            return result;
        }

        /// <summary>
        /// Tears down the current path: path visuals go back to pathPool, the shared selection,
        /// blast and consequence lists are emptied, and the combine state is reset.
        /// </summary>
        public void ResetPathTileList()
        {
            foreach (GenericBoardTileData tile in PathList)
            {
                if (tile is NormalBoardTile)
                {
                    if (((NormalBoardTile)tile).LineConnectObject != null)
                    {
                        // The reference is nulled after despawning, so a second reset does not
                        // hand the same pooled object back twice.
                        pathPool.Despawn(((NormalBoardTile)tile).LineConnectObject);
                        ((NormalBoardTile)tile).LineConnectObject = null;
                    }

                    if (((NormalBoardTile)tile).LineAnchorObject != null)
                    {
                        pathPool.Despawn(((NormalBoardTile)tile).LineAnchorObject);
                        ((NormalBoardTile)tile).LineAnchorObject = null;
                    }
                }
            }

            // A new list replaces PathList rather than clearing it, so any code still holding the
            // old list keeps its contents.
            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList.Clear();
            TileBlastList.Clear();
            
            ResetAllTileCollider();

            TempStartTileBlast = null;

			TempBombSequencePool = null;

            AllBlastListForCheck.Clear();

            // consequencePool may be null and is checked first, while ConsequenceList is cleared
            // unconditionally.
            if (consequencePool != null)
            {
                consequencePool.DespawnAll();
            }
            ConsequenceList.Clear();

            // This is called after the lists and pools above are emptied. It repeats part of that
            // clearing and runs ProcessConsequence only if a combine has created
            // ChangingCubeTypeList.
            ResetChangingCube();
            _currentCubeType = -1;
        }

    }
}
