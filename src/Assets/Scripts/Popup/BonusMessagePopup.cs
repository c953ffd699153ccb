/*
 * Shows a timed bonus message: Init stores the end type and plays the entry sound, and Start sets
 * the scale-out exit animation and starts a coroutine that plays a sound, waits ShowTime seconds,
 * then despawns the popup.
 */
using UnityEngine;
using System.Collections;

public class BonusMessagePopup : BasePopup {

	private tk2dTextMesh text1;
	
	
	public float ShowTime;
	
	string endType;
	
	// Use this for initialization
	void Start () 
	{
		destroyAnimName = "BONUSscaleOut";
		node = transform.FindChild("TransformNode");
		
		StartCoroutine(TerminateMeSelf());
	}

    public override void Init(string param)
    {
        endType = param;
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN);
    }

	IEnumerator TerminateMeSelf()
	{
        AudioManager.inst.PlayGUISfx(GUI_SFX.FINALIZE);
		
		yield return new WaitForSeconds(ShowTime);
		
		PopupManager.inst.DespawnPopup(this);
	}
	
	public override void DespawnPopup ()
	{
		base.DespawnPopup ();
		
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT);
	}
}
