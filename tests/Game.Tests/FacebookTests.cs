using System.IO;
using Xunit;

namespace Game.Tests
{
	// issue 8: Facebook and friends, each job run from the player with the Facebook and game server stand-ins
	public class FacebookTests
	{
		const string Me = "100000000000001", Ben = "100000000000002", Cara = "100000000000003";
		// the player's and the friends' progress on the server, then Connect on the welcome popup: the map opens
		const string Connect = "frames 100\nserver score " + Me + " 1 500\nserver score " + Me + " 2 500\nserver score " + Ben + " 2 900\n"
			+ "server score " + Cara + " 3 300\nframes 200\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n";
		const string CloseInvite = "tap Camera/InvitePopup(Clone)/TransformNode/PanelTop/ButtonClose\nframes 60\n";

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
	}
}
