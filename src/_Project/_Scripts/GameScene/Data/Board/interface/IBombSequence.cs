/*
 * Describes the mutable state of one bomb sequence. It holds the bomb's cube type, step and name,
 * its originating tile, its affected tiles as flat and nested lists, done and delay flags for the
 * origin and effect tiles, and a modifier operator and step. UpdateModifierStep updates that
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Data.GameObject;
using GameScene.Data.GameObject.Cubes;

namespace GameScene.Data.Board.Interface
{
	public interface IBombSequence
	{
		// Getter Setter
		CubeType Type{get;set;}
		int BombStep{get;set;}
		string Name{get;set;}
		bool IsPlayOriginTileEffectDone{get;set;}
		bool IsPlayEffectTileDone{get;set;}
		List<GenericBoardTileData> EffectTile{get;set;}
		GenericBoardTileData OriginateTile{get;set;}
		List<GenericBoardTileData> TileList{get;set;}
		List<List<GenericBoardTileData>> TileRaduisList{get;set;}
		bool IsDelayForOriginalTile{get;set;}
		bool IsDelayForEffectTile{get;set;}
		SequenceModifier.Operator ModifierOperator{get;set;}
		int ModifierStep{get;set;}

		// for update data
		void UpdateModifierStep();
	}
}
