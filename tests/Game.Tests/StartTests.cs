using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// LoaderScene → MainScene (Main.Init) → WelcomeScreen, which spawns the welcome popup
		[Fact]
		public void StartReachesTheWelcomeScreen()
		{
			string output = PlayerRun.Run("frames 300\nscreen\nquit\n");
			Assert.Contains("Main.Init()", output);
			Assert.Contains("WelcomeScreen.Init()", output);
			Assert.Contains("Camera/WelcomePopup(Clone)/TransformNode/ButtonPlay/Anim/Text: PLAY", output);
			Assert.DoesNotContain("Exception:", output);
		}
	}
}
