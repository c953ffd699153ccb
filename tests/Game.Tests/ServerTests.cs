using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// the game server (stubs/GameServer) and the game's calls to it, run from the player; `server ...` seeds the
	// server as other players would (a score, a message), expires the tokens or stops it
	public class ServerTests
	{
		const string Me = "100000000000001", Ben = "100000000000002", Cara = "100000000000003";
		const string Start = "frames 300\n";
		const string Connect = "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n";

		// level 1 won in five paths of fruits (the board of Level1.xml), then Quit to the map
		const string Cubes = "Camera/GameScreenElements/3_Cubes/CubePool/";
		static readonly string WinLevel1 = Path3("Apple", "001", "002", "003") + Path3("Apple", "004", "005", "008") + Path3("Apple", "010", "011", "012")
			+ Path3("Apple", "014", "015", "017") + Path3("Strawberry", "004", "006", "009") + "frames 400\n";
		const string QuitToMap = "tap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonQuit\nframes 300\n";

		// the last cube twice: the drag's release alone does not pass over it
		static string Path3(string fruit, string a, string b, string c)
		{
			string last = Cubes + fruit + "(Clone)" + c;
			return "drag " + Cubes + fruit + "(Clone)" + a + " " + Cubes + fruit + "(Clone)" + b + " " + last + " " + last + "\nframes 200\n";
		}

		// CONNECT: Facebook, the backend login, the progress pulled (level 1 done with 5000 on the server) and the sync status
		[Fact]
		public void ConnectLogsInAndPullsTheProgress()
		{
			string output = PlayerRun.Run(Start + "server score " + Me + " 1 5000\n" + Connect + "screen\nquit\n");
			int wifi = output.IndexOf("ServerUserManager.SetSyncStatus() Wifi");
			int login = output.IndexOf("AccountManager: logged in as 1");
			int pulled = output.IndexOf("onBackendGetGameProgress ::{\"facebookID\":\"" + Me + "\",\"charms\":[],\"levelData\":[{\"levelID\":1,\"score\":5000}]");
			int ok = output.IndexOf("ServerUserManager.SetSyncStatus() OK");
			Assert.True(wifi >= 0 && login > wifi && pulled > login && ok > pulled, output);
			Assert.Contains("LevelSelect: last 0 : new last 2", output);	// level 1 done: the map opens at level 2
		}

		// a level won is pushed to the server on the way to the map, and the next start (still logged in: CONNECT is hidden)
		// reads it back on PLAY
		[Fact]
		public void FinishedLevelIsPushedAndReadBackOnTheNextStart()
		{
			string data = PlayerRun.NewDataFolder();
			string first = PlayerRun.Run(Start + Connect + WinLevel1 + QuitToMap + "quit\n", data);
			Assert.Contains("DoPushActivity {\"events\":[{\"eventType\":\"finishLevel\",\"attr\":[\"1\",\"2700\"]},{\"eventType\":\"unlockLevel\",\"attr\":[\"2\"]}]}", first);
			Assert.Contains("onBackendSaveGameProgress ::{\"success\":true}", first);
			string next = PlayerRun.Run(Start + "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\nquit\n", data);
			Assert.Contains("onBackendGetGameProgress ::{\"facebookID\":\"" + Me + "\",\"charms\":[],\"levelData\":[{\"levelID\":1,\"score\":2700},{\"levelID\":2,\"score\":0}]", next);
			Assert.Contains("LevelSelect: last 0 : new last 2", next);
		}

		// a call refused on the way to the map (the token expired) does not lose the level's activity: it waits for
		// the new login and then reaches the server
		[Fact]
		public void ActivityWaitsForTheReloginAndReachesTheServer()
		{
			string data = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(Start + Connect + WinLevel1 + "server expire\n" + QuitToMap + "quit\n", data);
			int relogin = output.IndexOf("Token Error Code:4011 Relogin");
			int push = output.IndexOf("DoPushActivity {\"events\":[{\"eventType\":\"finishLevel\",\"attr\":[\"1\",\"2700\"]}");
			Assert.True(relogin > 0 && push > relogin, output);
			Assert.Contains("DoPushActivity {\"events\":[{\"eventType\":\"finishLevel\",\"attr\":[\"1\",\"2700\"]},{\"eventType\":\"unlockLevel\",\"attr\":[\"2\"]}]}", output);	// once each: the relogin's reload adds no copies
			Assert.Contains("onBackendSaveGameProgress ::{\"success\":true}", output.Substring(push));
			Assert.Contains("\"Levels\":{\"1\":2700,\"2\":0}", File.ReadAllText(Path.Combine(data, "GameServer.json")));
		}

		// two messages from friends: their count on the map's mail button, and the list that the mail popup asks for
		[Fact]
		public void MessagesCountOnTheMapAndListInTheMailPopup()
		{
			string output = PlayerRun.Run(Start + "server score " + Me + " 1 5000\nserver message " + Ben + " " + Me + " SendTicket 0\nserver message "
				+ Cara + " " + Me + " AskTicket 0\n" + Connect + "screen\nkey escape\nframes 60\ntap Camera/TopGUI/Anim/MailPanel/Button\nframes 100\nquit\n");
			Assert.Contains("onBackendMessageCount ::{\"success\":true,\"anyMessage\":true,\"messageCount\":2}", output);
			Assert.Contains("Camera/TopGUI/Anim/MailPanel/Button/Notification/Exclamation: 2", output);
			Assert.Contains("onBackendGetMessages ::{\"messages\":[{\"fbRequestID\":\"req1_" + Me + "\",\"from\":\"" + Ben + "\",\"type\":\"SendTicket\",\"levelID\":0},"
				+ "{\"fbRequestID\":\"req2_" + Me + "\",\"from\":\"" + Cara + "\",\"type\":\"AskTicket\",\"levelID\":0}]}", output);
		}

		// friends' best scores ranked with mine in the brief popup of level 1; each friend at the furthest level reached
		[Fact]
		public void FriendsScoresAndProgressComeFromTheServer()
		{
			string output = PlayerRun.Run(Start + "server score " + Me + " 1 5000\nserver score " + Ben + " 1 3000\nserver score " + Cara + " 1 7000\n"
				+ "server score " + Cara + " 2 100\n" + Connect + "key escape\nframes 60\ntap Map/Chapter1/Level1\nframes 100\nscreen\nquit\n");
			Assert.Matches("onBackendGetFriendsProgressWithLastPlay ::.*\\{\"levelID\":1,\"currents\":\\[\"" + Ben + "\"\\].*\\{\"levelID\":2,\"currents\":\\[\"" + Cara + "\"\\]", output);
			Assert.Contains("Map/Chapter1/Level1/FriendInd(Clone)/Sprite/image: [fb" + Ben + "]", output);
			Assert.Contains("Map/Chapter1/Level2/FriendInd(Clone)/Sprite/image: [fb" + Cara + "]", output);
			string panel = "Camera/BriefPopup(Clone)/FriendTransformNode/FriendPanelNode/FriendPanel";
			Assert.Contains(panel + "2/ScoreText: 7,000\n" + panel + "2/Name: CARA FRIEND", output.Replace("\r", ""));
			Assert.Contains(panel + "3/Rank: #2\n" + panel + "3/ScoreText: 5,000\n" + panel + "3/Name: ALEX", output.Replace("\r", ""));	// my row: my first name
			Assert.Contains(panel + "4/ScoreText: 3,000\n" + panel + "4/Name: BEN FRIEND", output.Replace("\r", ""));
		}

		// a refused token (401, X-Error-Code 4011) logs in again, and the calls go on with the new token
		[Fact]
		public void RefusedTokenLogsInAgain()
		{
			string output = PlayerRun.Run(Start + "server score " + Me + " 1 5000\n" + Connect + "key escape\nframes 60\nkey escape\nframes 100\n"
				+ "server expire\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\nscreen\nquit\n");
			int relogin = output.IndexOf("Token Error Code:4011 Relogin");
			Assert.True(relogin > 0, output);
			string after = output.Substring(relogin);
			Assert.Single(Regex.Matches(after, "AccountManager: logged in as 1"));
			Assert.Contains("onBackendGetGameProgress ::{\"facebookID\":\"" + Me + "\"", after);
			Assert.Contains("onBackendMessageCount ::{\"success\":true", after);
			Assert.Contains("LevelSelect: last 0 : new last 2", after);
		}

		// the server down: CONNECT ends in the server-down popup; RETRY closes it and PLAY still starts level 1
		[Fact]
		public void ServerDownShowsThePopupAndTheGameGoesOn()
		{
			string output = PlayerRun.Run(Start + "server stop\n" + Connect + "screen\ntap Camera/ServerDownPopup(Clone)/TransformNode/ButtonOK\nframes 100\n"
				+ "tap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\nscreen\nquit\n");
			Assert.Contains("WelcomePopup.ServerLoadFailed() Contains Error: server", output);
			Assert.Contains("Camera/ServerDownPopup(Clone)/TransformNode/Plank/Text: A NAUGHTY CUBE UNPLUGGED THE SERVER. WE'LL BE BACK SOON!", output);
			Assert.Contains("Load GameScreen", output);
			Assert.Contains("Camera/GUIManager/TopGUI/Anim/ScoreDisplay/Text: 600", output);
		}
	}
}
