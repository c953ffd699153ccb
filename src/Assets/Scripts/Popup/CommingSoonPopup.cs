/*
 * Shows a coming-soon notice with a close button, a follow-us button and, in layouts that have
 * Bg2, a tappable mail line. Start fills in the localized texts, registers the buttons and sets
 * the ComingSoon scene state. Close despawns and returns to the previous scene state, either from
 * a press or from a Close message polled each frame in Update.
 */
using UnityEngine;

public class CommingSoonPopup : BasePopup {

	private Transform mail;
	
	private Button buttonClose;
	private Button buttonFB;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	
	// Use this for initialization
	void Start () 
	{
		node = transform.FindChild("TransformNode");
		
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonFB = node.FindChild("ButtonFB").gameObject.GetComponent<Button>();
		
		
		buttonFB.SetText(Localization.res.FollowUsText.ToUpper());
		
		Localization.setLocalizeText(node, "Text", Localization.res.ComingSoonBody.ToUpper());
		Localization.setLocalizeText(node, "Title", Localization.res.ComingSoonTitle.ToUpper());
		
        if (node.FindChild("Bg2") != null)
		{
			// Only some layouts have Bg2; mail stays null otherwise and the mail check in
			// ProcessInput is skipped.
			mail = node.FindChild("Bg2").FindChild("Text2");
		}
		
		LevelData l = Main.inst.currentLevelData;
		
		btnList.Add(buttonClose);
		btnList.Add(buttonFB);
		
		toShow = true;
	
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.ComingSoon);
	}
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		
		if( toDestroy ) return false;
		
		if( buttonClose != null && buttonClose.ProcessInput(pressed,hold,released,ray) )
		{	
			PopupManager.inst.DespawnPopup(this);
            SceneStateManager.SwitchToPreviousScene();
			return true;
		}

        if (buttonFB != null && buttonFB.ProcessInput(pressed, hold, released, ray))
		{
			// The flag and analytics event are set only on the first press; the page URL opens on
			// every press.
			if( !Main.inst.userInfo.facebookLiked )
			{
				Main.inst.userInfo.facebookLiked = true;
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumber("VisitFB");
			}
			
			Application.OpenURL( GameConfig.inst.FacebookUrl );
			return true;
		}

		if( mail != null )
		{
			// Tapping the mail text opens a mail link, but the method still returns false, so the
			// press is not reported as handled.
			if( mail.collider.bounds.IntersectRay(ray) && pressed == true )
			{
				Debug.Log ("Mail");
				Application.OpenURL( "mailto:Info@studio.example?subject=Juice%20Fruit%20Feedback" );
			}
		}
        return false;
	}
	
    private void CheckSceneStateMessage()
    {
        System.Collections.Generic.List<MessageData> msgDataList;
        // Handles Close messages addressed to the ComingSoon state, then clears the list so they
        // are not handled again next frame.
        msgDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.ComingSoon);
        if (msgDataList != null && msgDataList.Count > 0)
        {
            Utils.LogWarning("CommingSoonPopup.CheckSceneStateMessage() MSG.Count: " + msgDataList.Count);
            foreach (MessageData msg in msgDataList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    PopupManager.inst.DespawnPopup(this);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.ComingSoon);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
