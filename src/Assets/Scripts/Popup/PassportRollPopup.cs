/*
 * Plays a box-opening sequence and then reveals a success or failure result, chosen by the
 * "true"/"false" string passed to Init. PopupManager calls Init before Start, so the outcome is
 * already known when Start plays "MailAnimation". CheckTimeLine then polls that clip through
 * Invoke until it is far enough along, opens the box and hands off to DoSuccess or DoFail. Those
 * spawn the result prefab and schedule ShowTitle, ShowBody and ShowButton at staggered delays.
 * ShowButton is where the OK button joins btnList. Pressing OK sends an OK event to the main
 * controller and despawns the popup.
 */
using UnityEngine;
using System;

public class PassportRollPopup : BasePopup {
    private Button buttonOK;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh bodyText;
	private Animation anim;
	private string clip;
    private bool isSuccess;
	private int rand;

	public Transform passportSuccess;
	public Transform passportFail;
	public Transform heartSuccess;
	/// <summary>
	/// Static, so it is set from outside before the popup is spawned. When true, a success shows
	/// the heart prefab, and ShowBody uses the heart text. ShowBody clears it.
	/// </summary>
	public static bool isHeart = false;
	
    private void Start() {
		node = transform.FindChild("TransformNode");
		buttonOK = node.FindChild("ButtonOK").gameObject.GetComponent<Button>();
		
		StartOpeningSequence(isSuccess);
    }

	public override void Update () {
		base.Update ();
	}

	public override void Init(string param) {
		base.Init (param);
		
		// Any param other than the exact string "true", including "" or "True", counts as a
		// failure.
		isSuccess = param == "true";
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if (buttonOK != null &&
            buttonOK.ProcessInput(pressed, hold, released, ray))
        {
			MessageData msg = new MessageData();
			msg.From = (int)ControllerName.PASSPORT_ROLL_POPUP;
			msg.To = (int)ControllerName.MAIN;
			msg.EventType = (int)PopupButtonEvent.OK;
			SceneManager.inst.PushMessageData(msg);
			PopupManager.inst.DespawnPopup(this, false);
		}
		return false;
	}

	private void StartOpeningSequence(bool b) {
		isSuccess = b;
		anim = node.FindChild("TreasureBox").FindChild("Anim").GetComponent<Animation>();
		clip = "MailAnimation";
		anim[clip].speed = 1;
		anim.Play(clip);
		// A delay of one frame's duration makes CheckTimeLine re-check roughly once per frame
		// until the threshold is met.
		Invoke("CheckTimeLine", Time.deltaTime);
	}
	
	private void CheckTimeLine() {
		float time = anim[clip].normalizedTime;
		// normalizedTime counts clip lengths, so 2.6 means 2.6 lengths of "MailAnimation" into
		// playback.
		if (time >= 2.6f) {
			anim.Play("button_down");
			Invoke("DoScaleOut", 1);
			// clip now names "ScaleOUT", which DoScaleOut, invoked one second later, plays at 0.4
			// speed.
			clip = "ScaleOUT";
			tk2dAnimatedSprite m_tk2dSprite = anim.transform.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
			m_tk2dSprite.Play("boxopen");
			if (isSuccess) {
				DoSuccess();
			} else {
				DoFail();
			}
		} else {
			Invoke("CheckTimeLine", Time.deltaTime);
		}
	}

	private void DoScaleOut() {
		anim[clip].speed = 0.4f;
		anim.Play(clip);
	}
	
	private void DoSuccess() {
		//instantiate
		Transform pfanim;
		if (isHeart) {
			pfanim = Instantiate(heartSuccess, Vector3.zero, Quaternion.identity) as Transform;
		} else {
			pfanim = Instantiate(passportSuccess, Vector3.zero, Quaternion.identity) as Transform;
		}
		
        pfanim.parent = anim.transform.parent;
        pfanim.localScale = Vector3.one;
        pfanim.localPosition = new Vector3(28, 0, 0);
		
		//main anim
        Animation mainAnim = pfanim.FindChild("Anim").GetComponent<Animation>();
        mainAnim.Play("IslandIn-big");
		
		Animation rayAnim = pfanim.FindChild("Anim").FindChild("RayAnim").GetComponent<Animation>();
		rayAnim["RayRotation"].speed = 0.5f;
		
		// Title at 1.5 s, body 0.15 s later, button 0.15 s after that.
		Invoke("ShowTitle", 1.5f);
		Invoke("ShowBody", 1.65f);
		Invoke("ShowButton", 1.8f);
	}
	
	private void DoFail() {
		//instantiate
		Transform pfanim = Instantiate(passportFail, Vector3.zero, Quaternion.identity) as Transform;
        pfanim.parent = anim.transform.parent;
        pfanim.localScale = Vector3.one;
        pfanim.localPosition = new Vector3(28, 0, 0);
		
		tk2dAnimatedSprite junkAnim = pfanim.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
		// The int overload excludes the upper bound, so rand is 1 to 6. For example, 4 plays
		// "junk4", and ShowTitle later reads the "Junk4" tag, so the title matches the picture.
		rand = UnityEngine.Random.Range(1, 7);
		junkAnim.Play("junk" + rand);
		
		//main anim
        Animation mainAnim = pfanim.FindChild("Anim").GetComponent<Animation>();
        mainAnim.Play("IslandIn-big");
		
		// Same staggered delays as DoSuccess, so both outcomes reveal their text and button at the
		// same pace.
		Invoke("ShowTitle", 1.5f);
		Invoke("ShowBody", 1.65f);
		Invoke("ShowButton", 1.8f);
	}
	
	private void ShowTitle() {
		titleText = node.FindChild("Title").FindChild("Anim").FindChild("Text").GetComponent<tk2dTextMesh>();
		Localization.setLocalizeText(node.FindChild("Title").FindChild("Anim"), "Text", isSuccess ? Localization.res.Congrats.ToUpper() : XmlTaglocalization.GetLocalizationTextFromTag("Junk" + rand).ToUpper());
		titleText.transform.parent.GetComponent<Animation>().Play();
	}
	
	private void ShowBody() {
		bodyText = node.FindChild("Text").FindChild("Anim").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		if(isHeart) {
			Localization.setLocalizeText(node.FindChild("Text").FindChild("Anim"), "Text", Localization.res.HeartSuccess.ToUpper());
		} else {
			Localization.setLocalizeText(node.FindChild("Text").FindChild("Anim"), "Text", isSuccess ? Localization.res.PassportSuccess.ToUpper() : Localization.res.PassportFail.ToUpper());	
		}
		// Cleared only after the body text is chosen, so the heart variant applies to this one
		// popup.
		isHeart = false;
		bodyText.transform.parent.GetComponent<Animation>().Play();
	}
	
	private void ShowButton() {
		buttonOK = node.FindChild("ButtonOK").GetComponent<Button>();
		buttonOK.SetText(isSuccess ? Localization.res.RewardButton.ToUpper() : Localization.res.Retry.ToUpper());
		// The button joins btnList only now, after the reveal has played.
		btnList.Add(buttonOK);
		toShow = true;
	}
}
