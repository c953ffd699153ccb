using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// the Milenor SDK: its start-up in the game, and the jobs of its sample app (`-- sample`), run from the player
	public class MilenorTests
	{
		static string Sample(string commands)
		{
			string output = PlayerRun.Run("frames 2\n" + commands + "quit\n", null, "sample");
			Assert.DoesNotContain("Exception", output);
			return output;
		}

		[Fact]
		public void GameStartsTheSdkAndSendsPauseAndResume()
		{
			string output = PlayerRun.Run("frames 300\npause\nframes 2\nresume\nframes 2\nquit\n");
			Assert.Contains("[MilenorSDK] sdk initialized: client juicecubes-android", output);
			int pause = output.IndexOf("[MilenorSDK] analytics: App Goes Background");
			Assert.True(pause > 0 && output.IndexOf("[MilenorSDK] analytics: App Comes Foreground") > pause, output);
		}

		// the Channel screen logs in as a guest; the Mailbox screen shows the account and lists it first
		[Fact]
		public void GuestLoginShowsTheAccount()
		{
			string output = Sample("gui Channel\nframes 3\ngui Back\ngui Mailbox\nframes 2\ngui Friends\nframes 3\nscreen\n");
			Match m = Regex.Match(output, @"GUI: User Logged in:(Guest\d{4})");
			Assert.True(m.Success, output);
			Assert.Contains("GUI: 0. " + m.Groups[1].Value, output);
		}

		// the Submits and Submit scores come back from Query as one entry per account and level
		[Fact]
		public void SubmittedScoresComeBackRanked()
		{
			string output = Sample("gui Leaderboard\nframes 2\ngui Submit\nframes 3\ngui Submit\nframes 3\ngui Submit\nframes 3\n"
				+ "gui Submit scores\nframes 3\ngui Query\nframes 3\n");
			Assert.Equal(4, Regex.Matches(output, @"onSubmitScoreSuccess\(\) called").Count);
			Assert.Contains("[LeaderboardUI] 1. 1_1 100\n", output.Replace("\r", ""));
			Assert.DoesNotContain("[LeaderboardUI] 2. ", output);
		}

		[Fact]
		public void MailboxMessageIsSentAndFetched()
		{
			string output = Sample("gui Mailbox\nframes 2\ngui Login with UI\nframes 3\ngui Friends\nframes 3\n" +
				"type Please enter the index of your friend|0\ngui Send\nframes 3\ngui Sync\nframes 3\ngui Get Messages\nframes 3\nscreen\n");
			Assert.Contains("analytics: Mailbox message sent", output);
			Assert.Contains("Mailbox - GetMessages() Count = 1", output);
			Assert.Contains("GUI: 1. This is default message.", output);
		}

		[Fact]
		public void FriendsListIsFetched()
		{
			string output = Sample("gui Friends\nframes 2\ngui Get friends\nframes 3\nscreen\n");
			Assert.Contains("GUI: Got #0 social friends!", output);
		}

		[Fact]
		public void PaymentScreenShowsPaymentsUnsupported()
		{
			string output = Sample("gui Payment\nframes 2\ngui Fetch Wallet\nframes 3\nscreen\n");
			Assert.Contains("[PaymentUI] initialization failed", output);
			Assert.Contains("GUI: Wallet fetch failed ERROR_PAYMENTS_NOT_SUPPORTED", output);
		}

		[Fact]
		public void OfflineAndOnlineMatchmaking()
		{
			string output = Sample("gui OfflineMatchmaker\nframes 2\ngui SetAttributes\nframes 3\ngui GetAttributes\nframes 3\nscreen\n" +
				"gui MatchUsers\nframes 3\nscreen\ngui Back\ngui OnlineMatchmaker\nframes 2\ngui JoinLobby\nframes 3\ngui FetchLobbies\nframes 3\nframes 760\n");
			Assert.Contains("Attributes : col1 : 10   ,   col2 : 155", output);
			Assert.Contains("GUI: MatchUsers : ResultCode = SUCCESS   AccountIds count = 0", output);
			Assert.Contains("MilenorOnlineMatchmaker.FetchLobbies lobby: TestLobbyWithFlow", output);
			Assert.Contains("MilenorOnlineMatchmaker.JoinLobby - Response [ERROR_TIMEOUT_NO_OTHER_PLAYERS]", output);
		}

		[Fact]
		public void RewardVideoCompletes()
		{
			string output = Sample("gui Reward\nframes 3\ngui Watch video to get super powers\nframes 3\nscreen\n");
			Assert.Contains("Ad placement 'RewardVideo' reward result: Completed", output);
			Assert.Contains("GUI: Rewards received: 1", output);
			Assert.Contains("GUI: Rewards confirmed: 1", output);
		}

		// with no hearts, the no-heart popup's video gives a heart, twice a day; then the popup no longer offers it
		[Fact]
		public void RewardVideoGivesAHeartTwiceADay()
		{
			string dir = PurchaseTests.Profile(0, 0);
			string more = "tap Camera/TopGUI/Anim/HeartPanel/ButtonMoreTicket\nframes 100\n", video = "tap Camera/NoTicketPopup(Clone)/TransformNode/VDOgroup/ButtonVDO\nframes 100\n";
			string output = PlayerRun.Run(PlayerRun.Play + "tap Map/Chapter1/Level2\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 100\n" + video
				+ "tap Camera/BriefPopup(Clone)/TransformNode/ButtonClose\nframes 100\n" + more + video + more + "screen\nquit\n", dir);
			Assert.Equal(2, Regex.Matches(output, "Reward AddMoreHeart").Count);
			Assert.Contains("NoTicketPopup(Clone)/TransformNode/Title: GET MORE HEARTS!", output.Substring(output.LastIndexOf("Reward AddMoreHeart")));
			Assert.DoesNotContain("WATCH A VIDEO", output.Substring(output.LastIndexOf("Reward AddMoreHeart")));
			string saved = PurchaseTests.Saved(dir);
			Assert.Contains("<ticket>2</ticket>", saved);
			Assert.Contains("<videosWatched>2</videosWatched>", saved);
			// the next day, the popup offers the video again
			saved = Regex.Replace(saved, "<watchedVideoDate>\\d+</watchedVideoDate>", "<watchedVideoDate>" + DateTime.Today.AddDays(-1).ToFileTime() + "</watchedVideoDate>");
			File.WriteAllText(Path.Combine(dir, "guest", "UserInfo.xml"), StringCipher.Encrypt(saved, "STORAGE_KEY_PLACEHOLDER"));
			Assert.Contains("VDOgroup/ButtonVDO/Anim/Text2: WATCH A VIDEO", PlayerRun.Run(PlayerRun.Play + more + "screen\nquit\n", dir));
		}

		// at the locked gate (levels 1 to 3 won, chapter 1's gate open), the video adds a passport: the next one costs more
		[Fact]
		public void RewardVideoAddsAPassportAtTheGate()
		{
			string dir = PurchaseTests.Profile(0, 5, 3);
			string xml = PurchaseTests.Saved(dir).Replace("<levelId>3</levelId>", "<levelId>3</levelId><hiScore>5000</hiScore>")
				.Replace("</userLevelData>", "<UserLevelData><levelId>10001</levelId><unlocked>true</unlocked></UserLevelData></userLevelData><countDownStartTime>" + DateTime.Now.ToFileTime() + "</countDownStartTime>");
			File.WriteAllText(Path.Combine(dir, "guest", "UserInfo.xml"), StringCipher.Encrypt(xml, "STORAGE_KEY_PLACEHOLDER"));
			string gate = "tap Map/Chapter1/Level10001\nframes 100\n";
			string output = PlayerRun.Run(PlayerRun.Play + gate + "tap Camera/AskPassportPopup(Clone)/TransformNode/VDOgroup/ButtonVDO\nframes 100\n"
				+ "tap Camera/AskPassportPopup(Clone)/TransformNode/ButtonClose\nframes 100\n" + gate + "screen\nquit\n", dir);
			Assert.Contains("Reward AddPassport", output);
			Assert.Contains("Camera/AskPassportPopup(Clone)/TransformNode/ButtonBuy/Anim/Text: 15", output);	// GameConfig.PassportSale[1]
			Assert.Contains("Map/Chapter1/Level10001/Anim/Star: [1]", PlayerRun.Run(PlayerRun.Play + "screen\nquit\n", dir));
		}

		[Fact]
		public void ChannelFlowAndAppTrackScreens()
		{
			string output = Sample("gui Channel\nframes 2\ngui Open Channel View\nframes 2\nkey escape\nframes 2\ngui Back\n" +
				"gui Flow\nframes 2\ngui Create\nframes 3\ngui Join\nframes 3\ngui Get Connection State\nframes 2\nscreen\ngui Back\n" +
				"gui AppTrack\nframes 2\ngui Launch App Track\nframes 2\n");
			Assert.Contains("ChannelDemo: Channel Shown!", output);
			Assert.Contains("ChannelDemo: Channel Closed!", output);
			Assert.Contains("MilenorFlow.Join - Response [SUCCESS] 'Joined flow flow-1'", output);
			Assert.Contains("Connection State: Connected.", output);
			Assert.Contains("[MilenorSDK] apptrack: launch", output);
			Assert.Contains("[MilenorSDK] apptrack: Foobar_UA_event", output);
		}
	}
}
