using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// the player's profile and local data: the encrypted profile and its safe copy, hearts, gifts,
	// rewards, promotions and the language, run from the player
	[Collection("Engine")]
	public class ProfileTests
	{
		const string Key = "STORAGE_KEY_PLACEHOLDER";	// LocalStorage's pass phrase

		static string ProfilePath(string dir, string name = "UserInfo", string account = "guest") { return Path.Combine(dir, account, name + ".xml"); }

		static UserInfo ReadProfile(string dir, string name = "UserInfo", string account = "guest")
		{
			return XML.DeserializeObject<UserInfo>(StringCipher.Decrypt(File.ReadAllText(ProfilePath(dir, name, account)), Key));
		}

		static void WriteProfile(string dir, UserInfo info)
		{
			File.WriteAllText(ProfilePath(dir), StringCipher.Encrypt(XML.SerializeObject(info), Key));
		}

		// a data folder whose profile the game wrote on a first start, then changed as a device would hold it
		static string Profile(Action<UserInfo> change)
		{
			string dir = PlayerRun.NewDataFolder();
			PlayerRun.Run("frames 300\nquit\n", dir);
			UserInfo info = ReadProfile(dir);
			change(info);
			WriteProfile(dir, info);
			return dir;
		}

		static void Progress(UserInfo info)
		{
			info.gold = 77;
			info.ticket = 5;
			info.userLevelData.Find(m => m.levelId == 1).hiScore = 1500;
			info.userLevelData.Find(m => m.levelId == 2).unlocked = true;
		}

		[Fact]
		public void ProfileIsSavedEncryptedAndReadBack()
		{
			string dir = Profile(Progress);
			string written = File.ReadAllText(ProfilePath(dir));
			string output = PlayerRun.Run("frames 300\nquit\n", dir);
			Assert.Contains("UserInfoManager.Init() gold: 77 ticket: 5 last unlocked: 2", output);
			string saved = File.ReadAllText(ProfilePath(dir));
			Assert.NotEqual(written, saved);	// written again by the game, encrypted anew
			Assert.DoesNotContain("<", saved);
			UserInfo info = ReadProfile(dir);
			Assert.Equal(77, info.gold);
			Assert.Equal(1500, info.userLevelData.Find(m => m.levelId == 1).hiScore);
		}

		[Fact]
		public void DamagedProfileFallsBackToTheSafeCopy()
		{
			string dir = Profile(Progress);
			PlayerRun.Run("frames 300\nquit\n", dir);	// a good profile is copied to SafeUserInfo.xml
			Assert.Equal(77, ReadProfile(dir, "SafeUserInfo").gold);
			string text = File.ReadAllText(ProfilePath(dir));
			File.WriteAllText(ProfilePath(dir), text.Substring(0, text.Length / 2));
			string output = PlayerRun.Run("frames 300\nquit\n", dir);
			Assert.Contains("Target URL guest/SafeUserInfo.xml", output);
			Assert.Contains("UserInfoManager.Init() gold: 77 ticket: 5 last unlocked: 2", output);
			Assert.Equal(77, ReadProfile(dir).gold);	// the profile is whole again
		}

		// hearts follow the device's clock (UserInfo.UpdateTicket reads DateTime.Now): a profile last played 70 minutes ago
		// with one heart has two more on the map, the next in 20 minutes (TicketCountDown 1800 s), and keeps them
		[Fact]
		public void HeartsRefillOnePerCountDown()
		{
			string dir = Profile(delegate(UserInfo info) {
				Progress(info);
				info.ticket = 1;
				info.lastPlayTime = DateTime.Now.AddSeconds(-(2 * 1800 + 600)).ToFileTime();
			});
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\nscreen\nquit\n", dir);
			Assert.Contains("ticket: 1 ", output);
			Assert.Matches(@"Camera/TopGUI/Anim/HeartPanel/Time: (19:[45]\d|20:00)", output);
			Assert.Equal(3, ReadProfile(dir).ticket);
		}

		static readonly string WinLevelOne = PlayerRun.Play + PlayerRun.WinLevelOne + "frames 600\n";

		// RewardData.xml: the first win of level 1 gives 5 gold, shown after Next, and kept in the profile
		[Fact]
		public void LevelRewardIsGranted()
		{
			string dir = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(WinLevelOne + "tap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 100\nscreen\nquit\n", dir);
			Assert.Contains("Camera/RewardPopup(Clone)/TransformNode/NamePanel/Plank/RewardAmount: 5", output);
			Assert.Equal(5, ReadProfile(dir).gold);
			Assert.Contains("UserInfoManager.Init() gold: 5 ticket: 5 last unlocked: 2", PlayerRun.Run("frames 300\nquit\n", dir));
		}

		// a player who connected starts the next run logged in (the Facebook session is kept), on the account's own profile
		[Fact]
		public void ConnectedPlayerStartsOnTheAccountsProfile()
		{
			string dir = PlayerRun.NewDataFolder();
			PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n" + PlayerRun.WinLevelOne
				+ "frames 600\ntap Camera/SummaryWinPopup(Clone)/TransformNode/ButtonNext\nframes 100\nquit\n", dir);
			string output = PlayerRun.Run("frames 300\nquit\n", dir);
			int login = output.IndexOf("AccountManager: logged in as 1");
			Assert.True(login >= 0 && output.IndexOf("Target URL 1/UserInfo.xml") > login, output);
			Assert.Contains("UserInfoManager.Init() gold: 5 ticket: 5 last unlocked: 2", output);
		}

		// Connect takes the levels from the server but keeps the player's hearts and gold
		[Fact]
		public void ConnectKeepsHeartsAndGold()
		{
			string dir = Profile(delegate(UserInfo info) { Progress(info); info.ticket = 3; info.lastPlayTime = DateTime.Now.ToFileTime(); });
			Assert.Contains("onBackendGetGameProgress", PlayerRun.Run(PlayerRun.Connect + "quit\n", dir));
			UserInfo connected = ReadProfile(dir, "UserInfo", "1");
			Assert.Equal(3, connected.ticket);
			Assert.Equal(77, connected.gold);
		}

		// a friend's gift of three moves for level 1 (a SendMoreMove message on the server) is received in the mail popup, kept
		// in UserGift.xml, and opened when the level is played: three more moves, and the gift is gone
		[Fact]
		public void GiftIsReceivedAndOpenedAtItsLevel()
		{
			string dir = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run(PlayerRun.Connect + PlayerRun.CloseInvite + "server message " + PlayerRun.Ben + " " + PlayerRun.Me + " SendMoreMove 1\n"
				+ "tap Camera/TopGUI/Anim/MailPanel/Button\nframes 100\nscreen\ntap Camera/MailPopup(Clone)/TransformNode/PanelBot/ButtonOk\nframes 200\n"
				+ "tap Camera/MailPopup(Clone)/TransformNode/PanelTop/ButtonClose\nframes 60\ntap Map/Chapter1/Level1\nframes 100\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 400\nscreen\nquit\n", dir);
			Assert.Contains("MessageNode(Clone)/Text: HAS SENT YOU 3 MOVES FOR LEVEL 1", output);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 8", output);	// Level1.xml: 5 moves
			Assert.DoesNotContain("<levelId>", File.ReadAllText(Path.Combine(dir, "UserGift.xml")));
		}

		// PromotionDataNew.xml: the Valentine event is in its dates, so the game asks the time server (the stand-in)
		[Fact]
		public void PromotionInItsDatesIsChecked()
		{
			string output = PlayerRun.Run("frames 300\nquit\n");
			Assert.Contains("Checking Google Time", output);
			Assert.Contains("Check Google Time Done", output);
			PromotionData.inst = XML.DeserializeObject<PromotionData>(File.ReadAllText(Path.Combine(Player.Program.FindData(), "StreamingAssets", "PromotionDataNew.xml")));
			Assert.Equal("Valentine", PromotionData.inst.GetPromotionEventByTime(DateTime.UtcNow).EventName);
			Assert.Equal("XMas", PromotionData.inst.GetPromotionEventByTime(new DateTime(2014, 12, 25)).EventName);
			Assert.Null(PromotionData.inst.GetPromotionEventByTime(new DateTime(2015, 6, 1)));
		}

		// the language popup (welcome → options → languages → French) switches the texts on screen; the next start keeps it
		[Fact]
		public void LanguageIsSwitchedAndKept()
		{
			string dir = PlayerRun.NewDataFolder();
			string output = PlayerRun.Run("frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonOption\nframes 60\n" +
				"tap Camera/OptionPopup(Clone)/TransformNode/ButtonLanguage\nframes 60\ntap Camera/LanguagePopup(Clone)/TransformNode/Button2\nframes 30\nscreen\nquit\n", dir);
			Assert.Contains("Camera/LanguagePopup(Clone)/TransformNode/Title: LANGUES", output);
			Assert.Contains("Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay/Anim/Text: JOUER", output);
			output = PlayerRun.Run("frames 300\nscreen\nquit\n", dir);
			Assert.Contains("Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay/Anim/Text: JOUER", output);
		}

		// the cipher that keeps the profile: what is encrypted comes back, a damaged text is a FormatException
		[Fact]
		public void CipherRoundTripAndDamage()
		{
			string enc = StringCipher.Encrypt("<UserInfo><ticket>3</ticket></UserInfo>", Key);
			Assert.Equal("<UserInfo><ticket>3</ticket></UserInfo>", StringCipher.Decrypt(enc, Key));
			Assert.Throws<FormatException>(() => StringCipher.Decrypt(enc, "another key"));
			Assert.Throws<FormatException>(() => StringCipher.Decrypt(enc.Substring(0, enc.Length / 2), Key));
		}
	}
}
