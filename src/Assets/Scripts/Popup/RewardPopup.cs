/*
 * Shows the reward earned for a level. The reward string from Init goes on the plank, and the
 * detail text shows the user's level id. Either button loads the LevelSelect scene.
 */
using System;
using UnityEngine;

public class RewardPopup : BasePopup
{
	private Button buttonClose;
	private Button buttonNext;

	private tk2dTextMesh titleText;
	private tk2dTextMesh detailText;
	private tk2dTextMesh rewardText;

    private string reward;
	
	private void Start ()
    {		
		node = transform.FindChild("TransformNode");
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonNext = node.FindChild("ButtonNext").gameObject.GetComponent<Button>();
		buttonNext.SetText(Localization.res.RewardButton.ToUpper());
		Localization.setLocalizeText(node, "Title", Localization.res.RewardTitle.ToUpperInvariant());
		// A level id of 12 turns "[Level]" in the localized detail into "12" before the text is
		// upper-cased.
		Localization.setLocalizeText(node, "Text", Localization.res.RewardDetail.Replace("[Level]", Main.inst.userInfo.levelId.ToString()).ToUpperInvariant());
		
		rewardText = node.FindChild("NamePanel").FindChild("Plank").FindChild("RewardAmount").gameObject.GetComponent<tk2dTextMesh>();
		rewardText.text = reward;
		rewardText.Commit();

		btnList.Add(buttonClose);
		btnList.Add(buttonNext);
		toShow = true;
	}
	
	public override void Update ()
    {
		base.Update ();	
	}
	
	public override void Init (string param)
    {
		base.Init (param);
		
		// Init runs before Start, so reward is already set when Start writes it to RewardAmount.
		reward = param;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		
        if (toDestroy) return false;
		
		if (buttonClose != null &&
            buttonClose.ProcessInput(pressed, hold, released, ray))
        {
			// Both buttons load LevelSelect with the same arguments, and neither despawns the
			// popup first.
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}

		if (buttonNext != null &&
            buttonNext.ProcessInput(pressed, hold, released, ray))
        {
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}

		return false;
	}
}
