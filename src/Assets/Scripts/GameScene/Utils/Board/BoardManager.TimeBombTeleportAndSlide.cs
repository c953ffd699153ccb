/*
 * Runs three pieces of board animation and bookkeeping for BoardManager: the chain explosion that
 * spreads from a time bomb whose countdown reached zero, the records of which cells are free while
 * cubes slide down columns, and the exchange of cubes between linked teleport tiles.
 * PlayTimeBombSequence and ProcessTeleportTile are coroutines. They set cube animation states
 * through CubeManager, wait, and then despawn or respawn cubes and trigger effects. The slide
 * helpers share two dictionaries: _cubeMovementRange maps a cube's board position to the
 * coordinates it covers, and _slideAvaliableAtColumn maps each of those coordinates to a flag.
 * PullUpperTile moves cubes down and records their path with the flag false, and the Remove
 * methods later set those coordinates back to true. Tiles are indexed as TileList[y][x]; layer 1
 * holds the main cube and layer 0 an overlay cube that the teleport swap rebuilds as a cage.
 */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Teleport;
using GameScene.Utils.Board;
using GameScene.Utils.GameObject;
using UnityEngine;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Explodes the board outward from the first time bomb whose countdown is 0, one
        /// Manhattan-distance ring per step, and then opens the debrief popup. Cubes are first put
        /// into the explode animation and kept in cubePlayingList. Each is despawned only once its
        /// Sprite child's animation has stopped, so a cube may survive several rings. If no entry
        /// has countdown 0, startFrom keeps its default (0,0) and the wave starts from tile index
        /// (0,0).
        /// </summary>
        public IEnumerator PlayTimeBombSequence()
        {
            float delayTime = 0;
            int tileCount = 0;
            Vector2 startFrom = new Vector2();
            Vector2 checkPos = new Vector2();

            // Holds cubes whose explode animation has started but which are not yet despawned.
            // desCubePlaying collects the cubes removed in a pass, so cubePlayingList is not
            // changed while it is being enumerated.
            List<GenericCube> cubePlayingList = new List<GenericCube>();
            List<GenericCube> desCubePlaying = new List<GenericCube>();

            // timeBombList pairs each time bomb cube with its countdown; only the first zero entry
            // in enumeration order is used.
            foreach (var pair in CubeManager.inst.timeBombList)
            {
                if (pair.Value == 0)
                {
                    startFrom = pair.Key.PositionInBoard;
                    break;
                }
            }

            yield return new WaitForSeconds(0.3f);
            Transform target =
                boardData.TileList[(int) startFrom.y][(int) startFrom.x].TileSceneObject.transform;
            // i is the ring radius. On a 9x9 board the farthest cell from any start is 16 steps
            // away (8+8), so radii 0 to 18 reach every cell.
            for (int i = 0; i <= 18; i ++)
            {
                tileCount = 0;
                for (int x = -i; x <= i; x++)
                {
                    for (int y = -i; y <= i; y++)
                    {
                        // Sqrt(Pow(v,2)) is |v|, so this is the Manhattan distance. Both terms are
                        // whole numbers, so the test keeps only cells at distance exactly i. For
                        // example, i=0 keeps the start cell alone, and i=2 keeps 8 cells such as
                        // (2,0), (1,1) and (0,-2).
                        float distance = Mathf.Sqrt(Mathf.Pow(y, 2)) + Mathf.Sqrt(Mathf.Pow(x, 2));
                        
                        if(distance > i || distance <= (i-1))
                            continue;
                        
                        checkPos = new Vector2((int) startFrom.x + x, (int) startFrom.y + y);
                        // Cells outside a fixed 9x9 range are skipped; the size is written here
                        // rather than read from TileList.
                        if(checkPos.x < 0 || checkPos.x >= 9 || checkPos.y < 0 || checkPos.y >= 9)
                            continue;
                        
                        // Every NormalBoardTile in the ring counts towards tileCount, even if
                        // nothing on it explodes, and that count decides whether this ring waits.
                        if (boardData.TileList[(int) checkPos.y][(int) checkPos.x] is NormalBoardTile)
                        {
                            var tile = (NormalBoardTile) boardData.TileList[(int) checkPos.y][(int) checkPos.x];
                                tileCount += 1;
                                // An occupied layer 0 shields the main cube, which is then left
                                // untouched.
                                if (tile.LayerCubeData[0] == null)
                                {
                                    var midLayerCube = tile.LayerCubeData[1];
                                    if (midLayerCube != null)
                                    {
                                        // Ice makers are skipped and survive the blast.
                                        if (midLayerCube.Type == CubeType.CrackedIceMaker ||
                                            midLayerCube.Type == CubeType.IceMaker)
                                        {
                                            continue;
                                        }

                                        // The cube is tracked only if SetAnimState accepts the
                                        // explode state; otherwise it stays on the board.
                                        if (CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROM_CUBE_EXPLODE,
                                            midLayerCube))
                                        {
                                            cubePlayingList.Add(midLayerCube);
                                        }

                                        // Special cubes are recognised by substring of their scene
                                        // object name, so any name containing a capital H or V
                                        // also matches. Their child named Particle System is
                                        // hidden while they explode.
                                        if (midLayerCube.SceneObject.name.Contains("Bomb") ||
                                            midLayerCube.SceneObject.name.Contains("H") ||
                                            midLayerCube.SceneObject.name.Contains("V") ||
                                            midLayerCube.SceneObject.name.Contains("3x3"))
                                        {
                                            var particleSystem =
                                               midLayerCube.SceneObject.FindChild("Particle System");
                                            if (particleSystem != null)
                                            {
                                                particleSystem.gameObject.SetActive(false);
                                            }
                                        }
                                    }
                                }
                                delayTime += Time.deltaTime;
                        }
                    }
                }

                // Waits one step only when the ring reached at least one normal tile. Rings lying
                // wholly off the board, beyond the reach from startFrom, pass without delay.
                if (tileCount > 0)
                {
                    yield return new WaitForSeconds(MAXRESET_CROSSCOUNT);
                }

                // Despawns each tracked cube whose Sprite animation has finished and plays a boom
                // effect at its tile. The start tile also gets a streak effect and the small bomb
                // sound. Cubes still animating stay in the list for the next ring.
                foreach (GenericCube cube in cubePlayingList)
                {
                    UnityEngine.GameObject sprite = cube.SceneObject.FindChild("Sprite").gameObject;
                    if (sprite != null && sprite.animation != null && !sprite.animation.isPlaying)
                    {
                        var tmpTile = (NormalBoardTile) boardData.TileList[(int)cube.PositionInBoard.y][(int)cube.PositionInBoard.x];
                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOM_FX_MASK, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
                        if (startFrom == tmpTile.PositionInBoard)
                        {
                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.STREAK_2, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
                            AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_S);
                        }
                        CubeManager.inst.DeSpawnCube(cube);
                        desCubePlaying.Add(cube);
                    }
                }
                // One sound is played for the whole batch, not one per cube.
                if (desCubePlaying.Count > 0)
                {
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH);
                }
                foreach (GenericCube des in desCubePlaying)
                {
                    cubePlayingList.Remove(des);
                }
                desCubePlaying.Clear();
            }
            
            // After the last ring, polls every MAXRESET_CROSSCOUNT seconds, despawning cubes as
            // their animations stop. The loop ends only when the list is empty. This pass plays no
            // sounds.
            while(cubePlayingList.Count > 0)
            {
                foreach (GenericCube cube in cubePlayingList)
                {
                    UnityEngine.GameObject sprite = cube.SceneObject.FindChild("Sprite").gameObject;
                    if (sprite != null && sprite.animation != null && !sprite.animation.isPlaying)
                    {
                        var tmpTile = (NormalBoardTile) boardData.TileList[(int)cube.PositionInBoard.y][(int)cube.PositionInBoard.x];
                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOM_FX_MASK, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
                        if (startFrom == tmpTile.PositionInBoard)
                        {
                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.STREAK_2, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
                        }
                        CubeManager.inst.DeSpawnCube(cube);
                        desCubePlaying.Add(cube);
                    }
                }
                foreach (GenericCube des in desCubePlaying)
                {
                    cubePlayingList.Remove(des);
                }
                desCubePlaying.Clear();
                yield return new WaitForSeconds(MAXRESET_CROSSCOUNT);
            }
            
            // Only after every explosion is done, tells the popup scene that the board is idle and
            // opens the debrief popup with the argument "Boom".
            MessageData msg = new MessageData();
            msg.To = (int) SCENE_TYPE.POPUP;//Debrief UI
            msg.From = (int) SCENE_TYPE.GAMEPLAY;
            msg.EventType = (int) EVENT_TYPE.BOARD_IDLE;
            SceneManager.inst.PushMessageData(msg);
            PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, "Boom");
        }
        
        /// <summary>
        /// Sets the slide flag of every coordinate recorded under the cube's current board position
        /// to status, adding any coordinate that is missing. Nothing happens if no range is stored
        /// under that position, so the cube must still sit where its range was recorded.
        /// </summary>
        void UpdateSlideDictionaryStatus(GenericCube cube, bool status)
        {
            if (_cubeMovementRange.ContainsKey(cube.PositionInBoard))
            {
                List<Vector2> cubeRange = _cubeMovementRange[cube.PositionInBoard];
                foreach (Vector2 movementCoordinate in cubeRange)
                {
                    if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                    {
                        _slideAvaliableAtColumn[movementCoordinate] = status;
                    }
                    else
                    {
                        _slideAvaliableAtColumn.Add(movementCoordinate, status);
                    }
                }
            }
        }
        /// <summary>
        /// Same as the cube overload, but keyed directly by a board position, for use when only the
        /// position is known.
        /// </summary>
        void UpdateSlideDictionaryStatus(Vector2 position, bool status)
        {
            if (_cubeMovementRange.ContainsKey(position))
            {
                List<Vector2> cubeRange = _cubeMovementRange[position];
                foreach (Vector2 movementCoordinate in cubeRange)
                {
                    if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                    {
                        _slideAvaliableAtColumn[movementCoordinate] = status;
                    }
                    else
                    {
                        _slideAvaliableAtColumn.Add(movementCoordinate, status);
                    }
                }
            }
        }

        /// <summary>
        /// Releases a cube's recorded range: every coordinate in it is set back to true and the
        /// entry is deleted. Later lookups under that position find nothing until a new range is
        /// added.
        /// </summary>
        void RemoveSlideDictionaryStatus(GenericCube cube)
        {
            if (_cubeMovementRange.ContainsKey(cube.PositionInBoard))
            {
                List<Vector2> cubeRange = _cubeMovementRange[cube.PositionInBoard];
                foreach (Vector2 movementCoordinate in cubeRange)
                {
                    if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                    {
                        _slideAvaliableAtColumn[movementCoordinate] = true;
                    }
                    else
                    {
                        _slideAvaliableAtColumn.Add(movementCoordinate, true);
                    }
                }
                _cubeMovementRange.Remove(cube.PositionInBoard);
            }
        }
        /// <summary>
        /// Position-keyed form of the release above, with the same effect on both dictionaries.
        /// </summary>
        void RemoveSlideDictionaryStatus(Vector2 position)
        {
            if (_cubeMovementRange.ContainsKey(position))
            {
                List<Vector2> cubeRange = _cubeMovementRange[position];
                foreach (Vector2 movementCoordinate in cubeRange)
                {
                    if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                    {
                        _slideAvaliableAtColumn[movementCoordinate] = true;
                    }
                    else
                    {
                        _slideAvaliableAtColumn.Add(movementCoordinate, true);
                    }
                }
                _cubeMovementRange.Remove(position);
            }
        }
        /// <summary>
        /// Records the column cells a cube covers when it slides from the target row to the current
        /// row, and sets their flag to status. The list runs from targetY+1 to currentY inclusive
        /// at x = currentPosX. For currentY 5 and targetY 2 it holds (x,3), (x,4) and (x,5): the
        /// destination and the cells passed through, but not the origin. If targetY is not below
        /// currentY the list is empty, yet it still replaces any earlier range.
        /// </summary>
        void AddMoveMentRangeStatus(GenericCube cube, float currentPosX, float targetPosX, float currentPosY, float targetPosY, bool status)
        {
            Vector2 currentPos = new Vector2(currentPosX, currentPosY);
            Vector2 targetPos = new Vector2(targetPosX, targetPosY);

            // Convert.ToInt32 rounds to the nearest whole number, so whole-number board
            // coordinates pass through unchanged.
            int currentPosYInt = Convert.ToInt32(currentPosY);
            int targetPosYInt = Convert.ToInt32(targetPosY)+1;

            List<Vector2> movementCoordinateList = new List<Vector2>();

            for (int i = targetPosYInt; i <= currentPosYInt; i++)
            {
                Vector2 movementCoordinate = new Vector2 (currentPosX, i);
                movementCoordinateList.Add(movementCoordinate);
            }

            // A new range replaces the old one under this key. Coordinates that were only in the
            // replaced range keep whatever flag they had.
            if (_cubeMovementRange.ContainsKey(cube.PositionInBoard))
            {
                _cubeMovementRange[cube.PositionInBoard] = movementCoordinateList;
            }
            else
            {
                _cubeMovementRange.Add(cube.PositionInBoard, movementCoordinateList);
            }

            foreach (Vector2 movementCoordinate in movementCoordinateList)
            {
                if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                {
                    _slideAvaliableAtColumn[movementCoordinate] = status;
                }
                else
                {
                    _slideAvaliableAtColumn.Add(movementCoordinate, status);
                }
            }
        }
        /// <summary>
        /// Records a single cell, the given position, as the cube's range and flags it with status,
        /// replacing any earlier range stored under the cube's position.
        /// </summary>
        void AddMovementStatus(GenericCube cube, float currentPosX, float currentPosY, bool status )
        {
            Vector2 currentPos = new Vector2(currentPosX, currentPosY);

            List<Vector2> movementCoordinateList = new List<Vector2>();

            movementCoordinateList.Add(currentPos);

            if (_cubeMovementRange.ContainsKey(cube.PositionInBoard))
            {
                _cubeMovementRange[cube.PositionInBoard] = movementCoordinateList;
            }
            else
            {
                _cubeMovementRange.Add(cube.PositionInBoard, movementCoordinateList);
            }

            foreach (Vector2 movementCoordinate in movementCoordinateList)
            {
                if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                {
                    _slideAvaliableAtColumn[movementCoordinate] = status;
                }
                else
                {
                    _slideAvaliableAtColumn.Add(movementCoordinate, status);
                }
            }
        }
        /// <summary>
        /// Records two cells, the current and the target position, as the cube's range. Unlike the
        /// other Add methods it never replaces an entry: if the cube's position already has a
        /// range, nothing is stored and no flag changes.
        /// </summary>
        void AddCrossMoveMentRangeStatus(GenericCube cube, float currentPosX, float targetPosX, float currentPosY, float targetPosY, bool status)
        {
            Vector2 currentPos = new Vector2(currentPosX, currentPosY);
            Vector2 targetPos = new Vector2(targetPosX, targetPosY);

            List<Vector2> movementCoordinateList = new List<Vector2>();

            movementCoordinateList.Add(currentPos);
            movementCoordinateList.Add(targetPos);

            if (!_cubeMovementRange.ContainsKey(cube.PositionInBoard))
            {
                _cubeMovementRange.Add(cube.PositionInBoard, movementCoordinateList);

                foreach (Vector2 movementCoordinate in movementCoordinateList)
                {
                    if (_slideAvaliableAtColumn.ContainsKey(movementCoordinate))
                    {
                        _slideAvaliableAtColumn[movementCoordinate] = status;
                    }
                    else
                    {
                        _slideAvaliableAtColumn.Add(movementCoordinate, status);
                    }
                }

            }

        }
        void PlayAimForDebugAt(Vector2 pos, bool status)
        {

        }
        /// <summary>
        /// Fills empty main-layer slots in one column by pulling down the cube of the tile
        /// FindUpperTile returns. Rows are walked from the last index to the first. Pulling a cube
        /// empties its old tile, and if that tile has a smaller row index it is reached later in
        /// the same pass and filled in turn.
        /// </summary>
        void PullUpperTile(NormalBoardTile currentTile, int column)
        {
            int rowCount = boardData.TileList.Count;
            for (int i = rowCount - 1; i >= 0; i--)
            {
                if (boardData.TileList[i][column] is NormalBoardTile)
                {
                    var tile = (NormalBoardTile)boardData.TileList[i][column];
                    // Only layer 1 decides whether a slot is empty; layer 0 of this tile is not
                    // checked.
                    if (tile.LayerCubeData[1] == null)
                    {
                        Vector3 emptyPos = tile.PositionInScene;
                        var upperTile =
                            (NormalBoardTile)this.FindUpperTile((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y);
                        if (upperTile != null)
                        {
                            // PhysicsUtil turns the scene-space height between the two tiles into
                            // the move duration.
                            float distance = upperTile.PositionInScene.y - tile.PositionInScene.y;
                            float time = PhysicsUtil.GetTimeFromDistance(distance);
                            // A cube is pulled only if it has a scene object, no pending output
                            // messages, and a Transition that is not already moving. Otherwise the
                            // slot stays empty until a later call.
                            if (upperTile.LayerCubeData[1] != null && upperTile.LayerCubeData[1].SceneObject != null &&
                                upperTile.LayerCubeData[1].OutputMessageList.Count == 0)
                            {
                                Transition moveTransition =
                                    upperTile.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();
                                if (!AnimationDriver.IsMoving(moveTransition))
                                {
                                        // emptyPos is a Vector3 copy, so the z offset moves only
                                        // the animation target and leaves tile.PositionInScene
                                        // unchanged.
                                        emptyPos += new Vector3(0, 0, 50);
                                    AnimationDriver.SetupMovingSprite(moveTransition, emptyPos, time, Mathf.Lerp);
                                    // cubeAnimList holds each moving cube once, however many times
                                    // it is pulled.
                                    if(!cubeAnimList.Contains(upperTile.LayerCubeData[1]))
                                    {
                                        cubeAnimList.Add(upperTile.LayerCubeData[1]);
                                    }

                                    // The board data changes at once, before the animation ends:
                                    // the cube now belongs to row i and the upper slot is cleared,
                                    // so later checks in this pass see the new layout.
                                    upperTile.LayerCubeData[1].SetBoardPosition(column, i);
                                    ((NormalBoardTile)boardData.TileList[i][column]).LayerCubeData[1] =
                                        upperTile.LayerCubeData[1];
                                    ((NormalBoardTile)boardData.TileList[i][column]).LayerCubeData[1].SetBoardPosition(
                                        column, i);
                                    upperTile.LayerCubeData[1] = null;
                                    // The range is stored under the destination, which
                                    // SetBoardPosition has just set. Its cells, from below the
                                    // upper tile down to row i, are flagged false until a Remove
                                    // call releases them.
                                    AddMoveMentRangeStatus(((NormalBoardTile)boardData.TileList[i][column]).LayerCubeData[1], tile.PositionInBoard.x, upperTile.PositionInBoard.x, tile.PositionInBoard.y, upperTile.PositionInBoard.y, false);
                                }
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Exchanges the cubes within each group of linked teleport tiles by a fixed rotation, with
        /// switch-in and switch-out animations around it. Cube types, time bomb countdowns and cage
        /// positions are copied into dictionaries and rotated between positions. Every affected
        /// tile is then cleared and respawned from those records; the existing cube objects are not
        /// moved. Collision on teleport tiles stays disabled until the end, and isBoardIdle is
        /// false until the rotation data is built.
        /// </summary>
        IEnumerator ProcessTeleportTile()
        {
            isBoardIdle = false;
            var teleportDic = TeleportManager.TeleportDictionary;
            var changingCubeTypeList = new Dictionary<Vector2, CubeType>();
            var countTimeBomb = new Dictionary<Vector2, int>();
            var cagePosList = new List<Vector2>();
            
            foreach (var pair in TeleportManager.TeleportDictionary)
            {
                NormalBoardTile firstTile = null;
                bool isHaveBasket = false;
                // Beach ball handling: firstTile is the previous tile in this group that held a
                // main cube. If a beach ball follows such a tile, that earlier tile is added to
                // AllBlastListForCheckSpecial. If the beach ball is the first occupied tile,
                // isHaveBasket is set and each later occupied tile in the group is added instead.
                foreach (var teleport in pair.Value)
                {
                    var tmpTile =
                        (NormalBoardTile) boardData.TileList[(int) teleport.PositionInBoard.y][
                            (int) teleport.PositionInBoard.x];
                    if (tmpTile.LayerCubeData[1] != null)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_IN, tmpTile.LayerCubeData[1]);
                        if(tmpTile.LayerCubeData[1].Type == CubeType.BeachBall)
                        {
                            if(firstTile != null)
                            {
                                AllBlastListForCheckSpecial.Add(firstTile);
                            }
                            else
                            {
                                isHaveBasket = true;
                            }
                        }
                        else if(isHaveBasket)
                        {
                            AllBlastListForCheckSpecial.Add(tmpTile);
                        }
                        firstTile = tmpTile;
                    }
                    if (tmpTile.LayerCubeData[0] != null)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_IN, tmpTile.LayerCubeData[0]);
                    }
                }
            }

            // Clears the blast check list, starts a fresh bomb sequence pool and redraws; this is
            // skipped while the pool is null.
            if (TempBombSequencePool != null)
            {
                AllBlastListForCheck.Clear();
                TempBombSequencePool =
                    new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                ProcessDraw();
            }
            
            // Lets the switch-in animations play before the cubes are replaced.
            yield return new WaitForSeconds(0.5f);

            foreach (var pair in TeleportManager.TeleportDictionary)
            {
                // Holds the group's positions in teleport order; the rotation below also reorders
                // this list.
                var swapingList = new List<Vector2>();
                foreach (var teleport in pair.Value)
                {
                    swapingList.Add(teleport.PositionInBoard);
                    var tmpTile =
                        (NormalBoardTile) boardData.TileList[(int) teleport.PositionInBoard.y][
                            (int) teleport.PositionInBoard.x];
                    // Collision is turned off here and restored by resetCollision after the final
                    // wait.
                    tmpTile.disableCollision();
                    if (tmpTile.LayerCubeData[1] != null)
                    {
                        var cubeType = (CubeType)(-1);
                        cubeType = tmpTile.LayerCubeData[1].Type;
                        // Time bombs are recognised by enum range, so every CubeType declared
                        // between AppleTimeBomb and MangoTimeBomb counts. Their countdown is saved
                        // under the current position.
                        if (cubeType >= CubeType.AppleTimeBomb && cubeType <= CubeType.MangoTimeBomb)
                        {
                            countTimeBomb[tmpTile.PositionInBoard] =
                                CubeManager.inst.GetTimeBombCountDown(tmpTile.LayerCubeData[1]);
                        }
                        // Keep for destory here. This section is needed.
                        changingCubeTypeList[tmpTile.PositionInBoard] = tmpTile.LayerCubeData[1].Type;
                    }
                    else
                    {
                        // DummyBomb marks an empty slot; it takes part in the rotation but is
                        // never spawned.
                        changingCubeTypeList[tmpTile.PositionInBoard] = CubeType.DummyBomb;
                    }
                    if (tmpTile.LayerCubeData[0] != null)
                    {
                        //Keep for spawn after
                        cagePosList.Add(tmpTile.PositionInBoard);
                    }
                    // A path running through a teleport tile is reset before the swap.
                    if (PathList.Count > 0 && PathList.Contains(tmpTile))
                    {
                        ResetPathTileList();
                    }
                }


                // Rotates by swapping each entry with slot 0 and then swapping the list entries
                // too. For positions A, B, C holding a, b, c: i=1 gives A=b, B=a and the list
                // [B,A,C]; i=2 swaps C with B, giving A=b, B=c, C=a. Each position takes the next
                // one's content and the last takes the first's; with two teleports this is a plain
                // exchange.
                for (int i = 1; i < swapingList.Count; i++)
                {
                    // Countdowns follow their cube: they are exchanged when both positions have
                    // one, and moved when only one does.
                    if (countTimeBomb.ContainsKey(swapingList[i]) && countTimeBomb.ContainsKey(swapingList[0]))
                    {
                        var tmpCountTimeBomb = countTimeBomb[swapingList[i]];
                        countTimeBomb[swapingList[i]] = countTimeBomb[swapingList[0]];
                        countTimeBomb[swapingList[0]] = tmpCountTimeBomb;
                    }
                    else if (countTimeBomb.ContainsKey(swapingList[i]))
                    {
                        countTimeBomb[swapingList[0]] = countTimeBomb[swapingList[i]];
                        countTimeBomb.Remove(swapingList[i]);
                    }
                    else if (countTimeBomb.ContainsKey(swapingList[0]))
                    {
                        countTimeBomb[swapingList[i]] = countTimeBomb[swapingList[0]];
                        countTimeBomb.Remove(swapingList[0]);
                    }


                    // Every position in the group got a type entry above, so both keys exist here.
                    var tmpType = changingCubeTypeList[swapingList[i]];
                    changingCubeTypeList[swapingList[i]] = changingCubeTypeList[swapingList[0]];
                    changingCubeTypeList[swapingList[0]] = tmpType;

                    // A cage moves only when exactly one of the two positions has one; when both
                    // or neither do, nothing changes.
                    if (!cagePosList.Contains(swapingList[0]) || !cagePosList.Contains(swapingList[i]))
                    {
                        if (cagePosList.Contains(swapingList[i]))
                        {
                            cagePosList.Add(swapingList[0]);
                            cagePosList.Remove(swapingList[i]);
                        }
                        else if (cagePosList.Contains(swapingList[0]))
                        {
                            cagePosList.Add(swapingList[i]);
                            cagePosList.Remove(swapingList[0]);
                        }
                    }

                    var tmpTeleport = swapingList[i];
                    swapingList[i] = swapingList[0];
                    swapingList[0] = tmpTeleport;
                }
                // Set after each group, before any tile is respawned.
                isBoardIdle = true;
            }

            if (changingCubeTypeList != null)
            {
                // Each recorded position loses both layers and is rebuilt: the cage first if one
                // was assigned there, then the main cube of the recorded type.
                foreach (var pair in changingCubeTypeList)
                {
                    var tile = (NormalBoardTile) boardData.TileList[(int) pair.Key.y][(int) pair.Key.x];
                    if (PathList.Count > 0 && PathList.Contains(tile))
                    {
                        ResetPathTileList();
                    }
                    if (tile.LayerCubeData[1] != null)
                    {
                        CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);
                        tile.LayerCubeData[1] = null;
                    }

                    if (tile.LayerCubeData[0] != null)
                    {
                        CubeManager.inst.DeSpawnCube(tile.LayerCubeData[0]);
                        tile.LayerCubeData[0] = null;
                    }

                    if (cagePosList.Contains(tile.PositionInBoard))
                    {
                        CubeManager.inst.SpawnCubeInTile(CubeType.Cage, tile);
                    }

                    // Empty slots stay empty after the rebuild.
                    if (pair.Value != CubeType.DummyBomb)
                        CubeManager.inst.SpawnCubeInTile(pair.Value, tile);
                }

                changingCubeTypeList.Clear();
            }

            // Redraws again now that the respawned cubes are on the board.
            if (TempBombSequencePool != null)
            {
                AllBlastListForCheck.Clear();
                TempBombSequencePool =
                    new Dictionary<Vector2, GameScene.Data.Board.Interface.IBombSequence>();
                ProcessDraw();
            }

            foreach (var pair in TeleportManager.TeleportDictionary)
            {
                foreach (var teleport in pair.Value)
                {
                    var pos = teleport.PositionInBoard;
                    var tmpTile =
                        (NormalBoardTile) boardData.TileList[(int) pos.y][
                            (int) pos.x];
                    // Restores each saved countdown onto the time bomb now spawned at its new
                    // position.
                    if (countTimeBomb.ContainsKey(pos))
                    {
                        CubeManager.inst.SetTimeBomb(tmpTile.LayerCubeData[1], countTimeBomb[pos]);
                    }

                    if (tmpTile.LayerCubeData[1] != null)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_OUT, tmpTile.LayerCubeData[1]);
                    }
                    if (tmpTile.LayerCubeData[0] != null)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.SWITCH_OUT, tmpTile.LayerCubeData[0]);
                    }
                }
            }
            // Cleared here, so entries added by the beach ball check last only for the span of the
            // swap.
            AllBlastListForCheckSpecial.Clear();
            // Lets the switch-out animations play before the turn flags are reset and the tiles
            // become interactive again.
            yield return new WaitForSeconds(0.7f);
            isDelayAfterDestroyPathLine = true;
            isUpdateHintLastMove = false;
            isSpawnChocolateNextTurn = false;
            currentDelayCount = 0;
            
            foreach (var pair in TeleportManager.TeleportDictionary)
            {
                foreach (var teleport in pair.Value)
                {
                    var pos = teleport.PositionInBoard;
                    var tmpTile =
                        (NormalBoardTile) boardData.TileList[(int) pos.y][(int) pos.x];
                    tmpTile.resetCollision();
                    if (tmpTile.LayerCubeData[1] != null)
                    {
                        // Time bombs with 3 or fewer moves left get the shaking animation; every
                        // other main cube returns to idle.
                        if (countTimeBomb.ContainsKey(pos) && countTimeBomb[pos] <= 3)
                        {
                            CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, tmpTile.LayerCubeData[1]);
                        }
                        else
                        {
                            CubeManager.inst.SetAnimState(ANIM_STATE.IDLE, tmpTile.LayerCubeData[1]);
                        }
                    }

                }
            }
        }
    }
}
