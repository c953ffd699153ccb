// The host's part: the Milenor SDK's sample app ("Sample", started with `-- sample`): its camera, the MilenorManager
// with the sample's client credentials, and the main menu of the tutorial screens.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterSample()
		{
			Runtime.RegisterScene("Sample", delegate {
				Camera("Main Camera");
				MilenorManager milenor = new GameObject("MilenorManager").AddComponent<MilenorManager>();
				milenor.ClientCredentials.ClientID = "milenor-sample";
				milenor.ClientCredentials.ClientSecret = "milenor-sample-secret";
				new GameObject("TutorialMenu").AddComponent<TutorialMenu>();
			});
		}
	}
}
