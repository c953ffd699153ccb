/*
 * Runs the chained detonation of queued bomb sequences. While a starting blast exists, input is
 * locked and each entry of ProcessBombList plays its origin and effect visuals once, then pops,
 * scores and destroys the tiles of its next steps. A bomb sitting in BombSequencePool on a hit
 * tile is pulled out and appended to the list, so blasts chain. BombSequenceData entries advance
 * BombStep steps per call and re-arm the delay timers that Update counts down, so a blast spreads
 * over several calls; other sequences empty in one call. Once no entry has tiles left, the
 * per-chain lists are reset and the saved board state returns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region [Process Bomb]
        /// <summary>
        /// Each call advances the queued blasts by one slice and re-arms isDelayForBombSequence and
        /// isDelayAfterDestroyPathLine. UpdateData returns false while those flags are set, which
        /// paces the blast into visible waves rather than one frame.
        /// </summary>
        private void ProcessBombSequence()
        {
            // Bombs uncovered by this call's blasts are collected here and only appended to
            // ProcessBombList after the foreach, because adding to a List while enumerating it
            // makes the enumerator throw InvalidOperationException.
            List<IBombSequence> newSurroundBombSequenceList = new List<IBombSequence>();
            // With no starting blast nothing is detonated, but the emptiness check at the end
            // still runs and can restore the saved state.
            if (StartTileBlast != null)
            {
                // The state is saved only when not already locked, so repeated calls during one
                // blast keep the pre-blast state instead of overwriting it with LockInputState;
                // the final reset restores this saved value.
                if (CurrentState != BoardState.LockInputState)
                {
                    PrevioustState = CurrentState;
                }
                CurrentState = BoardState.LockInputState;
                // Per-tile points for the pop-out text. This local shadows the public Score field,
                // which receives the sum through this.Score.
                var Score = 0;
                foreach (var BombSequence in ProcessBombList)
                {
                    // BombSequenceData sequences advance in BombStep-sized slices across calls;
                    // any other IBombSequence takes the else branch, which blasts all its
                    // remaining steps at once.
                    if (BombSequence is BombSequenceData)
                    {
                        // The sequence's own bomb type as an int; besides choosing origin effects,
                        // it later lets CrossColor blasts destroy mid cubes even under a top-layer
                        // cube.
                        var CubeData = (int)BombSequence.Type;
                        // Origin visuals play once per sequence: the flag is set on every path
                        // through this block, so later calls go straight to the tiles.
                        if (BombSequence.IsPlayOriginTileEffectDone == false)
                        {
                            // Uses the CubeType enum order: types from AppleHBomb upward get
                            // streak effects drawn from the origin tile.
                            if (CubeData >= (int)CubeType.AppleHBomb)
                            {
                                // The origin tile is cast to NormalBoardTile and its scene object
                                // used directly, so a sequence of these types needs a normal
                                // origin tile with a scene object.
                                var _tile = (NormalBoardTile)BombSequence.OriginateTile;
                                var _tileObject = _tile.TileSceneObject;
                                Transform t = _tileObject.transform;
                                if (BombSequence.Type == CubeType.CrossBomb)
                                {
                                    // A cross bomb shows a horizontal and a vertical streak from
                                    // its origin; this branch does not pause.
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZONTAL, t.position.x, t.position.y, 1f);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t.position.x, t.position.y, 1f);
                                    BombSequence.IsPlayOriginTileEffectDone = true;
                                }
                                else if (BombSequence.Type == CubeType.GrandCross)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.GRAND_CROSS_ALL, t.position.x, t.position.y, 1f);
                                    BombSequence.IsPlayOriginTileEffectDone = true;

                                    // When the sequence asks for a pause after its origin effect,
                                    // the timers restart and the break leaves the foreach, so this
                                    // sequence's tiles and all later sequences wait for a
                                    // following call; the origin flag is already true, so the
                                    // effect is not replayed.
                                    if (BombSequence.IsDelayForOriginalTile)
                                    {
                                        // Zeroing currentBombSequenceCount makes Update hold
                                        // isDelayAfterDestroyPathLine for
                                        // MAXRESET_BOMBSEQUENCECOUNT (0.05 s); after that
                                        // currentDelayCount climbs from 0 to MAXRESET_COUNT (0.4
                                        // s), so the board waits roughly 0.45 s.
                                        this.isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0;

                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0;
                                        break;
                                    }
                                }
                                else if (BombSequence.Type == CubeType.LargeSurroundBomb)
                                {
                                    // LargeSurroundBomb is the only origin case that also plays a
                                    // board sound.
                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.BLAST_L);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.GRAND_CROSS_COL_ROW, t.position.x, t.position.y, 1f);
                                    BombSequence.IsPlayOriginTileEffectDone = true;

                                    // Same pause-and-break as the GrandCross case.
                                    if (BombSequence.IsDelayForOriginalTile)
                                    {
                                        this.isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0;

                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0;
                                        break;
                                    }
                                }
                            }
                            else if (BombSequence.Type.ToString().Contains("SurroundBomb"))
                            {
                                BombSequence.IsPlayOriginTileEffectDone = true;
                                if (BombSequence.IsDelayForOriginalTile)
                                {
                                    this.isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0;

                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0;
                                    break;
                                }
                            }
                            else if (BombSequence.Type.ToString().Contains("ColorBomb"))
                            {
                                BombSequence.IsPlayOriginTileEffectDone = true;
                                if (BombSequence.IsDelayForOriginalTile)
                                {
                                    this.isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0;

                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0;
                                    break;
                                }
                            }
                            // Catch-all so that types with no case of their own, such as one at or
                            // above AppleHBomb other than the three above, still count as having
                            // played their origin effect.
                            BombSequence.IsPlayOriginTileEffectDone = true;
                        }

                        // Effect-tile visuals also play once; only CrossColor has any, sparking
                        // from the origin to each affected tile that still holds a mid-layer cube.
                        if (BombSequence.IsPlayEffectTileDone == false)
                        {
                            if (BombSequence.Type == CubeType.CrossColor)
                            {
                                AudioManager.inst.PlayBoardSfx(BOARD_SFX.BLAST_DVH);
                                // tile that effected
                                foreach (var tile in BombSequence.EffectTile)
                                {
                                    if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        SFXManager.inst.PlaySparkEffect((NormalBoardTile)BombSequence.OriginateTile, (NormalBoardTile)tile);
                                    }
                                }
                            }

                            // Set for every type so the tile phase can start.
                            BombSequence.IsPlayEffectTileDone = true;
                        }

                        // Tiles are blasted only once both visual phases are marked done.
                        if (BombSequence.IsPlayOriginTileEffectDone && BombSequence.IsPlayEffectTileDone)
                        {
                            // Walks the remaining steps from index 0; the break at the bottom
                            // stops after BombStep steps and the removal loop below drops them, so
                            // each call starts at the next unprocessed wave. Example: with
                            // BombStep 2 and five steps left, three calls handle 2, 2 and 1 steps.
                            for (var step = 0; step < BombSequence.TileList.Count; step++)
                            {
                                // Reset per step so each tile's pop-out text shows only its own
                                // points.
                                Score = 0;
                                // Non-normal tiles in a step are not popped, but the step's radius
                                // list below is still processed.
                                if (BombSequence.TileList[step] is NormalBoardTile) // pop tile
                                {
                                    var tile = (NormalBoardTile)BombSequence.TileList[step];
                                    var isNotNull = false;
                                    // A tile may lack a scene object; isNotNull records this so
                                    // visuals are skipped while its cubes are still destroyed and
                                    // scored.
                                    if (tile.TileSceneObject != null)
                                    {
                                        isNotNull = true;
                                        Transform t = tile.TileSceneObject.transform;
                                        if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        {
                                            var _type = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            // Ice makers show a flake, and a cracked one also
                                            // breaks with a crack sound; cubes from AppleTimeBomb
                                            // onward in the enum pop, and plain fruit play their
                                            // colour burst.
                                            if (_type == (int)CubeType.IceMaker || _type == (int)CubeType.CrackedIceMaker)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                                if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrackedIceMaker)
                                                {
                                                    SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_ICE, t.position.x, t.position.y);
                                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                                }
                                            }
                                            else if (_type >= (int)CubeType.AppleTimeBomb)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_POP, t.position.x, t.position.y);
                                            }
                                            else
                                            {
                                                SFXManager.inst.PlayFruitFX(_type, t.position.x, t.position.y, false, true, false);

                                            }
                                        }
                                    }
                                    // A bomb waiting in the pool at this position is set off by
                                    // the blast; removing it from the pool means it can be queued
                                    // only once, and it joins ProcessBombList after the loop.
                                    if (BombSequencePool != null && BombSequencePool.ContainsKey(tile.PositionInBoard))
                                    {
                                        newSurroundBombSequenceList.Add(BombSequencePool[tile.PositionInBoard]);
                                        BombSequencePool.Remove(tile.PositionInBoard);
                                    }

                                    // Enum.GetValues yields every TileLayer value, used as an
                                    // index into LayerCubeData; empty layers are skipped.
                                    foreach (TileLayer layer in System.Enum.GetValues(typeof(TileLayer)))
                                    {
                                        if (tile.LayerCubeData[(int)layer] == null)
                                            continue;


                                        var cube = tile.LayerCubeData[(int)layer];
                                        // Config of the cube on this layer, used for its
                                        // BlastScore.
                                        var cubeConfig = CubeManager.inst.cubeConfigList[cube.Type];
                                        if (layer == TileLayer.Mid)
                                        {
                                            // _destroyTileList is cleared only when the whole
                                            // chain finishes, so a tile whose mid cube was already
                                            // destroyed by an earlier sequence or step is not
                                            // scored or destroyed again here.
                                            if (!_destroyTileList.Contains(tile))
                                            {
                                                var cubesType = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                                // A top-layer cube shields the mid cube, which is
                                                // destroyed only when the top is empty, unless this
                                                // sequence is a CrossColor blast.
                                                if (tile.LayerCubeData[(int)TileLayer.Top] == null || CubeData == (int)CubeType.CrossColor)
                                                {
                                                    // Blasting chocolate clears the pending chocolate
                                                    // spawn and sets chocolateMakerCount to 1.
                                                    if (tile.LayerCubeData[(int)layer].Type == CubeType.Chocolate)
                                                    {
                                                        this.isSpawnChocolateNextTurn = false;
                                                        this.chocolateMakerCount = 1;
                                                    }
                                                    // Special cubes hit by the blast show the streak
                                                    // matching their name: SurroundBomb gives a cross,
                                                    // HBomb horizontal, VBomb vertical, checked in that
                                                    // order.
                                                    if (cubesType >= (int)CubeType.AppleTimeBomb)
                                                    {
                                                        if (isNotNull)
                                                        {
                                                            Transform t = tile.TileSceneObject.transform;
                                                            if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("SurroundBomb"))
                                                            {
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.CROSS_ALL, t.position.x, t.position.y, 1f);
                                                            }
                                                            else if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("HBomb"))
                                                            {
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZONTAL, t.position.x, t.position.y, 1f);
                                                            }
                                                            else if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("VBomb"))
                                                            {
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t.position.x, t.position.y, 1f);
                                                            }
                                                            else
                                                            {
                                                                // A color bomb hit here uses the most recently
                                                                // queued chained sequence, which is this tile's own
                                                                // sequence when one was pulled from the pool for it
                                                                // in this step.
                                                                if (tile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb && newSurroundBombSequenceList.Count > 0)
                                                                {
                                                                    var cubeColorBom = newSurroundBombSequenceList[newSurroundBombSequenceList.Count - 1];
                                                                    // The COLOR_BOMB streak, with MAXRESET_COUNT as its
                                                                    // last argument, plays only when at least one tile
                                                                    // of that sequence still holds a mid cube.
                                                                    if (cubeColorBom.TileList.FirstOrDefault(t0 => t0.LayerCubeData[(int)TileLayer.Mid] != null) != null)
                                                                    {
                                                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR_BOMB, t.position.x, t.position.y, MAXRESET_COUNT);
                                                                    }

                                                                    foreach (var _tile in cubeColorBom.TileList)
                                                                    {
                                                                        // Sparks run from the color bomb to each normal tile
                                                                        // of its sequence that still has a mid cube and is
                                                                        // not part of the drawn path.
                                                                        if (_tile is NormalBoardTile && !PathList.Contains(_tile) && _tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                                                        {
                                                                            SFXManager.inst.PlaySparkEffect(tile, (NormalBoardTile)_tile);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // When the hit tile has no scene object, the color
                                                            // bomb's streak and sparks are anchored at the
                                                            // sequence's origin tile instead.
                                                            if (tile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                            {
                                                                // The origin tile's scene object is used directly
                                                                // here, so it must exist for this case.
                                                                Transform t = BombSequence.OriginateTile.TileSceneObject.transform;
                                                                if (newSurroundBombSequenceList.Count > 0)
                                                                {
                                                                    var cubeColorBom = newSurroundBombSequenceList[newSurroundBombSequenceList.Count - 1];
                                                                    if (cubeColorBom.TileList.FirstOrDefault(t0 => t0.LayerCubeData[(int)TileLayer.Mid] != null) != null)
                                                                    {
                                                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR_BOMB, t.position.x, t.position.y, MAXRESET_COUNT);
                                                                    }

                                                                    foreach (var _tile in cubeColorBom.TileList)
                                                                    {
                                                                        if (_tile is NormalBoardTile && !PathList.Contains(_tile) && _tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                                                        {
                                                                            SFXManager.inst.PlaySparkEffect((NormalBoardTile)BombSequence.OriginateTile, (NormalBoardTile)_tile);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (cubesType < (int)CubeType.AppleTimeBomb)
                                                    {
                                                        // Ordinary cubes get a fruit burst plus flake and
                                                        // explosion sprites, only when the tile has a scene
                                                        // object.
                                                        if (isNotNull)
                                                        {
                                                            Transform t = tile.TileSceneObject.transform;
                                                            SFXManager.inst.PlayFruitFX(cubesType, t.position.x, t.position.y, false, true, false);
                                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_EXPLOISON, t.position.x, t.position.y);
                                                        }
                                                    }

                                                    // Scoring and bookkeeping run whether or not visuals
                                                    // played: the mid cube's BlastScore is added, the
                                                    // cube destroyed, cubeDestroy counted and the tile
                                                    // recorded so later sequences skip its mid layer.
                                                    cubeConfig = CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)TileLayer.Mid].Type];
                                                    Score += cubeConfig.BlastScore;
                                                    cube.InDirectDestroy();
                                                    this.cubeDestroy++;
                                                    _destroyTileList.Add(tile);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Other layers stay intact while the mid cube lies in
                                            // the Block..Block4 range of the enum.
                                            if (tile.LayerCubeData[(int)TileLayer.Mid] != null && tile.LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.Block && tile.LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.Block4)
                                            {
                                                continue;
                                            }
                                            // A cage on the top layer plays the cage-break effect
                                            // and crack sound when the tile has a scene object.
                                            if (layer == TileLayer.Top && tile.LayerCubeData[(int)layer].Type == CubeType.Cage && isNotNull)
                                            {
                                                Transform t = tile.TileSceneObject.transform;
                                                SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_CAGE, t.position.x, t.position.y);
                                                AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                            }
                                            // Non-mid layers are scored and destroyed each time
                                            // they are hit; only mid cubes are guarded by
                                            // _destroyTileList.
                                            cubeConfig = CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)layer].Type];
                                            Score += cubeConfig.BlastScore;
                                            cube.InDirectDestroy();
                                        }
                                    }

                                    // Points are shown as pop-out text only when the tile has a
                                    // scene object, but they are added to the board score either
                                    // way; a step that earned nothing shows no text.
                                    if (Score != 0)
                                    {
                                        if (isNotNull)
                                            SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.STAR_POP_OUT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, Score.ToString());
                                        this.Score += Score;
                                    }
                                }

                                // TileRaduisList is indexed in step with TileList, so it must hold
                                // at least as many entries as TileList; a null entry means no
                                // radius tiles for that step. Radius tiles lose every layer
                                // without score, block shielding or the duplicate check.
                                if (BombSequence.TileRaduisList[step] != null)
                                    for (var i = 0; i < BombSequence.TileRaduisList[step].Count; i++)
                                    {
                                        // Radius tiles are cast to NormalBoardTile and their scene
                                        // object read at once, so each must be a normal tile with
                                        // a scene object.
                                        var tile = (NormalBoardTile)BombSequence.TileRaduisList[step][i];
                                        Transform t = tile.TileSceneObject.transform;
                                        if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        {
                                            var _type = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            if (_type == (int)CubeType.IceMaker || _type == (int)CubeType.CrackedIceMaker)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                                if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrackedIceMaker)
                                                {
                                                    SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_ICE, t.position.x, t.position.y);
                                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                                }

                                            }
                                            else if (_type >= (int)CubeType.AppleTimeBomb)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_POP, t.position.x, t.position.y);
                                            }
                                            else
                                            {
                                                SFXManager.inst.PlayFruitFX(_type, t.position.x, t.position.y, false, true, false);
                                            }
                                        }
                                        // Every non-empty layer of a radius tile is destroyed.
                                        foreach (TileLayer layer in System.Enum.GetValues(typeof(TileLayer)))
                                        {
                                            var cube = tile.LayerCubeData[(int)layer];
                                            if (cube == null)
                                                continue;

                                            // On this branch only mid-layer chocolate resets the
                                            // chocolate spawn state.
                                            if (layer == TileLayer.Mid && cube.Type == CubeType.Chocolate)
                                            {
                                                this.isSpawnChocolateNextTurn = false;
                                                this.chocolateMakerCount = 1;
                                            }
                                            if (layer == TileLayer.Top && tile.LayerCubeData[(int)layer].Type == CubeType.Cage)
                                            {
                                                SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_CAGE, t.position.x, t.position.y);
                                                AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                            }

                                            cube.InDirectDestroy();
                                        }
                                    }

                                // After BombStep steps the slice ends and the bomb-sequence delay
                                // is raised; with fewer steps left the loop simply runs out.
                                if (step == BombSequence.BombStep - 1)
                                {
                                    this.isDelayForBombSequence = true;
                                    break;
                                }
                            }



                            // Drops the processed steps from the front of both lists so they stay
                            // aligned, restarting the delay timers on each removal. Removals stop
                            // when TileList empties, so a last slice shorter than BombStep removes
                            // only what is left.
                            for (int i = 1; i <= BombSequence.BombStep; i++)
                            {
                                if (BombSequence.TileList.Count != 0)
                                {
                                    this.isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0;

                                    this.isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0;
                                    BombSequence.TileList.RemoveAt(0);
                                    BombSequence.TileRaduisList.RemoveAt(0);
                                }
                            }

                            // Called once per slice, after its steps are removed.
                            BombSequence.UpdateModifierStep();
                        }
                    }
                    else
                    {
                        // Other IBombSequence types share the tile handling above with these
                        // differences: GrandCross shows separate horizontal, vertical and cross
                        // streaks, CrossBomb can pause, no SurroundBomb origin cases exist, effect
                        // tiles play nothing, every step runs in one call and tiles in
                        // TileNoneScoreList give no mid points.
                        var CubeData = (int)BombSequence.Type;
                        if (BombSequence.IsPlayOriginTileEffectDone == false)
                        {
                            // Same enum-order test as above: AppleHBomb and later types get origin
                            // streaks.
                            if (CubeData >= (int)CubeType.AppleHBomb)
                            {
                                var _tile = (NormalBoardTile)BombSequence.OriginateTile;
                                var _tileObject = _tile.TileSceneObject;
                                Transform t = _tileObject.transform;
                                if (BombSequence.Type == CubeType.CrossBomb)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZONTAL, t.position.x, t.position.y, 1f);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t.position.x, t.position.y, 1f);
                                    BombSequence.IsPlayOriginTileEffectDone = true;
                                    // Unlike the sequence-data branch, a cross bomb here can pause
                                    // after its origin effect.
                                    if (BombSequence.IsDelayForOriginalTile)
                                    {
                                        this.isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0;

                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0;
                                        break;
                                    }
                                }
                                else if (BombSequence.Type == CubeType.GrandCross)
                                {
                                    // GrandCross here plays three streaks from the origin instead
                                    // of the single GRAND_CROSS_ALL effect.
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZONTAL, t.position.x, t.position.y, 1f);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t.position.x, t.position.y, 1f);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.CROSS_ALL, t.position.x, t.position.y, 1f);
                                    BombSequence.IsPlayOriginTileEffectDone = true;
                                    if (BombSequence.IsDelayForOriginalTile)
                                    {
                                        this.isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0;

                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0;
                                        break;
                                    }
                                }
                            }
                            else if (BombSequence.Type.ToString().Contains("ColorBomb"))
                            {
                                BombSequence.IsPlayOriginTileEffectDone = true;
                                if (BombSequence.IsDelayForOriginalTile)
                                {
                                    this.isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0;

                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0;
                                    break;
                                }
                            }
                            // Catch-all, as above, for types with no origin case here.
                            BombSequence.IsPlayOriginTileEffectDone = true;
                        }

                        if (BombSequence.IsPlayEffectTileDone == false)
                        {
                            // This branch has no effect-tile visuals; the flag is only marked.
                            BombSequence.IsPlayEffectTileDone = true;
                        }


                        // No BombStep limit here: every remaining step is blasted in this call and
                        // both lists are cleared afterward, so this sequence counts as empty at
                        // the final check.
                        for (var step = 0; step < BombSequence.TileList.Count; step++)
                        {
                            Score = 0;
                            if (BombSequence.TileList[step] is NormalBoardTile) // pop tile
                            {
                                var tile = (NormalBoardTile)BombSequence.TileList[step];
                                var isNotNull = false;
                                if (tile.TileSceneObject != null)
                                {
                                    isNotNull = true;
                                    Transform t = tile.TileSceneObject.transform;
                                    if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        var _type = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                        if (_type == (int)CubeType.IceMaker || _type == (int)CubeType.CrackedIceMaker)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                            if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrackedIceMaker)
                                            {
                                                SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_ICE, t.position.x, t.position.y);
                                                AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                            }
                                        }
                                        else if (_type >= (int)CubeType.AppleTimeBomb)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_POP, t.position.x, t.position.y);
                                        }
                                        else
                                        {

                                            SFXManager.inst.PlayFruitFX(_type, t.position.x, t.position.y, false, true, false);

                                        }
                                    }
                                }
                                // As above, a pooled bomb on a hit tile is moved into the chain
                                // list.
                                if (BombSequencePool != null && BombSequencePool.ContainsKey(tile.PositionInBoard))
                                {
                                    newSurroundBombSequenceList.Add(BombSequencePool[tile.PositionInBoard]);
                                    BombSequencePool.Remove(tile.PositionInBoard);
                                }

                                foreach (TileLayer layer in System.Enum.GetValues(typeof(TileLayer)))
                                {
                                    if (tile.LayerCubeData[(int)layer] == null)
                                        continue;


                                    var cube = tile.LayerCubeData[(int)layer];
                                    var cubeConfig = CubeManager.inst.cubeConfigList[cube.Type];
                                    if (layer == TileLayer.Mid)
                                    {
                                        // The same _destroyTileList guard keeps a mid cube from
                                        // being scored twice in one chain.
                                        if (!_destroyTileList.Contains(tile))
                                        {
                                            var cubesType = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            // Unlike the sequence-data branch, a top-layer cube
                                            // shields the mid cube for every sequence type here.
                                            if (tile.LayerCubeData[(int)TileLayer.Top] == null)
                                            {
                                                if (tile.LayerCubeData[(int)layer].Type == CubeType.Chocolate)
                                                {
                                                    this.isSpawnChocolateNextTurn = false;
                                                    this.chocolateMakerCount = 1;
                                                }
                                                if (cubesType >= (int)CubeType.AppleTimeBomb)
                                                {
                                                    if (isNotNull)
                                                    {
                                                        Transform t = tile.TileSceneObject.transform;
                                                        if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("SurroundBomb"))
                                                        {
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.CROSS_ALL, t.position.x, t.position.y, 1f);
                                                        }
                                                        else if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("HBomb"))
                                                        {
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORIZONTAL, t.position.x, t.position.y, 1f);
                                                        }
                                                        else if (tile.LayerCubeData[(int)layer].Type.ToString().Contains("VBomb"))
                                                        {
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t.position.x, t.position.y, 1f);
                                                        }
                                                        else
                                                        {
                                                            // Same color-bomb handling as above, using the
                                                            // newest chained sequence.
                                                            if (tile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb && newSurroundBombSequenceList.Count > 0)
                                                            {
                                                                var cubeColorBom = newSurroundBombSequenceList[newSurroundBombSequenceList.Count - 1];
                                                                if (cubeColorBom.TileList.FirstOrDefault(t0 => t0.LayerCubeData[(int)TileLayer.Mid] != null) != null)
                                                                {
                                                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR_BOMB, t.position.x, t.position.y, MAXRESET_COUNT);
                                                                }

                                                                foreach (var _tile in cubeColorBom.TileList)
                                                                {
                                                                    if (_tile is NormalBoardTile && !PathList.Contains(_tile) && _tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                                                    {
                                                                        SFXManager.inst.PlaySparkEffect(tile, (NormalBoardTile)_tile);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (tile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                        {
                                                            // Falls back to the origin tile's scene object when
                                                            // the hit tile has none.
                                                            Transform t = BombSequence.OriginateTile.TileSceneObject.transform;
                                                            if (newSurroundBombSequenceList.Count > 0)
                                                            {
                                                                var cubeColorBom = newSurroundBombSequenceList[newSurroundBombSequenceList.Count - 1];
                                                                if (cubeColorBom.TileList.FirstOrDefault(t0 => t0.LayerCubeData[(int)TileLayer.Mid] != null) != null)
                                                                {
                                                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR_BOMB, t.position.x, t.position.y, MAXRESET_COUNT);
                                                                }

                                                                foreach (var _tile in cubeColorBom.TileList)
                                                                {
                                                                    if (_tile is NormalBoardTile && !PathList.Contains(_tile) && _tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                                                    {
                                                                        SFXManager.inst.PlaySparkEffect((NormalBoardTile)BombSequence.OriginateTile, (NormalBoardTile)_tile);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (cubesType < (int)CubeType.AppleTimeBomb)
                                                {
                                                    if (isNotNull)
                                                    {
                                                        Transform t = tile.TileSceneObject.transform;
                                                        SFXManager.inst.PlayFruitFX(cubesType, t.position.x, t.position.y, false, true, false);
                                                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_EXPLOISON, t.position.x, t.position.y);
                                                    }
                                                }
                                                cubeConfig = CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)TileLayer.Mid].Type];
                                                // Tiles listed in TileNoneScoreList are destroyed
                                                // without mid-cube points, and their entry is
                                                // removed when used.
                                                if (!TileNoneScoreList.Contains(tile))
                                                {
                                                    Score += cubeConfig.BlastScore;
                                                }
                                                else
                                                {
                                                    TileNoneScoreList.Remove(tile);
                                                }
                                                cube.InDirectDestroy();
                                                this.cubeDestroy++;
                                                _destroyTileList.Add(tile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other layers stay intact while the mid cube lies in the
                                        // Block..Block4 range.
                                        if (tile.LayerCubeData[(int)TileLayer.Mid] != null && tile.LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.Block && tile.LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.Block4)
                                        {
                                            continue;
                                        }
                                        if (layer == TileLayer.Top && tile.LayerCubeData[(int)layer].Type == CubeType.Cage && isNotNull)
                                        {
                                            Transform t = tile.TileSceneObject.transform;
                                            SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_CAGE, t.position.x, t.position.y);
                                            AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                        }
                                        cubeConfig = CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)layer].Type];
                                        Score += cubeConfig.BlastScore;
                                        cube.InDirectDestroy();
                                    }
                                }
                                // Same pop-out text and score update as above.
                                if (Score != 0)
                                {
                                    if (isNotNull)
                                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.STAR_POP_OUT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, Score.ToString());
                                    this.Score += Score;
                                }
                            }

                            // Radius tiles lose every layer without score; as above, each needs a
                            // normal tile with a scene object.
                            if (BombSequence.TileRaduisList[step] != null)
                                for (var i = 0; i < BombSequence.TileRaduisList[step].Count; i++)
                                {
                                    var tile = (NormalBoardTile)BombSequence.TileRaduisList[step][i];
                                    Transform t = tile.TileSceneObject.transform;
                                    if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        var _type = (int)tile.LayerCubeData[(int)TileLayer.Mid].Type;
                                        if (_type == (int)CubeType.IceMaker || _type == (int)CubeType.CrackedIceMaker)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_FLAKE, t.position.x, t.position.y);
                                            if (tile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.CrackedIceMaker)
                                            {
                                                SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_ICE, t.position.x, t.position.y);
                                                AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                            }

                                        }
                                        else if (_type >= (int)CubeType.AppleTimeBomb)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.FX_POP, t.position.x, t.position.y);
                                        }
                                        else
                                        {
                                            SFXManager.inst.PlayFruitFX(_type, t.position.x, t.position.y, false, true, false);
                                        }
                                    }
                                    foreach (TileLayer layer in System.Enum.GetValues(typeof(TileLayer)))
                                    {
                                        var cube = tile.LayerCubeData[(int)layer];
                                        if (cube == null)
                                            continue;
                                        // Here chocolate on any layer resets the chocolate spawn
                                        // state.
                                        if (cube.Type == CubeType.Chocolate)
                                        {
                                            this.isSpawnChocolateNextTurn = false;
                                            this.chocolateMakerCount = 1;
                                        }
                                        if (layer == TileLayer.Top && tile.LayerCubeData[(int)layer].Type == CubeType.Cage)
                                        {
                                            SFXManager.inst.PlayIceBreak(ICE_FX_TYPE.BREAK_CAGE, t.position.x, t.position.y);
                                            AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_CRACK);
                                        }

                                        cube.InDirectDestroy();
                                    }
                                }
                        }

                        // Clearing both lists marks this sequence finished for the emptiness
                        // check.
                        BombSequence.TileList.Clear();
                        BombSequence.TileRaduisList.Clear();
                    }

                }

                if (newSurroundBombSequenceList.Count > 0)
                {
                    // Chained bombs join the end of the list and start on a later call.
                    ProcessBombList.AddRange(newSurroundBombSequenceList);
                }
            }


            // The chain is over only when no sequence in ProcessBombList has tiles left; finished
            // sequences stay in the list until then.
            bool isEmpty = true;
            foreach (var _bombSequence in ProcessBombList)
            {
                if (_bombSequence.TileList.Count > 0)
                {
                    isEmpty = false;
                }
            }

            // Work remains, so both delay timers restart and the next slice waits for them to run
            // out.
            if (!isEmpty)
            {
                this.isDelayForBombSequence = true;
                currentBombSequenceCount = 0;

                this.isDelayAfterDestroyPathLine = true;
                currentDelayCount = 0;
            }
            else
            {
                // All sequences done: the bomb delay stops, the per-chain lists are reset,
                // including the _destroyTileList guard and the no-score exemptions, and the state
                // saved before the lock returns. This also runs when StartTileBlast is null and
                // the list is empty.
                currentDelayCount = 0;
                this.isDelayForBombSequence = false;
                TileNoneScoreList.Clear();
                ProcessBombList = new List<IBombSequence>();
                _destroyTileList = new List<GenericBoardTileData>();
                CurrentState = PrevioustState;
            
            }
        }
        #endregion
    }
}
