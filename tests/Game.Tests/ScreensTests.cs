using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
	public class ScreensTests
	{
		// welcome → Play → level 1 in the game scene → Back (options) → Quit → fail summary → Quit → the level map
		// → a tap on a node opens the brief (the message to PopupManager) → Play → the game scene again
		[Fact]
		public void QuitALevelToTheMapAndOpenANodesBrief()
		{
			string output = PlayerRun.Run(Play + "key escape\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\nscreen\n"
				+ "tap Camera/SummaryFailPopup(Clone)/TransformNode/ButtonQuit\nframes 600\nscreen\ntap Map/Chapter1/Level1\nframes 100\nscreen\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\ntap Camera/BriefPopup(Clone)/TransformNode2/ButtonPlay\nframes 300\nquit\n");
			Assert.Contains("Camera/SummaryFailPopup(Clone)/TransformNode/Text2: YOU PRESSED QUIT!", output);
			Assert.Contains("LevelSelect: last 0 : new last 1", output);
			Assert.Contains("Camera/TopGUI/Anim/MailPanel/Text: MAIL", output);
			Assert.Contains("SceneStateManager.SetCurrentSceneState() NewState: BriefDialogScene", output);
			Assert.Matches(@"Camera/BriefPopup\(Clone\)/TransformNode2?/Title: LEVEL 1", output);
			string afterBrief = output.Substring(output.IndexOf("NewState: BriefDialogScene"));
			Assert.Contains("Load GameScreen", afterBrief);
			Assert.DoesNotContain("Exception:", afterBrief);
		}

		// the welcome screen's options: the sound switch is saved in PlayerPrefs; Back closes the popup
		[Fact]
		public void OptionsSwitchIsSavedAndBackCloses()
		{
			string data = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonOption\nframes 60\n"
				+ "tap Camera/OptionPopup(Clone)/TransformNode/TextSound/Switch/Slide/MoveMe\nframes 60\nkey escape\nframes 60\nquit\n", data);
			Assert.Contains("GameSetting.SetSwitch() Sound: False", output);
			Assert.Contains("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close", output);
			Assert.DoesNotContain("Exception:", output);
			Assert.Contains("GameSetting.soundOn\t0", System.IO.File.ReadAllText(System.IO.Path.Combine(data, "PlayerPrefs.txt")));
		}

		// the Back key reaches the top page: on the welcome screen it asks to exit; in the game it opens the
		// options popup (listening on 20), and again closes it
		[Fact]
		public void BackKeyReachesTheTopPage()
		{
			string welcome = PlayerRun.Run("frames 300\nkey escape\nframes 30\nquit\n");
			Assert.Contains("WelcomeScene.CheckSceneStateMessage() msg.EventType: SceneEvent.CloseApp", welcome);
			Assert.Contains("EtceteraAndroid.showAlert Quit Game: Are you sure?", welcome);

			string game = PlayerRun.Run(Play + "key escape\nframes 60\nscreen\nkey escape\nframes 60\nquit\n");
			Assert.Contains("SceneStateManager.SetCurrentSceneState() NewState: OptionScene", game);
			Assert.Contains("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close", game);
		}

		// the exit alert on the welcome screen is answered: Cancel keeps the game (Back asks again), OK quits it (the player ends)
		[Fact]
		public void ExitAlertCancelKeepsOkQuits()
		{
			string output = PlayerRun.Run("frames 300\nkey escape\nframes 30\nalert Cancel\nframes 30\nkey escape\nframes 30\nalert OK\nframes 30\nscreen\nquit\n");
			Assert.Equal(2, Regex.Matches(output, "EtceteraAndroid.showAlert Quit Game: Are you sure\\? \\[OK\\] \\[Cancel\\]").Count);
			Assert.Contains("Main:Exit App OK", output);
			Assert.DoesNotContain("ButtonPlay/Anim/Text: PLAY", output);	// no screen after OK
		}

		const string ToMap = "key escape\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\n"
			+ "tap Camera/SummaryFailPopup(Clone)/TransformNode/ButtonQuit\nframes 600\n";

		// the server holds the progress of levels 1 to LAST (the chapter gates passed); CONNECT pulls it and opens the map
		static string Progress(int last)
		{
			string s = "frames 300\nserver score 100000000000001 10001 0\n" + (last > 6 ? "server score 100000000000001 10002 0\n" : "");
			for (int id = 1; id <= last; id++) s += "server score 100000000000001 " + id + " " + (id < last ? 5000 : 0) + "\n";
			return s + "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\ntap Camera/InvitePopup(Clone)/TransformNode/PanelTop/ButtonClose\nframes 100\n";
		}

		// level 1 won: the debrief, then the win summary with its stars (no exception), Next → the reward → the map with
		// level 1's three stars and level 2 open (the sunray on it)
		[Fact]
		public void WinShowsTheDebriefAndSummaryThenTheNextNodeIsOpen()
		{
			string win = Drag(0, 2, 1, 2, 2, 2, 3, 2) + Drag(6, 2, 6, 3, 6, 4) + Drag(0, 3, 0, 4, 0, 5) + Drag(5, 4, 5, 5, 4, 5) + Drag(6, 8, 7, 7, 8, 7);
			string output = PlayerRun.Run(Play + win + "frames 30\nscreen\nframes 600\n"
				+ "tap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 100\nscreen\ntap Camera/RewardPopup(Clone)/TransformNode/ButtonNext\nframes 600\nscreen\nquit\n");
			Assert.Contains("Camera/DebriefMessagePopup(Clone)/TransformNode/Text: YOU DID IT! WELL DONE!", output);
			Assert.Contains("SceneStateManager.SetCurrentSceneState() NewState: WinPopupSummary", output);
			Assert.Contains("Camera/RewardPopup(Clone)/TransformNode/Text: YOU PASSED LEVEL 1 AND EARNED:", output);
			Assert.Contains("Map/Chapter1/Level1/Anim/Star: [3]", output);
			Assert.Contains("Map/Chapter1/Level2/Sunray(Clone)", output);
			Assert.DoesNotContain("Exception", output);
		}

		// a level given up: the fail summary's Retry opens the brief again, and its Play starts the level anew
		[Fact]
		public void FailRetryOpensTheBriefAgain()
		{
			string output = PlayerRun.Run(Play + "key escape\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\n"
				+ "tap Camera/SummaryFailPopup(Clone)/TransformNode/ButtonRetry\nframes 100\nscreen\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 300\nquit\n");
			string retry = output.Substring(output.IndexOf("NewState: FailPopupSummary") + 1);
			Assert.Contains("Camera/BriefPopup(Clone)/TransformNode/Title: LEVEL 1", retry);
			Assert.Contains("GameSceneManager.Init() : ResetInput", retry.Substring(retry.IndexOf("BriefPopup(Clone)")));
			Assert.DoesNotContain("Exception", output);
		}

		// the welcome screen's popups, each opened by its button and closed by the Back key (each destination meets its
		// listener): the credits, the options' language popup, how-to-play (its pages, then Back)
		[Fact]
		public void WelcomePopupsOpenAndBackClosesEach()
		{
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonCredit\nframes 60\nscreen\nkey escape\nframes 100\n"
				+ "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonOption\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonLanguage\nframes 60\nscreen\nkey escape\nframes 60\n"
				+ "tap Camera/OptionPopup(Clone)/TransformNode/ButtonHow\nframes 60\ntap Camera/HowToPlayPopup(Clone)/TransformNode/ButtonNext\nframes 30\nscreen\nkey escape\nframes 60\nscreen\nquit\n");
			Assert.Contains("Camera/CreditPopup(Clone)/TransformNode/ContentNode/Content3/Grp1/Title: EXECUTIVE PRODUCER", output);
			Assert.Contains("CreditPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.GotoScene", output);
			Assert.Contains("Camera/LanguagePopup(Clone)/TransformNode/Title: LANGUAGES", output);
			Assert.Contains("LanguagePopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close", output);
			Assert.Contains("Camera/HowToPlayPopup(Clone)/TransformNode/HowToPlayPage2(Clone)/Text: WATCH YOUR DIRECTION!", output);
			Assert.Contains("HowToPlayPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close", output);
			Assert.Contains("SceneStateManager.SwitchToPreviousScene() CurrentScene: OptionScene", output.Substring(output.LastIndexOf("HowToPlayPopup.CheckSceneStateMessage()")));
			Assert.DoesNotContain("Exception", output);
		}

		// on the map: a node's brief → its info popup (Back closes it) → Back closes the brief; the map's options → Quit → the welcome screen
		[Fact]
		public void BriefInfoAndMapOptionsBackToWelcome()
		{
			string output = PlayerRun.Run(Play + ToMap + "tap Map/Chapter1/Level1\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonInfo\nframes 60\nscreen\n"
				+ "key escape\nframes 60\nkey escape\nframes 100\ntap Camera/BotGUI/Anim/ButtonOption\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\nscreen\nquit\n");
			Assert.Contains("Camera/InfoPopup(Clone)/TransformNode/Text2: REACH A SCORE OF 600 WITHIN THE MOVE LIMIT TO COMPLETE THE LEVEL.", output);
			Assert.Contains("InfoPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close", output);
			Assert.Contains("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close IsInGame=False", output);
			string after = output.Substring(output.LastIndexOf("Load WelcomeScreen"));
			Assert.Contains("Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay/Anim/Text: PLAY", after);
			Assert.DoesNotContain("Exception", output);
		}

		// levels 1 to 7 done: the map of chapters 2 and 3; level 8 (ChapterData's CommingSoonLevel) opens the coming-soon popup,
		// Back closes it; the fly button goes back to map 1 and the other forth to map 2
		[Fact]
		public void ComingSoonAndFlyToTheOtherMapAndBack()
		{
			string output = PlayerRun.Run(Progress(8) + "tap Map/Chapter3/Level8\nframes 100\nscreen\nkey escape\nframes 60\n"
				+ "tap Map/AirportA/ButtonFly\nframes 600\nscreen\ntap Map/AirportB/ButtonFly\nframes 600\nscreen\nquit\n");
			Assert.Contains("Camera/CommingSoonPopup(Clone)/TransformNode/Title: COMING SOON!", output);
			Assert.Contains("CommingSoonPopup.CheckSceneStateMessage() MSG.Count: 1", output);
			string map1 = output.Substring(output.IndexOf("Load LevelSelect1"));
			Assert.Contains("Map/Chapter1/Level3/Anim/Star: [3]", map1);
			Assert.Contains("Load LevelSelect2", map1);
			Assert.Contains("Map/Chapter3/Level8/Anim/Star: [0]", map1.Substring(map1.IndexOf("Load LevelSelect2")));
			Assert.DoesNotContain("Exception", output);
		}

		// level 6, the last of chapter 2 (map 2), won: the map tells chapter 2's story, then walks on to its gate, whose
		// passport popup opens (the story was looked up as Chapter1, which map 2 lacks)
		[Fact]
		public void WinningLevelSixWalksOnToChapterTwosGate()
		{
			string output = PlayerRun.Run(Progress(6) + "tap Map/Chapter2/Level6\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\n" + WinLevelOne
				+ "frames 600\ntap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 700\ntap Map/BorderLowerLeft\nframes 600\nscreen\nquit\n");
			Assert.Contains("LevelSelect: last 0 : new last 10002", output);
			Assert.Contains("Camera/AskPassportPopup(Clone)/TransformNode/Title: EXPLORE MAP", output);
		}

		// level 4 has a tutorial (Tutorial/Level4Brief.xml, Level4GamePlay.xml): two info steps, each closed by its Next,
		// then a quest step that refuses any path but the one it names and ends when that path is made
		[Fact]
		public void TutorialShowsItsOverlayStepByStep()
		{
			string output = PlayerRun.Run(Progress(4) + "tap Map/Chapter2/Level4\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 200\nscreen\n"
				+ "tap Camera/TutorialManager/Info1/ButtonNext(Clone)\nframes 60\nscreen\ntap Camera/TutorialManager/Info2/ButtonNext(Clone)\nframes 200\n"
				+ Drag(0, 2, 1, 2, 2, 2, 3, 2) + "screen\n" + Drag(0, 0, 1, 0, 2, 0) + "frames 60\nscreen\nquit\n");
			string[] screens = output.Split("Camera/GUIManager/BottomGUI/Anim/Gauge2/Text: ");
			Assert.Contains("Camera/TutorialManager/Info1/Bubble_Left/TransformNode/Text: CONNECT FRUITS!", output);
			Assert.Contains("Camera/TutorialManager/Info2/Bubble_Right/TransformNode/Text: SELECT A FRUIT CUBE", output);
			Assert.StartsWith("0", screens[screens.Length - 2]);	// the path the quest does not name: refused
			Assert.Contains("Camera/TutorialManager/Quest1/Char_Arrow/Sprite: [Char_Arrow]", screens[screens.Length - 2]);
			Assert.StartsWith("540", screens[screens.Length - 1]);	// its own: made, and the quest is over
			Assert.DoesNotContain("Quest1", screens[screens.Length - 1]);
			Assert.DoesNotContain("Exception", output);
		}
	}
}
