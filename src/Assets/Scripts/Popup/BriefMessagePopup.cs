/*
 * Shows a timed briefing banner for the current level's objective, then dismisses itself after
 * ShowTime seconds or when a press is released. Start fills in the text and sprite and starts the
 * timer coroutine. Both TerminateMeSelf and SkipAnimation despawn the popup, show the game GUI
 * again and push a READY message from the game scene to the common sprite scene. The canSkip flag
 * lets only the first of these two paths run.
 */
using UnityEngine;
using System.Collections;

public class BriefMessagePopup : BasePopup {

	public float ShowTime;
    /// <summary>
    /// Set true only at the end of Start and cleared by whichever dismissal path runs first, so the
    /// other path then does nothing.
    /// </summary>
    private bool canSkip = false;
	
	// Use this for initialization
	void Start () 
	{
		destroyAnimName = "BARtop-Out";
		node = transform.FindChild("TransformNode");
		
		LevelData l = Main.inst.currentLevelData;
		
		tk2dAnimatedSprite anim = node.FindChild("Sprite").gameObject.GetComponent<tk2dAnimatedSprite>();
		
		switch( Main.inst.currentLevelData.objective )
        {
			case LevelData.OBJECTIVE.DestroyGel:
				Localization.setLocalizeText(node, "Text", Localization.res.InfoSandBriefing.ToUpper());
				anim.Play("sand");
				break;
			case LevelData.OBJECTIVE.DropToBottom:
                Localization.setLocalizeText(node, "Text", Localization.res.InfoBringDownBriefing.ToUpper());
				// Plays the animation named after the first target type, so targetType needs at
				// least one entry.
				anim.Play(Main.inst.currentLevelData.targetType[0].ToString());
				break;
			case LevelData.OBJECTIVE.DestroyCube:
                Localization.setLocalizeText(node, "Text", Localization.res.InfoOrderBriefing.ToUpper());
				anim.Play(Main.inst.currentLevelData.targetType[0].ToString());
				break;
			case LevelData.OBJECTIVE.ReachScore:
                int hiscore = Main.inst.userInfo.GetLevelHiscore(l.id);
                // Shows the higher of the stored high score and the first score target. For
                // example, a high score of 12000 against a target of 10000 shows 12000, grouped
                // with the separators of Localization.ci.
                int targetScore = System.Math.Max(hiscore, l.scoreTarget[0]);
                string scoreTargetStr = targetScore.ToString("N0", Localization.ci);
                string text = l.constraint == LevelData.CONSTRAINT.Moves ? Localization.res.InfoMoveScoreBriefing.Replace("{0}", scoreTargetStr).ToUpper() : Localization.res.InfoTimeScoreBriefing.Replace("{0}", scoreTargetStr).ToUpper();
				Localization.setLocalizeText(node, "Text", text);
				anim.Play("star");
				break;
		}
		
		node.animation.Play("BARtop-In");
		
		StartCoroutine(TerminateMeSelf () );
        canSkip = true;
	}
	
	IEnumerator TerminateMeSelf()
	{
		
		yield return new WaitForSeconds(ShowTime);
        
        // Does nothing if SkipAnimation has already dismissed the popup.
        if (canSkip)
        {
            canSkip = false;
            PopupManager.inst.DespawnPopup(this);
            GameScene.GameSceeneManager.inst.SetShowGUI(true);

            MessageData msg = new MessageData()
            {
                To = (int)SceneStateManager.SceneStateType.CommonSprite,
                From = (int)SceneStateManager.SceneStateType.GameScene,
                EventType = (int)BaseScene.MessageEventType.READY
            };

            SceneManager.inst.PushMessageData(msg);
        }
	}
	
	public override void Init (string param)
	{
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN);
	}
	
	public override void DespawnPopup ()
	{
		base.DespawnPopup ();
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT);
	}

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (released && canSkip)
        {
            SkipAnimation();
        }
        // Returns true in every case, whether or not the release skipped the banner.
        return true;
    }

    public void SkipAnimation()
    {
        if (canSkip)
        {
            canSkip = false;

            StopCoroutine("TerminateMeSelf");

            PopupManager.inst.DespawnPopup(this);

            GameScene.GameSceeneManager.inst.SetShowGUI(true);


            MessageData msg = new MessageData()
            {
                To = (int)SceneStateManager.SceneStateType.CommonSprite,
                From = (int)SceneStateManager.SceneStateType.GameScene,
                EventType = (int)BaseScene.MessageEventType.READY
            };

            SceneManager.inst.PushMessageData(msg);
        }
    }
}
