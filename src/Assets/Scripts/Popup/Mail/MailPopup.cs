/*
 * Loads the player's server messages into a scrollable list of rows with checkboxes, and acts on
 * the checked rows when Accept is pressed. Start finds the child nodes and calls Reload, which
 * clears the list, shows the spinner and requests messages. The success callback starts
 * SetupMessages, which drops outdated passport gifts, builds one row per distinct message plus an
 * invite row, and sets the scroll limit. ProcessInput handles the buttons, drag scrolling and
 * checkbox toggles, while Update applies momentum and springs the list back between y 200 and
 * bounder. Accepting grants gifts, queues acknowledgements and reply requests, and the server push
 * calls Reload again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MailPopup : BasePopup
{
	// all buttons
	Button buttonClose;
	Button buttonOk;
	Button buttonReload;
	/// <summary>
	/// Holds whichever invite button was assigned last: the one in the invite row or the one in the
	/// large empty-state node. It stays null until a load finishes.
	/// </summary>
	Button buttonInvite = null;
	
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	/// <summary>
	/// One entry per built message row, pairing its checkbox sprite with its message. A row counts
	/// as checked when its sprite's current clip is named "enable"; no separate flag is kept.
	/// </summary>
	List<MsgNode> checkBoxList = new List<MsgNode>();
	Transform messageGroup;
	Transform touchArea;
	
	Vector3 startTouchPosition;
	Vector3 startMsgPosition;
	
	/// <summary>
	/// Scroll velocity left over after a drag is released; Update applies it and decays it each
	/// frame.
	/// </summary>
	float slidingForce;
	/// <summary>
	/// Drag delta of the last hold frame, which becomes the release velocity.
	/// </summary>
	float diffY;
	/// <summary>
	/// Upper limit for messageGroup's y; the lower limit is the fixed 200 used in Update and
	/// ProcessInput.
	/// </summary>
	float bounder;
	float temp;
	
	/// <summary>
	/// Rows placed so far, the invite row included; it also serves as the row index for vertical
	/// placement.
	/// </summary>
	int msgNo;
	int dragStopCount;
	
	tk2dAnimatedSprite checklAll;
	tk2dAnimatedSprite loader;

	public Transform MessageNodePrefab;
	public Transform InviteNodePrefab;
	public Transform ReloadPrefab;
	Transform largeInviteNode;
	
	/// <summary>
	/// Only the first load that finds rows checks every box automatically.
	/// </summary>
	bool isFirstLoad = true;
	/// <summary>
	/// Set while a load request is in flight, so Reload ignores calls until a callback clears it.
	/// </summary>
	bool isGetMessages = false;
	/// <summary>
	/// True while a drag started inside the touch area; Update's spring-back waits until it is
	/// false.
	/// </summary>
	bool touch;
	
	void Start()
	{
		node = transform.FindChild("TransformNode");
		
		buttonClose = node.FindChild("PanelTop").FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonOk = node.FindChild("PanelBot").FindChild("ButtonOk").gameObject.GetComponent<Button>();
		messageGroup = node.FindChild("PanelMid").FindChild("MSGGrp");
		touchArea = node.FindChild("PanelMid").FindChild("Bg");
		
		Localization.setLocalizeText(node.FindChild("PanelTop").transform, "Title", Localization.res.MessagesTitle.ToUpper());
		
		checklAll = node.FindChild("PanelBot").FindChild("CheckBox").gameObject.GetComponent<tk2dAnimatedSprite>();
		checklAll.Play("disable");
		checklAll.gameObject.SetActive(false);
		
		loader = node.FindChild("PanelMid").FindChild("CircleLoader").GetComponent<tk2dAnimatedSprite>();
		// Puts the spinner on the popup's layer so it renders with the rest of the popup.
		loader.gameObject.layer = gameObject.layer;
		
		largeInviteNode = node.FindChild("PanelMid").FindChild("ForeverAloneNode");
		largeInviteNode.gameObject.SetActive(false);
		tk2dTextMesh largeAddFriendText = largeInviteNode.FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		Localization.setLocalizeText(largeInviteNode.transform, "Text", Localization.res.NoMessageAddFriends.ToUpper());
		
		// Must come after buttonOk, messageGroup and loader are found, because Reload uses all
		// three.
		Reload();
		
		Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", string.Empty);
		buttonOk.SetText(Localization.res.Accept.ToUpper());

		// buttonInvite is not added here; it only exists after messages load, and ProcessInput
		// checks it separately.
		btnList.Add(buttonClose);
		btnList.Add(buttonOk);

		toShow = true;
		
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.MessageCenterScene);
	}
	
	/// <summary>
	/// Runs as a coroutine, and everything before the yield executes inside StartCoroutine.
	/// GetMailSuccessCallback can therefore read msgNo as soon as that call returns.
	/// </summary>
	IEnumerator SetupMessages()
	{
		if (ServerUserManager.inst.serverMessages != null && ServerUserManager.inst.serverMessages.messages.Count > 0)
		{
			int currentChapter = LevelDataManager.GetCurrentChapterNo( Main.inst.userInfo.GetLastUnlockedLevel(false) );
			
			// Passport gifts whose levelID modulo 10000 is below the current chapter are treated
			// as stale. For example, levelID 10003 gives 3, which is dropped when the current
			// chapter is 5.
			var invalidPassports = ServerUserManager.inst.serverMessages.messages.FindAll( m => m.type == ServerMessageType.SendPassport && m.levelID % 10000 < currentChapter );
			
			if(invalidPassports != null && invalidPassports.Count > 0)
			{
				// Stale gifts are acknowledged and removed from the local list before any rows are
				// built, so they never appear.
				ServerUserManager.inst.serverRequests.acknowledgements.AddRange( invalidPassports.Select(m => m.fbRequestID));
				invalidPassports.ForEach( msg => ServerUserManager.inst.serverMessages.messages.Remove(msg) );
				
				ServerUserManager.inst.DoPushActivity();
				// On success this push calls Reload, so pruning causes a fresh load once
				// isGetMessages has been cleared.
				ServerUserManager.inst.DoPushRequest(SuccessPushRequestToServer, null);
			}

			loader.transform.localScale = Vector3.zero;
			loader.Stop();

			List<ServerMessage> messages = ServerUserManager.inst.serverMessages.GetDistinctMessages();
			// The stored count includes SendMoreMove messages that the loop below skips.
			Main.inst.userInfo.messageCount = messages.Count;
			
			foreach (var message in messages)
			{
				// Gifts of moves for levels above the last unlocked one are hidden but stay on the
				// server.
				if(message.type == ServerMessageType.SendMoreMove && message.levelID > Main.inst.userInfo.GetLastUnlockedLevel(true))
					continue;

				Transform msgNode = Instantiate (MessageNodePrefab, Vector3.zero, Quaternion.identity) as Transform;
				msgNode.parent = messageGroup;
				// Rows are stacked 125 units apart going down: row 0 sits at y 0 and row 3 at y
				// -375.
				msgNode.localPosition = new Vector3(0, msgNo*-125, 0);
				msgNode.localScale = Vector3.one;

				FacebookFriend friend = ServerUserManager.inst.fbFriendList.GetFriendById( message.from );

				if(friend != null)
				{
					Localization.setLocalizeText(msgNode, "Name", friend.Name.ToUpper());
					friend.LoadPicture (msgNode.FindChild("FriendInd").FindChild("Sprite"));
				}
				else
				{
					// A sender missing from the friend list gets a generic label and no picture.
					Localization.setLocalizeText(msgNode, "Name", "FRIEND");
				}
				
				tk2dAnimatedSprite sprite = msgNode.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
				string msgString = string.Empty;

				// The two if-chains test different message types, so each message matches at most
				// one branch. An unmatched type keeps the prefab's text and sprite.
				if(message.type == ServerMessageType.AskMoreMove)
				{
					Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.AskMoreMove.ToUpper());
					sprite.Play("move");
				}	
				else if(message.type == ServerMessageType.AskTicket)
				{
					Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.AskTicket.ToUpper());
					sprite.Play("ticket_ask");
				}

				if(message.type == ServerMessageType.AskPassport)
				{
					Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.AskPassport.ToUpper());
					sprite.Play("passport_ask");
				}
				else if(message.type == ServerMessageType.SendMoreMove)
				{	
					LevelData levelData = LevelDataManager.LoadLevel(message.levelID);
					if(levelData.constraint == LevelConstraint.Move)
					{
						// For move gifts, the message's levelID goes into the {0} slot; levels
						// without a move limit use the time wording instead.
						Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.SendMoves.ToUpper().Replace("{0}", message.levelID.ToString()));
						sprite.Play("move_3");
					}
					else
					{
						Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.SendTime.ToUpper().Replace("{0}", message.levelID.ToString()));
						sprite.Play("time");
					}
				}
				else if(message.type == ServerMessageType.SendTicket)
				{
					Localization.setLocalizeText(msgNode.transform, "Text", Localization.res.SendTicket.ToUpper());
					sprite.Play("ticket_get");
				}

				if(message.type == ServerMessageType.SendPassport)
				{
					string retString = Localization.res.SendPassport.ToUpper();
					// The chapter name tag uses levelID + 1. If the tag has no text, a fixed
					// fallback name is shown.
					string chapterName = XmlTaglocalization.GetLocalizationTextFromTag( "Chapter" + (message.levelID+1));
					
					if( string.IsNullOrEmpty(chapterName) )
					{
						chapterName = "Island" ;
					}
					
					Localization.setLocalizeText(msgNode.transform, "Text", retString.Replace("{0}", chapterName.ToUpper()));
					sprite.Play("passport_get");
				}

				tk2dAnimatedSprite checkBox = msgNode.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
				// Rows start unchecked; the block after the yield checks them on the first load.
				checkBox.Play("disable");
				
				checkBoxList.Add( new MsgNode {CheckBox = checkBox, Msg = message} );
				
				++msgNo;
			}
			
			// The invite row goes after the last message row and counts in msgNo. Whenever this
			// branch runs, msgNo ends up as the number of message rows plus one.
			Transform inviteNode = Instantiate (InviteNodePrefab, Vector3.zero, Quaternion.identity) as Transform;
			inviteNode.parent = messageGroup;
			inviteNode.localPosition = new Vector3(0, msgNo * -125, 0);
			inviteNode.localScale = Vector3.one;
			++msgNo;
			
			buttonInvite = inviteNode.FindChild("ButtonInvite").GetComponent<Button>();
			buttonInvite.SetText(Localization.res.Invite.ToUpper());
			tk2dTextMesh addFriendText = inviteNode.FindChild("Text").GetComponent<tk2dTextMesh>();
			Localization.setLocalizeText(inviteNode, "Text", Localization.res.AddFriends.ToUpper());
		}
		else
		{
			Main.inst.userInfo.messageCount = 0;
		}
		
		UserInfoManager.Save();
		
		// The scroll limit grows with list length: 5 rows give 5*125-350 = 275, while 3 rows give
		// 25, which is raised to 220.
		bounder = msgNo*125 - 350;
		
		if(bounder < 200)
		{
			bounder = 220;
		}
		
		string detail = string.Empty;
		
		// Subtracting 1 leaves the invite row out of the count shown in the header.
		if(msgNo > 0)
		{
			detail = Localization.res.MessagesDetail.Replace("{0}", (msgNo - 1).ToString()).ToUpper();
		}
		else
		{
			detail = Localization.res.MessagesDetail.Replace("{0}", msgNo.ToString()).ToUpper();
		}
		
		Localization.setLocalizeText(node.FindChild("PanelTop").transform, "Text", detail);
		
		// After one frame, the new rows have their checkbox state copied from the check-all
		// sprite.
		yield return 0;
		
		if(isFirstLoad && msgNo > 0)
		{
			checklAll.Play("enable");
			checkBoxList.ForEach(check => check.CheckBox.Play(checklAll.CurrentClip.name));
			isFirstLoad = false;
		}
	}
	
	/// <summary>
	/// Clears the list and starts one server load. The result arrives in GetMailSuccessCallback or
	/// GetMailErrorCallback.
	/// </summary>
	void Reload()
	{
		if(isGetMessages)
		{
			return;
		}

		buttonOk.disabled = true;
		
		for (int i = 0; i < messageGroup.childCount; i++)
		{
			Transform temp = messageGroup.GetChild(i);
			// Destroy only takes effect at the end of the frame, so the children are still
			// attached at this point.
			Destroy(temp.gameObject);
		}
		
		// Detaching the children right away keeps them out of messageGroup while the new rows are
		// added.
		messageGroup.DetachChildren();
		
		// A non-zero scale shows the spinner; the callbacks set it to zero to hide it.
		loader.transform.localScale = new Vector3(-1, 1, 1);
		loader.Play("run");
		
		// Resetting these keeps old rows from being counted or acted on after the rebuild.
		msgNo = 0;
		checkBoxList.Clear();
		
		isGetMessages = true;
		
		ServerUserManager.inst.DoLoadMessages(GetMailSuccessCallback, GetMailErrorCallback);
	}
	
	public void GetMailSuccessCallback (string param)
	{
		isGetMessages = false;
		
		PopupManager.inst.DespawnCircleLoadingPopup();
		
		// If the popup is closing, the list is not built.
		if(toDestroy)
		{
			return;
		}
		
		StartCoroutine ( SetupMessages () );
		
		// msgNo has already been set by the synchronous part of SetupMessages. It is 0 only when
		// no messages came back, because otherwise the invite row is counted.
		buttonOk.disabled = msgNo == 0;
		
		loader.transform.localScale = Vector3.zero;
		loader.Stop();
		
		// With nothing loaded, the large invite node replaces the list and the check-all control
		// is hidden.
		if(msgNo == 0)
		{
			largeInviteNode.gameObject.SetActive(true);
			checklAll.gameObject.SetActive(false);
			Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", string.Empty);
			
			buttonInvite = largeInviteNode.FindChild("ButtonInvite").gameObject.GetComponent<Button>();
			buttonInvite.SetText(Localization.res.Invite.ToUpper());
		}
		else
		{
			largeInviteNode.gameObject.SetActive(false);
			checklAll.gameObject.SetActive(true);
			Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", Localization.res.MessagesCheckAll.ToUpper());
		}
	}
	
	public void GetMailErrorCallback (string error)
	{
		isGetMessages = false;
		
		if(toDestroy)
		{
			return;
		}

		// An error text containing "server" opens a server-down popup with no callback. Any other
		// error opens a popup that also closes the mail popup when dismissed.
		if(error.Contains("server"))
		{
			PopupManager.inst.SpawnPopup ( POPUP_TYPE.SERVERDOWN, string.Empty, null );
		}
		else
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, error, OnClosedErrorPopup);
		}
		
		loader.transform.localScale = Vector3.zero;
		loader.Stop();
		
		if(msgNo == 0)
		{
			largeInviteNode.gameObject.SetActive(true);
			checklAll.gameObject.SetActive(false);
			Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", string.Empty);
			
			buttonInvite = largeInviteNode.FindChild("ButtonInvite").gameObject.GetComponent<Button>();
			buttonInvite.SetText(Localization.res.Invite.ToUpper());
		}
		else
		{
			largeInviteNode.gameObject.SetActive(false);
			checklAll.gameObject.SetActive(true);
			Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", Localization.res.MessagesCheckAll.ToUpper());
		}
	}
	
	public override void Update ()
	{
		base.Update ();
		
		if(slidingForce != 0)
		{
			// A step that would carry the list past either limit is cut to a tenth, which gives
			// the overshoot a rubber-band feel.
			if((slidingForce < 0 && messageGroup.localPosition.y + slidingForce < 200) || (slidingForce > 0 && messageGroup.localPosition.y + slidingForce > bounder))
			{
				slidingForce *= 0.1f;
			}
			
			messageGroup.Translate(0, slidingForce, 0);
			// The velocity decays by a factor that depends on frame time: at 60 fps it is about
			// 0.85 - 0.017 = 0.833 per frame.
			slidingForce *= 0.85f - Time.deltaTime;
			
			if(Mathf.Abs(slidingForce) < 0.1f)
			{
				slidingForce = 0;
			}
		}
		else if(!touch)
		{
			// When the list is idle and out of range, it moves back 10 units per frame until it is
			// within range.
			if(messageGroup.localPosition.y < 200)
			{
				messageGroup.Translate(0, 10, 0);
			}
			else if(messageGroup.localPosition.y > bounder)
			{
				messageGroup.Translate(0, -10, 0);
			}
		}

		CheckSceneStateMessage ();
	}
	
	/// <summary>
	/// Inputs are checked in order: Close, OK, Invite, dragging, then checkboxes. Returning true
	/// means the input was consumed.
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if(toDestroy)
		{
			return false;
		}

		if(buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			// The park scene receives three messages, Back, Open and OnPopupClosed, before the
			// popup is removed.
			SceneManager.inst.PushMessageData (new MessageData(){ From = SceneType.MessageCenterScene, To = SceneType.ParkScene, EventType = SceneEventType.Back});
			SceneManager.inst.PushMessageData (new MessageData(){ From = SceneType.MessageCenterScene, To = SceneType.ParkScene, EventType = SceneEventType.Open});
			SceneManager.inst.PushMessageData (new MessageData(){ From = SceneType.MessageCenterScene, To = SceneType.ParkScene, EventType = SceneEventType.OnPopupClosed});
			
			PopupManager.inst.DespawnPopup(this, false, false);
			SceneStateManager.SwitchToPreviousScene();
			return true;
		}
		if(buttonOk != null && buttonOk.ProcessInput(pressed, hold, released, ray))
		{
			// OK is disabled at once so a second tap cannot submit again. FailOpenSession
			// re-enables it, and on success Reload and its callback set it again.
			buttonOk.disabled = true;
			
			if(Application.isEditor)
			{
				// In the editor the selection is applied directly, and SuccessOpenSessionForMail
				// skips saving and every server call there.
				SuccessOpenSessionForMail(string.Empty);
				if(checklAll != null)
				{
					checklAll.Play ("disable");
				}
			}
			else
			{
				// Without a social session, one is opened first and processing continues in its
				// success callback.
				if (!ServerUserManager.inst.SocialHelper.IsLoggedIn) 
				{
					ServerUserManager.inst.OpenSession (SuccessOpenSessionForMail, FailOpenSession);
				} 
				else if(NetworkChecker.inst.IsInternetReachable())
				{
					SuccessOpenSessionForMail (string.Empty);
				}
				else
				{
					FailOpenSession(string.Empty);
				}

				// Only the check-all sprite is unchecked here; row checkboxes keep their state
				// until the list is rebuilt.
				if(checklAll != null)
				{
					checklAll.Play ("disable");
				}
			}

			return true; 
		}
		if(buttonInvite != null && buttonInvite.ProcessInput(pressed, hold, released, ray))
		{
			// Invite runs in three steps: connection check, then session if needed, then the
			// friend-invite dialog.
			NetworkChecker.inst.CheckConnection(OnCheckConnectionSuccess, FailOpenSessionCallback);
			return true;	
		}

		if(released)
		{
			// A release anywhere ends the drag, even outside the touch area.
			touch = false;
		}
		
		if(touchArea.collider.bounds.IntersectRay(ray))
		{
			if(pressed)
			{
				touch = true;
				startTouchPosition = ray.origin;
				startMsgPosition = messageGroup.localPosition;
				diffY = 0;
				slidingForce = 0;
			}
			else if(hold)
			{
				// The delta is measured from the previous hold frame, because startTouchPosition
				// moves each time, so each frame applies only its own step.
				temp = (ray.origin.y - startTouchPosition.y);
				
				// The same rule as Update: dragging past a limit moves the list at a tenth of the
				// speed.
				if((temp < 0 && messageGroup.localPosition.y + temp < 200) || (temp > 0 && messageGroup.localPosition.y + temp > bounder))
				{
					temp *= 0.1f;
				}
				
				messageGroup.Translate(0, temp, 0);
				diffY = temp;
				startTouchPosition = ray.origin;
			}
			else if(released)
			{
				dragStopCount = 0;
				// The release velocity is the last frame's delta, adjusted for frame time. A delta
				// of 6 at 60 fps gives 6 * (1/60) * 60 = 6.
				slidingForce = diffY * Time.deltaTime * 60;
			}
			
			// A frame with no press, hold or release inside the area ends the drag.
			if(!pressed && !hold && !released && touch)
			{
				touch = false;
			}
		}
		
		// Checkboxes react only on release, and only when rows exist.
		if(released && msgNo > 0)
		{
			if(checklAll.collider.bounds.IntersectRay(ray))
			{
				// Check-all toggles every row to its own new state, and OK is enabled only when
				// everything is checked.
				if(checklAll.CurrentClip.name == "enable")
				{
					checklAll.Play ("disable");
					buttonOk.disabled = true;
				}
				else
				{
					checklAll.Play("enable");
					buttonOk.disabled = false;
				}
				
				checkBoxList.ForEach(check => check.CheckBox.Play(checklAll.CurrentClip.name));
				return true;
			}
			
			foreach (MsgNode check in checkBoxList)
			{
				if(check.CheckBox.collider.bounds.IntersectRay(ray))
				{
					if(check.CheckBox.CurrentClip.name == "enable")
					{
						check.CheckBox.Play ("disable");
						checklAll.Play ("disable");
					}
					else
					{
						check.CheckBox.Play("enable");
					}
					
					// c counts unchecked rows. With 3 rows and 1 unchecked, c is 1, so OK is
					// enabled and check-all stays off. At c 0, check-all turns on.
					var c = checkBoxList.Count(m => m.CheckBox.CurrentClip.name == "disable");
					
					if(c == checkBoxList.Count)
					{
						buttonOk.disabled = true;
					}
					else
					{
						buttonOk.disabled = false;
					}

					if(c == 0)
					{
						checklAll.Play("enable");
					}

					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Applies every checked row. Each row stands for a distinct message, so every raw message with
	/// the same sender, type and levelID is looked up and acknowledged.
	/// </summary>
	public void SuccessOpenSessionForMail(string param)
	{
		List<ServerMessage> messageToDestroyList = new List<ServerMessage>();
		List<ServerMessage> checkList = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable")
			.Select(m => m.Msg).ToList();
		
		checkList.ForEach ( msg =>
		{
			// These duplicates are later handed to DeleteFacebookRequest.
			messageToDestroyList.AddRange( ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID));
		});
		
		// Ticket
		var ticketList = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable" && m.Msg.type == ServerMessageType.SendTicket).Select(m=>m.Msg).ToList();
		
		if(ticketList != null && ticketList.Count > 0)
		{
			foreach (var msg in ticketList) {
				var fbids = ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID)
					.Select(m => m.fbRequestID);
				ServerUserManager.inst.serverRequests.acknowledgements.AddRange(fbids);
				// One ticket is granted per checked row, not per duplicate message.
				Main.inst.userInfo.AddTicket(true);
			}
		}
		
		// Passport
		var passportList = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable" && m.Msg.type == ServerMessageType.SendPassport).Select(m=>m.Msg).ToList();

		if(passportList != null && passportList.Count > 0)
		{
			foreach (var msg in passportList) {
				try
				{		
					var fbids = ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID)
						.Select(m => m.fbRequestID);
					ServerUserManager.inst.serverRequests.acknowledgements.AddRange(fbids);
					
					// Only levelIDs above 10000 change scores. Each new sender raises the level's
					// hiscore by one, up to 3, and is recorded so the same friend is not counted
					// twice. For example, hiscore 1 plus a new friend gives 2.
					if(msg.levelID > 10000)
					{
						int hiScore = Main.inst.userInfo.GetLevelHiscore(msg.levelID);

						if(ServerUserManager.inst.serverFriendScoreList.friendScoreList == null)
						{
							// A missing friend-score list, or a missing entry for this level, is
							// created so the sender can be recorded.
							ServerUserManager.inst.serverFriendScoreList.friendScoreList = new List<ServerFriendScore>();
						}

						ServerFriendScore friendScore = ServerUserManager.inst.serverFriendScoreList.friendScoreList.Find( m => m.levelID == msg.levelID );
						if(friendScore == null)
						{
							friendScore = new ServerFriendScore();
							friendScore.levelID = msg.levelID;
							friendScore.friendScores = new List<ServerFriendScoreDetail>();

							ServerUserManager.inst.serverFriendScoreList.friendScoreList.Add(friendScore);
						}

						if(hiScore < 3 && friendScore.friendScores.Exists(m => m.facebookID == msg.from.ToString()) == false)
						{
							hiScore++;
							friendScore.friendScores.Add( new ServerFriendScoreDetail() { facebookID = msg.from.ToString() });					
							ServerUserManager.inst.AddServerActivity(ActivityType.addFriendMapPiece, new string[]{ msg.levelID.ToString(), msg.from });
						}
						
						Main.inst.userInfo.SetLevelHiscore(msg.levelID, hiScore);
					}
				} 
				catch
				{
				}
			}
		}
		
		// Unlock
		var unlockList = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable" && m.Msg.type == ServerMessageType.SendMoreMove).Select(m=>m.Msg).ToList();
		
		// Each checked move gift adds one gift for its level.
		if(unlockList != null && unlockList.Count > 0)
		{
			foreach (var msg in unlockList) {
				var fbids = ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID)
					.Select(m => m.fbRequestID);
				ServerUserManager.inst.serverRequests.acknowledgements.AddRange(fbids);
			
				GiftManager.inst.AddGift(msg.levelID, GiftTypeDef.MoreConstraintOne);
			}
		}
		
		// Requests
		List<FacebookRequest> facebookRequestList = new List<FacebookRequest>();
		
		// All checked ticket requests become one reply, sent as SendTicket to every distinct
		// sender in a comma-separated list. The reply carries the request IDs of all duplicates.
		var askTicket = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable" && m.Msg.type == ServerMessageType.AskTicket).Select(m=>m.Msg).ToList();
		
		if(askTicket != null && askTicket.Count > 0)
		{
			string friends = string.Empty;
			List<string> fbRequestIDList = new List<string>();
			
			foreach (var msg in askTicket)
			{
				if(friends.Contains(msg.from) == false)
				{
					if(friends != string.Empty)
						friends += ",";

					friends += msg.from;
				}
				
				fbRequestIDList.AddRange ( ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID).Select(m => m.fbRequestID));
			}
			
			if(friends != string.Empty)
			{
				FacebookRequest request = new FacebookRequest{ relatedRequestId = fbRequestIDList.ToArray(), messageType = ServerMessageType.SendTicket, friends = friends};
				Debug.Log("Adding Facebook Request : " + request.messageType + " : friends |" + request.friends + "|");
				facebookRequestList.Add(request);
			}
		}

		var askPassport = checkBoxList.FindAll(m => m.CheckBox.CurrentClip.name == "enable" && m.Msg.type == ServerMessageType.AskPassport).Select(m=>m.Msg).ToList();
		
		if(askPassport != null && askPassport.Count > 0)
		{
			// Passport requests are grouped by level, and one reply is built per level because
			// each reply carries a single levelId.
			var groupBy = askPassport.GroupBy( m => m.levelID);
			
			int levelID = 0;
			
			foreach(var g in groupBy)
			{
				string friends = string.Empty;
				List<string> fbRequestIDList = new List<string>();

				foreach (var msg in g)
				{
					if(friends.Contains(msg.from) == false)
					{
						if(friends != string.Empty)
							friends += ",";

						friends += msg.from;
						levelID = msg.levelID;
					}

					fbRequestIDList.AddRange ( ServerUserManager.inst.serverMessages.messages.FindAll(m => m.from == msg.from && m.type == msg.type && m.levelID == msg.levelID).Select(m => m.fbRequestID));
				}
				
				if(friends != string.Empty)
				{
					FacebookRequest request = new FacebookRequest{ relatedRequestId = fbRequestIDList.ToArray(), messageType = ServerMessageType.SendPassport, levelId = levelID, friends = friends};
					Debug.Log("Adding Facebook Request : " + request.messageType + " : friends |" + request.friends + "|");
					facebookRequestList.Add(request);
				}
			}
		}
		
		foreach(ServerMessage msg in messageToDestroyList)
		{
			Debug.Log(msg.fbRequestID);
		}
		
		// Outside the editor, progress is saved before server calls. The push and the batch of
		// replies both call back into Reload, and isGetMessages stops a second load from
		// overlapping the first.
		if(Application.isEditor == false)
		{
			UserInfoManager.Save ();
			
			ServerUserManager.inst.DeleteFacebookRequest( messageToDestroyList );
			ServerUserManager.inst.DoPushActivity();
			ServerUserManager.inst.DoPushRequest(SuccessPushRequestToServer, null);
			
			if(facebookRequestList.Count > 0)
			{
				ServerUserManager.inst.MakeMultipleFacebookRequests(facebookRequestList, SuccessPushRequestToServer);
			}
		}
	}
	
	/// <summary>
	/// The error popup closes the mail popup when dismissed; OK is re-enabled in case the popup
	/// stays open.
	/// </summary>
	public void FailOpenSession (string message)
	{
		PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, string.Empty, OnClosedErrorPopup, false);
		buttonOk.disabled = false;
	}
	
	public void SuccessPushRequestToServer (string param)
	{
		Reload();
	}
	
	public void OnSessionOpenedForFBInvintation(string param)
	{
		ServerUserManager.inst.MakeFacebookInviteFriend();
	}
	
	/// <summary>
	/// Opens a social session only when needed, then shows the invite dialog.
	/// </summary>
	public void OnCheckConnectionSuccess(string param)
	{
		if (!ServerUserManager.inst.SocialHelper.IsLoggedIn) 
		{
			Debug.Log("#### CAll OpenSession ####");
			
			ServerUserManager.inst.OpenSession (OnSessionOpenedForFBInvintation, FailOpenSessionCallback);
		} 
		else 
		{
			Debug.Log("#### Session Valid ####");
			OnSessionOpenedForFBInvintation (string.Empty);
		}
	}
	
	public void FailOpenSessionCallback(string message)
	{
		PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, message, OnClosedErrorPopup, false);
	}
	
	public void OnClosedErrorPopup(string param)
	{
		PopupManager.inst.DespawnPopup(this, false, false);
		SceneStateManager.SwitchToPreviousScene();
	}
	
	/// <summary>
	/// Called from Update every frame. A Close message sends OnPopupClosed to the park scene and
	/// removes this popup, then the queue is cleared so each message is handled once.
	/// </summary>
	void CheckSceneStateMessage()
	{
		var list = SceneStateManager.GetMessageDataListFromDestination ((int)SceneStateManager.SceneStateType.MessageCenterScene);
		
		if (list != null && list.Count > 0)
		{
			Utils.LogWarning("MailPopup.CheckSceneStateMessage() MSG.Count: " + list.Count);
			
			foreach (var msg in list)
			{
				if(msg.EventType == SceneEventType.Close)
				{
					Utils.LogWarning( "MailPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					
					SceneManager.inst.PushMessageData (new MessageData(){ From = SceneType.MessageCenterScene, To = SceneType.ParkScene, EventType = SceneEventType.OnPopupClosed});
					PopupManager.inst.DespawnPopup (this, false, false);
					SceneStateManager.SwitchToPreviousScene ();
				}
			}
			SceneStateManager.ClearMessageDataFromDestination ((int)SceneStateManager.SceneStateType.MessageCenterScene);
		}
		
	}
}
