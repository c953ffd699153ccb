/*
 * Holds the state of one bomb sequence named "BombSequence". It differs from BombNoneSequenceData
 * only in that Name. It keeps the tiles hit, per-radius tile lists, origin and effect tiles,
 * play-progress flags, and a BombStep changed by UpdateModifierStep. Lists start empty, and only
 * IsDelayForEffectTile starts true.
 */
using UnityEngine;

using System.Collections.Generic;
using GameScene.Data.Board.Interface;

namespace GameScene.Data.Board
{
    public class BombSequenceData : IBombSequence
    {
        public BombSequenceData()
        {
            BombStep = 2;
            Name = "BombSequence";

            TileList = new List<GenericBoardTileData>();
            TileRaduisList = new List<List<GenericBoardTileData>>();
            EffectTile = new List<GenericBoardTileData>();

            IsPlayEffectTileDone = false;
            IsPlayOriginTileEffectDone = false;
            IsDelayForOriginalTile = false;
            IsDelayForEffectTile = true;

            ModifierOperator = SequenceModifier.Operator.Plus;
            ModifierStep = 0;
        }

        /// <summary>
        /// Left unset by the constructor, so it holds CubeType's default value until assigned.
        /// </summary>
        public CubeType Type { get; set; }

        public int BombStep { get; set; }

        public string Name { get; set; }

        public List<GenericBoardTileData> TileList { get; set; }

        public List<List<GenericBoardTileData>> TileRaduisList { get; set; }

        public GenericBoardTileData OriginateTile { get; set; }

        public List<GenericBoardTileData> EffectTile { get; set; }

        public bool IsPlayOriginTileEffectDone { get; set; }

        public bool IsPlayEffectTileDone { get; set; }

        public bool IsDelayForOriginalTile { get; set; }

        public bool IsDelayForEffectTile { get; set; }

        public SequenceModifier.Operator ModifierOperator { get; set; }

        public int ModifierStep { get; set; }



        /// <summary>
        /// Each call applies ModifierStep again, so effects compound. From BombStep 2: Plus with 3
        /// gives 5, then 8; Multiply with 3 gives 6, then 18. The constructor's Plus with 0 leaves
        /// BombStep unchanged.
        /// </summary>
        public void UpdateModifierStep()
        {
            switch (ModifierOperator)
            {
                case SequenceModifier.Operator.Plus:
                    {
                        BombStep += ModifierStep;
                        break;
                    }
                case SequenceModifier.Operator.Multiply:
                    {
                        BombStep *= ModifierStep;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }
}
