using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
	// Facebook and friends, each job run from the player with the Facebook and game server stand-ins
	public class FacebookTests
	{
		// (the player's and the friends' ids, Connect and CloseInvite are in PlayerRun)

		[Fact]
		public void ConnectKnowsTheUserAndFriendsAndShowsTheirPicturesOnTheMap()
		{
			string data = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(Connect + "screen\nquit\n", data);
			Assert.Contains("facebookDelegateForLogin :{\"is_logged_in\":true,\"user_id\":\"" + Me + "\"", output);
			Assert.Contains("game_score?fids=" + Ben + "," + Cara, output);
			Assert.Contains("Map/UserInd/Anim/Sprite/image: [fb" + Me + "]", output);
			Assert.Contains("Map/Chapter1/Level2/FriendInd(Clone)/Sprite/image: [fb" + Ben + "]", output);
			Assert.Contains("Map/Chapter1/Level3/FriendInd(Clone)/Sprite/image: [fb" + Cara + "]", output);
			Assert.True(File.Exists(Path.Combine(data, "ProfilePic", Ben + ".jpg")));
		}

		[Fact]
		public void AskingFriendsForAHeartSendsTheRequestToTheServerForEachFriend()
		{
			string output = PlayerRun.Run(Connect + CloseInvite + "tap Camera/TopGUI/Anim/HeartPanel/ButtonMoreTicket\nframes 60\n"
				+ "tap Camera/NoTicketPopup(Clone)/TransformNode/Panel2/ButtonAsk\nframes 100\nquit\n");
			Assert.Contains("to " + Ben + "," + Cara, output);
			Assert.Contains("{\"fbRequestID\":\"7001_" + Ben + "\",\"to\":\"" + Ben + "\",\"type\":\"AskTicket\",\"levelID\":0}", output);
			Assert.Contains("onBackendPushRequest ::{\"success\":true}", output);
		}

		[Fact]
		public void TheInvitePopupInvitesAFriendWhoDoesNotPlay()
		{
			string output = PlayerRun.Run(Connect + "screen\ntap Camera/InvitePopup(Clone)/TransformNode/PanelBot/ButtonOk\nframes 100\nquit\n");
			Assert.Contains("MSGGrp/MessageNode(Clone)/Name: DAN FRIEND", output);
			Assert.Contains("FacebookSendGiftSuccessCallback friends :invite-100000000000004", output);
			Assert.Contains("\"to\":\"invite-100000000000004\",\"type\":\"SendTicket\"", output);
		}

		[Fact]
		public void TheMailPopupListsTheRequestsAndAcceptingGivesTheHeartAndThePassport()
		{
			// a level started and left costs a heart; then the friends' messages arrive
			string output = PlayerRun.Run(Connect + CloseInvite + "tap Map/Chapter1/Level1\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 300\n"
				+ "key escape\nframes 60\ntap Camera/OptionPopup(Clone)/TransformNode/ButtonQuit\nframes 400\ntap Camera/SummaryFailPopup(Clone)/TransformNode/ButtonQuit\nframes 600\n"
				+ "server message " + Ben + " " + Me + " SendTicket 0\nserver message " + Cara + " " + Me + " SendPassport 10001\nserver message " + Cara + " " + Me + " AskTicket 0\n"
				+ "tap Camera/TopGUI/Anim/MailPanel/Button\nframes 100\nscreen\ntap Camera/MailPopup(Clone)/TransformNode/PanelBot/ButtonOk\nframes 200\nscreen\nquit\n");
			int accept = output.IndexOf("Adding Facebook Request");
			Assert.Contains("Ticket :4", output);
			Assert.Contains("MessageNode(Clone)/Text: GAVE YOU A HEART!", output);
			Assert.Contains("MessageNode(Clone)/Text: GAVE YOU A MAP FOR PEARL POOL!", output);
			Assert.Contains("MessageNode(Clone)/Text: ASKS YOU TO SEND A HEART!", output);
			Assert.Contains("HeartPanel/Time: ", output.Substring(0, accept));
			Assert.DoesNotContain("HeartPanel/Time: ", output.Substring(accept));	// the hearts are full again
			Assert.Contains("{\"eventType\":\"addFriendMapPiece\",\"attr\":[\"10001\",\"" + Cara + "\"]}", output);
			Assert.Contains("\"to\":\"" + Cara + "\",\"type\":\"SendTicket\",\"levelID\":0}],\"acknowledgements\":[\"req3_" + Me + "\"]", output);
		}

		// Cara is on no map node, so each of her ten messages asks for her picture in the same frame; the
		// saves of one picture used to run at once and kill the player (IOException) in most runs
		[Fact]
		public void TheMailShowsThePictureOfAFriendWhoseMessagesAllAskForIt()
		{
			string data = PlayerRun.NewDataFolder();
			string commands = "frames 100\nserver score " + Me + " 1 500\nserver score " + Me + " 2 500\nframes 200\n"
				+ "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n" + CloseInvite;
			foreach (string m in new[] { "SendTicket 0", "AskTicket 0", "SendPassport 10001", "AskPassport 10001", "SendMoreMove 1", "AskMoreMove 1",
				"SendMoreMove 2", "AskMoreMove 2", "SendMoreMove 3", "AskMoreMove 3" })
				commands += "server message " + Cara + " " + Me + " " + m + "\n";
			// the last frames give the worker thread time to write the picture before the player ends
			string output = PlayerRun.Run(commands + "tap Camera/TopGUI/Anim/MailPanel/Button\nframes 100\nscreen\nframes 3000\nquit\n", data);
			Assert.Contains("MessageNode(Clone)/FriendInd/Sprite/image: [fb" + Cara + "]", output);
			Assert.True(File.Exists(Path.Combine(data, "ProfilePic", Cara + ".jpg")));
		}

		// the brief's INVITE FRIEND asks with no addressee, excluding the friends who play: the dialog offers the others
		[Fact]
		public void TheBriefsInviteFriendInvitesAFriendWhoDoesNotPlay()
		{
			string output = PlayerRun.Run(Connect + CloseInvite + "tap Map/Chapter1/Level1\nframes 100\n"
				+ "tap Camera/BriefPopup(Clone)/FriendTransformNode/FriendPanelNode/InvitePanel\nframes 100\nquit\n");
			Assert.Contains("much more! to 100000000000004\n", output);

			// offline, each tap on the panel says so: the second one finds the network down and the third may try again
			const string Invite = "tap Camera/BriefPopup(Clone)/FriendTransformNode/FriendPanelNode/InvitePanel\nframes 100\nscreen\n";
			const string Ok = "tap Camera/ErrorPopup(Clone)/TransformNode/ButtonOK\nframes 60\n";
			string offline = PlayerRun.Run(Connect + CloseInvite + "tap Map/Chapter1/Level1\nframes 100\nserver stop\n" + Invite + Ok + Invite + Ok + Invite + "quit\n");
			Assert.Equal(3, Regex.Matches(offline, "ErrorPopup\\(Clone\\)/TransformNode/Title: UNABLE TO CONNECT").Count);
		}

		[Fact]
		public void ACancelledLoginLeavesTheGamePlayableWithoutFriends()
		{
			string output = PlayerRun.Run("frames 300\nfacebook cancel\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 100\nscreen\n"
				+ "tap Camera/ErrorPopup(Clone)/TransformNode/ButtonOK\nframes 60\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\nquit\n");
			Assert.Contains("WelcomePopup.ServerLoadFailed() Error: Login cancelled by Player", output);
			Assert.Contains("Camera/ErrorPopup(Clone)/TransformNode/Title: UNABLE TO CONNECT", output);
			Assert.Contains("Load GameScreen", output);
			Assert.DoesNotContain("me/friends", output);
		}

		// connected with no progress, Connect opens level 1; its first win is posted to Facebook as an Open Graph story
		[Fact]
		public void AWonLevelIsPostedAsAStory()
		{
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n" + WinLevelOne + "frames 600\nquit\n");
			Assert.Contains("FB.API POST me/juicecubes:complete", output);
			Assert.Contains("/open_graph/stories/juicecubes/complete_level/?levelNo=1&starGained=3&scoreGained=3120&playerName=Alex Player&", output);
		}

		// the server holds levels 1 to 3 and chapter 1's gate (ChapterData.xml: 3 passports needed); the gate's node opens
		// the passport popup, whose Ask sends the request to each friend who plays, through the server
		[Fact]
		public void AskingFriendsForAPassportAtTheLockedGate()
		{
			string output = PlayerRun.Run("frames 100\nserver score " + Me + " 10001 0\nserver score " + Me + " 1 5000\nserver score " + Me + " 2 5000\n"
				+ "server score " + Me + " 3 5000\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n" + CloseInvite
				+ "tap Map/Chapter1/Level10001\nframes 100\nscreen\ntap Camera/AskPassportPopup(Clone)/TransformNode/ButtonAsk\nframes 100\nquit\n");
			Assert.Contains("LevelSelect: last 0 : new last 10001", output);
			Assert.Contains("Camera/AskPassportPopup(Clone)/TransformNode/Text: ASK 3 FRIENDS OR SEARCH FOR MAP PIECES TO UNLOCK THE NEXT ISLAND!", output);
			Assert.Contains("FB.AppRequest These friends can help you out!: Needs Help To Unlock The Next Island! to " + Ben + "," + Cara, output);
			Assert.Contains("{\"fbRequestID\":\"7001_" + Cara + "\",\"to\":\"" + Cara + "\",\"type\":\"AskPassport\",\"levelID\":10001}", output);
			Assert.Contains("onBackendPushRequest ::{\"success\":true}", output);
		}

		// the server holds levels 1 to 6 and chapter 2's gate; three friends' passports for it are accepted from the mail.
		// At the next Connect the gate opens chapter 3 (map 2), and past its story the share popup shows: Share posts the
		// feed story, and the popup's close (after Share, or its own) goes on to level 7's brief
		[Fact]
		public void PassingChapterTwosGateOpensTheSharePopup()
		{
			foreach (string button in new[] { "ButtonShare", "ButtonClose" })
			{
				string data = PlayerRun.NewDataFolder(), progress = "frames 100\nserver score " + Me + " 10001 0\nserver score " + Me + " 10002 0\n";
				for (int id = 1; id <= 6; id++) progress += "server score " + Me + " " + id + " 5000\n";
				foreach (string friend in new[] { Ben, Cara, "100000000000004" }) progress += "server message " + friend + " " + Me + " SendPassport 10002\n";
				PlayerRun.Run(progress + "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n" + CloseInvite
					+ "tap Camera/TopGUI/Anim/MailPanel/Button\nframes 100\ntap Camera/MailPopup(Clone)/TransformNode/PanelBot/ButtonOk\nframes 200\nquit\n", data);
				string output = PlayerRun.Run("frames 200\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 600\ntap Map/BorderLowerLeft\nframes 600\nscreen\n"
					+ "tap Camera/ShareEventPopup(Clone)/TransformNode/" + button + "\nframes 300\nscreen\nquit\n", data);
				Assert.Contains("Add Activity : unlockLevel : 7", output);
				Assert.Contains("Camera/ShareEventPopup(Clone)/TransformNode/Text: YOU ARRIVED AT A NEW ISLAND, FULL OF NEW LEVELS!", output);
				Assert.Equal(button == "ButtonShare", output.Contains("FB.Feed Alex discovered a new episode in Juice Cubes!"));
				Assert.Contains("Camera/BriefPopup(Clone)/TransformNode/Title: LEVEL 7", output);
			}
		}
	}
}
