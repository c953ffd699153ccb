using UnityEngine;
using System;

/**
 * The SDK sample app's main menu: a button for each tutorial screen,
 * and Back to return from the one shown.
 */
public class TutorialMenu : MonoBehaviour {

	private static readonly Type[] tutorialTypes = {
		typeof(LeaderboardTutorial), typeof(MailboxMessaging), typeof(FriendsDemoUI), typeof(PaymentUI),
		typeof(OfflineMatchmaker), typeof(OnlineMatchmaker), typeof(RewardTutorial), typeof(AdsTutorial),
		typeof(ChannelDemoUI), typeof(FlowTutorial), typeof(AppTrack) };

	private TutorialView[] tutorials;
	private TutorialView current;
	private TutorialGUIUtil util = new TutorialGUIUtil();

	void Start() {
		tutorials = new TutorialView[tutorialTypes.Length];
		for (int i = 0; i < tutorialTypes.Length; i++) {
			tutorials[i] = (TutorialView)gameObject.AddComponent(tutorialTypes[i]);
			tutorials[i].Util = util;
		}
	}

	void OnGUI() {
		util.Reset();
		if (current == null) {
			foreach (TutorialView tutorial in tutorials) {
				if (util.Button(tutorial.TutorialName)) {
					current = tutorial;
					current.Show();
				}
				util.NextRow();
			}
			return;
		}
		if (util.Button("Back")) {
			current.OnHide();
			current = null;
			return;
		}
		util.NextRow();
		current.DrawGUI();
	}
}
