/*
 * A debug popup that calls SocialManager's Facebook features and prints the results into an
 * on-screen console text mesh. Awake subscribes handlers to SocialManager success and failure
 * events, and every failure goes to one error printer. Start finds the buttons and console under
 * TransformNode, clears the console and only then starts Facebook initialization. Each handler
 * appends a block of lines, usually between START and END markers, and commits the mesh. Input is
 * never consumed here, and despawning plays the slide-out clip and flags the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestFacebookPopup : BasePopup 
{
    #region Variables
	Button buttonClose;
	Button initBtn;
	Button loginBtn;
	Button profileBtn;
	Button friendBtn;
	Button friendAppBtn;
	Button postBtn;
	Button sendRequestBtn;
	Button logoutBtn;
	
	tk2dTextMesh titleText;
	tk2dTextMesh logText;
	
	private FacebookFriend fbFriend;
	
	private bool added = false;
    #endregion
    #region Methods
    void Awake()
	{
		// Every failure event below shares ShowErrorMessage, so all errors appear the same way in
		// the console.
		SocialManager.SessionOpenSuccess  += ShowSessionOpenedMessage;
		SocialManager.SessionOpenFailed   += ShowErrorMessage;
		SocialManager.GraphMeRequestSuccess += ShowMyProfile;
		SocialManager.GraphMeRequestFailed += ShowErrorMessage;
		SocialManager.GraphFriendsRequestSuccess += ShowFriendList;
		SocialManager.GraphFriendsRequestFailed += ShowErrorMessage;
		SocialManager.PostCompletedLevelSuccess += ShowCompletedLevel;
		SocialManager.PostCompletedLevelFailed += ShowErrorMessage;
		
		SocialManager.PostGaveTicketSuccess += ShowGaveTicket;
		SocialManager.PostGaveTicketFailed += ShowErrorMessage;
		
		SocialManager.PostGavePassportSuccess += ShowGavePassport;
		SocialManager.PostGavePassportFailed += ShowErrorMessage;
		SocialManager.DialogRequestSuccess  += ShowRequestUrl;
		SocialManager.DialogRequestFailed   += ShowErrorMessage;
	}
	
	// Use this for initialization
	void Start ()
	{
		// FindChild returns null for a missing name, so each lookup below throws if the prefab
		// lacks that child.
		node = transform.FindChild("TransformNode");
		
		buttonClose			= node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		initBtn				= node.FindChild("Button1").gameObject.GetComponent<Button>();
		loginBtn			= node.FindChild("Button2").gameObject.GetComponent<Button>();
		profileBtn			= node.FindChild("Button3").gameObject.GetComponent<Button>();
		friendBtn			= node.FindChild("Button4").gameObject.GetComponent<Button>();
		friendAppBtn		= node.FindChild("Button5").gameObject.GetComponent<Button>();
		postBtn				= node.FindChild("Button6").gameObject.GetComponent<Button>();
		sendRequestBtn		= node.FindChild("Button8").gameObject.GetComponent<Button>();
		logoutBtn			= node.FindChild("Button9").gameObject.GetComponent<Button>();
		
		logText				= node.FindChild("Console").gameObject.GetComponent<tk2dTextMesh>();
		
		// The console starts empty, and tk2dTextMesh shows text changes only after Commit, which
		// is why every append below is followed by one.
		logText.text = string.Empty;
		logText.Commit(); 
		
 		// All Button components under the node, including those stored in the fields above, go
 		// into the base popup's btnList.
 		btnList.AddRange(node.GetComponentsInChildren<Button>());
		
		toShow = true;
		
		// Init the Facebook session automatically
		SocialManager.InitializeFacebook();
	}

    public override void Update()
    {
        base.Update();
    }

	/// <summary>
	/// Returns false for every input, so clicks on this popup are never reported as consumed.
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
        return false;
	}
	
	/// <summary>
	/// Plays the slide-out clip and sets toDestroy; the popup object is not removed in this method.
	/// </summary>
	public override void DespawnPopup()
	{
		node.animation.Play("Slide-TopOUT");
		toDestroy = true;
	}

    #region Facebook Callbacks

    /// <summary>
    /// The error is appended on a new line and earlier output is kept, so the console grows with
    /// every call.
    /// </summary>
    void ShowErrorMessage(string error)
    {
        logText.text += "\n" + error;
        logText.Commit();
    }

    void ShowSessionOpenedMessage()
    {
        Debug.Log("TEST: ShowSessionOpenedMessage()");

        logText.text += "\nSession's opened!!!";
        logText.text += "\n++++++++++END++++++++++";

        logText.Commit();
    }

    void ShowMyProfile(FacebookUser fbUser)
    {
        Debug.Log("TEST: ShowMyProfile( FacebookUser fbUser )");

        logText.text += "\nShowMyProfile";
        logText.text += "\n++++++++START++++++++++";

        // The profile block is written only when Id is non-null; otherwise only the heading and
        // START marker appear, with no END marker.
        if (fbUser.Id != null)
        {
            logText.text += "\nID: " + fbUser.Id;
            Debug.Log("\nID: " + fbUser.Id);
            logText.text += "\nName: " + fbUser.Name;
            Debug.Log("\nName: " + fbUser.Name);
            logText.text += "\nFirst Name: " + fbUser.FirstName;
            Debug.Log("\nFirst Name: " + fbUser.FirstName);
            logText.text += "\nLast Name: " + fbUser.LastName;
            Debug.Log("\nLast Name: " + fbUser.LastName);
            logText.text += "\nUser Name: " + fbUser.Username;
            Debug.Log("\nUser Name: " + fbUser.Username);
            logText.text += "\nGender: " + fbUser.Gender;
            Debug.Log("\nGender: " + fbUser.Gender);
            logText.text += "\nEmail: " + fbUser.Email;
            Debug.Log("\nEmail: " + fbUser.Email);
            logText.text += "\nTime Zone: " + fbUser.Timezone;
            Debug.Log("\nTime Zone: " + fbUser.Timezone);
            logText.text += "\nLocale: " + fbUser.Locale;
            Debug.Log("\nLocale: " + fbUser.Locale);

            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    void ShowFriendList(FacebookFriendList fbFriendList)
    {
        Debug.Log("TEST: ShowFriendList( FacebookFriendList fbFriendList )");

        logText.text += "\nShowFriendList";
        logText.text += "\n++++++++START++++++++++";

        // Each friend adds three lines; an empty list yields just the START and END markers.
        foreach (FacebookFriend tempFriend in fbFriendList.GetFacebookFriendsList())
        {
            logText.text += "\nID: " + tempFriend.Id;
            Debug.Log("\nID: " + tempFriend.Id);
            logText.text += "\nName: " + tempFriend.Name;
            Debug.Log("\nName: " + tempFriend.Name);
            logText.text += "\nInstalled: " + tempFriend.Installed;
            Debug.Log("\nInstalled: " + tempFriend.Installed);
        }

        logText.text += "\n+++++++++END+++++++++++";
        logText.Commit();
    }

    void ShowCompletedLevel(FacebookActivity fbActivity)
    {
        Debug.Log("TEST: ShowCompletedLevel( FacebookActivity fbActivity )");

        logText.text += "\nShowCompletedLevel";
        logText.text += "\n++++++++START++++++++++";

        // As with the profile, a null Id leaves the START marker without a matching END.
        if (fbActivity.Id != null)
        {
            logText.text += "\nID: " + fbActivity.Id;
            Debug.Log("\nID: " + fbActivity.Id);
            logText.text += "\nXXX completed a level in Fruit Crush";
            Debug.Log("\nXXX completed a level in Fruit Crush");
            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    void ShowGaveTicket(FacebookActivity fbActivity)
    {
        Debug.Log("TEST: ShowGaveTicket( FacebookActivity fbActivity )");

        logText.text += "\nShowGaveTicket";
        logText.text += "\n++++++++START++++++++++";

        // A null Id leaves only the heading and START marker.
        if (fbActivity.Id != null)
        {
            logText.text += "\nID: " + fbActivity.Id;
            Debug.Log("\nID: " + fbActivity.Id);
            logText.text += "\nXXX gave a ticket in Fruit Crush";
            Debug.Log("\nXXX gave a ticket in Fruit Crush");
            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    void ShowGavePassport(FacebookActivity fbActivity)
    {
        Debug.Log("TEST: ShowGavePassport( FacebookActivity fbActivity )");

        logText.text += "\nShowGavePassport";
        logText.text += "\n++++++++START++++++++++";

        // A null Id leaves only the heading and START marker.
        if (fbActivity.Id != null)
        {
            logText.text += "\nID: " + fbActivity.Id;
            Debug.Log("\nID: " + fbActivity.Id);
            logText.text += "\nXXX gave a passport in Fruit Crush";
            Debug.Log("\nXXX gave a passport in Fruit Crush");
            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    void ShowRequestUrl(string url)
    {
        Debug.Log("TEST: ShowRequestUrl( string url )");

        // A null or empty URL writes nothing and skips the Commit. The other handlers always
        // commit.
        if (!string.IsNullOrEmpty(url))
        {
            logText.text += "\n++++++++START++++++++++";
            logText.text += "\nShowRequestUrl(" + url + ")";
            logText.text += "\n+++++++++END+++++++++++";
            logText.Commit();
        }
    }

    #endregion
    #endregion
}
