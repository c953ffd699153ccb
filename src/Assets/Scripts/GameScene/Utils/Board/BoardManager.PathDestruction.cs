/*
 * Resolves the end of a drag across the board, using the tiles collected in PathList.
 * DestroyCubeInPathLine first gives single-tile paths to the castle, shuffle and remove boosters,
 * and toggles selections for the swap booster. It applies bomb-pair combinations on two-tile
 * paths, then destroys the cubes of paths of two or more tiles with score and effects, clears the
 * radiant neighbour tiles and spends a move. A path long enough then queues a message that creates
 * a special cube at its last tile. DestroyBombInList clears one tile by board position. Both feed
 * Score, TileNoneScoreList and ProcessBombList, set the post-destroy delay and reset the path.
 */
using System.Collections.Generic;
using System.Linq;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using JsonFx.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Only PathList is read as input. The early returns mark the branches: booster calls that
        /// return keep PathList for their result callbacks, while cancels and finished destructions
        /// end in ResetPathTileList.
        /// </summary>
        public void DestroyCubeInPathLine()
        {
            // An empty path does nothing: no sound, no anim reset and no path reset.
            if (PathList.Count == 0) return;
            // The destroy-castle and shuffle boosters act only on a single tapped tile. The game
            // is paused and the result callback takes over, so the path is not reset here.
            if (isDestroyObstacleBooster && PathList.Count == 1)
            {
                GameSceeneManager.inst.Pause();
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.DestroyCastle, ResultDestroyCastle);
                return;
            }

            if (isShuffleBoardBooster && PathList.Count == 1)
            {
                GameSceeneManager.inst.Pause();
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.ShuffleGameBoard, ResultShuffleGameBoard);
                return;
            }

            // Two plain tiles are not a valid move. A two-tile path counts only when IsCombineBomb
            // holds; otherwise the drag is cancelled and the cubes go back to idle.
            if (PathList.Count == 2 && !IsCombineBomb())
            {
                CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
                ResetPathTileList();
                return;
            }

            // The result is kept so that the per-tile loop below can suppress each bomb's own
            // streak effect when the pair is played as a combination.
            bool isCombineBomb = IsCombineBomb();
            if (PathList.Count == 2 && isCombineBomb)
            {
                // A pending type change recorded in ChangingCubeTypeList takes precedence over the
                // cube currently on the board.
                CubeType type1 = ChangingCubeTypeList.ContainsKey(PathList[0].PositionInBoard)
                    ? ChangingCubeTypeList[PathList[0].PositionInBoard]
                    : PathList[0].LayerCubeData[(int)TileLayer.Mid].Type;
                // The second tile's type is resolved the same way as the first.
                CubeType type2 = ChangingCubeTypeList.ContainsKey(PathList[1].PositionInBoard)
                    ? ChangingCubeTypeList[PathList[1].PositionInBoard]
                    : PathList[1].LayerCubeData[(int)TileLayer.Mid].Type;
                // These range checks depend on CubeType ordering: AppleHBomb..MangoVBomb are the
                // line bombs and AppleSurroundBomb..MangoSurroundBomb are the surround bombs. The
                // pairs map as follows: line+line gives CrossBomb, line+surround gives GrandCross,
                // line+color gives CrossColor, surround+surround gives LargeSurroundBomb,
                // surround+color gives DoubleColor, and color+color gives ScreenBomb.
                if (type1 >= CubeType.AppleHBomb && type1 <= CubeType.MangoVBomb)
                {
                    // With a line bomb first, the second type picks the result. A second type
                    // outside these three groups triggers nothing here.
                    if (type2 >= CubeType.AppleHBomb && type2 <= CubeType.MangoVBomb)
                        ProcessTargetCube(LevelData.TARGET_TYPE.CrossBomb);
                    else if (type2 >= CubeType.AppleSurroundBomb && type2 <= CubeType.MangoSurroundBomb)
                        ProcessTargetCube(LevelData.TARGET_TYPE.GrandCross);
                    else if (type2 == CubeType.ColorBomb)
                    {
                        ProcessTargetCube(LevelData.TARGET_TYPE.CrossColor);
                        // The social post needs both the server session and the social helper to
                        // be logged in, and the helper is used as a FacebookHelper.
                        if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                        {
                            (ServerUserManager.inst.SocialHelper as FacebookHelper).FacebookPostCombineBomb(CubeType.CrossColor, ServerUserManager.inst.fbUser.Name);
                        }
                        // For line+color, every pending type change is written onto the board
                        // before the destruction loop runs.
                        randomCrossColorBomb.Clear();
                        if (ChangingCubeTypeList != null)
                        {
                            // Each key is a board position with x as column and y as row, so
                            // TileList is indexed [y][x].
                            foreach (var ctData in ChangingCubeTypeList)
                            {
                                NormalBoardTile splitedTile =
                                    (NormalBoardTile)boardData.TileList[(int)ctData.Key.y][(int)ctData.Key.x];

                                // The Mid cube's type is set and the bomb sequence is rechecked
                                // with -1. The old cube object is then despawned and a new one
                                // spawned with the new type, so the visual matches the data.
                                splitedTile.LayerCubeData[(int)TileLayer.Mid].Type = ctData.Value;
                                CheckBombCubeSequence(splitedTile, -1);

                                CubeManager.inst.DeSpawnCube(splitedTile.LayerCubeData[(int)TileLayer.Mid]);
                                CubeManager.inst.SpawnCubeInTile(ctData.Value, splitedTile);
                            }


                            // The list is cleared so the same changes are not applied again on a
                            // later call.
                            ChangingCubeTypeList.Clear();
                        }
                    }
                }
                else if (type1 >= CubeType.AppleSurroundBomb && type1 <= CubeType.MangoSurroundBomb)
                {
                    // With a surround bomb first, a second type outside the three groups triggers
                    // nothing.
                    if (type2 >= CubeType.AppleSurroundBomb && type2 <= CubeType.MangoSurroundBomb)
                        ProcessTargetCube(LevelData.TARGET_TYPE.LargeSurroundBomb);
                    else if (type2 == CubeType.ColorBomb)
                    {
                        // Unlike CrossColor, DoubleColor does not apply ChangingCubeTypeList here.
                        ProcessTargetCube(LevelData.TARGET_TYPE.DoubleColor);
                        if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                        {
                            (ServerUserManager.inst.SocialHelper as FacebookHelper).FacebookPostCombineBomb(CubeType.DoubleColor, ServerUserManager.inst.fbUser.Name);
                        }

                    }
                    else if (type2 >= CubeType.AppleHBomb && type2 <= CubeType.MangoVBomb)
                        ProcessTargetCube(LevelData.TARGET_TYPE.GrandCross);
                }
                else
                {
                    // The color-bomb-first branch covers the pairs where the first tile is the
                    // color bomb. The CrossColor case repeats the pending-type application done in
                    // the line-bomb-first branch.
                    if (type1 == CubeType.ColorBomb)
                    {
                        if (type2 >= CubeType.AppleSurroundBomb && type2 <= CubeType.MangoSurroundBomb)
                        {
                            ProcessTargetCube(LevelData.TARGET_TYPE.DoubleColor);
                            if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                            {
                                (ServerUserManager.inst.SocialHelper as FacebookHelper).FacebookPostCombineBomb(CubeType.DoubleColor, ServerUserManager.inst.fbUser.Name);
                            }
                        }
                        else if (type2 == CubeType.ColorBomb)
                        {
                            ProcessTargetCube(LevelData.TARGET_TYPE.ScreenBomb);
                            if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                            {
                                (ServerUserManager.inst.SocialHelper as FacebookHelper).FacebookPostCombineBomb(CubeType.ScreenBomb, ServerUserManager.inst.fbUser.Name);
                            }
                        }
                        else if (type2 >= CubeType.AppleHBomb && type2 <= CubeType.MangoVBomb)
                        {
                            ProcessTargetCube(LevelData.TARGET_TYPE.CrossColor);
                            if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                            {
                                (ServerUserManager.inst.SocialHelper as FacebookHelper).FacebookPostCombineBomb(CubeType.CrossColor, ServerUserManager.inst.fbUser.Name);
                            }
                            // Same application of pending type changes as in the line-bomb-first
                            // CrossColor case.
                            randomCrossColorBomb.Clear();
                            if (ChangingCubeTypeList != null)
                            {
                                foreach (var ctData in ChangingCubeTypeList)
                                {
                                    NormalBoardTile splitedTile =
                                        (NormalBoardTile)boardData.TileList[(int)ctData.Key.y][(int)ctData.Key.x];

                                    splitedTile.LayerCubeData[(int)TileLayer.Mid].Type = ctData.Value;
                                    CheckBombCubeSequence(splitedTile, -1);

                                    CubeManager.inst.DeSpawnCube(splitedTile.LayerCubeData[(int)TileLayer.Mid]);
                                    CubeManager.inst.SpawnCubeInTile(ctData.Value, splitedTile);
                                }


                                ChangingCubeTypeList.Clear();
                            }
                        }
                    }
                }
            }

            // The swap booster works through repeated single taps. Only PathList[0] is used, and
            // each tap selects or deselects one tile until two are held in swapingCube.
            if (isSwapingCubeBooster)
            {
                // The line anchor is returned to the pool so that no path line stays drawn for a
                // selection tap.
                if (PathList[0].LineAnchorObject != null)
                {
                    pathPool.Despawn(PathList[0].LineAnchorObject);
                    PathList[0].LineAnchorObject = null;
                }

                // Tapping an already selected tile deselects it, clears the switch effect and
                // plays the cancel sound.
                if (swapingCube.Contains(PathList[0].PositionInBoard))
                {
                    swapingCube.Remove(PathList[0].PositionInBoard);
                    SFXManager.inst.ClearSwitchCubeFx();
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_CANCLE);
                    ResetPathTileList();
                    return;
                }

                swapingCube.Add(PathList[0].PositionInBoard);
                // The first selection shows the switch effect. The second runs the booster with
                // both positions still held in swapingCube.
                if (swapingCube.Count == 1)
                {
                    SFXManager.inst.PlaySwitchCubeFx((NormalBoardTile) PathList[0], true);
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.PORTAL_ENGAGE);
                }

                if (swapingCube.Count == 2)
                {
                    BoosterManager.inst.UseInGameBooster(BoosterTypeDef.SwitchTwoFruits, ResultSwitchTwoFruits);
                }

                ResetPathTileList();
                return;
            }

            // The remove booster, like the castle booster, pauses the game and returns without
            // resetting, leaving the path for the callback.
            if (isRemoveingCubeBooster)
            {
                GameSceeneManager.inst.Pause();
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.RemoveOneFruit, ResultRemoveOneFruit);
                return;
            }

            // This is the main destruction of the path, reached by bomb pairs and by paths of
            // three or more tiles that no booster consumed.
            if (PathList.Count >= 2 || isRemoveingCubeBooster)
            {
                // Chocolate is set to spawn next turn unless the radiant pass below hits a
                // chocolate cube and clears this flag.
                isSpawnChocolateNextTurn = true;
                UpdateChangingCube();

                // The tutorial gate uses keys built from the level id and the path length. For
                // level 5 and a three-tile path these are "Level5GamePlay" and "CubeDestroy3". A
                // rejected input cancels the move, and no move is spent.
                if (!TutorialManager.inst.IsInputValid("Level" + Main.inst.currentLevelData.id + "GamePlay",
                    "CubeDestroy" + PathList.Count.ToString()))
                {
                    CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
                    ResetPathTileList();
                    return;
                }

                TutorialManager.inst.PushEvent("Level" + Main.inst.currentLevelData.id + "GamePlay",
                    "CubeDestroy" + PathList.Count.ToString());

                int noOfScore = 0;

                if (isAlreadyShowHint) ResetShowHint();
                StartTileBlast = TempStartTileBlast;
                StartTileBlast = new BombNoneSequenceData();

                // The bomb sequences for this turn come from the Temp pool, and
                // TilePathBombSequenceList takes a snapshot copy of TileBlastList.
                BombSequencePool = TempBombSequencePool;
                TilePathBombSequenceList = TileBlastList.ToList();
                // Only NormalBoardTile entries are processed; any other tile kind in the path is
                // skipped.
                foreach (var itData in PathList)
                {
                    var path = itData;
                    if (!(path is NormalBoardTile)) continue;
                    var tfBomb = path.TileSceneObject.transform;
                    // This is the Mid type as an int, read before any layer is destroyed. It later
                    // picks between the special-cube effects (values 6 and up) and PlayFruitFX,
                    // which receives this value.
                    int fruitInBombCube = (int) ((NormalBoardTile) path).LayerCubeData[(int)TileLayer.Mid].Type;
                    // Layers are visited in TileLayer enum order, and empty layers are skipped.
                    foreach (TileLayer tileLayerType in System.Enum.GetValues(typeof(TileLayer)))
                    {
                        var layerCube = path.LayerCubeData[(int) tileLayerType];
                        if (layerCube == null)
                            continue;
                        if (tileLayerType == TileLayer.Mid)
                        {
                            // The Mid cube is scored and destroyed only if the Top layer is empty
                            // when Mid is visited. Whether Top was already cleared in this loop
                            // depends on the TileLayer order.
                            if (path.LayerCubeData[(int)TileLayer.Top] == null)
                            {
                                CubeConfig cubeProperView =
                                CubeManager.inst.cubeConfigList[path.LayerCubeData[(int) tileLayerType].Type];
                                // Types above Mango score their flat CombineScore at once, each
                                // with its own floating text. Plain fruits add to noOfScore scaled
                                // by the path-length multiplier: a CombineScore of 10 with a
                                // multiplier of 1.5 adds 15, truncated to an int.
                                if (path.LayerCubeData[(int) tileLayerType].Type > CubeType.Mango)
                                {
                                    if (cubeProperView.CombineScore > 0)
                                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE,
                                            path.TileSceneObject.transform.position.x,
                                            path.TileSceneObject.transform.position.y,
                                            cubeProperView.CombineScore.ToString());
                                    Score += cubeProperView.CombineScore;
                                }
                                else
                                {
                                    // A tile in TileNoneScoreList scores nothing for one layer
                                    // visit and is removed, so any later layer of the same tile
                                    // scores normally.
                                    if (!TileNoneScoreList.Contains(path))
                                        noOfScore += (int) (cubeProperView.CombineScore*
                                                            GameConfig.inst.GetScoreMultiply(PathList.Count));
                                    else
                                        TileNoneScoreList.Remove(path);
                                }

                                if (fruitInBombCube >= 6)
                                {
                                    // The bomb kind is read from the enum name by substring.
                                    // Individual streaks are skipped when the pair is a
                                    // combination.
                                    if (path.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("SurroundBomb"))
                                    {
                                        if(!isCombineBomb)
                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROUND, tfBomb.position.x, tfBomb.position.y);
                                    }
                                    else if (path.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("HBomb"))
                                    {
                                        if(!isCombineBomb)
                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZON, tfBomb.position.x, tfBomb.position.y);
                                    }
                                    else if (path.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("VBomb"))
                                    {
                                        if(!isCombineBomb)
                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, tfBomb.position.x, tfBomb.position.y);
                                    }
                                    else if (path.LayerCubeData[(int)tileLayerType].Type == CubeType.ColorBomb)
                                    {
                                        // A color bomb sparks toward each normal tile of its
                                        // sequence that is not part of the path itself, and only
                                        // when it has an entry in BombSequencePool.
                                        if (BombSequencePool.ContainsKey(path.PositionInBoard))
                                        {
                                            var bombSequence = BombSequencePool[path.PositionInBoard];
                                            if(!isCombineBomb)
                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLORBOMB, tfBomb.position.x, tfBomb.position.y, 0.4f);
                                            foreach (var item in bombSequence.TileList)
                                            {
                                                if (item is NormalBoardTile && !PathList.Contains(item) && !isCombineBomb)
                                                {
                                                    SFXManager.inst.PlaySparkEffect(path as NormalBoardTile, item as NormalBoardTile);
                                                }
                                            }

                                        }
                                    }
                                    else if (path.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("Time"))
                                    {
                                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.DIRT_HIT, tfBomb.position.x, tfBomb.position.y);
                                    }
                                }
                                else
                                {
                                    SFXManager.inst.PlayFruitFX(fruitInBombCube, tfBomb.position.x, tfBomb.position.y,
                                        true, true, false, -2f);
                                }

                                // Every destroyed Mid cube sends an achievement event with its
                                // type name and counts toward cubeDestroy.
                                layerCube.Destroy();
                                AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.SliceCubes, layerCube.Type.ToString());
                                cubeDestroy++;
                                // A tile with a bomb sequence queues that sequence in
                                // ProcessBombList and marks that a bomb was destroyed this turn.
                                if(BombSequencePool != null) 
                                if (BombSequencePool.ContainsKey(path.PositionInBoard))
                                {
                                    isDestroyBombLastTurn = true;
                                    ProcessBombList.Add(BombSequencePool[path.PositionInBoard]);
                                }
                            }
                        }
                        else
                        {
                            // Non-Mid layers are always destroyed when present. Cage gets its own
                            // break effect, and these layers score a flat CombineScore with no
                            // path multiplier.
                            if (tileLayerType == TileLayer.Top)
                            {
                                if (path.LayerCubeData[(int) tileLayerType].Type == CubeType.Cage)
                                {
                                    SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.CAGE_BLAST, tfBomb.position.x, tfBomb.position.y);
                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                }
                            }

                            CubeConfig cubeProperView =
                                CubeManager.inst.cubeConfigList[path.LayerCubeData[(int) tileLayerType].Type];
                            if (!TileNoneScoreList.Contains(path))
                                noOfScore += cubeProperView.CombineScore;
                            else
                                TileNoneScoreList.Remove(path);
                            layerCube.Destroy();
                        }
                    }
                }

                // The total fruit score is shown on the last path tile that is not a special cube.
                // Example: in a four-tile path whose last two tiles are above Mango, the index
                // goes 3, 2, 1 and stops on the fruit at 1. The loop always stops at index 0, even
                // if that tile is special.
                int cubeTypeIndex = PathList.Count - 1;
                while (PathList[cubeTypeIndex].LayerCubeData[(int)TileLayer.Mid].Type > CubeType.Mango)
                {
                    cubeTypeIndex--;
                    if (cubeTypeIndex <= 0) break;
                }

                if (noOfScore > 0)
                {
                    Score += noOfScore;
                    SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE, PathList[cubeTypeIndex].TileSceneObject.transform.position.x,
                PathList[cubeTypeIndex].TileSceneObject.transform.position.y, noOfScore.ToString());
                }

                // Radiant tiles already in the path are excluded; Except also removes duplicates.
                // Only their Mid layer is destroyed.
                List<GenericBoardTileData> tileRadiantNormalList =
                    TileDrawRadiantList.Except(PathList).ToList();
                int totalScore = 0;
                foreach (var radiantTile in tileRadiantNormalList)
                {
                    if (!(radiantTile is NormalBoardTile)) continue;
                    // totalScore is reset for each tile, so each radiant tile shows and adds its
                    // own score.
                    totalScore = 0;
                    var tile = (NormalBoardTile) radiantTile;
                    var tfTileBomb = tile.TileSceneObject.transform;
                    int fruitOrder = (int) tile.LayerCubeData[(int)TileLayer.Mid].Type;
                    foreach (TileLayer tileLayerType in System.Enum.GetValues(typeof(TileLayer)))
                    {
                        var layerCube = tile.LayerCubeData[(int) tileLayerType];
                        if (layerCube == null)
                            continue;
                        if (tileLayerType == TileLayer.Mid)
                        {
                            // Hitting chocolate cancels this turn's chocolate spawn and sets
                            // chocolateMakerCount to 1.
                            if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.Chocolate)
                            {
                                isSpawnChocolateNextTurn = false;
                                chocolateMakerCount = 1;
                            }
                            // The range check relies on CubeType ordering from CrackedIceMaker to
                            // IceMaker. The cracked one also plays the ice break effect and sound.
                            if (tile.LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.CrackedIceMaker && tile.LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.IceMaker)
                            {
                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SWORD_HIT, tfTileBomb.position.x,
                                    tfTileBomb.position.y);
                                if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrackedIceMaker)
                                {
                                    SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.COVERED_CAGE, tfTileBomb.position.x, tfTileBomb.position.y);
                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                }
                            }
                            else
                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.DIRT_HIT, tfTileBomb.position.x,
                                    tfTileBomb.position.y);

                            CubeConfig cubeProperView =
                                CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)TileLayer.Mid].Type];
                            totalScore += cubeProperView.CombineScore;
                            layerCube.Destroy();
                        }

                    }
                    if (totalScore != 0)
                    {
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tfTileBomb.position.x, tfTileBomb.transform.position.y,
                            totalScore.ToString());
                        Score += totalScore;
                    }
                }
                // Only move-limited levels spend a move. The mine factory countdown and every time
                // bomb also tick down by one per move.
                if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MOVE)
                {
                    GameConstraint--;
                    MoveUsed++;

                    mineFactoryCountDown--;
                    CubeManager.inst.UpdateTimeBomb(-1);
                }

                // These flags start the post-destroy delay and end the turn. Both delay counters
                // restart at zero.
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE1);
                isDelayAfterDestroyPathLine = true;
                isUpdateHintLastMove = false;
                isEndingTurn = true;
                currentDelayCount = 0;
                isDelayAfterCrossCube = true;
                currentDelayCrossCount = 0;
            }
            else
            {
                // Only a single tile with no active booster reaches this branch, since an empty
                // path returned earlier.
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.DRAWCANCELLED);
            }
            // A long enough path turns its last tile into a special cube. This only happens once
            // the player has unlocked beyond level 2, or while playing level 2 itself.
            if (PathList.Count >= NoOfCubeCombo)
            {
                if (Main.inst.userInfo.GetLastUnlockedLevel(true) > 2 || GameSceeneManager.inst.CurrentLevelData.id == 2)
                {
                    // direc is the step into the last tile, reversed. For example, last (3,4) and
                    // previous (3,5) give (0,1), so x is 0 and a VBomb is chosen. A diagonal step
                    // gives a SurroundBomb, and any other step gives an HBomb.
                    Vector2 direc = PathList[PathList.Count - 2].PositionInBoard -
                                    PathList[PathList.Count - 1].PositionInBoard;
                    Vector2 pos = PathList[PathList.Count - 1].PositionInBoard;
                    var cube = boardData.TileList[(int) pos.y][(int) pos.x].LayerCubeData[(int)TileLayer.Mid];
                    string type = PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type.ToString();
                    // Bomb types from AppleTimeBomb to MangoSurroundBomb are mapped back to their
                    // base fruit name, because the suffix is appended below. The joined name must
                    // exist in CubeType, or Enum.Parse throws.
                    if (PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.AppleTimeBomb &&
                        PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.MangoSurroundBomb)
                    {
                        type =
                            CubeManager.ChangeBombTypeToNormal(
                                PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type)
                                .ToString();
                    }

                    // The message carries the target position as Data[0] and the new cube type as
                    // Data[1]. It is queued in boardMessageData.
                    MessageData data = new MessageData();
                    data.EventType = (int) DoActionType.CREATE_TYPEONE_CUBE;
                    data.Data = new List<object>();
                    data.Data.Add(PathList[PathList.Count - 1].PositionInBoard);

                    if (PathList.Count >= NoOfCubeCombo && PathList.Count < NoOfCubeComboColorBomb)
                    {
                        // When the last tile is a color bomb, the base type comes from
                        // CheckCubeTypeInPathList cast to CubeType; a result of -1 keeps
                        // "ColorBomb".
                        if (type.ToLowerInvariant() == "colorbomb")
                        {
                            int indexType = CheckCubeTypeInPathList();
                            if (indexType != -1)
                            {
                                type = ((CubeType)indexType).ToString();
                            }
                        }

                        if (direc.x != 0f && direc.y != 0f)
                        {
                            data.Data.Add((CubeType) System.Enum.Parse(typeof (CubeType),type + "SurroundBomb"));
                        }
                        else if (direc.x == 0)
                        {
                            data.Data.Add((CubeType) System.Enum.Parse(typeof (CubeType), type + "VBomb"));
                        }
                        else
                        {
                            data.Data.Add((CubeType) System.Enum.Parse(typeof (CubeType), type + "HBomb"));
                        }
                        AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE2);
                    }
                    else if (PathList.Count >= NoOfCubeComboColorBomb)
                    {
                        data.Data.Add((CubeType) System.Enum.Parse(typeof (CubeType), "ColorBomb"));
                        AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE3);
                    }

                    boardMessageData.Add(data);
                    // Creating a special cube restarts the post-destroy delay from zero.
                    isDelayAfterDestroyPathLine = true;
                    currentDelayCount = 0;
                }
            }
            
            // Every path that reaches this point, whether destroyed or cancelled as a single tile,
            // ends with idle cubes and an empty path list.
            CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
            ResetPathTileList();
        }

        /// <summary>
        /// Clears every layer of the tile at pos (x as column, y as row) with the same per-layer
        /// rules as the path loop. Fruit scores are summed and added once at the end without
        /// floating text. The multiplier uses the current PathList.Count, and no achievement event
        /// is sent. A bomb sequence keyed by pos is queued in ProcessBombList, and the path is
        /// reset afterwards.
        /// </summary>
        private void DestroyBombInList(Vector2 pos)
        {
            StartTileBlast = TempStartTileBlast;
            StartTileBlast = new BombNoneSequenceData();

            BombSequencePool = TempBombSequencePool;
            int totalScore = 0;
            int fruitOrder = 0;
            // The tile is read without a cast, so the color-bomb sparks below get a
            // NormalBoardTile through the "as" cast.
            var tile = boardData.TileList[(int) pos.y][(int) pos.x];
            var tfTileBomb = tile.TileSceneObject.transform;
            foreach (TileLayer tileLayerType in System.Enum.GetValues(typeof(TileLayer)))
            {
                var layerCube = tile.LayerCubeData[(int) tileLayerType];
                if (layerCube == null)
                    continue;
                if (tileLayerType == TileLayer.Mid)
                {
                    // As in the path loop, the Mid cube is handled only when the Top layer is
                    // empty at the moment Mid is visited.
                    if (tile.LayerCubeData[(int)TileLayer.Top] == null)
                    {
                        CubeConfig cubeProperView =
                        CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int) tileLayerType].Type];
                        if (tile.LayerCubeData[(int) tileLayerType].Type > CubeType.Mango)
                        {
                            if (cubeProperView.CombineScore > 0)
                                SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE,
                                    tile.TileSceneObject.transform.position.x,
                                    tile.TileSceneObject.transform.position.y,
                                    cubeProperView.CombineScore.ToString());
                            Score += cubeProperView.CombineScore;
                        }
                        else
                        {
                            // Being listed in TileNoneScoreList skips scoring once and removes the
                            // tile from the list.
                            if (!TileNoneScoreList.Contains(tile))
                                totalScore += (int) (cubeProperView.CombineScore*
                                                     GameConfig.inst.GetScoreMultiply(PathList.Count));
                            else
                                TileNoneScoreList.Remove(tile);
                        }

                        fruitOrder = (int) tile.LayerCubeData[(int) tileLayerType].Type;
                        // Destroying chocolate here also cancels the next chocolate spawn.
                        if (tile.LayerCubeData[(int) tileLayerType].Type == CubeType.Chocolate)
                        {
                            isSpawnChocolateNextTurn = false;
                            chocolateMakerCount = 1;
                        }
                        // Values of 6 and up take the special-cube effects; lower values play the
                        // fruit effect with this value. Streaks here are never suppressed for
                        // combinations.
                        if (fruitOrder >= 6)
                        {
                            if (tile.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("SurroundBomb"))
                            {
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROUND, tfTileBomb.position.x, tfTileBomb.position.y);
                            }
                            else if (tile.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("HBomb"))
                            {
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZON, tfTileBomb.position.x, tfTileBomb.position.y);
                            }
                            else if (tile.LayerCubeData[(int)tileLayerType].Type.ToString().Contains("VBomb"))
                            {
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, tfTileBomb.position.x, tfTileBomb.position.y);
                            }
                            else if (tile.LayerCubeData[(int)tileLayerType].Type == CubeType.ColorBomb)
                            {
                                if (BombSequencePool.ContainsKey(tile.PositionInBoard))
                                {
                                    var bombSequence = BombSequencePool[tile.PositionInBoard];
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLORBOMB, tfTileBomb.position.x, tfTileBomb.position.y, 0.4f);
                                    foreach (var item in bombSequence.TileList)
                                    {
                                        // Sparks skip tiles of the bomb's sequence that are in the
                                        // current path.
                                        if (item is NormalBoardTile && !PathList.Contains(item))
                                        {
                                            SFXManager.inst.PlaySparkEffect(tile as NormalBoardTile, item as NormalBoardTile);
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            SFXManager.inst.PlayFruitFX(fruitOrder, tfTileBomb.position.x, tfTileBomb.position.y, 
                                false, true, false, -2f);
                        }

                        layerCube.Destroy();
                        cubeDestroy++;
                    }
                }
                else
                {
                    // Top, Bottom and other non-Mid layers are destroyed with a flat, unmultiplied
                    // score; Cage also plays its break effect.
                    if (tileLayerType == TileLayer.Top)
                    {
                        if (tile.LayerCubeData[(int) tileLayerType].Type == CubeType.Cage)
                        {
                            SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.CAGE_BLAST, tfTileBomb.position.x, tfTileBomb.position.y);
                            AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                        }
                    }

                    CubeConfig cubeProperView =
                        CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int) tileLayerType].Type];
                    if (!TileNoneScoreList.Contains(tile))
                        totalScore += cubeProperView.CombineScore;
                    else
                        TileNoneScoreList.Remove(tile);
                    layerCube.Destroy();
                }
            }

            // This adds the fruit and layer scores accumulated for this tile in one step.
            Score += totalScore;
            // Only positions with a sequence in the pool queue a follow-up blast.
            if (BombSequencePool != null)
                if (BombSequencePool.ContainsKey(pos))
                    ProcessBombList.Add(BombSequencePool[pos]);

            isDelayAfterDestroyPathLine = true;
            currentDelayCount = 0;
            ResetPathTileList();
        }
    }
}
