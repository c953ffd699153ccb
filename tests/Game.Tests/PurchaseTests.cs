using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// purchases: gold packs for money (the billing stand-in answers unpaid), and hearts, charms and start boosters
	// bought with the gold the saved profile holds
	[Collection("Engine")]
	public class PurchaseTests
	{
		const string ToMap = "frames 300\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\n";

		// a data folder holding a saved profile as LocalStorage writes it (encrypted, in the guest's folder):
		// levels 1 and 2 (or 1 to LAST, and the chapter gate) open, so Play goes to the map
		internal static string Profile(int gold, int ticket, int last = 2)
		{
			string dir = PlayerRun.NewDataFolder();
			string levels = "";
			for (int id = 1; id <= last; id++) levels += "<UserLevelData><levelId>" + (id == 4 ? "10001</levelId><unlocked>true</unlocked></UserLevelData><UserLevelData><levelId>4" : id.ToString()) + "</levelId><unlocked>true</unlocked></UserLevelData>";
			string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UserInfo><ticket>" + ticket + "</ticket><lastPlayTime>" + DateTime.Now.ToFileTime()
				+ "</lastPlayTime><userLevelData>" + levels + "</userLevelData><gold>" + gold + "</gold></UserInfo>";
			Directory.CreateDirectory(Path.Combine(dir, "guest"));
			File.WriteAllText(Path.Combine(dir, "guest", "UserInfo.xml"), StringCipher.Encrypt(xml, "STORAGE_KEY_PLACEHOLDER"));
			return dir;
		}

		internal static string Saved(string dir)
		{
			return StringCipher.Decrypt(File.ReadAllText(Path.Combine(dir, "guest", "UserInfo.xml")), "STORAGE_KEY_PLACEHOLDER");
		}

		static string Run(string dir, string commands)
		{
			string output = PlayerRun.Run(ToMap + commands + "screen\nquit\n", dir);
			Assert.DoesNotContain("Exception", output);
			Assert.DoesNotContain("no object", output);
			return output;
		}

		[Fact]
		public void GoldPackAnsweredUnpaidAddsNoGold()
		{
			string dir = Profile(500, 5);
			string output = Run(dir, "tap Camera/TopGUI/Anim/GoldPanel/Button\nframes 100\ntap Camera/GetGoldPopup(Clone)/TransformNode/Panel1/ButtonBuy\nframes 100\nkey escape\nframes 100\n");
			Assert.Contains("GoogleIAB.purchaseProduct com.juicecubes.gold50 (unpaid)", output);
			Assert.Contains("EtceteraAndroid.showAlert Purchase Cancelled: No money was taken from your account.", output);
			Assert.DoesNotContain("GetGoldPopup.Update GetCoin", output);
			Assert.Contains("Camera/TopGUI/Anim/GoldPanel/Text: 500", output);
			Assert.Contains("<gold>500</gold>", Saved(dir));
		}

		// OK on the purchase-cancelled alert hands the failure to the gold popup, which closes: the map's buttons work again
		[Fact]
		public void UnpaidGoldPackAlertOkFreesTheMap()
		{
			string output = Run(Profile(500, 5), "tap Camera/TopGUI/Anim/GoldPanel/Button\nframes 100\ntap Camera/GetGoldPopup(Clone)/TransformNode/Panel1/ButtonBuy\nframes 100\n"
				+ "alert OK\nframes 60\ntap Camera/TopGUI/Anim/GoldPanel/Button\nframes 100\ntap Camera/GetGoldPopup(Clone)/TransformNode/PanelTitle/ButtonClose\nframes 100\n");
			Assert.Contains("PurchaseUtility.onEtceteraPurchaseFailOkPressed() AddMessage To OutputList", output);
			Assert.Equal(2, Regex.Matches(output, "NewState: GetGoldScene").Count);
			Assert.DoesNotContain("GetGoldPopup(Clone)", output.Substring(output.LastIndexOf("NewState: GetGoldScene")));	// closed by Close
		}

		[Fact]
		public void HeartsBoughtWithGold()
		{
			string dir = Profile(500, 2);
			string output = Run(dir, "tap Camera/TopGUI/Anim/HeartPanel/ButtonMoreTicket\nframes 100\ntap Camera/NoTicketPopup(Clone)/TransformNode/Panel1/ButtonBuy\nframes 100\n");
			Assert.Contains("PurchaseHeartRefill", output);
			Assert.Contains("Camera/TopGUI/Anim/GoldPanel/Text: 490", output);
			string saved = Saved(dir);
			Assert.Contains("<gold>490</gold>", saved);
			Assert.Contains("<ticket>5</ticket>", saved);
		}

		// the confirm popup shows its second node while the Valentine promotion of PromotionDataNew.xml runs
		[Fact]
		public void CharmBoughtInTheShop()
		{
			string dir = Profile(500, 5);
			string output = Run(dir, "tap Camera/TopGUI/Anim/ShopPanel/Button\nframes 100\ntap Camera/ShopPopup(Clone)/TransformNode/Panel2/ButtonBuy\nframes 100\n"
				+ "tap Camera/ConfirmBuyCharmPopup(Clone)/TransformNode2/ButtonBuy\nframes 100\n");
			Assert.Contains("Camera/ShopPopup(Clone)/TransformNode/Panel2/EarnNode/Text: YOU OWN THIS CHARM.", output);
			Assert.Contains("Camera/CongratsBuyCharmPopup(Clone)/TransformNode/Title: FREEZE TIME", output);
			string saved = Saved(dir);
			Assert.Contains("<gold>400</gold>", saved);
			Assert.Contains("<freezeTime>true</freezeTime>", saved);
		}

		// the brief's three panels each buy their own booster (each button has a place of its own, not the first panel's
		// info button): the line bomb and the colour bomb on the board, and five more moves
		[Fact]
		public void StartBoostersBoughtInTheBrief()
		{
			string dir = Profile(500, 3);
			string output = Run(dir, "tap Map/Chapter1/Level2\nframes 100\ntap Camera/BriefPopup(Clone)/TransformNode/BoosterPanel1/Button\nframes 30\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/BoosterPanel2/Button\nframes 30\ntap Camera/BriefPopup(Clone)/TransformNode/BoosterPanel3/Button\nframes 30\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/ButtonPlay\nframes 300\n");
			Assert.Contains("Ticket :2", output);
			Assert.DoesNotContain("BoosterExplanationScene", output);
			Assert.Contains("FlurryAndroid.logEvent GetVHBombBoost {FurthestLevelNumber=2, CurrentLevel=2, PlayersCurrentGold=400", output);
			Assert.Matches(@"CubePool/\w+\(Clone\)\d*: \[\w+[VH]Bomb\]", output);	// the boosters' bombs on the board
			Assert.Contains("CubePool/ColorBomb(Clone)001: [ColorBomb]", output);
			Assert.Contains("Camera/GUIManager/BottomGUI/Anim/Gauge1/Text: 7", output);	// level 2's 2 moves and 5
			Assert.Contains("<gold>400</gold>", Saved(dir));
		}

		// the hearts, a charm and a start booster each open the get-gold popup when the gold is too little
		[Fact]
		public void TooLittleGoldOpensGetGold()
		{
			string dir = Profile(5, 2);
			string output = Run(dir, "tap Camera/TopGUI/Anim/HeartPanel/ButtonMoreTicket\nframes 100\ntap Camera/NoTicketPopup(Clone)/TransformNode/Panel1/ButtonBuy\nframes 100\n"
				+ "tap Camera/GetGoldPopup(Clone)/TransformNode/PanelTitle/ButtonClose\nframes 100\ntap Camera/NoTicketPopup(Clone)/TransformNode/ButtonClose\nframes 100\n"
				+ "tap Camera/TopGUI/Anim/ShopPanel/Button\nframes 100\ntap Camera/ShopPopup(Clone)/TransformNode/Panel2/ButtonBuy\nframes 100\n"
				+ "tap Camera/ConfirmBuyCharmPopup(Clone)/TransformNode2/ButtonBuy\nframes 100\ntap Camera/GetGoldPopup(Clone)/TransformNode/PanelTitle/ButtonClose\nframes 100\n"
				+ "tap Camera/ShopPopup(Clone)/TransformNode/PanelTitle/ButtonClose\nframes 100\ntap Map/Chapter1/Level2\nframes 100\n"
				+ "tap Camera/BriefPopup(Clone)/TransformNode/BoosterPanel1/Button\nframes 100\n");
			Assert.Equal(3, Regex.Matches(output, "NewState: GetGoldScene").Count);
			Assert.Contains("Camera/GetGoldPopup(Clone)/TransformNode/PanelTitle/Title: GET GOLD", output);
			Assert.Contains("<gold>5</gold>", Saved(dir));
		}

		// in-process, because only a test's own call may make billing answer paid: the pack's gold is credited once
		// (on the consume) and saved
		[Fact]
		public void PaidGoldPackIsCreditedOnce()
		{
			string dir = Profile(500, 5);
			StringBuilder log = new StringBuilder();
			UnityEngine.Debug.output = delegate (string s) { log.AppendLine(s); };
			Player.Program.Start("LoaderScene", dir);
			foreach (string line in (ToMap + "tap Camera/TopGUI/Anim/GoldPanel/Button\nframes 100\n").Split('\n', StringSplitOptions.RemoveEmptyEntries))
				Player.Program.Command(line);
			GoogleIAB.testAnswerPaid = true;
			try
			{
				Player.Program.Command("tap Camera/GetGoldPopup(Clone)/TransformNode/Panel2/ButtonBuy");
				Player.Program.Command("frames 300");
			}
			finally
			{
				GoogleIAB.testAnswerPaid = false;
				Player.Program.server.Stop();
			}
			string output = log.ToString();
			Assert.DoesNotContain("Exception", output);
			Assert.Equal(1, Regex.Matches(output, "GetGoldPopup.Update GetCoin: 300").Count);
			Assert.Equal(800, Main.inst.userInfo.gold);
			Assert.Contains("<gold>800</gold>", Saved(dir));
		}
	}
}
