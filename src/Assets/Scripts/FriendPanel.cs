/*
 * Builds and runs a sideways-scrolling leaderboard for the current level. Start fills numbered
 * child panels with one of two layouts. If the user is not logged in or has no friend data, it
 * shows a single row for the user. Otherwise it shows ranked rows with invite rows placed between
 * them, and it works out how far the panel can scroll. ProcessInput receives one frame of touch
 * state. It sends taps to the first and me jump buttons, the connect button, the invite panel and
 * the heart and invite buttons on each row; any other touch becomes a drag and a release velocity.
 * Update then applies that velocity, springs the panel back past its edges, or eases it toward the
 * first row or the user's own row. The network and login callbacks re-enable buttons, hide buttons
 * that have been used, or rebuild the panel by calling Start again.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

public class FriendPanel : MonoBehaviour
{

	private Button buttonConnect;
	private Button firstButton;
	private Button meButton;
	private Button invitePanelButton;
	Transform friendPanelObject;
	Transform invitePanel;
	/// <summary>
	/// Score list for the current level; if the shared server list has none, one is created and
	/// added to it, so later visits find it.
	/// </summary>
	ServerFriendScore friendScoreList;
	/// <summary>
	/// Ranked rows in rank order; element i belongs to the same row as element i of
	/// sendHertBtnList, which the heart tap handler relies on.
	/// </summary>
	List<ServerFriendRankDetail> showingList;

	private MovingState movingState = MovingState.Normal;

	public bool IsLoggingIn = false;

	public Action<string> LoginSuccessEvent;

	bool pressed;
	Vector3 startTouchPosition;
	Vector3 startMsgPosition;
	/// <summary>
	/// Per-frame horizontal velocity left behind by a released drag; Update decays it to zero.
	/// </summary>
	private float slidingForce;
	/// <summary>
	/// Last drag delta, used as the release velocity.
	/// </summary>
	private float diffX;
	/// <summary>
	/// Leftmost x the panel node may scroll to; x 0 is the rightmost position.
	/// </summary>
	private float bounder;
	float temp;

	/// <summary>
	/// Number of the last filled panel; bounder is derived from it.
	/// </summary>
	int msgNo;
	/// <summary>
	/// Counts frames in the current drag where a small delta was replaced by diffX; it resets on
	/// release.
	/// </summary>
	int dragStopCount;
	List<Button> sendHertBtnList;
	List<Button> inviteBtnList;
	List<AlreadySentHeartList> alreadySentHeartList;
	/// <summary>
	/// Element i is the friend for element i of inviteBtnList.
	/// </summary>
	List<FacebookFriend> suggestedFriends;

	private int currentLevel;

	void Start()
	{
		friendPanelObject = transform.FindChild("FriendPanelNode");
		firstButton = transform.FindChild("ButtonFirst").GetComponent<Button>();
		meButton = transform.FindChild("ButtonMe").GetComponent<Button>();
		invitePanel = friendPanelObject.FindChild("InvitePanel");
		invitePanel.gameObject.SetActive(true);
		tk2dTextMesh inviteTextMesh = invitePanel.FindChild("Anim").FindChild("Text").GetComponent<tk2dTextMesh>();
		// For de-DE and ko, the Friend and Invite words swap places between Text and Text2.
		if (Localization.code == "de-DE" || Localization.code == "ko")
		{
			Localization.setLocalizeText(invitePanel.FindChild("Anim"), "Text", Localization.res.Friend.ToUpper());
		}
		else
		{
			Localization.setLocalizeText(invitePanel.FindChild("Anim"), "Text", Localization.res.Invite.ToUpper());
		}
		tk2dTextMesh inviteTextMesh2 = invitePanel.FindChild("Anim").FindChild("Text2").GetComponent<tk2dTextMesh>();
		if (Localization.code == "de-DE" || Localization.code == "ko")
		{
			Localization.setLocalizeText(invitePanel.FindChild("Anim"), "Text2", Localization.res.Invite.ToUpper());
		}
		else
		{
			Localization.setLocalizeText(invitePanel.FindChild("Anim"), "Text2", Localization.res.Friend.ToUpper());
		}
		
		// French puts a space before the colon.
		if (Localization.code == "fr-FR")
		{
			Localization.setLocalizeText(transform, "HighscoreText", Localization.res.Hiscores.ToUpper() + " :");
		}
		else
		{
			Localization.setLocalizeText(transform, "HighscoreText", Localization.res.Hiscores.ToUpper() + ":");
		}
		
		Transform connectTransform = friendPanelObject.FindChild("ConnectPanel").transform;
		Localization.setLocalizeText(connectTransform, "Name", Localization.res.PlayWithFriends.ToUpper());
		buttonConnect = friendPanelObject.FindChild("ConnectPanel").FindChild("ButtonConnect").GetComponent<Button>();
		buttonConnect.SetText(Localization.res.Connect.ToUpper());
		
		sendHertBtnList = new List<Button>();
		inviteBtnList = new List<Button>();

		LevelData currentLevelData = Main.inst.currentLevelData;
		currentLevel = currentLevelData.id;
		// Rows 1–6 are made visible again first, so a rerun of Start after login begins from
		// visible rows before hiding the unused ones.
		for (int i=1; i<=6; i++)
		{
			Transform loginFriend = friendPanelObject.FindChild("FriendPanel" + i);
			if (loginFriend != null)
			{
				loginFriend.gameObject.SetActive(true);
			}
		}
		if (firstButton != null)
		{
			firstButton.gameObject.SetActive(true);
			firstButton.disabled = false;
		}
		if (meButton != null)
		{
			meButton.gameObject.SetActive(true);
			meButton.disabled = false;
		}

		// The ranked layout is built only when a level is loaded, the user is logged in and friend
		// scores exist; otherwise the else branch shows a single unranked row.
		if (currentLevelData != null && ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.serverFriendScoreList != null )
		{
			try
			{
				alreadySentHeartList = ServerUserManager.inst.GetAlreadySendHeartFriends();
				friendPanelObject.FindChild("ConnectPanel").gameObject.SetActive(false);
				friendPanelObject.FindChild("FriendPanel1").gameObject.SetActive(false);

				suggestedFriends = new List<FacebookFriend>();

				if (ServerUserManager.inst.serverFriendScoreList != null)
				{
					invitePanelButton = invitePanel.GetComponent<Button>();
					if (ServerUserManager.inst.serverFriendScoreList.friendScoreList == null)
					{
						ServerUserManager.inst.serverFriendScoreList.friendScoreList = new List<ServerFriendScore>();
					}
					friendScoreList = ServerUserManager.inst.serverFriendScoreList.friendScoreList.Find(l => l.levelID == currentLevelData.id);
					showingList = new List<ServerFriendRankDetail>();
					// Ranked rows start at panel 2; panel 1 is the logged-out row, which is hidden
					// above.
					int index = 2;

					int userCurrentScore = Main.inst.userInfo.GetLevelHiscore(currentLevelData.id);
					if (friendScoreList == null)
					{
						friendScoreList = new ServerFriendScore(){levelID = currentLevelData.id};
						ServerUserManager.inst.serverFriendScoreList.friendScoreList.Add(friendScoreList);
					}
					if (friendScoreList.friendScores == null)
					{
						friendScoreList.friendScores = new List<ServerFriendScoreDetail>();
					}
					// Only friends with a positive score are ranked, and each rank is list
					// position + 1, so the order of friendScores decides the ranks.
					List<ServerFriendScoreDetail> detailList = friendScoreList.friendScores.FindAll(m => m.score > 0);
					// With no own score, every scoring friend is listed with a position rank and
					// there is no own row, so the me button has nothing to jump to.
					if (userCurrentScore <= 0)
					{
						meButton.disabled = true;
						showingList.AddRange(detailList.GetRange(0, detailList.Count).Select(m => new ServerFriendRankDetail(){facebookID = m.facebookID, score = m.score, rank = detailList.IndexOf(m) + 1}));
					}
					else
					{
						// First friend scoring below the user, so ties stay ahead of the user; -1
						// means nobody scores lower and the user goes last.
						int myIndex = detailList.FindIndex(m => m.score < userCurrentScore);
						if (myIndex == -1)
						{
							myIndex = detailList.Count;
						}
						// If the user's rank is within the top five, up to five friends are shown
						// and those at or after myIndex move down one rank. E.g. scores
						// 900,700,500,300 and an own score of 600 give myIndex 2: friends are
						// ranked 1,2,4,5 and the user 3.
						if (myIndex < 5)
						{
							int showingCount = detailList.Count < 5 ? detailList.Count : 5;
							for (int i=0; i<showingCount; i++)
							{
								var detail = detailList[i];
								int rank = i >= myIndex ? i + 2 : i + 1;
								showingList.Add(new ServerFriendRankDetail(){facebookID = detail.facebookID, rank = rank, score = detail.score});
							}
							showingList.Add(new ServerFriendRankDetail(){facebookID = ServerUserManager.inst.fbUser.Id, me = true, rank = myIndex + 1, score = userCurrentScore});
						}
						else
						{
							// A lower rank shows the top three, two neighbours, then the user.
							// myIndex is at least 5 here, so there are at least five friends and
							// GetRange(0, 3) is safe. E.g. 10 friends and myIndex 6: ranks 1–3,
							// friend 5 as rank 6, friend 6 as rank 8, the user as rank 7.
							showingList.AddRange(detailList.GetRange(0, 3).Select(m => new ServerFriendRankDetail(){facebookID = m.facebookID, score = m.score, rank = detailList.IndexOf(m) + 1}));
							// If the user is last, the two bottom friends keep ranks Count-1 and
							// Count and the user gets Count+1.
							if (myIndex == detailList.Count)
							{
								showingList.AddRange(detailList.GetRange(myIndex - 2, 2).Select(m => new ServerFriendRankDetail(){facebookID = m.facebookID, score = m.score, rank = detailList.IndexOf(m) + 1}));
							}
							else if (myIndex < detailList.Count)
							{
								showingList.Add(new ServerFriendRankDetail(){facebookID = detailList[myIndex - 1].facebookID, score = detailList[myIndex - 1].score, rank = myIndex});
								showingList.Add(new ServerFriendRankDetail(){facebookID = detailList[myIndex].facebookID, score = detailList[myIndex].score, rank = myIndex + 2});
							}
							showingList.Add(new ServerFriendRankDetail(){facebookID = ServerUserManager.inst.fbUser.Id, me = true, rank = myIndex + 1, score = userCurrentScore});
						}
					}
					// Sorting puts rows on panels in rank order, and it is also the order in which
					// heart buttons are added below.
					showingList = showingList.OrderBy(m => m.rank).ToList();
					foreach (ServerFriendRankDetail detail in showingList)
					{
						// Panel 9 is the last a ranked row may take; panel 10 can still receive an
						// invite row.
						if (index <= 9)
						{
							Transform friendPanelTransform = friendPanelObject.FindChild("FriendPanel" + index);
							friendPanelTransform.gameObject.SetActive(true);

							friendPanelTransform.FindChild("ButtonInvite").gameObject.SetActive(false);
							tk2dTextMesh textMeshRenderer = friendPanelTransform.FindChild("Rank").GetComponent<tk2dTextMesh>();
							tk2dTextMesh textScore = friendPanelTransform.FindChild("ScoreText").GetComponent<tk2dTextMesh>();
							if (!detail.me)
							{
								FacebookFriend item = ServerUserManager.inst.fbFriendList.GetFriendById(detail.facebookID);
								if (item != null)
								{
									item.LoadPicture(friendPanelTransform.FindChild("FriendInd"));
									Localization.setLocalizeText(friendPanelTransform, "Name", item.Name.ToUpper());
								}
								else
								{
									Localization.setLocalizeText(friendPanelTransform, "Name", "FRIEND");
								}

								// A heart sent to this friend less than 30 minutes ago hides the
								// button at zero scale. The button is still added to
								// sendHertBtnList, so positions stay aligned with showingList.
								AlreadySentHeartList heartSentTime = alreadySentHeartList.Find(f => f.facebookId == detail.facebookID);
								if (heartSentTime != null)
								{
									UnityEngine.Debug.Log(heartSentTime.LastSendingTime.AddMinutes(30) + ":" + DateTime.UtcNow);
									if (heartSentTime.LastSendingTime.AddMinutes(30) > DateTime.UtcNow)
									{
										friendPanelTransform.FindChild("ButtonHeart").GetComponent<Button>().transform.localScale = Vector3.zero;
									}
								}
							}
							else
							{
								// The user's own row gets a tinted background, and its heart
								// button is hidden.
								tk2dSlicedSprite meBgSprite = friendPanelTransform.FindChild("Bg").GetComponent<tk2dSlicedSprite>();
								meBgSprite.color = new Color(167f, 196f, 255f, 254f);
								ServerUserManager.inst.fbUser.LoadPicture(friendPanelTransform.FindChild("FriendInd"));
								string name = ServerUserManager.inst.fbUser.FirstName != null ? ServerUserManager.inst.fbUser.FirstName.ToUpper() : "FRIEND";
								Localization.setLocalizeText(friendPanelTransform, "Name", name);

								friendPanelTransform.FindChild("ButtonHeart").GetComponent<Button>().transform.localScale = Vector3.zero;
							}

							sendHertBtnList.Add(friendPanelTransform.FindChild("ButtonHeart").GetComponent<Button>());
							textMeshRenderer.text = "#" + detail.rank;
							textScore.text = detail.score.ToString("N0", Localization.ci);

							textMeshRenderer.Commit();
							textScore.Commit();
							index++;

							// After the rows on panels 4 and 8, an invite row takes the next
							// panel. This gives groups of three ranked rows followed by one
							// invite, and GotoMe's page math depends on that pattern.
							if (index == 5 || index == 9)
							{
								// This runs only while some entry of fbFriendNotInstallList has
								// not yet been suggested.
								if (ServerUserManager.inst.fbFriendNotInstallList != null && ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList() != null && suggestedFriends.Count < ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList().Count)
								{
									System.Random r = new System.Random();

									Transform InviteTransform = friendPanelObject.FindChild("FriendPanel" + index);
									InviteTransform.gameObject.SetActive(true);

									List<FacebookFriend> everyFriends = ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList();
									FacebookFriend singleFriend = everyFriends[r.Next(ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList().Count)];

									// A random friend is drawn again until one not yet suggested
									// comes up.
									while (suggestedFriends.Contains(singleFriend))
									{
										singleFriend = everyFriends[r.Next(ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList().Count)];
									}
									suggestedFriends.Add(singleFriend);

									if (singleFriend != null)
									{
										singleFriend.LoadPictureURL(singleFriend.PicUrl, InviteTransform.FindChild("FriendInd"));
										Localization.setLocalizeText(InviteTransform, "Name", singleFriend.Name.ToUpper());
									}
									else
									{
										Localization.setLocalizeText(InviteTransform, "Name", "FRIEND");
									}

									// Invite rows hide the rank, score and heart.
									InviteTransform.FindChild("Rank").gameObject.SetActive(false);
									InviteTransform.FindChild("ScoreText").gameObject.SetActive(false);
									InviteTransform.FindChild("ButtonHeart").GetComponent<Button>().transform.localScale = Vector3.zero;

									Button inviteBtn = InviteTransform.FindChild("ButtonInvite").GetComponent<Button>();
									inviteBtn.SetText(Localization.res.Invite.ToUpper());
									inviteBtnList.Add(inviteBtn);

									index++;
								}						
							}
						}
					}
				    
					// E.g. six ranked rows and two invites finish with index 10, so the last
					// filled panel is 9.
					msgNo = index - 1;

					// With fewer than three rows (index still at most 4), both jump buttons are
					// disabled.
					if (index <= 4)
					{
						firstButton.disabled = true;
						meButton.disabled = true;
					}

					// The remaining panels up to 10 are hidden.
					for (; index <= 10; index++)
					{
						if (index == 1)
						{
							firstButton.disabled = true;
						}
						friendPanelObject.FindChild("FriendPanel" + index).gameObject.SetActive(false);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure while building is logged, and the rows set up so far stay as they
				// are.
				UnityEngine.Debug.LogError(e.ToString());
			}
		
		}
		else
		{
			// Logged out or no data: panel 1 shows the user's name, rank "?" and local high score,
			// and every other panel is hidden.
			firstButton.disabled = true;
			meButton.disabled = true;

			invitePanel.gameObject.SetActive(false);
			buttonConnect = friendPanelObject.FindChild("ConnectPanel").FindChild("ButtonConnect").GetComponent<Button>();

			if (ServerUserManager.inst.fbUser == null)
			{
				Localization.setLocalizeText(friendPanelObject.FindChild("FriendPanel1").transform, "Name", Localization.res.Me.ToUpper());
			}
			else
			{
				Localization.setLocalizeText(friendPanelObject.FindChild("FriendPanel1").transform, "Name", ServerUserManager.inst.fbUser.FirstName != null ? ServerUserManager.inst.fbUser.FirstName.ToUpper() : "Me");
			}	    
			
			tk2dTextMesh textMeshRenderer = friendPanelObject.FindChild("FriendPanel1").FindChild("Rank").GetComponent<tk2dTextMesh>();
			textMeshRenderer.text = "?";
			textMeshRenderer.Commit();

			tk2dTextMesh scoreTextMesh = friendPanelObject.FindChild("FriendPanel1").FindChild("ScoreText").GetComponent<tk2dTextMesh>();
			scoreTextMesh.text = Main.inst.userInfo.GetLevelHiscore(currentLevelData.id).ToString("N0", Localization.ci);
			scoreTextMesh.Commit();

			friendPanelObject.FindChild("FriendPanel1").FindChild("ButtonInvite").gameObject.SetActive(false);

			msgNo = 0;
			for (int i = 2; i <= 10; i++)
			{
			friendPanelObject.FindChild("FriendPanel" + i).gameObject.SetActive(false);
			}
		}

		// Panels are 180 units apart, and the 540 offset keeps three panels' width, so the last
		// panel can reach the view. E.g. msgNo 9 gives -1080; msgNo 0 gives 540, which is replaced
		// by -20, leaving almost no scroll room.
		bounder = msgNo * -180 + 540;
		if (bounder > 0) bounder = -20; 
	}
  
	void Update()
	{
		switch (movingState)
		{
		    case MovingState.Normal:
		        // Momentum after a release: a step that would cross x 0 or bounder is cut to 10%.
		        // The force then decays by (0.85 - deltaTime) each frame and stops below 0.1.
		        if (slidingForce != 0f)
		        {
		            if ((slidingForce > 0f && friendPanelObject.localPosition.x + slidingForce > 0)
		                || (slidingForce < 0f && friendPanelObject.localPosition.x + slidingForce < bounder))
		            {
		                slidingForce *= 0.1f;
		            }
		            friendPanelObject.Translate(slidingForce, 0f, 0f);
		            slidingForce *= (0.85f - Time.deltaTime);
		            if (Mathf.Abs(slidingForce) < 0.1f)
		            {
		                slidingForce = 0f;
		            }
		        }
		        else if (!touch)
		        {
		            // When at rest and untouched, the panel springs back 10 units per frame while
		            // it is more than 10 past either edge.
		            if (friendPanelObject.localPosition.x > 10)
		            {
		                friendPanelObject.Translate(-10, 0f, 0f);
		            }
		            else if (friendPanelObject.localPosition.x < bounder - 10)
		            {
		                friendPanelObject.Translate(10, 0f, 0f);
		            }
		        }
		        break;
		    case MovingState.GotoFirst:
		        // Eases toward x 0, covering deltaTime*10 of the remaining gap each frame, and
		        // returns to Normal within 10 units.
		        if (friendPanelObject.localPosition.x + 10 < 0f)
		        {
		            float gap = -friendPanelObject.localPosition.x;
		            gap *= (Time.deltaTime * 10);
		            friendPanelObject.Translate(gap, 0, 0);
		        }
		        else
		        {
		            movingState = MovingState.Normal;
		        }
		        break;
		    case MovingState.GotoMe:
		        // After every three ranked rows comes one invite panel, so row i sits at panel
		        // offset i + floor(i/3). E.g. row 4 is on page 1, giving a target of -900, clamped
		        // to bounder.
		        int index = showingList.FindIndex(m => m.me == true);
		        if (index >= 0)
		        {
		            int page = Convert.ToInt32(Math.Floor(index/(decimal)3.0));
		            float x = (index + page) * -180.0f;

		            if (x < bounder)
		            {
		                x = bounder;
		            }
		            else if (x >= 180)
		            {
		                x = -friendPanelObject.localPosition.x;
		            }

		            // Eases toward the target until within 10 units.
		            if (friendPanelObject.localPosition.x - 10 > x
		                || friendPanelObject.localPosition.x + 10 < x)
		            {
		                float gap = x - friendPanelObject.localPosition.x;
		                gap *= (Time.deltaTime * 10);
		                friendPanelObject.Translate(gap, 0, 0);
		            }
		            else
		            {
		                movingState = MovingState.Normal;
		            }
		        }
		        else
		        {
		            // With no own row there is nothing to jump to.
		            movingState = MovingState.Normal;
		        }
		        break;
		}
	}

	private enum MovingState
	{
		Normal,
		GotoFirst,
        GotoMe,
	}

	private Vector2 oldInputPosition;
	private bool touch;
	/// <summary>
	/// Called with one frame of touch state. It returns true when one of these buttons used the
	/// input and false after drag handling. Buttons are checked in a fixed order, and the first to
	/// report a press wins.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		// All input is ignored while a login is in progress.
		if (IsLoggingIn)
		    return false;

		if (firstButton != null)
		{
			if (firstButton.ProcessInput(pressed, hold, released, ray))
			{
				movingState = MovingState.GotoFirst;
				return true;
			}
		}

        if (meButton != null)
        {
            if (meButton.ProcessInput(pressed, hold, released, ray))
        	{
        	    movingState = MovingState.GotoMe;
        	   return true;
        	}
        }

		if (buttonConnect != null)
		{
			// Starts loading server user data; LoginSuccess or LoginFail clears IsLoggingIn again.
			if (buttonConnect.ProcessInput(pressed, hold, released, ray))
			{
                IsLoggingIn = true;
                ServerUserManager.inst.LoadAllInitialServerUserData(LoginSuccess, LoginFail);
			    return true;
			}
		}

		if (invitePanelButton != null)
		{
			if (invitePanelButton.ProcessInput(pressed, hold, released, ray))
			{
				// The button stays disabled until a connection callback re-enables it.
				invitePanelButton.disabled = true;
                
				if (NetworkChecker.inst.IsInternetReachable())
				{
					NetworkChecker.inst.CheckConnection(SuccessedConnectionCallbackInviteFriends, FailedConnectionCallback);
				}
				else
				{
					PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, string.Empty, null);
					invitePanelButton.disabled = false;
				}
				return true;
			}
		}

		foreach (Button sendBtn in sendHertBtnList)
		{
			if (sendBtn.ProcessInput(pressed, hold, released, ray))
			{
				sendBtn.disabled = true;
				// Remembered so SendHeartSuccessCallback can hide it or FailedConnectionCallback
				// can re-enable it.
				currentSendHeartBtn = sendBtn;
				if (NetworkChecker.inst.IsInternetReachable())
				{
                    NetworkChecker.inst.CheckConnection((string param) => {
						// The button and its row share a position, so the button's index picks the
						// friend.
						ServerFriendRankDetail detail = showingList[sendHertBtnList.IndexOf(sendBtn)];
						ServerUserManager.inst.MakeFacebookSendHeartRequest(detail.facebookID, SendHeartSuccessCallback);
						// Re-enabled as soon as the request is sent; the success callback later
						// hides it.
						sendBtn.disabled = false;
					}, FailedConnectionCallback);
				}
				else
				{
					PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, string.Empty, null);
					sendBtn.disabled = false;
				}
				return true;
			}
		}
		foreach (Button inviteBtn in inviteBtnList)
		{
			if (inviteBtn.ProcessInput(pressed, hold, released, ray))
			{
				inviteBtn.disabled = true;
				currentSendInviteBtn = inviteBtn;
				if (NetworkChecker.inst.IsInternetReachable())
				{
					NetworkChecker.inst.CheckConnection((string param) => {
						// The invite button's index picks the matching suggested friend.
						FacebookFriend f = suggestedFriends[inviteBtnList.IndexOf(inviteBtn)];
						ServerUserManager.inst.MakeFacebookInviteRequest(f.Id, InviteSuccessCallback);
						inviteBtn.disabled = false;
					}, FailedConnectionCallback);
				}
				else
				{
					PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ERROR, string.Empty, null);
					inviteBtn.disabled = false;
				}
				return true;
			}
		}

        // A release clears touch before the drag branches run.
        if (released)
        {
            touch = false;
        }

		if (pressed)
		{
            touch = true;
			startTouchPosition = ray.origin;
			startMsgPosition = friendPanelObject.localPosition;
		}
		else if (hold
			&& (startTouchPosition.y < firstButton.transform.position.y
			    || startTouchPosition.y < meButton.transform.position.y))
		{
			// A drag counts only when the touch started below a jump button. temp is the x
			// movement since the last frame, and movement past either edge is cut to 10%.
			temp = ray.origin.x - startTouchPosition.x;
			if ((temp > 0f && friendPanelObject.localPosition.x + temp > 0f)
			    || (temp < 0f && friendPanelObject.localPosition.x + temp < bounder))
			{
				temp *= 0.1f;
			}
			friendPanelObject.Translate(temp, 0f, 0f);
			// Any delta under 10, leftward ones included, is replaced by the previous delta for up
			// to five frames per gesture.
			if (temp < 10f && dragStopCount < 5)
			{
				temp = diffX;
				dragStopCount++;
            }
            diffX = temp;
			startTouchPosition = ray.origin;
		}
		else if (released)
		{
			dragStopCount = 0;
			// On release, the last delta becomes a velocity; at 60 fps, deltaTime*60 is about 1,
			// so the force is about that delta.
			slidingForce = diffX * Time.deltaTime * 60;
		}
		
		return false;
	}

    /// <summary>
    /// Can run twice. If fbFriendNotInstallList is still missing, it registers itself and LoginFail
    /// as callbacks and fetches the list, then the second call does the rest.
    /// </summary>
    public void LoginSuccess(string param)
	{
        PopupManager.inst.DespawnCircleLoadingPopup();
        IsLoggingIn = false;
        if ((ServerUserManager.inst.fbFriendNotInstallList == null))
        {
            ServerUserManager.inst.successEventCallBack = LoginSuccess;
            ServerUserManager.inst.failedEventCallBack = LoginFail;
            ServerUserManager.inst.GetFriendNotInstallApp();
        }
        else
        {
            // If the level is unlocked, listeners are notified and this panel is rebuilt with the
            // friend data.
            if (currentLevel <= Main.inst.userInfo.GetLastUnlockedLevel(true))
            {
				if (LoginSuccessEvent != null)
				{
					LoginSuccessEvent(string.Empty);
				}
                Start();
            }
            else
            {
                // Otherwise the level is left. If the scene is LevelSelectN and N is the map of
                // the last unlocked level, it goes back and closes popups; otherwise it loads
                // LevelSelect. A scene name with no number leaves currentSceneByInt at 0.
                Main.inst.currentLevelData = null;
                if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
                {
                    int levelMap = Main.inst.userInfo.GetLastUnlockedLevel(true);
                    int currentMap = LevelDataManager.GetCurrentLevelMap(levelMap);
                    int currentSceneByInt = 0;
                    
                    try
                    {
                        currentSceneByInt = int.Parse(SceneManager.inst.currentSceneName.Replace("LevelSelect", string.Empty));
                    }
                    catch (Exception e)
                    {
                        
                    }
                    
                    if (currentMap == currentSceneByInt)
                    {
                        SceneStateManager.SwitchToPreviousScene();
                        PopupManager.inst.DespawnAllPopup();
                    }
                    else
                    {
                        SceneManager.inst.LoadScene("LevelSelect", true, true);
                    }
                }
                else
                {
                    SceneManager.inst.LoadScene("LevelSelect", true, true);
                }
            }
        }
	}

	public void LoginFail(string message)
	{
        Debug.Log("LoginFailCallback");

        IsLoggingIn = false;

	    // A message containing "server" gets the server-down popup, and anything else gets the
	    // generic error popup.
	    if (message.Contains("server"))
	    {
	        PopupManager.inst.SpawnPopup(POPUP_TYPE.SERVERDOWN, string.Empty, null);
	    }
	    else
	    {
	        PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, string.Empty, null);
	    }
	}

	public void ReStartPopup()
	{
		// Rebuilds the whole panel by running Start again.
		Start();
	}

	private Button currentSendHeartBtn;
	private Button currentSendInviteBtn;

	public void SendHeartSuccessCallback(string s)
	{
		// Unity's bool conversion also treats a destroyed button as absent.
		if (currentSendHeartBtn)
		{
			currentSendHeartBtn.transform.localScale = Vector3.zero;
			currentSendHeartBtn = null;
		}
	}

	public void InviteSuccessCallback(string s)
	{
		if (currentSendInviteBtn)
		{
			currentSendInviteBtn.transform.localScale = Vector3.zero;
			currentSendInviteBtn = null;
		}
	}

	public void SuccessedConnectionCallbackInviteFriends(string message)
	{
		ServerUserManager.inst.MakeFacebookInviteFriend();
		// Re-enables the invite panel button disabled when it was tapped.
		if (invitePanelButton.disabled)
		{
			invitePanelButton.disabled = false;
		}
	}

	public void FailedConnectionCallback(string message)
	{
		// Whichever request was pending is cleared: its button is re-enabled and the remembered
		// reference dropped. The invite panel button is re-enabled, then the error popup shows the
		// message.
		if (currentSendInviteBtn != null)
		{
			currentSendInviteBtn.disabled = false;
			currentSendInviteBtn = null;
		}

		if (currentSendHeartBtn != null)
		{
			currentSendHeartBtn.disabled = false;
			currentSendHeartBtn = null;
		}

		if (invitePanelButton.disabled)
		{
			invitePanelButton.disabled = false;
		}

		
		PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, message, null);
	}
}
