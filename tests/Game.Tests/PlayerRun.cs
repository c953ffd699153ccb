using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
	// runs the player (examples/Player) as a process with commands on stdin, in a data folder of its own
	public static class PlayerRun
	{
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
