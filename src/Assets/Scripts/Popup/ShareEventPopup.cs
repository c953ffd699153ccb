/*
 * Offers to share a chapter event on Facebook. Share first checks reachability and then the
 * connection. On success it logs in through ServerUserManager if needed and opens the Facebook
 * share dialog, with localized text naming the chapter from the Init param. Any dialog result
 * closes the popup, and a non-forced close reports back through the callback given at spawn. Like
 * ServerDownPopup, it enters the LoginFailScene state and watches that destination's messages each
 * frame for CLOSE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class ShareEventPopup : BasePopup
{
	private Button buttonClose;
	private Button buttonShare;

	private tk2dTextMesh titleText;
	private tk2dTextMesh detailText;
	private tk2dTextMesh detailText2;

    private string message = string.Empty;
	
	private void Start ()
    {		
		node = transform.FindChild("TransformNode");
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonShare = node.FindChild("ButtonShare").gameObject.GetComponent<Button>();
		buttonShare.SetText(Localization.res.ShareEventPopupButton.ToUpper());
		
		Localization.setLocalizeText(node, "Title", Localization.res.ShareEventPopupHeader.ToUpper());
		Localization.setLocalizeText(node, "Text", Localization.res.ShareEventPopupText1.ToUpper());
		Localization.setLocalizeText(node, "Text2", Localization.res.ShareEventPopupText2.ToUpper());

		btnList.Add(buttonClose);
		btnList.Add(buttonShare);
		toShow = true;

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.LoginFailScene);
	}

	public override void Init(string param)
    {
		base.Init(param);
        message = param;
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy) return false;
		
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
			PopupManager.inst.DespawnPopup(this, false);
			return true;
		}

		if (buttonShare != null && buttonShare.ProcessInput(pressed, hold, released, ray))
        {
            // With no internet, an ERROR popup with a shadow is shown and this popup stays open.
            if (NetworkChecker.inst.IsInternetReachable())
            {
                NetworkChecker.inst.CheckConnection(ConfirmFacebookLogin, FailedConnectionCallback);
            }
            else
            {
                PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR);
            }
            return true;
		}
		return false;
	}

    /// <summary>
    /// A non-forced close through PopupManager runs the spawn callback with an empty string, after
    /// the base close has started.
    /// </summary>
    public override void DespawnPopup()
    {
        base.DespawnPopup();
        if (callback != null)
        {
            callback(string.Empty);
        }
    }

    private void onShareDialogCallback(bool success, string message)
    {
        if (success)
        {
			Debug.Log("ShareEventPopup.SuccessShareDialog() " + message);
        }
        else
        {
			Debug.Log("ShareEventPopup.FailShareDialog() Error: " + message);
		}
		
		// The popup closes whether sharing succeeded or not; the outcome is only logged.
		PopupManager.inst.DespawnPopup(this, false);
    }
	
	public void SuccessShareDialogForWeb(FBResult result) {
		PopupManager.inst.DespawnPopup(this, false);
	}
	
	public void ConfirmFacebookLogin(string message)
	{
		// When not logged in, server data loads first and SuccessedConnectionCallback runs on
		// success. Otherwise it runs at once with an empty message.
		if(!ServerUserManager.inst.IsLoggedIn)
		{
		   ServerUserManager.inst.LoadAllInitialServerUserData(SuccessedConnectionCallback, FailedConnectionCallback);
		}
		else
		{
			SuccessedConnectionCallback(String.Empty);
		}
	}

	public void SuccessedConnectionCallback(string message)
	{
		// message holds the Init param, so a param of "3" reads the "Chapter3" tag. An empty
		// result falls back to "Island".
		string chapter = XmlTaglocalization.GetLocalizationTextFromTag("Chapter" + this.message).ToUpper();
        if (string.IsNullOrEmpty(chapter))
        {
            chapter = "Island";
        }
		
		string name = Localization.res.ShareEventName;
		// Without a Facebook user, the "[Name]" placeholder stays in the text.
		if(ServerUserManager.inst.fbUser != null) {
			name = name.Replace("[Name]", ServerUserManager.inst.fbUser.FirstName);
		}
		name = name.Replace("[Chapter]", chapter);
		
		string caption = Localization.res.ShareEventCaption;
		caption = caption.Replace("[Chapter]", chapter);
		
		// The description is used as it is, with no placeholders replaced. The cast on
		// SocialHelper throws InvalidCastException if it is not a FacebookHelper.
		string description = Localization.res.ShareEventDescription; 
        ((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookShareDialog( name, caption, description, onShareDialogCallback);
	}
	
	public void FailedConnectionCallback(string message)
	{
		// Uses the normal spawn path, so no new error popup appears while one of that type is
		// still open.
		PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, message);
	}
    
    private void CheckSceneStateMessage()
    {
        // Reads the LoginFailScene destination, the state entered in Start, and clears it after
        // each non-empty batch.
        List<MessageData> msgs = SceneStateManager.GetMessageDataListFromDestination((int)PageDestination.LoginFailScene);
        if ((msgs != null) && (msgs.Count > 0))
        {
            Utils.LogWarning("ShareEventPopup.CheckSceneStateMessage() MSG.Count: " + msgs.Count);
            foreach (MessageData msg in msgs)
            {
                if (msg.EventType == (int)SceneEvent.CLOSE)
                {
                    Utils.LogWarning("ShareEventPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    PopupManager.inst.DespawnPopup(this, false);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)PageDestination.LoginFailScene);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
