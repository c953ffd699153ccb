using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Utils.Board;
using GameScene.Utils.GameObject;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
	// the rules that loading and playing a level rest on: symbols, level and chapter data, the cube pool (in-process,
	// on the engine stand-in's static paths), and a path's acceptance, gravity and bomb kinds (from the player)
	[Collection("Engine")]
	public class RuleTests
	{
		const string LevelTwo = Play + "tap Map/Chapter1/Level2\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\n";
		const string Gauges = @"Gauge2/Text: ([\d,]+)\n.*Gauge1/Text: (\d+)";

		static void UseData(string dataRoot)
		{
			UnityEngine.Application.dataRoot = dataRoot;
			UnityEngine.Application.persistentDataPath = PlayerRun.NewDataFolder();
		}

		// BoardSymbolReference.xml is keyed by symbol with each entry's kind; a symbol given twice keeps its first entry
		// (checking names, the second one threw and the whole reference was lost); the object symbols carry their ids
		[Fact]
		public void SymbolsAreKeyedBySymbolAndCarryTheirIds()
		{
			string root = PlayerRun.NewDataFolder();
			Directory.CreateDirectory(Path.Combine(root, "StreamingAssets"));
			File.WriteAllText(Path.Combine(root, "StreamingAssets", "BoardSymbolReference.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><BoardSymbolReference>"
				+ "<Item TypeName=\"BoardTile\"><Name>NormalBoardTile</Name><Symbol>n</Symbol></Item><Item TypeName=\"Cube\"><Name>Apple</Name><Symbol>a</Symbol></Item>"
				+ "<Item TypeName=\"Cube\"><Name>Peach</Name><Symbol>a</Symbol></Item><Item TypeName=\"Teleport\"><Name>Teleport</Name><Symbol>t-</Symbol></Item></BoardSymbolReference>");
			try
			{
				UseData(root);
				Assert.True(BoardSymbolUtil.InitialBoardSymbolData());
				Assert.Equal(new[] { "n", "a", "t-" }, BoardSymbolUtil.BoardSymbolDictionary.Keys);
				Assert.Equal("Apple", BoardSymbolUtil.BoardSymbolDictionary["a"].Name);
				Assert.Equal(BoardObjectType.ObjectType.Teleport, BoardSymbolUtil.BoardSymbolDictionary["t-"].DataType);
				Assert.Equal("t-", BoardSymbolUtil.GetSymbolFromObjectname("teleport"));
			}
			finally
			{
				UseData(Player.Program.FindData());
				BoardSymbolUtil.InitialBoardSymbolData();
			}
			// t-a1 is teleport 1 of group a: a group's teleports are kept by id, highest first
			TeleportManager.InitTeleportManager();
			foreach (string s in new[] { "t-a1", "t-b1", "t-a2" }) TeleportManager.AddTeleport(GameObjectFactory.CreateTeleportObjectFromName("Teleport", s));
			Assert.Equal(new[] { 2, 1 }, TeleportManager.TeleportDictionary['a'].Select(t => t.TeleportId));
			Assert.Single(TeleportManager.TeleportDictionary['b']);
			Assert.Equal(1, GameObjectFactory.CreatePortalObjectFromName("PortalIn", "pi-1").PortalPairId);
		}

		// a board symbol that BoardSymbolReference.xml lacks is reported (the board is null, the message names it), not thrown
		[Fact]
		public void UnknownBoardSymbolIsReported()
		{
			UseData(Player.Program.FindData());
			BoardSymbolUtil.InitialBoardSymbolData();
			new UnityEngine.GameObject("CubeManager").AddComponent<CubeManager>();
			System.Xml.XmlDocument board = new System.Xml.XmlDocument();
			board.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><BoardData><BoardId>9</BoardId><BoardName>Board09</BoardName><Map>n,zz</Map></BoardData>");
			Assert.Null(BoardDataFilesUtil.ConvertXmlDocToBoardData(board));
			Assert.Equal("The given key 'zz' was not present in the dictionary.", BoardDataFilesUtil.ErrorMessage);
		}

		// LevelData/Level{id}.xml is read, reset and saved under the level's own id (they wrote Level{id+1})
		[Fact]
		public void LevelIsReadResetAndSavedUnderItsOwnId()
		{
			UseData(Player.Program.FindData());
			LevelDataManager.Init();
			Assert.Equal("Board02", LevelDataManager.LoadLevel(2).boardName);
			Assert.Equal(2, LevelDataManager.ResetLevelToDefault(2).id);
			LevelDataManager.SaveLevel(2);
			Assert.Contains("<id>2</id>", XML.LoadUserXML("LevelData/Level2.xml"));
			Assert.Equal(1200, (XML.DeserializeObject(XML.LoadUserXML("LevelData/Level2.xml"), "LevelData") as LevelData).scoreTarget[0]);
		}

		// ChapterData.xml (borders at levels 3, 6 and 8, maps 1 and 2): a level's chapter is the first border at or past it,
		// one more past the last border; a gate level 1000N is chapter N; the map is the first whose last chapter holds it
		[Fact]
		public void ChapterAndMapFollowTheBorderLevels()
		{
			UseData(Player.Program.FindData());
			LevelDataManager.Init();
			Assert.Equal(new[] { 1, 1, 2, 2, 3, 4, 1, 2 }, new[] { 1, 3, 4, 6, 7, 9, 10001, 10002 }.Select(LevelDataManager.GetCurrentChapterNo));
			Assert.Equal(new[] { 3, 6, 3, 6 }, new[] { 3, 4, 10001, 10002 }.Select(l => LevelDataManager.GetChapterBorder(l).level));
			Assert.Null(LevelDataManager.GetChapterBorder(9));
			Assert.Equal(new[] { 1, 2, 2 }, new[] { 2, 5, 7 }.Select(LevelDataManager.GetCurrentLevelMap));
			Assert.Equal(3, LevelDataManager.ChapterCount);
		}

		// the refill pool: nine columns of nine, drawn only from the board's drop fruits, about as often as their chances;
		// a column popped for N cubes gives N and is filled again to nine
		[Fact]
		public void CubePoolDrawsTheDropFruitsByTheirChances()
		{
			BoardData board = new BoardData();
			board.DropCubeChanceList.Add(new BoardData.CubeChance { Symbol = "a", Type = (int)CubeType.Apple, GenerateChance = 3 });
			board.DropCubeChanceList.Add(new BoardData.CubeChance { Symbol = "p", Type = (int)CubeType.Peach, GenerateChance = 1 });
			board.DropCubeChanceList.Add(new BoardData.CubeChance { Symbol = "c", Type = (int)CubeType.Coconut, GenerateChance = 0 });
			board.GenerateCubePool();
			Assert.Equal(9, board.CubePoolList.Count);
			Assert.All(board.CubePoolList, column => Assert.Equal(9, column.Count));
			CubeType[] all = board.CubePoolList.SelectMany(c => c).ToArray();
			Assert.DoesNotContain(CubeType.Coconut, all);
			int apples = all.Count(t => t == CubeType.Apple);
			Assert.InRange(apples, 45, 75);	// 3 in 4 of 81
			Assert.Equal(81, apples + all.Count(t => t == CubeType.Peach));
			Assert.Equal(3, board.PopCubesFromCubePool(4, 3).Count);
			Assert.Equal(9, board.CubePoolList[4].Count);
		}

		// level 1's board: a tile two apart is not added ((2,0) then (4,0)), a diagonal neighbour is ((4,0),(5,1),(6,2)), and
		// moving back over the path takes off what follows (three apples back to two: refused)
		[Fact]
		public void PathTakesNeighboursOnlyAndGoingBackTrimsIt()
		{
			string output = PlayerRun.Run(Play + PlayerRun.Drag(0, 0, 1, 0, 2, 0, 1, 0) + PlayerRun.Drag(2, 0, 4, 0, 5, 0) + "frames 60\nscreen\n"
				+ PlayerRun.Drag(4, 0, 5, 1, 6, 2) + "frames 60\nscreen\nquit\n");
			MatchCollection gauges = Regex.Matches(output, Gauges);
			Assert.Equal(new[] { "0", "5", "540", "4" }, new[] { gauges[0].Groups[1].Value, gauges[0].Groups[2].Value, gauges[1].Groups[1].Value, gauges[1].Groups[2].Value });
			Assert.Equal(3 + 1 + 3, Regex.Matches(output, "Current CubeType :Apple").Count);
			Assert.DoesNotContain("Exception:", output);
		}

		// the cubes above a destroyed row fall into it before the pool refills the top: after (0,2)-(2,2), the apples of
		// row 0 are in row 1, so (0,1)-(1,1)-(2,1) (a peach, a coconut and a grape before) is a path of three apples
		[Fact]
		public void CubesFallIntoTheGapBeforeTheRefill()
		{
			string output = PlayerRun.Run(Play + PlayerRun.Drag(0, 2, 1, 2, 2, 2) + PlayerRun.Drag(0, 1, 1, 1, 2, 1) + "frames 60\nscreen\nquit\n");
			Match gauges = Regex.Match(output, Gauges);
			Assert.Equal("1,080", gauges.Groups[1].Value);
			Assert.Equal("3", gauges.Groups[2].Value);
		}

		// a path of four leaves a bomb of its fruit where it ends, its kind by the last step: vertical a V-bomb, diagonal a
		// surround bomb (level 2's board, which makes bombs)
		[Fact]
		public void BombKindFollowsThePathsLastStep()
		{
			string vertical = PlayerRun.Run(LevelTwo + PlayerRun.Drag(4, 0, 4, 1, 5, 1, 5, 0) + "screen\nquit\n", PurchaseTests.Profile(0, 5));
			Assert.Contains("CubePool/AppleVBomb(Clone)001: [AppleVBomb]", vertical);
			string diagonal = PlayerRun.Run(LevelTwo + PlayerRun.Drag(4, 0, 5, 0, 5, 1, 6, 2) + "screen\nquit\n", PurchaseTests.Profile(0, 5));
			Assert.Contains("CubePool/AppleSurroundBomb(Clone)001: [AppleSurroundBomb]", diagonal);
			Assert.DoesNotContain("Exception:", vertical + diagonal);
		}

		// a sound ends once its clip's length (1 s) has passed: AudioManager plays each effect on a source whose sound
		// has ended, so a level's many sounds keep a few sources (a sound that never ended took a new one each time)
		[Fact]
		public void EndedSoundLeavesItsSourceToTheNext()
		{
			AudioManager before = AudioManager.inst;
			UnityEngine.GameObject go = new UnityEngine.GameObject("Sounds");
			AudioManager sounds = go.AddComponent<AudioManager>();
			sounds.AudioSoruceHolder = go;
			sounds.boardSfx = new UnityEngine.AudioClip[(int)BOARD_SFX.POP_ADD + 1];
			sounds.boardSfx[(int)BOARD_SFX.POP_ADD] = new UnityEngine.AudioClip { name = "POP_ADD" };
			for (int i = 0; i < 10; i++) { sounds.PlayBoardSfx(BOARD_SFX.POP_ADD); Player.Program.Frames(15); }
			Assert.Equal(2, go.GetComponents<UnityEngine.AudioSource>().Length);
			UnityEngine.Object.Destroy(go);
			AudioManager.inst = before;
		}
	}
}
