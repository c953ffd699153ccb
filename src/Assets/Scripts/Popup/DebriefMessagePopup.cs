/*
 * Shows a short win or lose banner when a level ends, then replaces itself with the matching
 * summary popup. Init receives the end type, and Start reads it to pick the music and text, hides
 * the game GUI and starts a timer coroutine. The swap to the summary runs either when the timer
 * expires or when the player releases a press. The canSkip flag lets only the first of these act.
 * Only the exact string "Win" counts as a win; any other value is a loss and is passed on to the
 * fail summary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene;

public class DebriefMessagePopup : BasePopup
{
	private tk2dTextMesh text1;
	private TextMesh text1Korean;
	private TextMesh text1KoreanShadow;
	public float ShowTime;
	private string endType;
	private bool canSkip;
	private void Start()
	{
		if(endType.Equals("Win"))
		{
			AudioManager.inst.PlayBGM(BGM.WIN, true);
		}
		else
		{
			AudioManager.inst.PlayBGM(BGM.LOSE, true);
		}
		destroyAnimName = "BARtop-Out";
		node = transform.FindChild("TransformNode");

		// set text
		LevelData levelData = Main.inst.currentLevelData;
		string key = endType.Equals("Win") ? Localization.res.DebriefingWin.ToUpper() : Localization.res.DebriefingLose.ToUpper();
		Localization.setLocalizeText(node, "Text", key);
		GameSceeneManager.inst.SetShowGUI(false);
		StartCoroutine(TerminateMeSelf());
		// canSkip is set only here, so input that arrives before Start has run cannot trigger the
		// skip.
		canSkip = true;
	}

	public override void Init(string param)
	{
		endType = param;

		// sound
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN, 0.0f);
	}

	IEnumerator TerminateMeSelf()
    {
        yield return new WaitForSeconds(ShowTime);
		// If SkipAnimation already cleared canSkip, the summary popup has been spawned and this
		// does nothing.
		if(canSkip)
		{
			canSkip = false;
			PopupManager.inst.DespawnPopup(this, false);
			if(endType.Equals("Win"))
			{
				PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_WIN);
			}
			else
			{
				PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_FAIL, endType);
			}
		}
    }

	public override void DespawnPopup()
	{
		base.DespawnPopup();
		// sound
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT, 0.0f);
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (released && canSkip)
		{
			SkipAnimation();
		}
		return true;
	}

	public void SkipAnimation()
	{
		if(canSkip)
		{
			canSkip = false;
			StopCoroutine("TerminateMeSelf");
			PopupManager.inst.DespawnPopup(this, false);
			if(endType.Equals("Win"))
			{
				PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_WIN);
			}
			else
			{
				PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_FAIL, endType);
			}
		}
	}
}
