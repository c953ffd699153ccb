using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
	// the game scene: a level's board loaded from its XML (Load a level) and played with drags over its tiles (Play a level)
	public class GameTests
	{
		static string MapLevel(int id)
		{
			return Play + "tap Map/Chapter" + (id > 3 ? 2 : 1) + "/Level" + id + "\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\n";
		}

		static string WonLevelOne()
		{
			string data = PlayerRun.NewDataFolder();
			PlayerRun.Run(Play + WinLevelOne + "frames 600\nquit\n", data);
			return data;
		}

		// welcome → Play → level 1: its 9x9 board from BoardData/Board01.xml, a tile for each cell and the cubes of its
		// first row in the file's order, the moves and the target of LevelData/Level1.xml in the HUD
		[Fact]
		public void PlayOpensLevelOneWithItsBoard()
		{
			string output = PlayerRun.Run(Play + "screen\nquit\n");
			Assert.Contains("Camera/GameScreenElements/1_BoardTile/TilePool/Normal(Clone)081/Sprite: [Normal]", output);
			MatchCollection cubes = Regex.Matches(output, @"3_Cubes/CubePool/\w+\(Clone\)\d+: \[(\w+)\]");
			Assert.Equal(81, cubes.Count);
			string[] row = { "Apple", "Apple", "Apple", "Peach", "Apple", "Apple", "Strawberry", "Apple", "Coconut" };
			for (int i = 0; i < row.Length; i++) Assert.Equal(row[i], cubes[i].Groups[1].Value);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 5", output);
			Assert.Contains("Camera/GUIManager/TopGUI/Anim/ScoreDisplay/Text: 600", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// three apples in a row: destroyed, the score rises, one move fewer, the board is refilled
		[Fact]
		public void PathOfThreeIsDestroyed()
		{
			string output = PlayerRun.Run(Play + Drag(0, 0, 1, 0, 2, 0) + "frames 100\nscreen\nquit\n");
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge2/Text: 540", output);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 4", output);
			Assert.Equal(81, Regex.Matches(output, @"3_Cubes/CubePool/\w+\(Clone\)\d+: \[").Count);
			Assert.DoesNotContain("Exception:", output);
		}

		// an apple and a peach: refused, nothing changes
		[Fact]
		public void PathOfTwoFruitsIsRefused()
		{
			string output = PlayerRun.Run(Play + Drag(2, 0, 3, 0) + "frames 100\nscreen\nquit\n");
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge2/Text: 0", output);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 5", output);
			Assert.DoesNotContain("Exception:", output);

			// from level 3 on, two bombs of two colours may be linked: an apple and a peach still may not
			string level3 = PlayerRun.Run(MapLevel(3) + Drag(2, 0, 3, 0) + "frames 100\nquit\n", PurchaseTests.Profile(0, 5, 3));
			Assert.Contains("Current CubeType :Apple", level3);
			Assert.DoesNotContain("Current CubeType :Peach", level3);
		}

		// level 1 won when its moves are used with the score over the target: the win popup, level 2 open on the map
		[Fact]
		public void LevelOneIsWon()
		{
			string data = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(Play + WinLevelOne + "frames 600\nscreen\nquit\n", data);
			Assert.Contains("SuccessFirst {LevelNumber=1", output);
			Assert.Contains("Camera/SummaryWinPopup(Clone)/TransformNode/ScoreText: 3,120", output);
			string map = PlayerRun.Run(Play + "quit\n", data);
			Assert.Contains("LevelSelect: last 0 : new last 2", map);
		}

		// level 2 (from the map, after level 1): its portal, teleports and mine factory are laid out on the board
		[Fact]
		public void PortalTeleportAndMineFactoryLoad()
		{
			string output = PlayerRun.Run(MapLevel(2) + "screen\nquit\n", WonLevelOne());
			Assert.Contains("TilePool/PortalIn(Clone)001/Sprite: [PortalIn]", output);
			Assert.Contains("TilePool/PortalOut(Clone)001/Sprite: [PortalOut]", output);
			Assert.Contains("TilePool/Teleport(Clone)002/Sprite: [Teleport]", output);
			Assert.Contains("TilePool/MineFactory(Clone)001/Sprite: [MineFactory]", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// level 2 makes bombs: four apples in a row leave an apple H-bomb where the path ended; a later path of apples
		// through it sets it off, and its row goes with it (the board of Board02.xml: none of it hangs on a refill)
		[Fact]
		public void PathOfFourMakesABombThatALaterPathSetsOff()
		{
			string output = PlayerRun.Run(MapLevel(2) + Drag(0, 2, 1, 2, 2, 2, 3, 2) + "frames 100\nscreen\n" + Drag(2, 1, 3, 2, 4, 1)
				+ "frames 300\nscreen\nquit\n", PurchaseTests.Profile(0, 5));
			int second = output.IndexOf("Current CubeType :AppleHBomb");
			Assert.Contains("CubePool/AppleHBomb(Clone)001: [AppleHBomb]", output.Substring(0, second));
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge2/Text: 780", output.Substring(0, second));
			Assert.Equal(11, Regex.Matches(output.Substring(second), "DestroyCubes Data").Count);	// the path's three and the row's eight
			Assert.Contains("Camera/SummaryWinPopup(Clone)/TransformNode/ScoreText: 1,680", output);
		}

		// level 2 (target 1200 in two moves, an apple time bomb at 1): lost when the bomb reaches zero, and when the
		// moves run out under the target; the fail popup says why, and after Give Up the fail summary too
		[Fact]
		public void LevelIsLostByATimeBombOrByItsMoves()
		{
			const string GiveUp = "frames 300\nscreen\ntap Camera/FailConfirmPopup(Clone)/TransformNode/ButtonEnd\nframes 400\nscreen\nquit\n";
			string bomb = PlayerRun.Run(MapLevel(2) + Drag(6, 2, 6, 3, 6, 4) + GiveUp, PurchaseTests.Profile(0, 5));
			Assert.Contains("CubePool/AppleTimeBomb(Clone)001/Text: 0", bomb);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 1", bomb);
			Assert.Contains("Camera/FailConfirmPopup(Clone)/TransformNode/Title: A BOMB EXPLODED!", bomb);
			Assert.Contains("Camera/SummaryFailPopup(Clone)/TransformNode/Text2: YOU LET A TIME BOMB EXPLODE!", bomb);

			string moves = PlayerRun.Run(MapLevel(2) + Drag(0, 2, 1, 2, 2, 2) + Drag(6, 2, 6, 3, 6, 4) + GiveUp, PurchaseTests.Profile(0, 5));
			Assert.Contains("Camera/FailConfirmPopup(Clone)/TransformNode/Title: YOU RAN OUT OF MOVES!", moves);
			Assert.Contains("Camera/FailConfirmPopup(Clone)/TransformNode/Objective1/Text: 960 / 1,200", moves);
			Assert.Contains("Camera/SummaryFailPopup(Clone)/TransformNode/Text2: YOU DID NOT HIT THE TARGET SCORE!", moves);
			Assert.DoesNotContain("Exception:", bomb + moves);
		}

		// the three in-game boosters, each bought with 20 of the profile's gold and used on level 1: switch the peach
		// at (3,0) with the apple at (4,1), so that (2,0)-(4,0) is three apples; remove the grape at (8,8); shuffle
		[Fact]
		public void InGameBoostersAreBoughtWithGoldAndUsed()
		{
			const string Booster = "tap Camera/GUIManager/TopGUI/Anim/BoosterPanel";
			string data = PurchaseTests.Profile(500, 5);
			string output = PlayerRun.Run(MapLevel(1) + Booster + "2/Button\nframes 30\n" + Tap(3, 0) + Tap(4, 1) + "frames 70\n" + Drag(2, 0, 3, 0, 4, 0)
				+ Booster + "3/Button\nframes 30\n" + Tap(8, 8) + "frames 70\n" + Booster + "1/Button\nframes 30\n" + Tap(4, 4) + "frames 200\nscreen\nquit\n", data);
			Assert.Contains("GetSwitchFruits {FurthestLevelNumber=2, CurrentLevel=1, PlayersCurrentGold=480", output);
			Assert.Contains("GetRemoveFruit {FurthestLevelNumber=2, CurrentLevel=1, PlayersCurrentGold=460", output);
			Assert.Contains("GetShuffleBoard {FurthestLevelNumber=2, CurrentLevel=1, PlayersCurrentGold=440", output);
			Assert.Contains("DestroyCubes Data : Grape", output);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge2/Text: 600", output);	// the path's 540 and the removed fruit's 60
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 4", output);	// only the path took a move
			Assert.Contains("<gold>440</gold>", PurchaseTests.Saved(data));
			Assert.DoesNotContain("Exception:", output);
		}

		static string Tap(int x, int y)
		{
			return "tap Camera/GameScreenElements/1_BoardTile/TilePool/Normal(Clone)" + (y * 9 + x + 1).ToString("000") + "\nframes 30\n";
		}

		// left idle, the shortest path on the board is hinted: its cubes jump (CubeAnim's HINT state), until a path is drawn
		[Fact]
		public void HintShowsAfterIdleTime()
		{
			string output = PlayerRun.Run(Play + "screen\n" + Drag(0, 0, 1, 0, 2, 0) + "screen\nquit\n");
			MatchCollection hint = Regex.Matches(output, @"CubePool/(\w+)\(Clone\)\d+/Sprite: \(jump\)");
			Assert.Equal(3, hint.Count);
			Assert.All(hint, m => Assert.Equal("Coconut", m.Groups[1].Value));
			Assert.True(hint[2].Index < output.IndexOf("Gauge2/Text: 540"));	// on the first screen only
		}

		// level 5's board (Board04) has no two same fruits side by side, so no path: the game shuffles it, and once idle
		// it hints a path of one fruit
		[Fact]
		public void BoardWithNoMoveIsShuffled()
		{
			string output = PlayerRun.Run(MapLevel(5) + "frames 100\nscreen\nquit\n", PurchaseTests.Profile(0, 5, 5));
			MatchCollection hint = Regex.Matches(output, @"CubePool/(\w+)\(Clone\)\d+/Sprite: \(jump\)");
			Assert.Contains(hint.GroupBy(m => m.Groups[1].Value), fruit => fruit.Count() >= 2);	// its cubes start jumping one after another
			Assert.DoesNotContain("Exception:", output);
		}

		// level 4 (six apples in five moves, after its tutorial) won in two paths: at the end each of the three moves
		// left turns a cube into a bomb for 3,000 (only for an objective other than a score)
		[Fact]
		public void MovesLeftAtAWinAreTurnedIntoBombs()
		{
			string output = PlayerRun.Run(MapLevel(4) + "tap Camera/TutorialManager/Info1/ButtonNext(Clone)\nframes 60\ntap Camera/TutorialManager/Info2/ButtonNext(Clone)\n"
				+ "frames 200\n" + Drag(0, 0, 1, 0, 2, 0) + Drag(0, 2, 1, 2, 2, 2) + "frames 600\nscreen\nquit\n", PurchaseTests.Profile(0, 5, 4));
			Assert.Contains("Camera/GUIManager/TopGUI/Anim/ObjectiveDisplay/Objective1/Text: 0", output);
			Assert.Contains("MoveUsed=2}", output);
			Assert.Equal(3, Regex.Matches(output, "AudioSource.Play CUBE_TRANSFROM").Count);
			int score = int.Parse(Regex.Match(output, @"SummaryWinPopup\(Clone\)/TransformNode/ScoreText: ([\d,]+)").Groups[1].Value.Replace(",", ""));
			Assert.True(score >= 1080 + 3 * 3000, score.ToString());	// the two paths' 1,080, the moves', and the bombs' as they go off
		}

		// from a new profile levels 1, 2 and 3 are won in turn: after each win the map opens the next node (level 3's gate
		// last), and level 3's board (Board03) shows its tiles under its cubes
		[Fact]
		public void LevelsOneToThreeAreWonInTurn()
		{
			const string Next = "frames 600\ntap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 100\ntap Camera/RewardPopup(Clone)/TransformNode/ButtonNext\nframes 600\n";
			const string PlayBrief = "tap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\n";
			string output = PlayerRun.Run(Play + WinLevelOne + Next + PlayBrief + Drag(0, 2, 1, 2, 2, 2, 3, 2) + Drag(6, 2, 6, 3, 6, 4) + Next
				+ PlayBrief + "screen\n" + WinLevelOne + Next + "screen\nquit\n");
			Assert.Equal(new[] { "2", "3", "10001" }, Regex.Matches(output, @"LevelSelect: last 0 : new last (\d+)").Select(m => m.Groups[1].Value));
			Assert.Contains("1_BoardTile/TilePool/Normal(Clone)081/Sprite: [Normal]", output.Substring(output.IndexOf("new last 3")));
			Assert.Contains("Map/Chapter1/Level3/Anim/Star: [3]", output);
			Assert.DoesNotContain("Error:", output);
		}
	}
}
