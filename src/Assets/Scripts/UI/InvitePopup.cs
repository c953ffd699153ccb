/*
 * Builds and runs a scrollable list of up to 50 friend rows that the player can tick and then send
 * as requests. SetupFriends fills the list in three passes: idle friends get move-help rows, other
 * friends get ticket rows, and friends without the game get invite rows. Each row's state lives in
 * the clip name of its checkbox sprite, either "enable" or "disable". ProcessInput, UpdateOKBtn
 * and SuccessOpenSessionForMail all read that clip name through checkBoxList. Update applies drag
 * momentum to the list and keeps it within the range 200 to bounder. The OK button either opens a
 * session or reports failure, and then SuccessOpenSessionForMail turns the ticked rows into
 * grouped requests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class InvitePopup : BasePopup
{
	private Button buttonClose;
	private Button buttonOk;
	private Button buttonReload;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	private Transform messageGroup;
	private Transform touchArea;
	private Vector3 startTouchPosition;
	private Vector3 startMsgPosition;
	/// <summary>
	/// Scroll velocity in local units per frame, set when a drag is released and decayed in Update;
	/// zero means the list is at rest.
	/// </summary>
	private float slidingForce = 0f;
	/// <summary>
	/// The vertical movement from the last hold frame, which becomes the momentum when the touch is
	/// released.
	/// </summary>
	private float diffY;
	/// <summary>
	/// The upper scroll limit for messageGroup's local y, while 200 is the lower limit; computed
	/// once the rows are built.
	/// </summary>
	private float bounder;
	private float temp;
	/// <summary>
	/// The number of rows created so far, which also gives the slot index that places the next row.
	/// </summary>
	private int msgNo;
	private int dragStopCount = 0;	
	private tk2dAnimatedSprite checklAll;
	private tk2dAnimatedSprite loader;
	public Transform MessageNodePrefab;
	public Transform ReloadPrefab;
	/// <summary>
	/// One entry per row, pairing the row's checkbox sprite with the request it would send; the
	/// order matches the row order.
	/// </summary>
	private List<MsgNode> checkBoxList = new List<MsgNode>();
	/// <summary>
	/// True from a press inside the list area until a release, and used to stop Update's
	/// spring-back during a drag.
	/// </summary>
	private bool touch = false;
	/// <summary>
	/// Makes SetupFriends pre-tick every row only the first time rows are built.
	/// </summary>
	private bool isFirstLoad = true;

	// Use this for initialization
	void Start()
	{
		node = transform.FindChild("TransformNode");
		buttonClose = node.FindChild("PanelTop").FindChild("ButtonClose").gameObject.GetComponent<Button> ();
		buttonOk = node.FindChild("PanelBot").FindChild("ButtonOk").gameObject.GetComponent<Button> ();
		
		messageGroup = node.FindChild("PanelMid").FindChild("MSGGrp");
		touchArea = node.FindChild("PanelMid").FindChild("Bg");
		
		checklAll = node.FindChild("PanelBot").FindChild("CheckBox").gameObject.GetComponent<tk2dAnimatedSprite>();
		checklAll.Play("disable");
		
		loader = node.FindChild("PanelMid").FindChild("CircleLoader").GetComponent<tk2dAnimatedSprite>();
		loader.gameObject.layer = gameObject.layer;
		
		Localization.setLocalizeText(node.FindChild("PanelTop").transform, "Title", Localization.res.SupportFriendsTitle.ToUpper());
		Localization.setLocalizeText(node.FindChild("PanelBot").transform, "Text", Localization.res.MessagesCheckAll.ToUpper());
		
		buttonOk.SetText(Localization.res.Accept.ToUpper());
		
		btnList.Add (buttonClose);
		btnList.Add (buttonOk);
		
		toShow = true;
		StartCoroutine(SetupFriends());

		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.MessageCenterScene);
	}
	
	IEnumerator SetupFriends()
	{
		// Gets a map from friend id to level number. In debug builds the idle-day threshold of 0
		// replaces the configured one.
		Dictionary<string, int> friendStruct = ServerUserManager.inst.GetFreindsFbidByIdleDays(GameConfig.inst.StruckDay);
		if(Debug.isDebugBuild)
		{
			friendStruct = ServerUserManager.inst.GetFreindsFbidByIdleDays(0);
		}
		Dictionary<string, int> friendStructWithoutBorder = new Dictionary<string, int>();
		// Keeps entries whose level value is below 1000 and differs from the coming-soon level.
		var query = from m in friendStruct
					where m.Value < 1000
					select m;
		foreach (KeyValuePair<string, int> friend in query)
		{
			if(friend.Value != LevelDataManager.GetCommingSoonLevel())
			{
				friendStructWithoutBorder.Add (friend.Key,friend.Value);
			}
		}
		
		System.Random rand = new System.Random();
		
		msgNo = 0;
		// Removes random ids until at most 50 are left. The key list is rebuilt on each pass
		// because the dictionary shrinks.
		while(friendStructWithoutBorder.Count > 50)
		{
			List<string> keys = friendStructWithoutBorder.Keys.ToList();
			friendStructWithoutBorder.Remove(keys[rand.Next(friendStructWithoutBorder.Count)]);
		}
		
		foreach (KeyValuePair<string, int> friendLastPlay in friendStructWithoutBorder)
		{
			Transform msgNode = Instantiate (MessageNodePrefab, Vector3.zero, Quaternion.identity) as Transform;
			msgNode.parent = messageGroup;
			// Rows are stacked downward 125 units apart, so row 0 sits at y 0 and row 3 at y -375.
			msgNode.localPosition = new Vector3(0f,125f*msgNo*-1f,0f);
			msgNode.localScale = Vector3.one;
			
			FacebookFriend friend = ServerUserManager.inst.fbFriendList.GetFriendById(friendLastPlay.Key);
			
			if(friend != null)
			{
				Localization.setLocalizeText(msgNode, "Name", friend.Name.ToUpper());
				friend.LoadPicture(msgNode.FindChild("FriendInd").FindChild("Sprite"));
			}
			else
			{
				Localization.setLocalizeText(msgNode, "Name", "FRIEND");
			}
			
			
			
			string message = string.Empty;
			tk2dAnimatedSprite sprite = msgNode.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
			LevelData levelData = LevelDataManager.LoadLevel(friendLastPlay.Value);
			// A level constrained by moves gets the moves text and icon, and any other constraint
			// gets the time variant; both texts insert the friend's idle days in place of {0}.
			if(levelData.constraint == GameConstants.ConstraintType.NUM_MOVES)
			{
                message = Localization.res.HelpStruckTextMoves.Replace("{0}", ServerUserManager.inst.GetFreindsIdleDays(friendLastPlay.Key).ToString()).ToUpper();
				sprite.Play("move_3");
			}
			else
			{
                message = Localization.res.HelpStruckTextTime.Replace("{0}", ServerUserManager.inst.GetFreindsIdleDays(friendLastPlay.Key).ToString()).ToUpper();
				sprite.Play("time");
			}
			
            Localization.setLocalizeText(msgNode, "Text", message);
			
			tk2dAnimatedSprite checkBox = msgNode.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
			checkBox.Play("disable");
			
			ServerMessage msg = new ServerMessage();
			msg.from = friendLastPlay.Key;
			msg.levelID = friendLastPlay.Value;
			msg.type = ServerMessageType.SendMoreMove;
			
			checkBoxList.Add(new MsgNode() { CheckBox = checkBox, Msg = msg });
			msgNo++;
		}
		
		// Second pass: fills the free slots with friends at idle threshold 0, minus those already
		// listed, trimmed at random. With 32 rows already built it adds at most 18.
		if(msgNo < 50)
		{
			friendStruct = ServerUserManager.inst.GetFreindsFbidByIdleDays(0);
			foreach (KeyValuePair<string, int> friend in friendStructWithoutBorder)
			{
				if(friendStruct.ContainsKey(friend.Key))
					friendStruct.Remove(friend.Key);
			}
			while(friendStruct.Count > 50 - msgNo)
			{
				List<string> keys = friendStruct.Keys.ToList();
				friendStruct.Remove(keys[rand.Next(friendStruct.Count)]);
			}
			
			foreach (KeyValuePair<string, int> friendLastPlay in friendStruct)
			{
				Transform msgNode = Instantiate (MessageNodePrefab, Vector3.zero, Quaternion.identity) as Transform;
				msgNode.parent = messageGroup;
				msgNode.localPosition = new Vector3(0f,125f*msgNo*-1f,0f);
				msgNode.localScale = Vector3.one;
				
				FacebookFriend friend = ServerUserManager.inst.fbFriendList.GetFriendById(friendLastPlay.Key);
				if(friend != null)
				{
					Localization.setLocalizeText(msgNode, "Name", friend.Name.ToUpper());
					friend.LoadPicture(msgNode.FindChild("FriendInd").FindChild("Sprite"));
				}
				else
				{
					Localization.setLocalizeText(msgNode, "Name", "FRIEND");
				}
				
				tk2dAnimatedSprite sprite = msgNode.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                Localization.setLocalizeText(msgNode, "Text", Localization.res.SupportFriendsText.ToUpper());
				sprite.Play("ticket_get");
				
				tk2dAnimatedSprite checkBox = msgNode.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
				checkBox.Play("disable");
				
				ServerMessage msg = new ServerMessage();
				msg.from = friendLastPlay.Key;
				msg.levelID = 0;
				msg.type = ServerMessageType.SendTicket;
				
				checkBoxList.Add(new MsgNode() { CheckBox = checkBox, Msg = msg });
				msgNo++;
			}
		}
		
		// Third pass: friends who do not have the game installed. When enough exist, random picks
		// are made until the free slots are filled, and ids already picked are skipped. Otherwise
		// every one of them is taken.
		if(msgNo < 50 && ServerUserManager.inst.fbFriendNotInstallList != null)
		{
			List<FacebookFriend> friendList = ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList();
			Dictionary<string, int> friendNotInstallList = new Dictionary<string, int>();
			
			if(friendList.Count >= 50-msgNo)
			{
				while(friendNotInstallList.Count < 50-msgNo)
				{
					FacebookFriend friendRand = friendList[rand.Next(friendList.Count)];
					if(!friendNotInstallList.ContainsKey(friendRand.Id)) friendNotInstallList.Add(friendRand.Id, 0);
				}
			}
			else
			{
				foreach (FacebookFriend friend in friendList)
				{
					friendNotInstallList.Add(friend.Id, 0);
				}
			}
			
			foreach (KeyValuePair<string, int> friendNotInstall in friendNotInstallList)
			{
				Transform msgNode = Instantiate (MessageNodePrefab, Vector3.zero, Quaternion.identity) as Transform;
				msgNode.parent = messageGroup;
				msgNode.localPosition = new Vector3(0f,125f*msgNo*-1f,0f);
				msgNode.localScale = Vector3.one;
				
				FacebookFriend friend = ServerUserManager.inst.fbFriendNotInstallList.GetFriendById(friendNotInstall.Key);
				if(friend != null)
				{
					Localization.setLocalizeText(msgNode, "Name", friend.Name.ToUpper());
					friend.LoadPictureURL(friend.PicUrl, msgNode.FindChild("FriendInd").FindChild("Sprite"));
				}
				else
				{
					Localization.setLocalizeText(msgNode, "Name", "FRIEND");
				}
				
				tk2dAnimatedSprite sprite = msgNode.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
			    Localization.setLocalizeText(msgNode, "Text", Localization.res.InGameInvite.ToUpper());
				sprite.Play("invite");
				
				tk2dAnimatedSprite checkBox = msgNode.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
				checkBox.Play("disable");
				
				ServerMessage msg = new ServerMessage();
				msg.from = friendNotInstall.Key;
				msg.levelID = 0;
				// Invite rows share the SendTicket type, so SuccessOpenSessionForMail sends them
				// through the ticket branch.
				msg.type = ServerMessageType.SendTicket;
				
				checkBoxList.Add(new MsgNode() { CheckBox = checkBox, Msg = msg });
				msgNo++;
				if(msgNo > 50)break;
			}
		}
		
		// Upper scroll limit: 10 rows give 10*125-350 = 900. Below 200 it is raised to 220, so 3
		// rows (25) still get a small range above the lower limit of 200.
		bounder = msgNo * 125f - 350f;
		
		if(bounder < 200f) bounder = 220f;
		
		tk2dTextMesh detail = node.FindChild("PanelTop").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		detail.text = "";
		detail.Commit();
		
		// Waits one frame before ticking every row and the master checkbox on the first load.
		yield return 0;
		
		if(isFirstLoad && msgNo > 0)
		{
			checklAll.Play("enable");
			checkBoxList.ForEach(delegate(MsgNode check){
				check.CheckBox.Play(checklAll.CurrentClip.name);
			});
			isFirstLoad = false;
		}
	}

	public override void Update()
	{
		base.Update();
		// While momentum remains, a step that would cross either scroll limit is cut to 10
		// percent. The momentum then shrinks by a factor of 0.85 minus deltaTime, for example
		// 0.834 at 60 fps, and snaps to zero below 0.1.
		if(slidingForce != 0f)
		{
			if(slidingForce < 0f && messageGroup.localPosition.y + slidingForce < 200f || 
				slidingForce > 0f && messageGroup.localPosition.y + slidingForce > bounder)
				slidingForce *= 0.1f;
			
			messageGroup.Translate(0f,slidingForce,0f);
			slidingForce *= 0.85f - Time.deltaTime;
			if(Mathf.Abs(slidingForce) < 0.1f) slidingForce = 0f;
		}
		else if(!touch)
		{
			if(messageGroup.localPosition.y < 200f) messageGroup.Translate(0f, 10f, 0f);
			else if(messageGroup.localPosition.y > bounder) messageGroup.Translate(0f, -10f, 0f);
		}
		
		CheckSceneStateMessage();
	}
	
	private void UpdateOKBtn()
	{
		// The OK button is enabled only while at least one row's checkbox shows "enable".
		List<MsgNode> checkeds = checkBoxList.FindAll(delegate(MsgNode m) {
			return m.CheckBox.CurrentClip.name == "enable";
		});
		
		if(checkeds.Count == 0 && !buttonOk.disabled)
		{
			buttonOk.disabled = true;
		}
		else if(checkeds.Count > 0 && buttonOk.disabled)
		{
			buttonOk.disabled = false;
		}
	}
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		// Input is handled in priority order: close, OK, dragging inside the list area, then on
		// release the master checkbox and finally a single row checkbox.
		if(toDestroy) return false;
		if (buttonClose != null && buttonClose.ProcessInput (pressed, hold, released, ray))
		{
			SceneManager.inst.PushMessageData(new MessageData() { From = (int)SceneManager.SceneName.INVITE_POPUP, To = (int)SceneManager.SceneName.GAME_SCENE, EventType = MessageData.EventsType.CLOSING_SCREEN });
			SceneManager.inst.PushMessageData(new MessageData() { From = (int)SceneManager.SceneName.INVITE_POPUP, To = (int)SceneManager.SceneName.GAME_SCENE, EventType = MessageData.EventsType.UPDATE_LOCK_TOP_PANEL });
			PopupManager.inst.DespawnPopup(this);
			SceneStateManager.SwitchToPreviousScene();
			return true;
		}
		else if (buttonOk != null && buttonOk.ProcessInput (pressed, hold, released, ray))
		{
			// In the editor the success path runs at once. Otherwise OK is disabled until the
			// session attempt ends: SuccessOpenSessionForMail and FailOpenSession both re-enable
			// it.
			if(Application.isEditor)
			{
				SuccessOpenSessionForMail("");
				buttonOk.disabled = true;
				if(checklAll != null) checklAll.Play("disable");
			}
			else
			{	
				buttonOk.disabled = true;
				if(!ServerUserManager.inst.SocialHelper.IsLoggedIn)
				{
					ServerUserManager.inst.OpenSession(SuccessOpenSessionForMail, FailOpenSession);
				}
				else if(NetworkChecker.inst.IsInternetReachable())
				{
					SuccessOpenSessionForMail("");
				}
				else
				{
					FailOpenSession("");
				}	
				
				if(checklAll != null) checklAll.Play("disable");
			}
			
			return true;
		}

		if (released)
		{
			touch = false;
		}
		
		if(touchArea.collider.bounds.IntersectRay(ray))
		{
			if(pressed)
			{
				touch = true;
				startTouchPosition = ray.origin;
				startMsgPosition = messageGroup.localPosition;
				diffY = 0f;
				slidingForce = 0f;
			}
			else if(hold)
			{
				
				// Each hold frame moves the list by the pointer's change since the previous frame,
				// cut to 10 percent past a limit, and records that change for momentum.
				temp = ray.origin.y-startTouchPosition.y;
				
				if(temp < 0f && messageGroup.localPosition.y + temp < 200f || temp > 0f && messageGroup.localPosition.y + temp > bounder)
					temp *= 0.1f;
				
				messageGroup.Translate(0f,temp,0f);
				diffY = temp;
				startTouchPosition = ray.origin;
			}
			else if(released)
			{
				dragStopCount = 0;
				// Scales the last drag step by frame time, so at 60 fps (deltaTime about 1/60) a
				// 12-unit final step gives about 12 units per frame of momentum.
				slidingForce = diffY*Time.deltaTime*60f;
			}
			
			if(!(pressed || hold || released))//onTouchStay
			{
				if(touch) touch = false;
			}
		}
		
		if (released)
		{
			// Toggling the master checkbox copies its new clip to every row and then re-evaluates
			// the OK button.
			if(msgNo > 0 && checklAll.collider.bounds.IntersectRay (ray))
			{
				if(checklAll.CurrentClip.name == "enable")
				{
					checklAll.Play("disable");
				}
				else
				{
					checklAll.Play("enable");
				}
				
				checkBoxList.ForEach(delegate(MsgNode check){
					check.CheckBox.Play(checklAll.CurrentClip.name);
				});
				
				UpdateOKBtn();
				
				return true;
			}
			
			
			foreach (MsgNode msgList in checkBoxList) 
			{
				if(msgList.CheckBox.collider.bounds.IntersectRay (ray))
				{
					int disableCount;
					// Unticking a row always clears the master checkbox. Ticking a row sets the
					// master checkbox only when no row still shows "disable".
					if(msgList.CheckBox.CurrentClip.name == "enable")
					{
						msgList.CheckBox.Play("disable");
						checklAll.Play("disable");
					}
					else
					{
						msgList.CheckBox.Play("enable");
						
						disableCount = checkBoxList.Where(m => m.CheckBox.CurrentClip.name=="disable").Count();
						if(disableCount == 0)
						{
							checklAll.Play("enable");	
						}
					}
					
					UpdateOKBtn();
					
					return true;
				}
			}
		}
		
		return false;
	}
	
	public void SuccessOpenSessionForMail(string param)
	{
		List<FacebookRequest> reqList = new List<FacebookRequest>();
		// Ticked move-help rows are grouped by level into one request per level with comma-joined
		// ids. For example, rows A and B at level 12 and C at level 30 give "A,B" for 12 and "C"
		// for 30.
		List<ServerMessage> msgList = checkBoxList.FindAll(delegate(MsgNode m) {
			return m.CheckBox.CurrentClip.name == "enable"
				&& m.Msg.type == ServerMessageType.SendMoreMove;
		}).Select(delegate(MsgNode m) {
			return m.Msg;
		}).ToList();
		
		if(msgList!=null && msgList.Count>0)
		{
			var groupBy = msgList.GroupBy(m => m.levelID);

			foreach (var lvlGroup in groupBy)
			{
				string friendLits = string.Empty;
				int level = 0;
				foreach (var item in lvlGroup)
				{
					// Ids already contained in the joined string are skipped.
					if(!friendLits.Contains(item.from))
					{
						if(friendLits != string.Empty)
						{
							friendLits += ",";
						}
						friendLits += item.from;
						level = item.levelID;
					}
				}
				
				if(friendLits!=string.Empty)
				{
					FacebookRequest req = new FacebookRequest(){ messageType = ServerMessageType.SendMoreMove, levelId = level, friends = friendLits};
					Debug.Log ("Adding Facebook Request : "+req.messageType+" : friends |"+req.friends+ "|");
					reqList.Add (req);
				}
			}
		}
		
		List<ServerMessage> msgTickList = checkBoxList.FindAll(delegate(MsgNode m) {
			return m.CheckBox.CurrentClip.name == "enable"
				&& m.Msg.type == ServerMessageType.SendTicket;
		}).Select(delegate(MsgNode m) {
			return m.Msg;
		}).ToList();
		
		if(msgTickList!=null && msgTickList.Count > 0)
		{
			// The string is reset on every pass, so each ticked ticket or invite row becomes its
			// own request with a single id.
			foreach (var item in msgTickList)
			{
				string friendLits = string.Empty;
				if(!friendLits.Contains(item.from))
				{
					if(friendLits != string.Empty)
					{
						friendLits += ",";
					}
					friendLits += item.from;
				}
				if(friendLits!=string.Empty)
				{
					FacebookRequest req = new FacebookRequest(){ messageType = ServerMessageType.SendTicket, friends = friendLits};
					Debug.Log ("Adding Facebook Request : "+req.messageType+" : friends |"+req.friends+ "|");
					reqList.Add (req);
				}
			}
		}
		
		// In the editor, requests are built but nothing is saved or sent.
		if(Application.isEditor ) 
		{
			return;
		}
		
		UserInfoManager.Save();
		
		ServerUserManager.inst.DoPushActivity(null,null);
		ServerUserManager.inst.DoPushRequest(null,null);
		
		if(reqList.Count > 0)
		{
			// The popup closes only when SuccessPushRequestToServer is called back, and only when
			// at least one request was built.
			ServerUserManager.inst.MakeFacebookGiftRequest(reqList, SuccessPushRequestToServer);
		}
		
		buttonOk.disabled = false;
	}
	
	public void FailOpenSession(string message)
	{
		PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, "", null);
		buttonOk.disabled = false;
	}
	
	public void SuccessPushRequestToServer(string param)
	{
		PopupManager.inst.DespawnPopup(this);
		SceneStateManager.SwitchToPreviousScene();
	}

	private void CheckSceneStateMessage()
	{
		// Polled every frame from Update. A closing event forwards a closing message to the game
		// scene, despawns the popup and returns to the previous scene; afterwards all queued
		// messages for this popup are cleared.
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneManager.SceneName.INVITE_POPUP);
		
		if(msgList != null && msgList.Count > 0)
		{	
			Utils.LogWarning("MailPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			
			foreach(MessageData msg in msgList)
			{
				if(msg.EventType == MessageData.EventsType.CLOSING_SCREEN) 
				{			
					Utils.LogWarning("MailPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					SceneManager.inst.PushMessageData(new MessageData() { From = (int)SceneManager.SceneName.INVITE_POPUP, To = (int)SceneManager.SceneName.GAME_SCENE, EventType = MessageData.EventsType.CLOSING_SCREEN });
					PopupManager.inst.DespawnPopup(this);
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination((int)SceneManager.SceneName.INVITE_POPUP);
		}
	}
}
