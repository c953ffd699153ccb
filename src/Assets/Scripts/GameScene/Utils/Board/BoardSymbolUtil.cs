/*
 * Builds a dictionary from board symbols to BoardObjectType entries read from
 * BoardSymbolReference.xml, and answers reverse lookups from object name to symbol.
 * InitialBoardSymbolData must run first, because it creates the dictionary that the tile factory
 * and GetSymbolFromObjectname read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
using GameScene.Data;
using GameScene.Data.Board;

namespace GameScene.Utils.Board
{
	public static class BoardSymbolUtil {
		
		private static bool _isInit = false;
		public static bool IsInstantiate
		{
			get
			{
				return _isInit;
			}
			private set
			{
				_isInit = value;
			}
		}
		public static Dictionary<string, BoardObjectType > BoardSymbolDictionary{get; private set;}
		
		// Retrive static data from xml.
		public static bool InitialBoardSymbolData ()
		{
			// The flag is reset before parsing, so an exception leaves it false and leaves the
			// dictionary holding only the entries added before the failure.
			IsInstantiate = false;
			BoardSymbolDictionary = new Dictionary<string, BoardObjectType>();
			
			try {
				XmlDocument reader = XML.LoadAppBundleXmlDocument( "BoardSymbolReference.xml");
				
				// Xml Load from Original
				if(reader != null)
				{
					// Entries are the children of the document's second top-level node. Nodes
					// without a Name child are skipped, and when a Symbol repeats, the first entry
					// wins.
					foreach(XmlNode node in reader.ChildNodes[1].ChildNodes)
					{
						if(node["Name"] != null)
						{
							string name = node["Name"].InnerXml;
							if(!BoardSymbolDictionary.ContainsKey(node["Symbol"].InnerXml))
							{
								string symbol = node["Symbol"].InnerXml;
								string typeName = node.Attributes["TypeName"].Value;

								BoardObjectType obj = new BoardObjectType();

								// TypeName is matched case-insensitively. An unknown value leaves
								// DataType at the new object's default.
								switch(typeName.ToLowerInvariant())
								{
								case "boardtile":
									obj.DataType = BoardObjectType.ObjectType.Tile;
									break;
								case "cube":
									obj.DataType = BoardObjectType.ObjectType.Cube;
									break;
								case "obstacle":
									obj.DataType = BoardObjectType.ObjectType.Obstacle;
									break;
								case "portal":
									obj.DataType = BoardObjectType.ObjectType.Portal;
									break;
								case "teleport":
									obj.DataType = BoardObjectType.ObjectType.Teleport;
									break;
								case "minefactory":
									obj.DataType = BoardObjectType.ObjectType.MineFactory;
									break;
								default:
									break;
								}

								obj.Name = name;
								obj.Symbol = symbol;
								
								BoardSymbolDictionary.Add(symbol, obj);
							}
						}
					}
				} // Xml Load from Original
				
				// This is also reached when no document loads, which gives an empty dictionary and
				// a true result.
				IsInstantiate = true;
				return true;
				
		
			} catch {
				return false;
			}
		}
		
		/// <summary>
		/// Scans every entry and compares Name case-insensitively. Returns the first match's
		/// symbol, or an empty string when nothing matches.
		/// </summary>
		public static string GetSymbolFromObjectname(string name)
		{
			string symbol = string.Empty;
			
			foreach(string key in BoardSymbolDictionary.Keys)
			{
				BoardObjectType obj = BoardSymbolDictionary[key];
				
				if(obj.Name.ToLowerInvariant() == name.ToLowerInvariant())
				{
					return obj.Symbol;
				}
			}
			
			return symbol;
		}
	}
}
