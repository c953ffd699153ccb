/*
 * Story popup balloons for a chapter button. BalloonPopupManager reads its chapter number from the
 * parent's name and fills both balloons' texts. On click it shows balloon A or B depending on the
 * player's progress and scales its own button out. BalloonPopup staggers its four scale-in
 * animations in Update, and when its close button is hit it asks the manager to hide it and scale
 * the button back in.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BalloonPopup : MonoBehaviour {
	
	Transform node;
	
	Transform anim1;
	Transform anim2;
	Transform anim3;
	
	ClickItem buttonClose;
	
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	
	List<Transform> showList = new List<Transform>();
	List<Transform> showRemoveList = new List<Transform>();
	
	/// <summary>
	/// Countdown before the next staggered scale-in. The first element waits 0.3 s, and each later
	/// element waits delayGapShow.
	/// </summary>
	float delayShowButton = 0.3f;
	float delayGapShow = 0.1f;
	bool toShow = false;
	
	BalloonPopupManager manager;
	
	// Use this for initialization
	void Start () {
		
		node = transform.FindChild("Anim");
		buttonClose = gameObject.GetComponent<ClickItem>();
		titleText = node.FindChild("Anim1").FindChild("title").GetComponent<tk2dTextMesh>();
		objectiveText = node.FindChild("Anim1").FindChild("text").gameObject.GetComponent<tk2dTextMesh>();
		anim1 = node.FindChild("Anim1");
		anim2 = node.FindChild("Anim2");
		anim3 = node.FindChild("Anim3");
		node.localScale = Vector3.zero;
		anim1.localScale = Vector3.zero;
		anim2.localScale = Vector3.zero;
		anim3.localScale = Vector3.zero;
	}
	
	public void ShowBalloon (BalloonPopupManager m) {
		manager = m;
		showList.Add(node);
		showList.Add(anim1);
		showList.Add(anim2);
		showList.Add(anim3);
		toShow = true;
	}
	
	public void HideBalloon () {
		// A zero x scale means the balloon was never shown, so nothing is played.
		if(node.localScale.x!=0) {
			node.animation.Play("ScaleOUT");
			anim1.animation.Play("ScaleOUT");
			anim2.animation.Play("ScaleOUT");
			anim3.animation.Play("ScaleOUT");
		}
	}
	
	public void Update () {
		// The transform started on the previous frame is removed here, one frame later, so the
		// foreach below takes the next queued one. Trace: node at about 0.3 s, anim1 at 0.4, anim2
		// at 0.5, anim3 at 0.6; then the empty list clears toShow.
		if(showRemoveList.Count==1) {
			foreach(Transform show in showRemoveList) {
				showList.Remove(show);
			}
			showRemoveList.Clear();
		}
		if(delayShowButton<=0) {
			if(toShow) {
				foreach(Transform show in showList) {
					show.animation.Play("ScaleINSmall");
					showRemoveList.Add(show);
					delayShowButton = delayGapShow;
					return;
				}
				toShow = false;
				delayShowButton = 0f;
			}
		}
		else {
			delayShowButton -= Time.deltaTime;
		}	
	}
	
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		// Relies on ShowBalloon having set manager before a close click arrives.
		if(buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray)) {
			manager.DespawnBalloon(this);
			return true;
		}
		return false;
	}
}

public class BalloonPopupManager : Button {
	int ChapterNo = 0;
	public BalloonPopup bubbleA;
	public BalloonPopup bubbleB;
	
	public override void Init () {
		base.Init	();
		// Drops the first seven characters of the parent's name and parses the rest, so a parent
		// named Chapter12 gives 12. The number is then used 1-based: chapter 1 reads entry 0 of
		// the story arrays and the border list.
		ChapterNo = int.Parse(transform.parent.name.Remove(0, 7));
		bubbleA = transform.parent.FindChild("StoryBubbleA").GetComponent<BalloonPopup>();
		bubbleB = transform.parent.FindChild("StoryBubbleB").GetComponent<BalloonPopup>();
		StorySetText();
	}
	
	public void StorySetText () {
		GameObject textA = bubbleA.transform.FindChild("Anim").FindChild("Anim1").gameObject;
		GameObject textB = bubbleB.transform.FindChild("Anim").FindChild("Anim1").gameObject;
		Localization.setLocalizeText(textA.transform, "title", Localization.res.Story_TitleA[ChapterNo-1].ToUpper());
		Localization.setLocalizeText(textB.transform, "title", Localization.res.Story_TitleB[ChapterNo-1].ToUpper());
		Localization.setLocalizeText(textA.transform, "text", Localization.res.Story_TextA[ChapterNo-1].ToUpper());
		Localization.setLocalizeText(textB.transform, "text", Localization.res.Story_TextB[ChapterNo-1].ToUpper());
	}
	
	new public bool TheProcessInput (bool pressed, bool hold, bool released, Ray ray) {
		return ProcessInput(pressed, hold, released, ray);
	}
	
	public void ClickAction () {
		int lunchedLevel = Main.inst.userInfo.GetLastUnlockedLevel(false);
		int borderLevel;
		borderLevel = LevelDataManager.GetBorderLevelList()[ChapterNo-1].level;
		// Only progress strictly past the chapter's border level shows balloon B; an equal level
		// still shows A.
		if(lunchedLevel > borderLevel) {
			bubbleB.ShowBalloon(this);
		}
		else {
			bubbleA.ShowBalloon(this);
		}
		transform.FindChild("Anim").animation.Play("ScaleOUT");
	}
	
	public void DespawnBalloon (BalloonPopup bp) {
		bp.HideBalloon();
		// Invoke calls the method by name after 0.3 s, so renaming ScaleInButton stops the button
		// from returning.
		Invoke("ScaleInButton", 0.3f);
	}
	
	public void DespawnAllBalloon () {
		bubbleA.HideBalloon();
		bubbleB.HideBalloon();
		Invoke("ScaleInButton", 0.3f);
	}
	
	public void ScaleInButton () {
		transform.FindChild("Anim").animation.Play("ScaleIN");
	}
}
