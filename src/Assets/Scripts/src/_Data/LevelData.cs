/*
 * Describes one level's XML settings: score targets, objective, constraint, targets and board,
 * plus the enums they use and alias constants for other naming schemes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using JsonFx.Json;

public class LevelData
{
	public int id;
	public string name;
	public List<int> scoreTarget;
	public OBJECTIVE objective;
	public CONSTRAINT constraint;
	public int objConfig;
	public List<TARGET_TYPE> targetType;
	public List<int> targetNumber;
	public string boardName;
	public string backgroundName = "Background1";
	public string bgm = "GAMEPLAY";
	
	public LevelData()
	{
	}
	
	/// <summary>
	/// For id 3 this gives name Level4 and board Board04, scores 2000, 3000 and 5000, objConfig 20
	/// and one target number of 2, while targetType stays empty.
	/// </summary>
	public void DebugGenerateDefault(int _id)
	{
		id = _id;
		name = "Level" + (_id + 1);
		scoreTarget = new List<int>();
		scoreTarget.Add(2000);
		scoreTarget.Add(3000);
		scoreTarget.Add(5000);
		objective = OBJECTIVE.DestroyGel;
		constraint = CONSTRAINT.MoveCount;
		boardName = "Board" + (_id + 1).ToString("00");
		targetType = new List<TARGET_TYPE>();
		objConfig = 20;
		targetNumber = new List<int>();
		targetNumber.Add(2);
	}
	
	public enum CONSTRAINT
	{
		/// <summary>
		/// The aliases share MoveCount's value, so parsing any alias name gives MoveCount and
		/// comparisons treat them alike.
		/// </summary>
		MoveCount, TimeAttack,
		Move = MoveCount, MOVE = MoveCount, Moves = MoveCount, HighestMoves = MoveCount
	};
	// another name of CONSTRAINT's values (InfoPopup)
	public static class LEVEL_CONSTRAINT
	{
		public const CONSTRAINT Move = CONSTRAINT.MoveCount;
	}
	public enum OBJECTIVE
	{
		/// <summary>
		/// Every alias name maps to DestroyGel.
		/// </summary>
		DestroyGel, DropToBottom, ReachScore, DestroyCube,
		TargetJelly = DestroyGel, CollectJelly = DestroyGel, DestroyGelato = DestroyGel, LetItSand = DestroyGel
	};
	public enum TARGET_TYPE
	{
		/// <summary>
		/// Values follow declaration order from 0, so inserting a name shifts every later value.
		/// </summary>
		BeachBall,
		Apple,
		Peach,
		Coconut,
		Grape,
		Strawberry,
		Lemon,
		Mango,
		VHBomb,
		SurroundBomb,
		ColorBomb,
		CrossBomb,
		GrandCross,
		LargeSurroundBomb,
		ScreenBomb,
		CrossColor,
		DoubleColor
	};
}

// other names of LevelData's objective and constraint values, as the popups use them
public static class LevelObjectiveDef
{
	public const LevelData.OBJECTIVE JELLY = LevelData.OBJECTIVE.DestroyGel;
}

public static class LevelConstraintDef
{
	public const LevelData.CONSTRAINT NUM_OF_MOVES = LevelData.CONSTRAINT.MoveCount;
}

public static class LevelConstraint
{
	public const LevelData.CONSTRAINT Move = LevelData.CONSTRAINT.MoveCount;
}

public static class GameConstants
{
	public static class ConstraintType
	{
		public const LevelData.CONSTRAINT NUM_MOVES = LevelData.CONSTRAINT.MoveCount;
	}
}
