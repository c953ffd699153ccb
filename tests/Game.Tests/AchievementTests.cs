using System;
using System.IO;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
	// achievements and Google Play Games, analytics, the ads page between scenes, sound
	public class AchievementTests
	{
		static readonly string WinLevelOneToEnd = Play + WinLevelOne + "frames 600\n";

		// level 1 won; Next, Next → the ads page (two tip pages, Continue) → the map; its brief closed, the
		// achievements button twice (sign in, then show them). "mark N" lines (answered "? mark N") split the output.
		static readonly Lazy<string[]> firstWin = new Lazy<string[]>(delegate {
			string data = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(WinLevelOneToEnd + "tap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 60\n"
				+ "tap Camera/RewardPopup(Clone)/TransformNode/ButtonNext\nframes 150\nmark 1\nscreen\ntap AdsLoader(Clone)/ContentGrp/Ads/ButtonMore\nframes 10\n"
				+ "mark 2\nscreen\ntap AdsLoader(Clone)/ButtonContinue\nframes 15\nmark 3\nscreen\nframes 200\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/ButtonClose\nframes 60\nmark 4\ntap Camera/BotGUI/Anim/ButtonAch\nframes 30\n"
				+ "mark 5\ntap Camera/BotGUI/Anim/ButtonAch\nframes 30\nscreen\nquit\n", data);
			return new string[] { data, output };
		});

		static string Part(string output, int mark)
		{
			int from = output.IndexOf("? mark " + mark);
			int to = output.IndexOf("? mark " + (mark + 1));
			return to < 0 ? output.Substring(from) : output.Substring(from, to - from);
		}

		static string Status(string data) { return File.ReadAllText(Path.Combine(data, "AchievementStatus.xml")); }

		// the first level won completes "First Juice": saved, and once signed in sent to Google Play Games, which toasts it
		[Fact]
		public void FirstWinCompletesIsSavedAndSentToGooglePlay()
		{
			string data = firstWin.Value[0], output = firstWin.Value[1];
			Assert.Contains("AchievementManager:Send Message Event: UnlockLevel Data : 2", output);
			Assert.Contains("AchievementManager:UpdateAchievementToGooglePlay() AchievementId: CgkI_firstwin", output);
			string signIn = Part(output, 4);
			Assert.Contains("PlayGameServices.unlockAchievement CgkI_firstwin", signIn);
			Assert.Contains("PlayGameServices toast: Achievement unlocked CgkI_firstwin", signIn);
			Assert.Contains("<Id>CgkI_firstwin</Id><IsFinishUpdateToGoogleService>True</IsFinishUpdateToGoogleService>", Status(data));
		}

		// the map's achievements button: the first press signs in (the icon turns to the trophy), the next shows them
		[Fact]
		public void AchievementsButtonSignsInThenShowsThem()
		{
			string output = firstWin.Value[1];
			Assert.Contains("PlayGameServices.authenticate", Part(output, 4));
			string show = Part(output, 5);
			Assert.Contains("PlayGameServices.showAchievements CgkI_firstwin", show);
			Assert.Contains("Camera/BotGUI/Anim/ButtonAch/Anim/icon: [trophy]", show);
		}

		// a level's end reaches Flurry and the Facebook event logger (won), Flurry (quit)
		[Fact]
		public void LevelEndReachesAnalytics()
		{
			string won = firstWin.Value[1];
			Assert.Contains("FlurryAndroid.logEvent MoveSuccess {LevelNumber=1, FacebookID=, DateInstalled=", won);
			Assert.Contains("FlurryAndroid.logEvent SuccessFirst {LevelNumber=1, AttemptCount=1,", won);
			Assert.Contains("[Android] com.facebook.AppEventsLogger.newLogger.logEvent(EVENT_NAME_ACHIEVED_LEVEL", won);
			Assert.Contains("[Android] android.os.Bundle.putString(EVENT_PARAM_LEVEL, Level1)", won);
			string quit = PlayerRun.Run(Play + "key escape\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\n"
				+ "tap Camera/SummaryFailPopup(Clone)/TransformNode/ButtonQuit\nframes 60\nquit\n");
			Assert.Contains("FlurryAndroid.logEvent MoveFail {LevelNumber=1, FacebookID=, FailCause=Quit,", quit);
			Assert.Contains("FlurryAndroid.logEvent GiveUp {LevelNumber=1,", quit);
		}

		// the ads page between the game and the map: level 1's tip of the day (AdsLoaderSetting.xml), its next page,
		// and Continue closes it before its time is up
		[Fact]
		public void AdsPageShowsTipsAndContinueClosesIt()
		{
			string output = firstWin.Value[1];
			Assert.Contains("AdsLoader(Clone)/ContentGrp/Ads/TopPlank/Text: TIP OF THE DAY", Part(output, 1));
			Assert.Contains("AdsLoader(Clone)/ContentGrp/Ads/Text: WATCH YOUR DIRECTION!", Part(output, 1));
			Assert.Contains("AdsLoader(Clone)/ContentGrp/Ads/Text: TRY TO MAKE COMBINATIONS!", Part(output, 2));
			string closed = Part(output, 3);
			Assert.Contains("Camera/BotGUI/Anim/ButtonAch", closed);
			Assert.DoesNotContain("AdsLoader(Clone)", closed);
			Assert.Contains("LevelSelect:Init", Part(output, 2));
		}

		// the rules: cubes destroyed count on from the saved status (16 in level 1, 16 more in level 2) past the goal;
		// "First Juice", read back as sent, is not sent again
		[Fact]
		public void ProgressCountsOnFromTheSavedStatusAndCompletesOnce()
		{
			string data = firstWin.Value[0];
			Assert.Contains("<Id>CgkI_cubes20</Id><IsFinishUpdateToGoogleService>False</IsFinishUpdateToGoogleService><EventStatus><Event><Id>2</Id><CurrentPoint>16</CurrentPoint>", Status(data));
			string output = PlayerRun.Run(Play + "tap Map/Chapter1/Level2\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\n"
				+ Drag(0, 2, 1, 2, 2, 2, 3, 2) + Drag(6, 2, 6, 3, 6, 4) + "frames 600\nquit\n", data);
			Assert.Contains("AchievementManager:UpdateAchievementToGooglePlay() AchievementId: CgkI_cubes20", output);
			Assert.DoesNotContain("AchievementId: CgkI_firstwin", output);
			Assert.Contains("<Id>CgkI_cubes20</Id><IsFinishUpdateToGoogleService>False</IsFinishUpdateToGoogleService><EventStatus><Event><Id>2</Id><CurrentPoint>32</CurrentPoint>", Status(data));
		}

		// sounds and music by name; with the options' sound and music switched off they play at volume 0
		[Fact]
		public void SoundsFollowTheOptionsSwitches()
		{
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonOption\nframes 60\n"
				+ "tap Camera/OptionPopup(Clone)/TransformNode/TextSound/Switch/Slide/MoveMe\nframes 30\n"
				+ "tap Camera/OptionPopup(Clone)/TransformNode/TextMusic/Switch/Slide/MoveMe\nframes 30\nkey escape\nframes 60\nmark 1\n" + Play + "quit\n");
			string before = output.Substring(0, output.IndexOf("? mark 1")), after = output.Substring(output.IndexOf("? mark 1"));
			Assert.Contains("AudioSource.Play MENU_MAP volume 1", before);
			Assert.Contains("AudioSource.Play POPUP volume 1", before);
			Assert.Contains("AudioSource.Play GAMEPLAY volume 0", after);
			Assert.Contains("AudioSource.Play BUTTON_UP volume 0", after);
			Assert.DoesNotContain("volume 1", after);
		}
	}
}
