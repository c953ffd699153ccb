using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
	// runs the player (examples/Player) as a process with commands on stdin, in a data folder of its own
	public static class PlayerRun
	{
		public const string Me = "100000000000001", Ben = "100000000000002", Cara = "100000000000003";	// FacebookUsers.json
		// the player's and the friends' progress on the server, then Connect on the welcome popup: the map opens
		public const string Connect = "frames 100\nserver score " + Me + " 1 500\nserver score " + Me + " 2 500\nserver score " + Ben + " 2 900\n"
			+ "server score " + Cara + " 3 300\nframes 200\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonConnect\nframes 300\n";
		// a new profile's Play on the welcome popup opens level 1
		public const string Play = "frames 200\ntap Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay\nframes 300\n";
		public const string CloseInvite = "tap Camera/InvitePopup(Clone)/TransformNode/PanelTop/ButtonClose\nframes 60\n";

		// a path over the tiles at (x, y) of the board (Normal(Clone)001 is (0,0)), moved over the last tile before the release
		public static string Drag(params int[] xy)
		{
			string s = "drag";
			for (int i = 0; i <= xy.Length; i += 2)
			{
				int k = i < xy.Length ? i : xy.Length - 2;
				s += " Camera/GameScreenElements/1_BoardTile/TilePool/Normal(Clone)" + (xy[k + 1] * 9 + xy[k] + 1).ToString("000");
			}
			return s + "\nframes 90\n";
		}

		// the five paths that win level 1
		public static readonly string WinLevelOne = Drag(0, 2, 1, 2, 2, 2, 3, 2) + Drag(6, 2, 6, 3, 6, 4) + Drag(0, 3, 0, 4, 0, 5) + Drag(5, 4, 5, 5, 4, 5) + Drag(6, 8, 7, 7, 8, 7);

		public static string NewDataFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "juicecubes-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Run(string commands, string dataFolder = null, string args = "")
		{
			ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + args);
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			psi.UseShellExecute = false;
			psi.Environment["JUICECUBES_DATA"] = dataFolder ?? NewDataFolder();
			using (Process p = Process.Start(psi))
			{
				p.StandardInput.Write(commands.Replace("\\n", "\n"));
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}
	}
}
