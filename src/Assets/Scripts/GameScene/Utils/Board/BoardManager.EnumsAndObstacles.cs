/*
 * Declares the board's enum sets and the turn-end obstacle routines of the partial BoardManager.
 * ProcessCrusherClam and ProcessMineFactory are coroutines that mark the board busy through
 * isBoardIdle, play animations across timed waits, then remove or replace the cube held in layer 1
 * of NormalBoardTile entries in boardData.TileList, whose rows are indexed by y and columns by x.
 * Both leave the same follow-up flags (isDelayAfterDestroyPathLine, isUpdateHintLastMove,
 * isSpawnChocolateNextTurn, currentDelayCount) for the next state, and the crusher routine
 * finishes by calling ProcessDraw. ProcessIceMaker runs synchronously: it pairs ice makers that
 * share a row or column and fills the tiles between each pair with cages through CreateIceHelper
 * and IsCanIceCreatedOnTile.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;

using GameScene.Data;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.MineFactory;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour {

		public enum BoardState{
			PlayState,
			FinalizeState,
			LockInputState,
			/// <summary>
			/// InputState is an alias with the same value as PlayState, so comparisons cannot tell
			/// the two apart, and a switch listing both as case labels would not compile.
			/// </summary>
			InputState = PlayState
		};

		public enum BoardEventType{
			CreateCube
		};

		public enum TilePrefabIndex{
			Normal,
			Objective,
			Blank
		};

		public enum ObstaclePrefabIndex{
			Gel,
			Block,
			DoubleGel,
			Cage,
			Chocolate,
			BeachBall
		};

		public enum CubePrefabIndex{
			CubeApple,
			CubeCoconut,
			CubeGrape,
			CubePineapple,
			CubeStrawberry,
			CubeLemon,
			VBomb,
			HBomb,
			SurroundBomb
		};

		public enum PortalPrefabIndex {
			PortalIn,
			PortalOut
		}

		/// <summary>
		/// Coroutine that clears every cube reachable from the crusher clams in crusherClamList in
		/// four steps: collect targets and flash the clams, wait 0.5 s, zap the targets, wait 0.3
		/// s, then despawn them. isBoardIdle is false from the start until after the despawn pass,
		/// and ProcessDraw runs one second after the board is marked idle again.
		/// </summary>
		private System.Collections.IEnumerator ProcessCrusherClam ()
		{
            isBoardIdle = false;
			isDelayAfterDestroyPathLine = true;
			currentDelayCount = 0.0f;
			
			// crusherClamDestroyList is a field shared across the waits below and cleared at the
			// end; the Contains check keeps a tile reached by two clams from being listed twice.
			crusherClamDestroyList = new List<NormalBoardTile>();
            foreach (GenericCube crusherClam in crusherClamList)
            {
                foreach (Vector2 pos in CubeManager.inst.GetCrasherClam(crusherClam))
                {
                    // Only positions inside the 9 by 9 grid (0 to 8 on each axis) are read, so
                    // positions such as (9, 3) or (2, -1) returned by GetCrasherClam are skipped
                    // instead of indexing outside TileList.
                    if (pos.y < 9 && pos.y > -1 && pos.x < 9 && pos.x > -1)
                    {
                        if (boardData.TileList[(int)pos.y][(int)pos.x] is NormalBoardTile)
                        {
                            NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)pos.y][(int)pos.x];
                            if (!crusherClamDestroyList.Contains(tile) && tile.LayerCubeData[1] != null)
                            {
                                crusherClamDestroyList.Add(tile);
                                if (CubeManager.IsTimeBomb(tile.LayerCubeData[1].Type))
                                {
                                    // A time bomb whose count has reached 0 is set back to 1 when
                                    // its tile is added to the destroy list.
                                    if (CubeManager.inst.timeBombList[tile.LayerCubeData[1]] == 0)
                                    {
                                        CubeManager.inst.timeBombList[tile.LayerCubeData[1]] = 1;
                                    }
                                }
                                // Collision stays off for the whole delay and is only restored
                                // after the cube has been removed in the last pass.
                                tile.disableCollision();
                                Transform target = tile.TileSceneObject.transform;
                                Vector2 result = pos - crusherClam.PositionInBoard;
                                
                                // These flash animations are replayed on the clam for each tile it
                                // adds, not once per clam, and a clam that adds no tile keeps its
                                // current animation.
                                crusherClam.cubeSprite.transform.Find("body").Find("Sprite").GetComponent<tk2dAnimatedSprite>().Play("jellyflash");
                                crusherClam.cubeSprite.transform.Find("up").Find("Anim").Find("Sprite").GetComponent<tk2dAnimatedSprite>().Play("leftflash");
                                crusherClam.cubeSprite.transform.Find("up").Find("Anim2").Find("Sprite2").GetComponent<tk2dAnimatedSprite>().Play("rightflash");
                                
                                crusherClam.cubeSprite.transform.Find("right").Find("Anim").Find("Sprite").GetComponent<tk2dAnimatedSprite>().Play("leftflash");
                                crusherClam.cubeSprite.transform.Find("right").Find("Anim2").Find("Sprite2").GetComponent<tk2dAnimatedSprite>().Play("rightflash");
                                
                                crusherClam.cubeSprite.transform.Find("down").Find("Anim").Find("Sprite").GetComponent<tk2dAnimatedSprite>().Play("leftflash");
                                crusherClam.cubeSprite.transform.Find("down").Find("Anim2").Find("Sprite2").GetComponent<tk2dAnimatedSprite>().Play("rightflash");
                                
                                crusherClam.cubeSprite.transform.Find("left").Find("Anim").Find("Sprite").GetComponent<tk2dAnimatedSprite>().Play("leftflash");
                                crusherClam.cubeSprite.transform.Find("left").Find("Anim2").Find("Sprite2").GetComponent<tk2dAnimatedSprite>().Play("rightflash");

                                crusherClam.cubeSprite.transform.Find("body").Find("tint").animation.Play("FadeOut");

                            }
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Each later pass re-reads layer 1 and skips tiles that have become empty, rather than
            // relying on what was seen before the waits.
            foreach (NormalBoardTile tile in crusherClamDestroyList)
            {
                if (tile.LayerCubeData[1] != null)
                {
                    CubeManager.inst.SetAnimState(ANIM_STATE.ZAPPED, tile.LayerCubeData[1]);
                }
            }

            if (crusherClamDestroyList.Count > 0)
            {
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_C);
            }

            yield return new WaitForSeconds(0.3f);

            
            foreach (GenericCube crusherClam in crusherClamList)
            {
                crusherClam.cubeSprite.transform.Find("body").Find("tint").animation.Play("JellyfishGlowing");
            }


            foreach (NormalBoardTile tile in crusherClamDestroyList)
            {
                if (tile.LayerCubeData[1] == null)
                {
                    continue;
                }

                // Destroying a BeachBall lowers currentObjective by one, e.g. three remaining
                // become two.
                if (tile.LayerCubeData[1].Type == CubeType.BeachBall)
                {
                    currentObjective--;
                }

                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOMTIMEBOMB, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y);
                // Color updating is stopped before the cube is despawned, and the layer slot is
                // cleared afterwards so the tile no longer refers to the despawned cube.
                tile.LayerCubeData[1].cubeSprite.GetComponent<ForceColorAnimation>().StopUpdateColor();
                CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);
                tile.LayerCubeData[1] = null;

                tile.resetCollision();
            }

            if (crusherClamDestroyList.Count > 0)
            {
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH);
            }

			crusherClamDestroyList.Clear();

			// Setup the next state
			isDelayAfterDestroyPathLine = true;
			isUpdateHintLastMove = false;
			isSpawnChocolateNextTurn = false;
			currentDelayCount = 0.0f;

            // isBoardIdle already reads true during the final one-second wait, before the bomb
            // lists are cleared and ProcessDraw runs.
            isBoardIdle = true;

            yield return new WaitForSeconds(1f);

            if (TempBombSequencePool != null)
            {
                TempBombSequencePool.Clear();
            }
            AllBlastListForCheck.Clear();

            ProcessDraw();
			
			yield break;
		}

        /// <summary>
        /// Coroutine in which each mine factory consumes the cube on its tile and, after its chew
        /// and generate animations, spawns a time bomb there. mineFactoryCountDown is reset to 2 at
        /// the start, and collision on the consuming tiles stays off until the final 0.7 s wait has
        /// passed.
        /// </summary>
        private System.Collections.IEnumerator ProcessMineFactory()
        {
            isBoardIdle = false;
            mineFactoryCountDown = 2;
            List<GenericMineFactory> mineFactoryList = MineFactoryManager.MineFactoryList;
            // Keyed by factory position and holding the type to spawn; Dictionary.Add throws
            // ArgumentException if two factories report the same position.
            Dictionary<Vector2, CubeType> mineSpawnList = new Dictionary<Vector2, CubeType>();
            foreach (GenericMineFactory mineFactory in mineFactoryList)
            {
                // The factory's tile is cast directly to NormalBoardTile, so a factory on any
                // other tile type throws InvalidCastException.
                NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)mineFactory.PositionInBoard.y][(int)mineFactory.PositionInBoard.x];
                if (tile.TileSceneObject != null)
                {
                    Transform target = tile.TileSceneObject.transform;

                    if (tile.LayerCubeData[1] != null)
                    {
                        CubeType type = tile.LayerCubeData[1].Type;
                        int element = (int)type;

						// Only cube types with a numeric value below 35 and outside the range 7 to
						// 13 are consumed; e.g. a value of 3 passes, while 10 and 35 stay on the
						// tile.
						if (element < 35 && (element < 7 || element > 13))
						{
                            CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);

                            // A booster swap in progress is cancelled once a cube is taken from
                            // the board.
                            if (isSwapingCubeBooster || swapingCube.Count > 0)
                            {
                                GUIManager.inst.UnSelectAllBooster();
                            }

                            mineFactory.SceneObject.Find("Sprite").Find("lower").animation["chew_lower"].speed = 1.8f;
							mineFactory.SceneObject.Find("Sprite").Find("lower").animation.Play("chew_lower");
                            mineFactory.SceneObject.Find("Sprite").Find("upper").animation["chew"].speed = 1.8f;
							mineFactory.SceneObject.Find("Sprite").Find("upper").animation.Play("chew");

                            // Values of 6 and up use the generic BOOM effect, while 0 to 5 pass
                            // the value on to PlayFruitFX.
                            if (element >= 6)
                            {
                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOM, target.position.x, target.position.y);
                            }
                            else
                            {
                                SFXManager.inst.PlayFruitFX(element, target.position.x, target.position.y, true);
                            }

							// The spawn type is the normalized type moved seven enum values
							// further; e.g. if ChangeBombTypeToNormal returns value 2, value 9 is
							// spawned.
							mineSpawnList.Add(mineFactory.PositionInBoard, (CubeType)((int)CubeManager.ChangeBombTypeToNormal(type) + 7));
							// The despawned cube's data stays in layer 1, retyped as BombDoll,
							// which keeps the slot non-null so the spawn pass below still accepts
							// this tile.
							tile.LayerCubeData[1].Type = CubeType.BombDoll;
							tile.disableCollision();
						}
                    }
                }

                // If the factory's tile is part of PathList, the whole path is reset.
                if (PathList.Count > 0 && PathList.Contains(tile))
                {
                    ResetPathTileList();
                }
            }

			yield return new WaitForSeconds(0.5f);
			
			foreach (KeyValuePair<Vector2, CubeType> mineSpawn in mineSpawnList)
			{
				// Factories are looked up again by position after the wait, and any that is no
				// longer found is skipped.
				GenericMineFactory mineFactory = MineFactoryManager.GetMineFactoryWithPosition(mineSpawn.Key);
				if (mineFactory != null)
				{
					mineFactory.SceneObject.Find("Sprite").Find("lower").animation["generate_lower"].speed = 1.5f;
					mineFactory.SceneObject.Find("Sprite").Find("lower").animation.Play("generate_lower");
					
					mineFactory.SceneObject.Find("Sprite").Find("upper").animation["generate"].speed = 1.5f;
					mineFactory.SceneObject.Find("Sprite").Find("upper").animation.Play("generate");
				}
			}
			
			yield return new WaitForSeconds(0.2f);

            foreach (KeyValuePair<Vector2, CubeType> mineSpawn in mineSpawnList)
            {
                GenericMineFactory mineFactory = MineFactoryManager.GetMineFactoryWithPosition(mineSpawn.Key);
                if (mineFactory != null)
                {
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)mineFactory.PositionInBoard.y][(int)mineFactory.PositionInBoard.x];
                    if (tile.LayerCubeData[1] != null)
                    {
						// SpawnCubeInTile places the new type, then SetTimeBomb is called with the
						// factory's MineFactoryNumber on the cube now in layer 1.
						CubeManager.inst.SpawnCubeInTile(mineSpawn.Value, tile);
                        CubeManager.inst.SetTimeBomb(tile.LayerCubeData[1], mineFactory.MineFactoryNumber);
                        CubeManager.inst.SetAnimState(ANIM_STATE.SPAWNBOMB, tile.LayerCubeData[1]);
                    }
                }
            }

			// Setup the next state
			isDelayAfterDestroyPathLine = true;
			isUpdateHintLastMove = false;
			isSpawnChocolateNextTurn = false;
			currentDelayCount = 0.0f;

            yield return new WaitForSeconds(0.7f);

            foreach (KeyValuePair<Vector2, CubeType> mineSpawn in mineSpawnList)
            {
                GenericMineFactory mineFactory = MineFactoryManager.GetMineFactoryWithPosition(mineSpawn.Key);
                if (mineFactory != null)
                {
                    // Only tiles recorded in mineSpawnList get collision back, matching the tiles
                    // whose collision was disabled above.
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)mineFactory.PositionInBoard.y][(int)mineFactory.PositionInBoard.x];
                    tile.resetCollision();
                }
            }

			// Unlike ProcessCrusherClam, this routine neither clears the bomb lists nor calls
			// ProcessDraw before finishing.
			isBoardIdle = true;
		}

        /// <summary>
        /// Finds all ice makers (types from CrackedIceMaker through IceMaker), builds a pair for
        /// each two that share a row or column, and spawns a Cage on every qualifying tile between
        /// them, playing the sound once if any cage is made.
        /// </summary>
        private void ProcessIceMaker()
        {
            List<NormalBoardTile> cageList = new List<NormalBoardTile>();
            List<GenericCube> iceMakerList = CubeManager.inst.cubeList.FindAll(c => c.Type >= CubeType.CrackedIceMaker && c.Type <= CubeType.IceMaker);
            if (iceMakerList == null)
            {
                return;
            }

            List<PairCubes> pairList = new List<PairCubes>();
            foreach (GenericCube iceMaker in iceMakerList)
            {
                List<GenericCube> sameAxisCubeList = new List<GenericCube>();
                // Cubes on the same row or column are paired whatever lies between them; e.g.
                // makers at (1,4), (6,4) and (1,0) form pairs (1,4)-(6,4) and (1,4)-(1,0), but
                // (6,4) and (1,0) are not paired.
                sameAxisCubeList = iceMakerList.FindAll(c => c != iceMaker && (c.PositionInBoard.x == iceMaker.PositionInBoard.x || c.PositionInBoard.y == iceMaker.PositionInBoard.y));
                if (sameAxisCubeList != null)
                {
                    foreach (GenericCube sameAxisCube in sameAxisCubeList)
                    {
                        bool isDuplicate = false;
                        foreach (PairCubes pair in pairList)
                        {
                            // IsDuplicated decides whether this pair is already stored, and only
                            // unmatched pairs are added, at the cost of a scan over all stored
                            // pairs per candidate.
                            if (pair.IsDuplicated(iceMaker, sameAxisCube))
                            {
                                isDuplicate = true;
                                break;
                            }
                        }

                        if (!isDuplicate)
                        {
                            pairList.Add(new PairCubes(iceMaker, sameAxisCube));
                        }
                    }
                }
            }

            foreach (PairCubes pair in pairList)
            {
                cageList.AddRange(CreateIceHelper(pair));
            }
            // Distinct drops tiles reached by more than one pair, so each tile receives at most
            // one cage.
            cageList = cageList.Distinct().ToList();

            if (cageList.Count > 0)
            {
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.FLAKE_ACTIVE);
            }
            foreach (NormalBoardTile cage in cageList)
            {
                CubeManager.inst.SpawnCubeInTile(CubeType.Cage, cage);
                Transform target = cage.TileSceneObject.transform;
                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOMPARTICLE, target.position.x, target.position.y);

                // The animation is applied to layer 0 of the tile, which IsCanIceCreatedOnTile
                // required to be empty before the spawn.
                GenericCube cube = cage.LayerCubeData[0];
                CubeManager.inst.SetAnimState(ANIM_STATE.PORTAL_OUT, cube);
            }
            
        }

        /// <summary>
        /// A tile qualifies only if it is a NormalBoardTile with a cube in layer 1, nothing in
        /// layer 0, and a layer-1 type ordered at or below Mango.
        /// </summary>
        private bool IsCanIceCreatedOnTile(GenericBoardTileData tile)
        {
            if (tile is NormalBoardTile &&
                tile.LayerCubeData[1] != null &&
                tile.LayerCubeData[0] == null &&
                tile.LayerCubeData[1].Type <= CubeType.Mango)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks one cell at a time from the first cube toward the second, testing the first cube's
        /// own tile but stopping before the second's. Pairs are only built from cubes sharing a row
        /// or column, so one step is 0 and the walk lands on the end point. E.g. (2,4) to (5,4)
        /// gives step (1,0) and tests (2,4), (3,4) and (4,4).
        /// </summary>
        private List<NormalBoardTile> CreateIceHelper(PairCubes pair)
        {
            List<NormalBoardTile> cageList = new List<NormalBoardTile>();
            GenericCube obj1 = pair.GetFirstCube();
            GenericCube obj2 = pair.GetSecondCube();
            Vector2 iter = obj1.PositionInBoard;
            int iterX = (obj1.PositionInBoard.x == obj2.PositionInBoard.x) ? 0 : (obj1.PositionInBoard.x < obj2.PositionInBoard.x) ? 1 : -1;
            int iterY = (obj1.PositionInBoard.y == obj2.PositionInBoard.y) ? 0 : (obj1.PositionInBoard.y < obj2.PositionInBoard.y) ? 1 : -1;
            while (iter != obj2.PositionInBoard)
            {
                GenericBoardTileData tmpTile = boardData.TileList[(int)iter.y][(int)iter.x];

                if (IsCanIceCreatedOnTile(tmpTile))
                {
                    cageList.Add((NormalBoardTile)tmpTile);
                }
                iter += new Vector2(iterX, iterY);
            }
            return cageList;
        }
	}
}
