/*
 * Loads a board layout from an XML file bundled with the app and turns it into a BoardData object.
 * LoadBoardDataFromFile initializes the portal, teleport and mine factory managers, reads the XML,
 * passes it to ConvertXmlDocToBoardData and then has the result generate its cube pool. The
 * converter reads the board id, name and map text by child position under the document's second
 * node. It reads optional settings by element name and falls back to defaults when they are
 * absent. Both public methods catch any exception, store its message in ErrorMessage and return
 * null.
 */
namespace GameScene.Utils.Board
{
    using System;
    using System.Collections.Generic;
    using GameScene.Data.Board;
    using System.Xml;
    using System.Linq;
    using System.Globalization;
    using GameScene.Utils.GameObject;

    /// <summary>
    /// Board data files util.
    /// </summary>
    public static class BoardDataFilesUtil
    {
        /// <summary>
        /// Holds the message of the most recently caught exception. Success never clears it, so it
        /// can still hold an earlier failure's message.
        /// </summary>
        public static string ErrorMessage { get; private set; }
        /// <summary>
        /// Loads the board data from its XML file.
        /// </summary>
        /// <returns>The board data, or null on error.</returns>
        /// <param name="boardName">Board name.</param>
        public static BoardData LoadBoardDataFromFile(string boardName)
        {
            BoardData boardData = new BoardData();
            // These three initializers run before the try block, so they run even when the file
            // later fails to load or parse.
            PortalManager.InitPortalManager();
            TeleportManager.InitTeleportManager();
            MineFactoryManager.InitMineFactoryManager();
            try
            {
                string dataBoardString = String.Format("BoardData/{0}.xml", boardName);
                var boardXml = XML.LoadAppBundleXmlDocument(dataBoardString);
                // When the document cannot be loaded, the empty BoardData created above is
                // returned instead of null, and no cube pool is generated for it.
                if (boardXml != null)
                {
                    boardData = ConvertXmlDocToBoardData(boardXml);
                    // Conversion returns null on failure, so the cube pool is only generated for a
                    // board that parsed completely.
                    if (boardData != null)
                        boardData.GenerateCubePool();
                }
                return boardData;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return null;
            }
        }
        /// <summary>
        /// Converts the specified XML document to board data.
        /// </summary>
        /// <returns>The board data, or null on error.</returns>
        /// <param name="xmlDoc">Board XML document.</param>
        public static BoardData ConvertXmlDocToBoardData(XmlDocument xmlDoc)
        {
            BoardData boardData = new BoardData();

            try
            {
                // The document's second node is treated as the board root. Its first three
                // children are read by position as id, name and map text, so reordering them in
                // the XML breaks loading.
                boardData.BoardId = Convert.ToInt32(xmlDoc.ChildNodes[1].ChildNodes[0].InnerXml);
                boardData.BoardName = xmlDoc.ChildNodes[1].ChildNodes[1].InnerXml;
                XmlElement randomCubeChanceList = xmlDoc.ChildNodes[1]["RandomCubeType"];
                XmlElement dropCubeChanceList = xmlDoc.ChildNodes[1]["DropCubeType"];
                // TimeBombChange is optional, and a missing element leaves an empty list rather
                // than null.
                if (xmlDoc.ChildNodes[1]["TimeBombChange"] != null)
                {
                    XmlElement timeBombChangeList = xmlDoc.ChildNodes[1]["TimeBombChange"];
                    boardData.TimeBombChange = ConvertTimeBombChangeToList(timeBombChangeList);
                }
                else
                {
                    boardData.TimeBombChange = new List<float>();
                }
                string mapData = xmlDoc.ChildNodes[1].ChildNodes[2].InnerXml;
                List<List<string>> rawTileStrList = ConvertRawBoardDataToList(mapData);
                List<List<GenericBoardTileData>> tileList = new List<List<GenericBoardTileData>>();

                boardData.RandomCubeChanceList = ConvertRandomCubeChanceToList(randomCubeChanceList);
                boardData.DropCubeChanceList = ConvertDropCubeChanceToList(dropCubeChanceList);
                if (xmlDoc.ChildNodes[1]["TimeBombCountDown"] != null)
                {
                    boardData.TimeBombCountDown = Convert.ToInt32(xmlDoc.ChildNodes[1]["TimeBombCountDown"].InnerXml);
                    // Besides filling BoardData, this writes the countdown into the CubeManager
                    // singleton. When the element is missing, the manager is set to 0 but
                    // boardData.TimeBombCountDown keeps its default.
                    CubeManager.inst.TimeBombCountDown = boardData.TimeBombCountDown;
                }
                else
                {
                    CubeManager.inst.TimeBombCountDown = 0;
                }

                if (xmlDoc.ChildNodes[1]["BombSpawnMultiple"] != null)
                {
                    // Invariant culture makes "1.5" parse the same on every device locale. A
                    // missing element means a multiplier of 1.
                    boardData.BombSpawnMultiple = Convert.ToSingle(xmlDoc.ChildNodes[1]["BombSpawnMultiple"].InnerXml, CultureInfo.InvariantCulture);
                }
                else
                {
                    boardData.BombSpawnMultiple = 1f;
                }

                for (int i = 0; i < rawTileStrList.Count; i++)
                {
                    UnityEngine.Debug.LogWarning("Line " + i + " : ");
                    List<GenericBoardTileData> tileList_element = new List<GenericBoardTileData>();
                    for (int j = 0; j < rawTileStrList[i].Count; j++)
                    {
                        UnityEngine.Debug.LogWarning(rawTileStrList[i][j] + "|");
                        // j is the column and i the row. A symbol the factory returns null for is
                        // skipped, so a row can hold fewer tiles than it has symbols.
                        GenericBoardTileData tileData = BoardTileFactory.InitBoardTileFromSymbol(rawTileStrList[i][j], j, i, boardData.RandomCubeChanceList);
                        if (tileData != null)
                        {
                            tileList_element.Add(tileData);
                        }
                    }
                    tileList.Add(tileList_element);
                    // Each row contributes its first tile's scene y. A row with no tiles throws
                    // here, and the catch below turns that into a null board.
                    boardData.AddYPositionToList(tileList[i][0].PositionInScene.y);
                }
                boardData.TileList = tileList;
                return boardData;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                UnityEngine.Debug.LogError(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Strips tabs, splits the text into lines while dropping empty ones, then splits each line
        /// on '|' and lowercases every cell. For example, "A|b\r\n\tC|d" becomes
        /// [["a","b"],["c","d"]], and a trailing '|' adds an empty cell.
        /// </summary>
        private static List<List<string>> ConvertRawBoardDataToList(string data)
        {
            List<List<string>> rawTileStrList = new List<List<string>>();
            data = data.Replace("\t", string.Empty);
            string[] rowData = data.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            //Storing rows into list
            foreach (string rowInfo in rowData)
            {
                List<string> tileListStr = new List<string>();
                string[] columnInfo = rowInfo.Split('|');

                if (columnInfo.Length > 0)
                {
                    foreach (string s in columnInfo)
                    {
                        tileListStr.Add(s.ToLowerInvariant());
                    }
                }

                rawTileStrList.Add(tileListStr);
            }

            return rawTileStrList;
        }

        /// <summary>
        /// Each child's text is a cube symbol. A known symbol gets its type from the CubeType
        /// member named by its dictionary entry, with a chance of 1. An unknown symbol is still
        /// added with its type and chance left at their defaults. Without the element, CubeType
        /// values 0 to 5 each get a chance of 1.
        /// </summary>
        private static List<BoardData.CubeChance> ConvertRandomCubeChanceToList(XmlElement nodeList)
        {
            List<BoardData.CubeChance> cubeChanceList = new List<BoardData.CubeChance>();

            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    BoardData.CubeChance cubeChance = new BoardData.CubeChance();
                    cubeChance.Symbol = node.InnerText;
                    if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(cubeChance.Symbol))
                    {
                        // Enum.Parse throws if the dictionary name is not a CubeType member, and
                        // that aborts the whole conversion.
                        CubeType cubeType = (CubeType)((int)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[cubeChance.Symbol].Name));
                        cubeChance.Type = (int)cubeType;
                        cubeChance.GenerateChance = 1;
                    }
                    cubeChanceList.Add(cubeChance);
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    BoardData.CubeChance cubeChance = new BoardData.CubeChance();
                    CubeType cubeType = (CubeType)i;
                    cubeChance.Symbol = BoardSymbolUtil.GetSymbolFromObjectname(cubeType.ToString());
                    cubeChance.Type = i;
                    cubeChance.GenerateChance = 1;
                    cubeChanceList.Add(cubeChance);
                }
            }

