// Stand-in of Prime31's Google Play Game Services plug-in (PlayGameServices, GPGManager, GPGToastPlacement):
// sign-in and achievements. The device has a signed-in Google account: authenticate succeeds. It keeps what it
// is sent (the achievements unlocked, the steps given to each) and answers on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPGToastPlacement
{
	Top,
}

public class PlayGameServices
{
	const string playerId = "gpg-player-1";

	// what the service keeps
	public static readonly List<string> unlockedAchievements = new List<string>();
	public static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
	static bool signedIn;

	public static void enableDebugLog(bool shouldEnable) { }
	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset) { }
	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset) { }

	public static bool isSignedIn() { return signedIn; }

	public static void authenticate()
	{
		Debug.Log("PlayGameServices.authenticate");
		PluginMessages.Send(() => { signedIn = true; GPGManager.authenticationSucceeded(playerId); });
	}

	public static void signOut()
	{
		Debug.Log("PlayGameServices.signOut");
		signedIn = false;
		PluginMessages.Send(GPGManager.userSignedOut);
	}

	public static void showAchievements() { Debug.Log("PlayGameServices.showAchievements " + string.Join(",", unlockedAchievements.ToArray())); }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Debug.Log("PlayGameServices.unlockAchievement " + achievementId);
		if (!signedIn) { PluginMessages.Send(() => GPGManager.unlockAchievementFailed(achievementId, "not signed in")); return; }
		bool newlyUnlocked = !unlockedAchievements.Contains(achievementId);
		if (newlyUnlocked) unlockedAchievements.Add(achievementId);
		if (newlyUnlocked && showsCompletionNotification) Debug.Log("PlayGameServices toast: Achievement unlocked " + achievementId);
		PluginMessages.Send(() => GPGManager.unlockAchievementSucceeded(achievementId, newlyUnlocked));
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		Debug.Log("PlayGameServices.incrementAchievement " + achievementId + " +" + numSteps);
		if (!signedIn) { PluginMessages.Send(() => GPGManager.incrementAchievementFailed(achievementId, "not signed in")); return; }
		int steps;
		achievementSteps.TryGetValue(achievementId, out steps);
		achievementSteps[achievementId] = steps + numSteps;
		PluginMessages.Send(() => GPGManager.incrementAchievementSucceeded(achievementId, false));
	}
}

public class GPGManager : MonoBehaviour
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action licenseCheckFailedEvent;
	public static event Action<string> profileImageLoadedAtPathEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> revealAchievementFailedEvent;
	public static event Action<string> revealAchievementSucceededEvent;

	internal static void authenticationSucceeded(string param) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(param); }
	internal static void userSignedOut() { if (userSignedOutEvent != null) userSignedOutEvent(); }
	internal static void unlockAchievementFailed(string id, string error) { if (unlockAchievementFailedEvent != null) unlockAchievementFailedEvent(id, error); }
	internal static void unlockAchievementSucceeded(string id, bool newlyUnlocked) { if (unlockAchievementSucceededEvent != null) unlockAchievementSucceededEvent(id, newlyUnlocked); }
	internal static void incrementAchievementFailed(string id, string error) { if (incrementAchievementFailedEvent != null) incrementAchievementFailedEvent(id, error); }
	internal static void incrementAchievementSucceeded(string id, bool newlyUnlocked) { if (incrementAchievementSucceededEvent != null) incrementAchievementSucceededEvent(id, newlyUnlocked); }
}
