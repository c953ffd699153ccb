/*
 * Turns one board cell's comma-separated symbol string into tile data at a given board position,
 * using the symbol table loaded by BoardSymbolUtil. InitBoardTileFromSymbol finds the component
 * that names a tile kind and hands the whole component list to the matching generator. The normal
 * and objective generators walk every component again, spawning cubes through CubeManager and
 * attaching portal, teleport and mine-factory objects, which are also registered with their static
 * managers. The empty-tile generators only set the position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameScene.Data;
using GameScene.Data.GameObject.MineFactory;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;
using GameScene.Data.GameObject.Teleport;
using GameScene.Data.Board;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
	public static class BoardTileFactory {
		
		/// <summary>
		/// The first component that is an exact dictionary key with Tile type decides the result,
		/// and a tile name not listed in the switch falls back to a normal tile. Non-tile
		/// components are handled later by the generator. Returns null when no component is a tile
		/// symbol. The dictionary is read directly, so BoardSymbolUtil must be loaded before this
		/// is called.
		/// </summary>
		public static GenericBoardTileData InitBoardTileFromSymbol(string symbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
		{
            bool isComplete = false;
			
			string[] components = symbol.Split (',');
			
			foreach(string comp in components)
			{
				
				if(BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(comp))
				{
					BoardObjectType obj = BoardSymbolUtil.BoardSymbolDictionary[comp];
					
					if(obj!=null && obj.DataType == BoardObjectType.ObjectType.Tile)
					{
						switch(obj.Name.ToLowerInvariant())
						{
						case "normalboardtile" :
							GenericBoardTileData normalBoardTile = new NormalBoardTile();
							normalBoardTile = GenerateNormalBoardTileComponent(components, positionX, positionY, cubeChanceList);
	                        return normalBoardTile;
						case "empthyboardtile" :
                            GenericBoardTileData empthyBoardTile = new EmpthyBoardTile();
                            empthyBoardTile = GenerateEmpthyBoardTileComponent(components, positionX, positionY);
                            return empthyBoardTile;
						case "empthyblockboardtile" :
							GenericBoardTileData empthyBlockBoardTile = new EmpthyBlockBoardTile();
							empthyBlockBoardTile = GenerateEmpthyBlockBoardTileComponent(components, positionX, positionY);
							return empthyBlockBoardTile;
						case "objectiveboardtile" :
							GenericBoardTileData objecttiveBoardTile = new ObjectiveBoardTile();
							objecttiveBoardTile = GenerateObjecttiveTileComponent(components, positionX, positionY, cubeChanceList);
							return objecttiveBoardTile;
						default :
							GenericBoardTileData defaultBoardTile = new NormalBoardTile();
							defaultBoardTile = GenerateNormalBoardTileComponent(components, positionX, positionY, cubeChanceList);
							
							return defaultBoardTile;
					
						}
					}
				}
			}
			
			return null;
		}
		
		
		// This version of init will generate Board Tile more generaly, not have to care about some specific case
		private static NormalBoardTile GenerateNormalBoardTileComponent (string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
		{
			// The position is set first, because every portal, teleport and mine factory built
			// below copies it from the tile.
			NormalBoardTile tile = new NormalBoardTile();
			tile.PositionInBoard = new Vector2(positionX, positionY);

			// This builds a weighted pool for random cubes, where each CubeChance adds
			// GenerateChance copies of its Type. With A at 3 and B at 1, the pool is [A, A, A, B],
			// so a random pick yields A three times in four. A chance of zero or less adds
			// nothing.
			List<CubeType> cubeList = new List<CubeType>();

            // Auto generate normal cube
			foreach (BoardData.CubeChance chance in cubeChanceList)
			{
				for (int i = 0; i < chance.GenerateChance; i++)
				{
					cubeList.Add((CubeType)chance.Type);
				}
			}

			foreach(string symbol in componentSymbol)
			{
				string tmpSymbol;
				// A component containing a dash is looked up by its prefix up to and including the
				// first dash, so "X-2" uses the key "X-". The full component is still passed on to
				// the factories and to CubeManager. The indexer throws when a key is absent, so
				// every component must map to an entry.
				if(symbol.Contains("-"))
				{
					tmpSymbol = symbol.Substring(0, symbol.IndexOf('-') + 1);
				}else{
					tmpSymbol = symbol;
				}
				
				BoardObjectType obj =  BoardSymbolUtil.BoardSymbolDictionary[tmpSymbol];
				
				if(obj != null)
				{
					
					// Tile and obstacle components match no branch here and are skipped.
					if(obj.DataType == BoardObjectType.ObjectType.Cube)
					{
						try
						{
							GenericCube cube;
							// cubeType comes either from the weighted pool or from parsing the
							// entry's Name as a CubeType. The parse is case-sensitive, so a Name
							// that is not exactly a member throws ArgumentException, which is
							// logged, and no cube is spawned.
							CubeType cubeType;

                            // Check if it is random cube symbol
							if(obj.Name.ToLowerInvariant() == "randomcube")
							{
								// Random cube 
								int cubeCount = cubeList.Count;
								// The integer Range excludes its maximum, so the clamp below
								// matters only for an empty pool. Range(0, 0) gives 0, the index
								// becomes -1, and the indexer throws ArgumentOutOfRangeException;
								// the ArgumentException handler logs it, and the cell gets no
								// cube.
								int randomIndex = UnityEngine.Random.Range(0, cubeCount);
								
								if(randomIndex >= cubeCount)
								{
									randomIndex = cubeCount - 1;
								}
								
                                cubeType = cubeList[randomIndex];
							}else{
								// Create cube orcess
								cubeType = (CubeType)(Enum.Parse(typeof(CubeType), obj.Name));	
							}

                            CubeManager.inst.SpawnCubeInTile(cubeType, tile);

                            // Special cube require tile information (which will be obtained after the construction of this function), so we save them for future processing.
                            if (cubeType == CubeType.CrusherClam)
                            {
                                // The crusher clam is recorded with its full component string,
                                // suffix included, along with the tile it occupies.
                                CubeManager.inst.AddCrasherClam(symbol, tile);
                            }
						}catch(ArgumentException)
						{
							Debug.LogError(obj.Name + " is not a member of the enumeration.");
						}
					}
					else if(obj.DataType == BoardObjectType.ObjectType.Portal)
					{
						// Create Portal Object
						GenericPortal tmpPortal = GameObjectFactory.CreatePortalObjectFromName(obj.Name, symbol);
						
						tmpPortal.PositionInBoard = tile.PositionInBoard;
						tile.PortalData = tmpPortal;
						
						// Check In or Out and add to Lists
						if(tmpPortal is PortalIn)
						{
							PortalManager.AddPortalIn(tmpPortal);
						}else{
							PortalManager.AddPortalOut(tmpPortal);
						}
					}
					else if(obj.DataType == BoardObjectType.ObjectType.Teleport)
					{
						// Create Teleport Object
						GenericTeleport tmpTeleport = GameObjectFactory.CreateTeleportObjectFromName(obj.Name, symbol);
						
						tmpTeleport.PositionInBoard = tile.PositionInBoard;
						tile.TeleportData = tmpTeleport;
						
						TeleportManager.AddTeleport(tmpTeleport);
					}
					else if(obj.DataType == BoardObjectType.ObjectType.MineFactory)
					{
						GenericMineFactory tmpMineFactory = GameObjectFactory.CreateMineFactoryObjectFromName(obj.Name, symbol);

						tmpMineFactory.PositionInBoard = tile.PositionInBoard;
						tile.MineFactoryData = tmpMineFactory;

						MineFactoryManager.AddMineFactory(tmpMineFactory);
					}
				}
			}
			
			return tile;
		}

		/// <summary>
		/// Runs the same steps as the normal generator but builds an ObjectiveBoardTile. Returning
		/// it as NormalBoardTile compiles only because ObjectiveBoardTile derives from
		/// NormalBoardTile.
		/// </summary>
		private static NormalBoardTile GenerateObjecttiveTileComponent (string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
		{
			ObjectiveBoardTile tile = new ObjectiveBoardTile();
			tile.PositionInBoard = new Vector2(positionX, positionY);

			List<CubeType> cubeList = new List<CubeType>();

			foreach (BoardData.CubeChance chance in cubeChanceList)
			{
				for (int i = 0; i < chance.GenerateChance; i++)
				{
					cubeList.Add((CubeType)chance.Type);
				}
			}

			foreach(string symbol in componentSymbol)
			{
				string tmpSymbol;
				// As above, a dashed component is looked up by its prefix through the first dash,
				// and a missing key throws.
				if(symbol.Contains("-"))
				{
					tmpSymbol = symbol.Substring(0, symbol.IndexOf('-') + 1);
				}else{
					tmpSymbol = symbol;
				}
				
				BoardObjectType obj =  BoardSymbolUtil.BoardSymbolDictionary[tmpSymbol];
				
				if(obj != null)
				{
					
					if(obj.DataType == BoardObjectType.ObjectType.Cube)
					{
						try
						{
							GenericCube cube;
							CubeType cubeType;

                            // Check if it is random cube symbol
							if(obj.Name.ToLowerInvariant() == "randomcube")
							{
								// Random cube 
								int cubeCount = cubeList.Count;
								// As in the normal generator, an empty pool ends in a logged
								// exception instead of a cube.
								int randomIndex = UnityEngine.Random.Range(0, cubeCount);
								
								if(randomIndex >= cubeCount)
								{
									randomIndex = cubeCount - 1;
								}
								
                                cubeType = cubeList[randomIndex];
							}else{
								// Create cube orcess
								cubeType = (CubeType)(Enum.Parse(typeof(CubeType), obj.Name));	
							}

                            CubeManager.inst.SpawnCubeInTile(cubeType, tile);

                            // Special cube require tile information (which will be obtained after the construction of this function), so we save them for future processing.
                            if (cubeType == CubeType.CrusherClam)
                            {
                                CubeManager.inst.AddCrasherClam(symbol, tile);
                            }
						}catch(ArgumentException)
						{
							Debug.LogError(obj.Name + " is not a member of the enumeration.");
						}
					}
					else if(obj.DataType == BoardObjectType.ObjectType.Portal)
					{
						// Create Portal Object
						GenericPortal tmpPortal = GameObjectFactory.CreatePortalObjectFromName(obj.Name, symbol);
						
						tmpPortal.PositionInBoard = tile.PositionInBoard;
						tile.PortalData = tmpPortal;
						
						// Check In or Out and add to Lists
						if(tmpPortal is PortalIn)
						{
							// Registration happens after the portal has taken the tile's position.
							PortalManager.AddPortalIn(tmpPortal);
						}else{
							PortalManager.AddPortalOut(tmpPortal);
						}
					}
					else if(obj.DataType == BoardObjectType.ObjectType.Teleport)
					{
						// Create Teleport Object
						GenericTeleport tmpTeleport = GameObjectFactory.CreateTeleportObjectFromName(obj.Name, symbol);
						
						tmpTeleport.PositionInBoard = tile.PositionInBoard;
						tile.TeleportData = tmpTeleport;
						
						TeleportManager.AddTeleport(tmpTeleport);
					}
					else if(obj.DataType == BoardObjectType.ObjectType.MineFactory)
					{
						GenericMineFactory tmpMineFactory = GameObjectFactory.CreateMineFactoryObjectFromName(obj.Name, symbol);
						
						tmpMineFactory.PositionInBoard = tile.PositionInBoard;
						tile.MineFactoryData = tmpMineFactory;
						
						MineFactoryManager.AddMineFactory(tmpMineFactory);
					}
				}
			}
			
			return tile;
		}

        /// <summary>
        /// Empty tiles take only a position. Components and cube chances are ignored, so no cubes
        /// or objects are created or registered for them.
        /// </summary>
        private static EmpthyBoardTile GenerateEmpthyBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
        {
            EmpthyBoardTile tile = new EmpthyBoardTile();
            tile.PositionInBoard = new Vector2(positionX, positionY);
			return tile;
        }

		private static EmpthyBlockBoardTile GenerateEmpthyBlockBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
		{
			// Like the empty tile, this sets only the position and ignores the components.
			EmpthyBlockBoardTile tile = new EmpthyBlockBoardTile();
			tile.PositionInBoard = new Vector2(positionX, positionY);
			return tile;
		}
	}
}
