/*
 * Holds one board's data: tile data, the cubes queued for destruction, and per-column pools of
 * upcoming cube types. GenerateCubePool turns DropCubeChanceList into a weighted list of types and
 * draws nine pools of nine from it. PopCubesFromCubePool takes cubes from the end of a column and
 * redraws that column from the same weighted list, so GenerateCubePool must run first. Row
 * boundaries added through AddYPositionToList let GetPositionYInBoard map a scene y value to a row
 * index.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Data.GameObject.Cubes;

namespace GameScene.Data.Board
{
	public class BoardData
	{
		/// <summary>
		/// One weighted entry: Type is cast to CubeType, and GenerateChance is how many copies of
		/// that type go into the weighted list, so it works as a relative weight.
		/// </summary>
		public struct CubeChance
		{
			public string Symbol;
			public  int Type;
			public int GenerateChance;
		}

		public const int MAXBOARDSIZE = 9; //define max board size 9*9
		
		#region public properties

		//tile，考慮到一個tile可以有多層cube,使用layeredPieceList，每個Element裡包含了該tile位置的所有raw data
		public List< List<GenericBoardTileData> > TileList { get; set; }
		//存放補充Cube的random pool
		public List<List<CubeType>> CubePoolList;
		public int BoardId { get; set; }
		//要發生爆破的Cube list
		public List<GameScene.Data.GameObject.Cubes.GenericCube> DestroyCubeList { get; set; }
		//隨機要出來的Cube類別
		public List<CubeChance> RandomCubeChanceList { get; set; }

		public List<CubeChance> DropCubeChanceList { get; set; }

		//private
		private List<CubeType> _cubeTypeList = new List<CubeType>();
		//定時炸彈 一開始要有幾回合才會發生爆炸
		public int TimeBombCountDown{get; set;}

		//定時炸彈一次增減值 每一回合減少1或是增加幾個回合
		public List<float> TimeBombChange { get; set; }

		public float BombSpawnMultiple { get; set; }

		public string BoardName { get; set; }

		private List<float> _positionYList = new List<float>();

		/// <summary>
		/// Exposes the weighted list built by GenerateCubePool; that method replaces the list, so a
		/// reference taken earlier keeps the old contents.
		/// </summary>
		public List<CubeType> BoardTypeList 
		{
			get { return _cubeTypeList; }
			private set { _cubeTypeList = value; }
		}
		
		#endregion
		
		#region public methond

		public BoardData()
		{
			TileList = new List<List<GenericBoardTileData>>(9);
			for(int i =0;i<TileList.Count ; i++)
			{
				TileList[i] = new List<GenericBoardTileData>(9);
			}
			CubePoolList = new List<List<CubeType>>();
			DestroyCubeList = new List<GenericCube>();
			RandomCubeChanceList = new List<CubeChance>();
			DropCubeChanceList = new List<CubeChance>();
			_positionYList = new List<float>();
		}

		public BoardData(int tileSize)
		{
			TileList = new List<List<GenericBoardTileData>>(tileSize);
			for(int i =0;i<TileList.Count ; i++)
			{
				TileList[i] = new List<GenericBoardTileData>(tileSize);
			}
			CubePoolList = new List<List<CubeType>>();
			DestroyCubeList = new List<GenericCube>();
			RandomCubeChanceList = new List<CubeChance>();
			DropCubeChanceList = new List<CubeChance>();
		}


		/// <summary>
		/// Boundaries are expected from top to bottom (descending y), because GetPositionYInBoard
		/// compares each entry with the next one.
		/// </summary>
		public void AddYPositionToList(float posY)
		{
			_positionYList.Add (posY);
		}

		/// <summary>
		/// Returns the first i where posY lies between boundary i (top) and boundary i+1 (bottom),
		/// both ends inclusive, else -1; fewer than two boundaries always gives -1. With boundaries
		/// 3, 2, 1, posY 1.5 gives 1, and posY exactly 2 gives 0 because the earlier pair matches
		/// first.
		/// </summary>
		public int GetPositionYInBoard(float posY)
		{
			int positionY = -1;
			float top;
			float bottom;
			for(int i = 0 ;i < _positionYList.Count-1;i++)
			{
				top	= _positionYList[i];
				bottom = _positionYList[i+1];
				if(posY <= top && bottom <= posY)
				{
					positionY = i;
					return positionY;
				}
			}
			return positionY;
		}

		public void ResetBoard()
		{
		}
		
		public void GenerateCubePool()
		{
			// A fixed seed makes the pools repeat for the same chance list; it also resets Unity's
			// global random state for every other caller.
			Random.seed = 9999;
			//build cube pool
			_cubeTypeList = new List<CubeType>();
			// Chances {A:3, B:1} give [A,A,A,B], so each draw picks A with probability 3/4. At
			// least one positive GenerateChance is needed: with an empty list Random.Range(0,0)
			// returns 0 and the index throws.
			foreach(CubeChance chance in DropCubeChanceList)
			{
				for(int j = 0 ; j < chance.GenerateChance ; j++ )
				{
					_cubeTypeList.Add((CubeType)chance.Type);
				}
			}

			//產出九個存放Cube的Pool
			for(var i = 0 ; i < MAXBOARDSIZE ; i++)
			{
				List<CubeType> cubePool = new List<CubeType>();
				for(var j = 0 ; j < MAXBOARDSIZE ; j++)
				{
					int number = _cubeTypeList.Count;
					int selectedCube = Random.Range(0, number);
					CubeType type = _cubeTypeList[selectedCube];

					cubePool.Add(type);
				}
				
				// Pools are appended, so CubePoolList holds exactly nine pools only if it was
				// empty before the call.
				CubePoolList.Add(cubePool);
			}

			DebugCubePoolData();
		}
		
		/// <summary>
		/// Takes total entries from the end of the column, last index first: total 3 returns the
		/// items at 8, 7 and 6. atColumn must be 0 to 8 and total at most 9. The column is then
		/// rebuilt with nine fresh draws, so it always holds nine afterwards.
		/// </summary>
		public List<CubeType> PopCubesFromCubePool(int atColumn, int total)
		{
			if (CubePoolList != null)
			{
				List<CubeType> pop = new List<CubeType>();
				for (var i = 8 ; i > ( 9 - total - 1) ; i--)
				{
					pop.Add(CubePoolList[atColumn][i]);
				}
				
				//反向移除Buy的次數
				int counter = (9 - total);
				//反向剔除Cubepool 中的物品
				CubePoolList[atColumn].RemoveRange(counter ,total);
				//重新建一個出來(重新填滿)
				CubePoolList[atColumn] = new List<CubeType>();
				
				for (int j = 0 ; j < MAXBOARDSIZE ; j++)
				{
					int number = _cubeTypeList.Count;
					int selectedCube = Random.Range(0, number);
					CubeType type = _cubeTypeList[selectedCube];

					CubePoolList[atColumn].Add(type);
				}
				
				return pop;
			}
			return null;
		}
		
		/// <summary>
		/// Assigns a new list rather than clearing, so code still holding the old list keeps its
		/// entries.
		/// </summary>
		public void ClearDestroyCubeList()
		{
			DestroyCubeList = new List<GenericCube>();
		}

		private void DebugCubePoolData ()
		{
			string debugPoolName = string.Empty;
			string debugPoolPosition = string.Empty;
			string debugPoolRealPositionMsg = string.Empty;
			
			for (int i = 0 ; i < MAXBOARDSIZE ; i++)
			{
				
				string debugPMsg = string.Empty;
				for (int j = 0 ; j < MAXBOARDSIZE ; j++)
				{	
					
					// Reading [j][i] prints one index across all nine pools per line, so each pool
					// appears as a column.
					CubeType cubeName = CubePoolList[j][i];		
					debugPMsg = debugPMsg + cubeName + "|";
				}
				debugPMsg += "\n";
				debugPoolName += debugPMsg;
			}
			Debug.LogWarning("CubePool Name \n" + debugPoolName);
			Debug.LogWarning("CubePool Position \n" + debugPoolPosition);
			Debug.LogWarning("CubePool RealPosition \n" + debugPoolRealPositionMsg);
		}
		
		#endregion
	}
}