            return cubeChanceList;
        }

        /// <summary>
        /// Each child must hold the symbol as its first node and an integer chance as its second. A
        /// missing second node throws. Without the element, CubeType values 0 to 5 each get a
        /// chance of 14.
        /// </summary>
        private static List<BoardData.CubeChance> ConvertDropCubeChanceToList(XmlElement nodeList)
        {
            List<BoardData.CubeChance> cubeChanceList = new List<BoardData.CubeChance>();

            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    BoardData.CubeChance cubeChance = new BoardData.CubeChance();
                    cubeChance.Symbol = node.ChildNodes[0].InnerText;
                    // The chance is read before the symbol is checked, so unknown symbols keep
                    // their chance but not a type.
                    cubeChance.GenerateChance = Convert.ToInt32(node.ChildNodes[1].InnerText);
                    if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(cubeChance.Symbol))
                    {
                        CubeType cubeType = (CubeType)((int)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[cubeChance.Symbol].Name));
                        cubeChance.Type = (int)cubeType;
                    }
                    cubeChanceList.Add(cubeChance);
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    BoardData.CubeChance cubeChance = new BoardData.CubeChance();
                    CubeType cubeType = (CubeType)i;
                    cubeChance.Symbol = BoardSymbolUtil.GetSymbolFromObjectname(cubeType.ToString());
                    cubeChance.Type = i;
                    cubeChance.GenerateChance = 14;
                    cubeChanceList.Add(cubeChance);
                }
            }

            return cubeChanceList;
        }

        /// <summary>
        /// Each child's text is parsed as a float with invariant culture, so "0.25" becomes 0.25f.
        /// A null element yields an empty list.
        /// </summary>
        private static List<float> ConvertTimeBombChangeToList(XmlElement nodeList)
        {
            List<float> timeBombChangeList = new List<float>();

            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    timeBombChangeList.Add(Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture));
                }
            }

            return timeBombChangeList;
        }
    }
}
