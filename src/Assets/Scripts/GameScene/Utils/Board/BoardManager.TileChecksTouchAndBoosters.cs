/*
 * Decides where falling cubes go and how touch input is handled on the board. FindCrossTile lets a
 * movable cube slide diagonally into the row below when a neighbour in its row is blocked, and
 * uses CheckUsUpperTileIsBlockCube to confirm the target tile cannot be refilled from above. The
 * file also places the scene containers, counts destroyed or bottom-reached cubes toward the level
 * targets, and handles queued board messages such as spawns and portal transfers. It adjusts tile
 * colliders and extends PathList along straight links while the player drags, and applies
 * start-of-level boosters and gifts. Most methods read or write the shared boardData.TileList
 * (indexed [y][x]), the per-column drop points, PathList, GameTarget and GameConstraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.GameObject;
using UnityEngine;
using System.Collections;

namespace GameScene.Utils.Board
{
    /// <summary>
    /// Manager class of the game board.
    /// Control all the logic in game play.
    /// </summary>
        public partial class BoardManager : MonoBehaviour
        {
        #region Board Data methods

        /// <summary>
        /// Method that check if we are currently cross the drop point at the board tile with (x,y).
        /// </summary>
        /// <param name="boardPosX">The x coordinate.</param>
        /// <param name="boardPosY">The y coordinate.</param>
        /// <returns>The reference of the corsstiled</returns>
        private GenericBoardTileData FindCrossTile(int boardPosX, int boardPosY)
        {
            // Both per-column dictionaries must exist or the method returns null. It builds three
            // "blocker" results (above, left and right of the cube) and then picks a diagonal
            // target in row y+1 from those results. The method may lower boardPosY while checking
            // neighbours, and that changed row is also used by the later y == 0 test.
            if (cubeDropPointDictionary != null && cubeButtomPointDictionary != null)
            {
                // Only normal tiles can hold a sliding cube. Empty and block tiles fall through to
                // the final null.
                var currTile = boardData.TileList[boardPosY][boardPosX] as NormalBoardTile;
                if (currTile != null)
                {
                    // Rows at or below the column's bottom point never slide. For example, with a
                    // bottom point of 7, only rows 0 to 6 are checked.
                    if (boardPosY < cubeButtomPointDictionary[boardPosX])
                    {
                        GenericBoardTileData upperBlocker = null;
                        // On the top row nothing can be above, so upperBlocker stays null and the
                        // cube counts as open from above.
                        if (boardPosY != 0)
                        {
                            if (cubeDropPointDictionary[boardPosX] >= 0)
                            {
                                // The scan runs from the cube's own row up to the column's drop
                                // point, both included. An unmovable cube on the current tile
                                // therefore also counts as a blocker.
                                for (int ii = boardPosY; ii >= cubeDropPointDictionary[boardPosX]; ii--)
                                {
                                    if (boardData.TileList[ii][boardPosX] as NormalBoardTile != null)
                                    {
                                        var upperTile = boardData.TileList[ii][boardPosX] as NormalBoardTile;
                                        // A tile blocks if its layer-1 cube is unmovable. When the
                                        // layer-1 cube is movable, the layer-0 cube is checked as
                                        // well. A layer-0 cube with an empty layer 1 is never
                                        // checked.
                                        if (upperTile.LayerCubeData[1] != null)
                                        {
                                            var tempObj = CubeManager.inst.cubeConfigList[upperTile.LayerCubeData[1].Type];
                                            if (!tempObj.IsMovable)
                                            {
                                                upperBlocker = upperTile;
                                                // Setting ii to the drop point makes the loop's
                                                // decrement leave the range, so the scan stops at
                                                // the first unmovable cube.
                                                ii = cubeDropPointDictionary[boardPosX];
                                            }
                                            else if (upperTile.LayerCubeData[0] != null)
                                            {
                                                var tempObj1 = CubeManager.inst.cubeConfigList[upperTile.LayerCubeData[0].Type];
                                                if (!tempObj1.IsMovable)
                                                {
                                                    upperBlocker = upperTile;
                                                    ii = cubeDropPointDictionary[boardPosX];
                                                }
                                            }
                                        }
                                    }
                                    else if (boardData.TileList[ii][boardPosX] as EmpthyBlockBoardTile != null)
                                    {
                                        // A block tile is recorded but does not stop the scan, so
                                        // a later unmovable normal tile higher up can overwrite
                                        // it.
                                        upperBlocker = boardData.TileList[ii][boardPosX] as EmpthyBlockBoardTile;
                                    }
                                }
                            }
                            else
                            {
                                // A negative drop point means the column has no drop point of its
                                // own and is fed by a portal, if one exists. A portal ID of -1
                                // means there is none.
                                var searchPortalID = PortalManager.GetPortalIdAtColumn(boardPosX);
                                if (searchPortalID != -1)
                                {
                                    var result = PortalManager.GetPortalInPosition(searchPortalID);
                                    if (result != null)
                                    {
                                        int resultX = Convert.ToInt32(result.Value.x);
                                        int resultY = Convert.ToInt32(result.Value.y);
                                        var portalTile = (NormalBoardTile)boardData.TileList[resultY][resultX];
                                        if (portalTile.LayerCubeData[0] != null)
                                        {
                                            // The current tile is stored only as a marker meaning
                                            // "blocked from above". Only null versus non-null
                                            // matters later.
                                            upperBlocker = currTile;
                                        }
                                        else
                                        {
                                            // An empty layer 0 on the portal exit counts as open
                                            // from above. If the portal ID exists but has no
                                            // position, upperBlocker also stays null.
                                            upperBlocker = null;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no drop point and no portal, the column can never be
                                    // refilled, so it is marked blocked.
                                    upperBlocker = currTile;
                                }
                            }
                        }

                        // The left neighbour is checked only from column 1 onward. Column 0 has no
                        // left side, so it is never left-blocked.
                        GenericBoardTileData leftBlocker = null;
                        if (boardPosX != 0)
                        {
                            var leftChange = -1;
                            if (cubeDropPointDictionary.ContainsKey(boardPosX - 1))
                            {
                                leftChange = cubeDropPointDictionary[boardPosX - 1];
                                var curr = cubeDropPointDictionary[boardPosX];
                                // When this column's drop point is lower than the left column's,
                                // or the left column has none (-1), a cube sitting exactly on the
                                // drop point compares with the row above. For example, with curr =
                                // 3, leftChange = 1 and boardPosY = 3, boardPosY becomes 2 and row
                                // 2 of column x-1 is checked.
                                if (curr > leftChange || leftChange == -1)
                                {
                                    if (boardPosY > 0 && boardPosY == curr)
                                        boardPosY--;
                                }
                            }

                            if (boardData.TileList[boardPosY][boardPosX - 1] as NormalBoardTile != null)
                            {
                                var leftTile = boardData.TileList[boardPosY][boardPosX - 1] as NormalBoardTile;
                                // This uses the same unmovable rule as the upward scan: an
                                // unmovable layer 1, or a movable layer 1 over an unmovable layer
                                // 0.
                                if (leftTile.LayerCubeData[1] != null)
                                {
                                    var tempObj = CubeManager.inst.cubeConfigList[leftTile.LayerCubeData[1].Type];
                                    if (!tempObj.IsMovable)
                                    {
                                        leftBlocker = leftTile;
                                    }
                                    else if (leftTile.LayerCubeData[0] != null)
                                    {
                                        var tempObj1 = CubeManager.inst.cubeConfigList[leftTile.LayerCubeData[0].Type];
                                        if (!tempObj1.IsMovable)
                                        {
                                            leftBlocker = leftTile;
                                        }
                                    }
                                }

                                // If the left column is fed by a portal whose exit tile has a
                                // layer-0 cube, the left tile counts as a blocker even when its
                                // own cubes are movable.
                                var searchPortalID = PortalManager.GetPortalIdAtColumn(boardPosX - 1);
                                if (searchPortalID != -1)
                                {
                                    var result = PortalManager.GetPortalInPosition(searchPortalID);
                                    if (result != null)
                                    {
                                        int resultX = Convert.ToInt32(result.Value.x);
                                        int resultY = Convert.ToInt32(result.Value.y);
                                        var portalTile = (NormalBoardTile)boardData.TileList[resultY][resultX];
                                        if (portalTile.LayerCubeData[0] != null)
                                        {
                                            leftBlocker = leftTile;
                                        }
                                    }
                                }
                            }
                            else if (boardData.TileList[boardPosY][boardPosX - 1] as EmpthyBlockBoardTile != null)
                            {
                                leftBlocker = boardData.TileList[boardPosY][boardPosX - 1] as EmpthyBlockBoardTile;
                            }
                            else if (boardData.TileList[boardPosY][boardPosX - 1] as EmpthyBoardTile != null && boardPosY > 0)
                            {
                                // Next to an empty tile, the tile diagonally above it counts as a
                                // blocker only when it is a normal tile with both layers filled.
                                if (boardData.TileList[boardPosY - 1][boardPosX - 1] as NormalBoardTile != null && boardData.TileList[boardPosY - 1][boardPosX - 1].LayerCubeData[0] != null && boardData.TileList[boardPosY - 1][boardPosX - 1].LayerCubeData[1] != null)
                                {
                                    leftBlocker = boardData.TileList[boardPosY - 1][boardPosX - 1];
                                }
                            }
                        }

                        GenericBoardTileData rightBlocker = null;
                        // Column 8 is the last of the nine columns (0 to 8), so it has no right
                        // neighbour.
                        if (boardPosX != 8)
                        {
                            var rightChang = -1;
                            if (cubeDropPointDictionary.ContainsKey(boardPosX + 1))
                            {
                                rightChang = cubeDropPointDictionary[boardPosX + 1];
                                var curr = cubeDropPointDictionary[boardPosX];
                                if (curr > rightChang || rightChang == -1)
                                {
                                    // This mirrors the left check. After one decrement boardPosY
                                    // no longer equals curr, so the row is lowered at most once
                                    // per call.
                                    if (boardPosY > 0 && boardPosY == curr)
                                        boardPosY--;
                                }
                            }

                            if (boardData.TileList[boardPosY][boardPosX + 1] as NormalBoardTile != null)
                            {
                                var rightTile = boardData.TileList[boardPosY][boardPosX + 1] as NormalBoardTile;
                                if (rightTile.LayerCubeData[1] != null)
                                {
                                    var tempObj = CubeManager.inst.cubeConfigList[rightTile.LayerCubeData[1].Type];
                                    if (!tempObj.IsMovable)
                                    {
                                        rightBlocker = rightTile;
                                    }
                                    else if (rightTile.LayerCubeData[0] != null)
                                    {
                                        var tempObj1 = CubeManager.inst.cubeConfigList[rightTile.LayerCubeData[0].Type];
                                        if (!tempObj1.IsMovable)
                                        {
                                            rightBlocker = rightTile;
                                        }
                                    }
                                }

                                var searchPortalID = PortalManager.GetPortalIdAtColumn(boardPosX + 1);
                                if (searchPortalID != -1)
                                {
                                    var result = PortalManager.GetPortalInPosition(searchPortalID);
                                    if (result != null)
                                    {
                                        int resultX = Convert.ToInt32(result.Value.x);
                                        int resultY = Convert.ToInt32(result.Value.y);
                                        var portalTile = (NormalBoardTile)boardData.TileList[resultY][resultX];
                                        if (portalTile.LayerCubeData[0] != null)
                                        {
                                            rightBlocker = rightTile;
                                        }
                                    }
                                }
                            }
                            else if (boardData.TileList[boardPosY][boardPosX + 1] as EmpthyBlockBoardTile != null)
                            {
                                rightBlocker = boardData.TileList[boardPosY][boardPosX + 1] as EmpthyBlockBoardTile;
                            }
                            else if (boardData.TileList[boardPosY][boardPosX + 1] as EmpthyBoardTile != null && boardPosY > 0)
                            {
                                if (boardData.TileList[boardPosY - 1][boardPosX + 1] as NormalBoardTile != null && boardData.TileList[boardPosY - 1][boardPosX + 1].LayerCubeData[0] != null && boardData.TileList[boardPosY - 1][boardPosX + 1].LayerCubeData[1] != null)
                                {
                                    rightBlocker = boardData.TileList[boardPosY - 1][boardPosX + 1];
                                }
                            }
                        }

                        // Only a visible, movable top-layer cube can slide. In every other case
                        // the method ends with null.
                        if (currTile.LayerCubeData[1] != null)
                        {
                            var tempObj = CubeManager.inst.cubeConfigList[currTile.LayerCubeData[1].Type];
                            if (currTile.LayerCubeData[1].SceneObject != null && tempObj.IsMovable)
                            {
                                // If the cube is open from above, it slides toward the blocked
                                // side. The tile diagonally below a blocked neighbour cannot be
                                // filled straight down, so the cube fills it.
                                if (boardPosY == 0 || upperBlocker == null)
                                {
                                    if (leftBlocker != null && rightBlocker == null)
                                    {
                                        // Left blocked, right free: the candidate is the tile one
                                        // column left and one row down. The row below is not
                                        // bounds-checked here, because rows at the bottom point
                                        // were excluded earlier.
                                        var v2X1 = (int)currTile.PositionInBoard.x - 1;
                                        var v2Y1 = (int)currTile.PositionInBoard.y + 1;
                                        if (v2X1 >= 0)
                                        {
                                            if (boardData.TileList[v2Y1][v2X1] as NormalBoardTile != null)
                                            {
                                                var slideTile = (NormalBoardTile)boardData.TileList[v2Y1][v2X1];
                                                // The target must have an empty top layer and be
                                                // enabled in _slideAvaliableAtColumn, which is keyed
                                                // by the tile's board position. A missing key counts
                                                // as not allowed.
                                                if (slideTile.LayerCubeData[1] == null && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                                {
                                                    return slideTile;
                                                }
                                            }
                                        }
                                    }
                                    // Right blocked, left free: the mirror case, using column x+1.
                                    // If neither single-side case finds a target, the both-blocked
                                    // case below may still apply.
                                    if (rightBlocker != null && leftBlocker == null)
                                    {
                                        var v2X1 = (int)currTile.PositionInBoard.x + 1;
                                        var v2Y1 = (int)currTile.PositionInBoard.y + 1;
                                        if (v2X1 <= 8)
                                        {
                                            if (boardData.TileList[v2Y1][v2X1] as NormalBoardTile != null)
                                            {
                                                var slideTile = (NormalBoardTile)boardData.TileList[v2Y1][v2X1];
                                                if (slideTile.LayerCubeData[1] == null && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                                {
                                                    return slideTile;
                                                }
                                            }
                                        }
                                    }
                                    if (leftBlocker != null && rightBlocker != null)
                                    {
                                        // With both sides blocked, the isFallToLeftSide field
                                        // alternates the side across calls. If the flag is true,
                                        // left is tried and the flag is cleared. If left fails,
                                        // right is then tried and the flag is set again. If the
                                        // flag is false, only right is tried, and the flag is set.
                                        UnityEngine.Random.seed = DateTime.Now.Second;
                                        var randomSeed = UnityEngine.Random.Range(0, 2);
                                        var v2Y1 = (int)currTile.PositionInBoard.y + 1;

                                        if (isFallToLeftSide)
                                        {
                                            var v2X = (int)currTile.PositionInBoard.x - 1;
                                            isFallToLeftSide = false;
                                            if (v2X >= 0)
                                            {
                                                if (boardData.TileList[v2Y1][v2X] as NormalBoardTile != null)
                                                {
                                                    var slideTile = (NormalBoardTile)boardData.TileList[v2Y1][v2X];
                                                    if (slideTile.LayerCubeData[1] == null && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                                    {
                                                        return slideTile;
                                                    }
                                                }
                                            }
                                        }
                                        // This runs both after a failed left attempt in the same
                                        // call and when the flag was already false on entry.
                                        if (!isFallToLeftSide)
                                        {
                                            var v2X1 = (int)currTile.PositionInBoard.x + 1;
                                            isFallToLeftSide = true;
                                            if (v2X1 <= 8)
                                            {
                                                if (boardData.TileList[v2Y1][v2X1] as NormalBoardTile != null)
                                                {
                                                    var slideTile = (NormalBoardTile)boardData.TileList[v2Y1][v2X1];
                                                    if (slideTile.LayerCubeData[1] == null && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                                    {
                                                        return slideTile;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // If the cube itself is blocked from above, it may still slide
                                    // down-left, then down-right. This happens only when
                                    // CheckUsUpperTileIsBlockCube confirms the target is cut off
                                    // from its own drop point, so the slide does not compete with
                                    // a straight fall.
                                    var v2X = (int)currTile.PositionInBoard.x - 1;
                                    var v2Y = (int)currTile.PositionInBoard.y + 1;
                                    if (v2X >= 0)
                                    {
                                        if (boardData.TileList[v2Y][v2X] as NormalBoardTile != null)
                                        {
                                            var slideTile = (NormalBoardTile)boardData.TileList[v2Y][v2X];
                                            if (slideTile.LayerCubeData[1] == null && CheckUsUpperTileIsBlockCube(v2X, v2Y) && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                            {
                                                return slideTile;
                                            }
                                        }
                                    }

                                    var v2X1 = (int)currTile.PositionInBoard.x + 1;
                                    var v2Y1 = (int)currTile.PositionInBoard.y + 1;
                                    if (v2X1 <= 8)
                                    {
                                        if (boardData.TileList[v2Y1][v2X1] as NormalBoardTile != null)
                                        {
                                            var slideTile = (NormalBoardTile)boardData.TileList[v2Y1][v2X1];
                                            if (slideTile.LayerCubeData[1] == null && CheckUsUpperTileIsBlockCube(v2X1, v2Y1) && _slideAvaliableAtColumn.ContainsKey(slideTile.PositionInBoard) && _slideAvaliableAtColumn[slideTile.PositionInBoard] == true)
                                            {
                                                return slideTile;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This null means no diagonal move: missing dictionaries, a non-normal tile, the
            // bottom row reached, an immovable cube, or no free target.
            return null;
        }

        /// <summary>
        /// Method that check if the tiles above (x,y) up to the drop point hold an unmovable cube or a block.
        /// </summary>
        /// <param name="boardPosX">The x coordinate.</param>
        /// <param name="boardPosY">The y coordinate.</param>
        /// <returns>True- If the tile is cut off from the drop point above. False- Otherwise.</returns>
        private bool CheckUsUpperTileIsBlockCube(int boardPosX, int boardPosY)
        {
            // The method returns true when nothing can fall straight into (x,y), because an
            // unmovable cube or a block tile lies between it and the column's drop point, or
            // because the column has no drop point. Tiles at or above the drop point, and
            // non-normal tiles, give false.
            if (cubeDropPointDictionary != null && cubeButtomPointDictionary != null)
            {
                if (boardData.TileList[boardPosY][boardPosX] as NormalBoardTile != null)
                {
                    // A tile on or above the drop point row is fed directly, so it never counts as
                    // cut off.
                    if (boardPosY > cubeDropPointDictionary[boardPosX])
                    {
                        var changePosY = cubeDropPointDictionary[boardPosX];
                        if (changePosY >= 0)
                        {
                            // The scan starts one row above the tile, unlike the upward scan in
                            // FindCrossTile. The tile's own cube is ignored. For example, with y =
                            // 5 and drop point 2, rows 4, 3 and 2 are checked.
                            for (int ii = boardPosY - 1; ii >= changePosY; ii--)
                            {
                                if (boardData.TileList[ii][boardPosX] as NormalBoardTile != null)
                                {
                                    var upperTile = boardData.TileList[ii][boardPosX] as NormalBoardTile;
                                    if (upperTile.LayerCubeData[1] != null)
                                    {
                                        var tempObj = CubeManager.inst.cubeConfigList[upperTile.LayerCubeData[1].Type];
                                        if (!tempObj.IsMovable)
                                        {
                                            return true;
                                        }
                                        else if (upperTile.LayerCubeData[0] != null)
                                        {
                                            var tempObj1 = CubeManager.inst.cubeConfigList[upperTile.LayerCubeData[0].Type];
                                            if (!tempObj1.IsMovable)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                                else if (boardData.TileList[ii][boardPosX] as EmpthyBlockBoardTile != null)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // A negative drop point means no cube ever enters this column from
                            // above.
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Method that control all the logic that need to be register initially.
        /// </summary>
        private void GenerateAllCubeTranformInScene()
        {
            // This sets up the three named scene containers so that cubes, bombs and the
            // consequence layer share shareScale and the board offset. GameObject.Find returns
            // null for a missing name, so each of the three objects must exist in the scene, or
            // .transform throws.
            Debug.Log("GenerateAllCubeTranformInScene");

            UnityEngine.Random.seed = DateTime.Now.Second;
            var cubeTransform = UnityEngine.GameObject.Find("3_Cubes").transform;
            var bombTransform = UnityEngine.GameObject.Find("4_Bombs").transform;
            var consequenceTransform = UnityEngine.GameObject.Find("6_Consequence").transform;

            // This marks cube initialisation as started before the transforms are placed.
            isInitCube = true;

            bombTransform.localScale = new Vector3(shareScale, shareScale, 1);
            // Bombs and cubes sit 30 units below offsetY so that the two layers line up with each
            // other.
            bombTransform.localPosition = new Vector3(offsetX, offsetY - 30, 20);

            cubeTransform.localScale = new Vector3(shareScale, shareScale, 1);
            cubeTransform.localPosition = new Vector3(offsetX, offsetY - 30, 20);
            // The world-space z is then forced to cubeZPos, overriding the z of 20 just set
            // through localPosition. The bomb container keeps its local z.
            cubeTransform.position = new Vector3(cubeTransform.position.x, cubeTransform.position.y, cubeZPos);

            consequenceTransform.localScale = new Vector3(shareScale, shareScale, 1);
            consequenceTransform.localPosition = new Vector3(offsetX, offsetY, -10);
            // Likewise, the consequence layer's local z of -10 is replaced by the world z
            // consequenceZPos.
            consequenceTransform.position = new Vector3(consequenceTransform.position.x, consequenceTransform.position.y, consequenceZPos);
        }

        /// <summary>
        /// The flow control when the special bomb is reaching the buttom of bottom screen.
        /// </summary>
        /// <param name="cube">Reference of the special bomb in this case</param>
        private System.Collections.IEnumerator ReachButtomObject(GenericCube cube, string typeName)
        {
            // The coroutine waits half a second before removing the bomb, then credits the target.
            yield return new WaitForSeconds(0.5f);
            CubeManager.inst.DeSpawnCube(cube);

            foreach (LevelData.TARGET_TYPE target in Enum.GetValues(typeof(LevelData.TARGET_TYPE)))
            {
                // This matches typeName against each TARGET_TYPE name in lower case, so typeName
                // must already be all lower case. For example, "colorbomb" matches
                // TARGET_TYPE.ColorBomb.
                if (target.ToString().ToLower() == typeName)
                {
                    // The counter is found by the target's position in the level's targetType
                    // list, so the target must be listed there. Unlike ProcessTargetCube, this
                    // count is not clamped to targetNumber, and it also lowers currentObjective.
                    GameTarget[Main.inst.currentLevelData.targetType.IndexOf(target)]++;
                    currentObjective--;
                }
            }
        }
        #endregion

        #region BombCube methods && SpawnCube methods

        /// <summary>
        /// Method that control the objective status. 
        /// If the current objective is finished, it will update the objective bar value.
        /// </summary>
        /// <param name="type">The cube type that need to be update</param>
        private void ProcessTargetCube(CubeType type)
        {
            // This relies on the CubeType enum order: every type from Apple to MangoSurroundBomb
            // maps back to a normal fruit type, whose name is parsed as a TARGET_TYPE. A bomb
            // therefore counts for its fruit and, through the second if below, also for its bomb
            // kind. For example, MangoHBomb credits the fruit returned by ChangeBombTypeToNormal
            // and then VHBomb.
            if (type >= CubeType.Apple && type <= CubeType.MangoSurroundBomb)
            {
                CubeType normalType = CubeManager.ChangeBombTypeToNormal(type);
                // Enum.Parse throws ArgumentException if the normal type's name has no matching
                // TARGET_TYPE.
                var target = (LevelData.TARGET_TYPE)Enum.Parse(typeof(LevelData.TARGET_TYPE), normalType.ToString());
                ProcessTargetCube(target);
            }
            else if (type == CubeType.ColorBomb)
            {
                ProcessTargetCube(LevelData.TARGET_TYPE.ColorBomb);
            }
            // This is a separate if, not else-if, so bomb types already credited as fruit above
            // are also credited here.
            if (type >= CubeType.AppleHBomb && type <= CubeType.MangoHBomb ||
                type >= CubeType.AppleVBomb && type <= CubeType.MangoVBomb
                )
            {
                ProcessTargetCube(LevelData.TARGET_TYPE.VHBomb);
            }
            else if (type >= CubeType.AppleSurroundBomb && type <= CubeType.MangoSurroundBomb
                )
            {
                ProcessTargetCube(LevelData.TARGET_TYPE.SurroundBomb);
            }
        }

        /// <summary>
        /// The method adds one to the counter of every targetType entry equal to target, capped at
        /// that entry's targetNumber. For example, with targetNumber 10 and GameTarget 10, the
        /// count stays at 10. targetType and targetNumber are indexed as parallel lists. Nothing
        /// changes unless the objective is DestroyCube.
        /// </summary>
        private void ProcessTargetCube(LevelData.TARGET_TYPE target)
        {
            if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
            {
                for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++)
                {
                    if (Main.inst.currentLevelData.targetType[i] == target)
                    {
                        Debug.Log("RemoveTargetCube :" + target.ToString());
                        GameTarget[i] = GameTarget[i] + 1;
                        if (GameTarget[i] >= Main.inst.currentLevelData.targetNumber[i])
                            GameTarget[i] = Main.inst.currentLevelData.targetNumber[i];
                    }
                }
            }
        }

        /// <summary>
        /// Method that spawn an cube in scene.
        /// </summary>
        /// <param name="type"> The cube type need to spawn in args</param>
        private void SpawnCubeAtPortalOut(CubeType type, NormalBoardTile tile, int posX, int posY)
        {
            // The cube is spawned on the tile at (posX,posY) through CubeManager, and its sprite
            // is then animated to tile's layer-1 scene position. tile.LayerCubeData[1] must be
            // non-null by the time PositionInScene is read.
            var boardPosTile = (NormalBoardTile)boardData.TileList[posY][posX];
            CubeManager.inst.SpawnCubeInTileForPortal(type, boardPosTile, 40f);

            float distance = boardPosTile.LayerCubeData[1].SceneObject.position.y - tile.LayerCubeData[1].PositionInScene.y;
            float time = PhysicsUtil.GetTimeFromDistance(distance);
            Vector3 to = tile.LayerCubeData[1].PositionInScene;

            if (boardPosTile.LayerCubeData[1].SceneObject != null)
            {
                var trans = boardPosTile.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();
                // A cube that is already moving keeps its current animation and is not added to
                // cubeAnimList again here.
                if (!AnimationDriver.IsMoving(trans))
                {
                    AnimationDriver.SetupMovingSprite(trans, to, MAXRESET_CROSSCOUNT, new MathUtils.EaseEquation(Mathf.Lerp));
                    cubeAnimList.Add((boardPosTile.LayerCubeData[1]));
                }
            }
        }

        /// <summary>
        /// This drains boardMessageData once per call. While a bomb sequence delay is active,
        /// nothing is handled or cleared, so queued messages wait for a later call.
        /// </summary>
        private void ProcessBoardManagerMessage()
        {

            //When a cube clicked, try to receive any message passed down from cube
            if (!isDelayForBombSequence)
            {
                foreach (var data in boardMessageData)
                {
                    if (data.EventType == SpecialEvent.Event.SpawnNewCube)
                    {
                        //Data:
                        //0 : Vector2 -- X,Y position
                        //1 : CubeType -- CubeType to spawn
                        var sourceTile = ((NormalBoardTile)boardData.TileList[(int)((Vector2)data.Data[0]).y][(int)((Vector2)data.Data[0]).x]);

                        CubeManager.inst.SpawnCubeInTile((CubeType)data.Data[1], sourceTile);
                    }
                    // A MoveDown from a plugin cube moves a cube through a portal. Data[0] is the
                    // destination tile, Data[1] the type to create there, and Data[2] the portal
                    // ID whose position is the source tile.
                    if (data.From == SpecialEvent.From.PluginCube && data.EventType == SpecialEvent.Event.MoveDown)
                    {
                        var v2 = (Vector2)data.Data[0];
                        var type = (CubeType)data.Data[1];
                        int newPortalID = Convert.ToInt32(data.Data[2]);
                        var x = (int)v2.x;
                        var y = (int)v2.y;
                        // -1 means "not a time bomb". This sentinel decides later whether a
                        // countdown is carried over.
                        int remainCountDown = -1;
                        var currTile = (NormalBoardTile)boardData.TileList[y][x];
                        // This happens only when the destination is empty and the portal has a
                        // known position with a top-layer cube. In every other case the message is
                        // dropped by the Clear below.
                        if (currTile.LayerCubeData[1] == null)
                        {
                            if (PortalManager.GetPortalInPosition(newPortalID) != null)
                            {
                                var vc = (Vector2)PortalManager.GetPortalInPosition(newPortalID);
                                var result = (NormalBoardTile)boardData.TileList[(int)vc.y][(int)vc.x];
                                if (result.LayerCubeData[1] != null)
                                {
                                    // The source cube's move is recorded before it is despawned,
                                    // while its reference and board position are still valid.
                                    AddMovementStatus(result.LayerCubeData[1], result.LayerCubeData[1].PositionInBoard.x, result.LayerCubeData[1].PositionInBoard.y, false);

                                    if (CubeManager.IsTimeBomb(result.LayerCubeData[1].Type))
                                    {
                                        // The countdown is read now, because despawning the cube
                                        // loses it. It is reapplied to the new cube after the
                                        // spawn.
                                        remainCountDown = CubeManager.inst.GetTimeBombCountDown(result.LayerCubeData[1]);
                                    }

                                    // The cube's slide entry is removed and its layer slot cleared
                                    // before the replacement is spawned, so the source tile is
                                    // left empty for PullUpperTile.
                                    RemoveSlideDictionaryStatus(result.LayerCubeData[1]);
                                    CubeManager.inst.DeSpawnCube(result.LayerCubeData[1]);
                                    result.LayerCubeData[1] = null;
                                    // The destination tile is passed both as tile and as the (x,y)
                                    // position, so the cube is spawned there and animated to that
                                    // same tile's scene position.
                                    SpawnCubeAtPortalOut(type, currTile, x, y);
                                    if (remainCountDown != -1)
                                    {
                                        // The new cube inherits the remaining countdown, so moving
                                        // through a portal does not reset a time bomb.
                                        CubeManager.inst.SetTimeBomb(currTile.LayerCubeData[1], remainCountDown);
                                    }
                                    if (!cubeAnimList.Contains(currTile.LayerCubeData[1]))
                                    {
                                        cubeAnimList.Add(currTile.LayerCubeData[1]);
                                    }
                                    //Adjust the Pull up Tile Function
                                    int backupCorrectPos = Convert.ToInt32(vc.x);
                                    // This refills the emptied portal source tile from above in
                                    // its column.
                                    PullUpperTile(result, backupCorrectPos);
                                }
                            }
                        }
                    }
                }
                // Messages are cleared only after all of them are handled in this pass.
                boardMessageData.Clear();
            }
        }

        #endregion

        #region CubeTouched methods

        /// <summary>
        /// This shapes the tile colliders while a drag path is being drawn. First it disables tiles
        /// whose cube type differs from the path's type (bombs excepted). Then it re-enables
        /// sameColorlist, opens or closes the eight neighbours of the path end, shrinks colliders
        /// of path tiles near the end, and finally disables the end tile itself.
        /// </summary>
        private void ProcessTileCollider(List<List<NormalBoardTile>> sameColorlist)
        {
            // CheckCubeTypeInPathList gives an int compared against (int)CubeType. -1 skips the
            // first filter entirely.
            var waringCubeType = CheckCubeTypeInPathList();
            foreach (var col in boardData.TileList)
            {
                foreach (var row in col)
                {
                    if (row.TileSceneObject != null)
                    {
                        if (PathList.Count > 0 && !isRemoveingCubeBooster && !isSwapingCubeBooster && row.LayerCubeData[1] != null && waringCubeType != -1)
                        {
                            // H, V and surround bomb types (AppleHBomb to MangoSurroundBomb in
                            // enum order) keep their colliders regardless of colour.
                            if (row.LayerCubeData[1].Type < CubeType.AppleHBomb || row.LayerCubeData[1].Type > CubeType.MangoSurroundBomb)
                            {
                                if ((int)row.LayerCubeData[1].Type != waringCubeType && !isDestroyObstacleBooster)
                                    row.disableCollision();
                            }
                        }
                    }
                }
            }
            // PathList must be non-empty here. Indexing at Count - 1 on an empty list throws.
            var endPath = (NormalBoardTile)PathList[PathList.Count - 1];

            // This runs after the colour filter, so tiles in sameColorlist are always re-enabled,
            // even if the filter disabled them.
            foreach (var s in sameColorlist)
            {
                if (s != null)
                {
                    foreach (var tile in s)
                    {
                        if (tile != null)
                        {
                            tile.resetCollision();
                        }
                    }
                }
            }
            if (!isSwapingCubeBooster && !isRemoveingCubeBooster)
            {
                // The eight neighbours of the path end are checked, skipping the end itself.
                // Neighbours must be inside the 9 by 9 board.
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 && j == 0)
                            continue;
                        var findTilePos = new Vector2(endPath.PositionInBoard.x + i, endPath.PositionInBoard.y + j);
                        if (findTilePos.x >= 0 && findTilePos.x < 9 && findTilePos.y >= 0 && findTilePos.y < 9)
                        {
                            if (boardData.TileList[(int)findTilePos.y][(int)findTilePos.x] as NormalBoardTile != null)
                            {
                                var findColorTile = (NormalBoardTile)boardData.TileList[(int)findTilePos.y][(int)findTilePos.x];
                                if (findColorTile.LayerCubeData[1] != null)
                                {
                                    if (CheckAddTileDataToTilePath(findColorTile))
                                    {
                                        // Diagonal neighbours get an enlarged collider, while
                                        // orthogonal ones are reset to normal size. Either way the
                                        // tile stays selectable when CheckAddTileDataToTilePath
                                        // accepts it.
                                        if (i != 0 && j != 0)
                                        {
                                            findColorTile.EnlargeCollision();
                                        }
                                        else
                                        {
                                            findColorTile.resetCollision();
                                        }
                                    }
                                    else
                                    {
                                        // A neighbour that cannot join the path is disabled,
                                        // unless the destroy-obstacle booster is active.
                                        if (!isDestroyObstacleBooster)
                                            findColorTile.disableCollision();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (NormalBoardTile item in PathList)
            {
                // This is the squared distance to the end tile. A value of 2 or less means the
                // same tile or one of its eight neighbours. For example, with the end at (4,4), a
                // path tile at (3,5) gives 1+1 = 2 and is reduced, while one at (2,4) gives 4 and
                // is left as is.
                var test = (float)(Mathf.Pow(endPath.PositionInBoard.x - item.PositionInBoard.x, 2) + Mathf.Pow(endPath.PositionInBoard.y - item.PositionInBoard.y, 2));
                if (test <= 2)
                {
                    item.reduceCollision();
                }
            }
            // The end tile's collider is turned off last, after the loop above has reduced it.
            endPath.disableCollision();
        }

        /// <summary>
        /// This restores the default collider on every tile that has a scene object, undoing
        /// ProcessTileCollider.
        /// </summary>
        private void ResetAllTileCollider()
        {
            foreach (var col in boardData.TileList)
            {
                foreach (var row in col)
                {
                    if (row.TileSceneObject != null)
                    {
                        row.resetCollision();
                    }
                }
            }
        }

        /// <summary>
        /// The method classifies the end tile relative to the start as vertical, horizontal or
        /// diagonal, then hands the step direction to FindDirectLinkDir. The top flag means
        /// decreasing y, bottom means increasing y, left decreasing x and right increasing x. Any
        /// other offset returns false without changing PathList.
        /// </summary>
        private bool FindDirectLink(GenericBoardTileData startNode, GenericBoardTileData endNode)
        {
            Vector2 endPos = endNode.PositionInBoard;
            Vector2 startPos = startNode.PositionInBoard;

            // Check if end position is in the same column
            if (Mathf.Approximately(endPos.x, startPos.x))
            {
                // Above
                if (endPos.y < startPos.y)
                {
                    return FindDirectLinkDir(startNode, endNode, true, false, false, false);
                }
                // Below
                return FindDirectLinkDir(startNode, endNode, false, true, false, false);
            }
            // Check if end position is right or left
            if (Mathf.Approximately(endPos.y, startPos.y))
            {
                if (endPos.x > startPos.x) // Right
                {
                    return FindDirectLinkDir(startNode, endNode, false, false, false, true);
                }
                return FindDirectLinkDir(startNode, endNode, false, false, true, false); // Left
            }
            // Check for a diagonal
            var x = endPos.x - startPos.x;
            var y = endPos.y - startPos.y;
            // This test accepts only equal absolute offsets on whole-number positions. For
            // example, (2,2) to (4,4) gives |2-2| = 0 and counts as a diagonal, while (2,2) to
            // (5,3) gives |3-1| = 2 and returns false.
            if (Mathf.Abs(Mathf.Abs(x) - Mathf.Abs(y)) < 1)
            {

                if (endPos.y < startPos.y)
                {
                    if (endPos.x > startPos.x)
                    {
                        return FindDirectLinkDir(startNode, endNode, true, false, false, true);
                    }
                    return FindDirectLinkDir(startNode, endNode, true, false, true, false);
                }
                else
                {
                    if (endPos.x > startPos.x)
                    {
                        return FindDirectLinkDir(startNode, endNode, false, true, false, true);
                    }
                    return FindDirectLinkDir(startNode, endNode, false, true, true, false);
                }

            }
            return false;
        }
        /// <summary>
        /// The method walks from startNode toward endNode one tile at a time, appending every tile
        /// after the start (end included) to PathList. If any step fails, only the tiles this call
        /// added are removed and it returns false. It first needs a hintList entry containing both
        /// nodes. Both nodes must be NormalBoardTile, or the casts throw.
        /// </summary>
        private bool FindDirectLinkDir(GenericBoardTileData startNode, GenericBoardTileData endNode, bool top, bool bottom, bool left, bool right)
        {
            var testBoardTile = startNode;
            var tilePath = new List<NormalBoardTile>();

            var addedTiles = new List<GenericBoardTileData>();
            // The matching hint list only proves that a link exists. Its contents are not used for
            // the walk.
            foreach (var tilePathList in hintList)
            {
                if (tilePathList.Contains((NormalBoardTile)startNode) && tilePathList.Contains((NormalBoardTile)endNode))
                {
                    tilePath = tilePathList;
                    break;
                }
            }

            if (tilePath.Count == 0)
            {
                return false;
            }

            // perform a more careful search now that we know a link exists
            testBoardTile = startNode;
            do
            {
                // Convert.ToInt32 turns each flag into 1 or 0, so each step moves by (right -
                // left, bottom - top). For example, with bottom and right set, (2,2) steps to
                // (3,3) and then (4,4).
                var testX = Convert.ToInt32(testBoardTile.PositionInBoard.x) - System.Convert.ToInt32(left) + System.Convert.ToInt32(right);
                var testY = Convert.ToInt32(testBoardTile.PositionInBoard.y) - System.Convert.ToInt32(top) + System.Convert.ToInt32(bottom);

                testBoardTile = boardData.TileList[testY][testX];
                // A null slot ends the walk and undoes this call's additions, leaving earlier path
                // entries intact.
                if (testBoardTile == null) // found a wall -> invalid path
                {
                    foreach (var tempRemove in addedTiles)
                    {
                        PathList.Remove(tempRemove);
                    }
                    return false;
                }

                // Add the tile data to the path list ONLY IF they are viable; othrewise, remove those tiles from current path nad return false
                if (CheckAddTileDataToTilePath(testBoardTile))
                {
                    // Tiles are appended in step order, so the path end is the last tile reached.
                    PathList.Add(testBoardTile);
                    addedTiles.Add(testBoardTile);
                }
                else
                {
                    foreach (var tempRemove in addedTiles)
                    {
                        PathList.Remove(tempRemove);
                    }
                    return false;
                }

                // Check masking the tile until the end tile
            } while (PathList != null && testBoardTile != endNode);

            // The loop ends only when the step lands on the same object as endNode, so reaching it
            // means the whole line was accepted.
            return true;
        }

        #endregion

        #region Booster Method

        /// <summary>
        /// Method that control the behavior when the player press the confirm button for runing booster.
        /// </summary>
        public void StartGameBooster()
        {
            // Each start booster chosen before the level is applied once. Colour and VH bomb
            // boosters start coroutines that place the bombs and log an analytics event.
            var currBoosterList = BoosterManager.inst.GetStartGameBooster();

            foreach (var booster in currBoosterList)
            {
                switch (booster)
                {
                    case BoosterTypeDef.StartWithColorBoom:

                        StartCoroutine(ReplaceColorBombBooster());
                        FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetCBombBoost");
                        break;

                    case BoosterTypeDef.StartWithVHBoom:

                        StartCoroutine(ReplaceVHBombBooster());
                        FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetVHBombBoost");
                        break;

                    case BoosterTypeDef.FiveMoreMove:
                        // Extra moves are added only on move-limited levels, but the +5 bonus
                        // animation plays on every level.
                        if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
                        {
                            GameConstraint += 5;
                        }

                        // This animation runs even when GameConstraint was not changed.
                        StartCoroutine(GUIManager.inst.PlayBonusGameConstraint(5));
                        FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
                        break;

                    case BoosterTypeDef.TenMoreSecond:
                        if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
                        {
                            GameConstraint += 10;
                        }

                        // The time booster mirrors the move booster: +10 only on TimeAttack
                        // levels, and the animation always plays. No analytics event is logged for
                        // it.
                        StartCoroutine(GUIManager.inst.PlayBonusGameConstraint(10));
                        break;
                }
            }
        }

        /// <summary>
        /// Method that control the behavior when the player press the confirm button for cube game booster.
        /// </summary>
        public void StartGiftBooster()
        {
            // UseGift decides whether the gift applies for this level id. Nothing happens when it
            // returns false.
            bool cubeGiftUSed = GiftManager.inst.UseGift(Main.inst.currentLevelData.id, GiftTypeDef.MoreConstraintOne);
            if (cubeGiftUSed)
            {
                // A used gift adds 3 moves on move levels or 10 on TimeAttack levels. On any other
                // constraint nothing is added and no animation plays.
                if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
                {
                    GameConstraint += 3;
                    StartCoroutine(GUIManager.inst.PlayBonusGameConstraint(3));
                }
                else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
                {
                    GameConstraint += 10;
                    StartCoroutine(GUIManager.inst.PlayBonusGameConstraint(10));
                }
            }
        }




        #endregion

    }


}
