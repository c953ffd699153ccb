/*
 * Runs a level-select map that can be dragged and pinch-zoomed. Start caches the GUI and map
 * transforms and sets the zoom limits. Init and initial mark each level node locked or unlocked
 * and choose which sequence plays when the scene is entered. Update runs the promotion check on
 * every frame, but runs scroll momentum, zoom easing and input only while stageScene is
 * STAGE_NORMAL. The cutscene coroutines (StoryTelling, ShowingChapter, MoveAvatarToNextLevel and
 * the fly-in and fly-out routines) chain into one another and set stageScene as they go, and the
 * static flyToMapState tells the next instance how the player arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

		
/// <summary>
/// A scene controller. Its stage value, the cached GUI transforms and the map's scroll and zoom
/// state are all shared between Update, ProcessInput and the coroutines below.
/// </summary>
public class LevelSelect : BaseScene 
{
	//STAGE
	const uint STAGE_NOT_READY = 0;
	/// <summary>
	/// Stage values for stageScene. With 0, Update returns right after its promotion check. With 1,
	/// drag, zoom and input run. Stages 2 to 4 only refresh tickets, and stage 4 also records taps
	/// so StoryTelling can wait for one.
	/// </summary>
	const uint STAGE_NORMAL = 1;
	const uint STAGE_UNLOCKING_LEVEL = 2;
	const uint STAGE_UNLOCKING_CHAPTER = 3;
	const uint STAGE_FINISHING_CHAPTER = 4;
	
	//GUI
	private Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	//GUI SUB
	private BasePopup popup;
	/// <summary>
	/// Starts as an empty array in Start and is then filled with every Button under Map, not only
	/// level nodes, so click handling filters on a "Level" name prefix.
	/// </summary>
	private Button[] levelButtons;
	private BalloonPopupManager[] balloonButtons;
	private Button optionButton, moreTicketButton, moreGoldButton, shopButton, mailButton, achButton;
	/// <summary>
	/// The node of the highest unlocked level and the node unlocked just before it, set in initial
	/// and replaced during passport unlocks.
	/// </summary>
	private ButtonWithStar currentLevel, prevLevel;
	/// <summary>
	/// Chosen in Start by the parent object's name (AirportB for next, AirportA for previous).
	/// Either one stays null when its airport is missing, which ProcessInput checks for.
	/// </summary>
	private ButtonFlyToMap flyToNextMapButton, flyToPreviousMapButton;
	private Transform userIndicator, sunray, map, focusTarget, topGUI, botGUI, hp, extraHp;
	private tk2dTextMesh timeText, goldText;
	/// <summary>
	/// Always holds one of the STAGE_ constants. It starts at 0, so Update ignores input until
	/// initial or a coroutine moves it on.
	/// </summary>
	private uint stageScene = 0;
	private Color showingColor;
	private Transform unlockingChapter;

	/// <summary>
	/// Prefabs for the friend avatars at level nodes, the glow on the current level node, and the
	/// plus marker on levels that have gifts.
	/// </summary>
	public Transform FriendIndPrefab, Sunray, PlusIndPrefab;

	public Color HiddingColor = new Color(0.25f, 0.25f, 0.25f, 0.85f);
	public float ChapterShowingTime = 3.0f;
	/// <summary>
	/// Seconds for the avatar walk and its matching camera pan in MoveAvatarToNextLevel and
	/// FirstFlyToNextMap.
	/// </summary>
	public float IndicatorMovingTime = 1.0f;
	
	//DRAG MOVE & ZOOM
	public float ZoomDefault, ZoomMax, ZoomMin, ZoomSensitivity, ZoomFriction, MoveFriction;
	
	/// <summary>
	/// Pinch baseline, captured when a second finger (fingerId 1) presses. A startMapScale of 0
	/// means no pinch is in progress.
	/// </summary>
	private float startDistant, startMapScale;
	private Vector3 startMapPosition, originalMapPosition;
	/// <summary>
	/// Half the screen in unscaled units. FocusToObject multiplies it by Main.APP_SCALE to put a
	/// target at the screen centre.
	/// </summary>
	private Vector3 halfScreen;
	/// <summary>
	/// moveVelocity is the current fling speed and startMoveVelocity its value when last set.
	/// Update's decay step uses both.
	/// </summary>
	private Vector2 startMoveVelocity = Vector2.zero, moveVelocity = Vector2.zero, obMoveVelocity = Vector2.zero;
	private float startZoomVelocity, zoomVelocity;
	/// <summary>
	/// True from a press until finger 0 is released. It suspends momentum and edge bounce in
	/// Update, and StoryTelling reuses it as a "tapped to continue" flag.
	/// </summary>
	private bool pressed = false;
	/// <summary>
	/// Static, so once the summer popup check has run it stays set for later LevelSelect instances
	/// in the same process.
	/// </summary>
	public static bool isCheckSummer = false;
	/// <summary>
	/// Static record of the last map scale written by the zoom code, and -1 until the first such
	/// write.
	/// </summary>
	public static float lastZoomLevel = -1f;
	/// <summary>
	/// Scroll limits read by CheckOutOfBorder, which pads them by SafeBorderDistance times the
	/// current map scale.
	/// </summary>
	public Vector2 MoveLowerLeft, MoveUpperRight;
	public float SafeBorderDistance, Reflect;
	public Vector2 MapBoundLowerLeft, MapBoundUpperRight;
	/// <summary>
	/// How the scene was entered: None for a normal load, FirstForth for the first arrival after a
	/// passport unlock, Forth for an ordinary forward flight, and Back for a return from the
	/// following map.
	/// </summary>
	public enum FlyingToMapType {None, FirstForth, Forth, Back};
	/// <summary>
	/// Static so it survives LoadScene. The leaving scene sets it, and the next instance's Start
	/// and initial read it to place the plane and pick the intro.
	/// </summary>
	public static FlyingToMapType flyToMapState = FlyingToMapType.None;

	private DateTime lastPlayTime;
	private Vector2 moveLowerLeftScale, moveUpperRightScale;
	private float xRightScale, yUpScale, safeBorderDistanceScale;
	/// <summary>
	/// GUIShowing makes SetShowGUI act only on a change. validClick is reset on each press and
	/// cleared once a drag gets fast, so a swipe that ends on a node does not open it.
	/// </summary>
	private bool GUIShowing = false, validClick = false, isSummerPopup = false;
  /// <summary>
  /// Counts frames in a row where a drag almost stops. After 5 such frames the near-zero speed is
  /// accepted.
  /// </summary>
  private int dragStopCount = 0;
	/// <summary>
	/// lastUnlockedLevel starts at 0, so the first initial call always does a full pass.
	/// currentTicket starts at -1, so the first UpdateTicket always redraws the hearts.
	/// </summary>
	private int lastUnlockedLevel = 0, currentChapter = 0, lastLevelChapter = 0, currentTicket = -1;
	private Transform borderLowerLeft, borderUpperRight;
	private PromotionEvent currentPromotion;
	private Vector2 oldInputPosition;
	/// <summary>
	/// Number of this map scene. Scene names are "LevelSelect" followed by this number, and the fly
	/// routines load the number plus or minus one.
	/// </summary>
	public int currentMapNo = 1;
	/// <summary>
	/// Set while an invite check has run for this scene. CheckInvite sets it back to false when
	/// friend data is not ready, so Update tries again.
	/// </summary>
	private bool checkedInvite = false;
	/// <summary>
	/// Seconds spent in the normal stage. It is set to -1 once the friends request has been sent,
	/// which stops the counter.
	/// </summary>
	private float currentDelayGetFriend = 0;
	/// <summary>
	/// Set by ShowingChapter. MoveAvatarToNextLevel offers the share popup only after a chapter
	/// reveal has happened in this scene.
	/// </summary>
	private bool isArrivedNewWorld = false;
	private DateTime lastFrameTime;
	
	/// <summary>
	/// One group per level node that shows friend avatars. RenderFriendsProgress rebuilds it, and
	/// ProcessInput passes taps to it.
	/// </summary>
	private List<FriendIndGroup> friendIndGroupList = new List<FriendIndGroup>();
	/// <summary>
	/// Found by name the first time SetChapterForbidden needs it, then kept.
	/// </summary>
	private GameObject ralrezoMap;
	/// <summary>
	/// Plus markers made by RenderGiftIcon, destroyed and rebuilt on each call.
	/// </summary>
	private List<Transform> giftIconList = new List<Transform>();
	
#region MAIN

	/// <summary>
	/// Caches every transform and button that later code reaches through fixed child paths, so a
	/// renamed object in the scene throws here. It also sizes the zoom range, positions the plane
	/// for a fly-in, and sets up the achievement icon and the promotion state.
	/// </summary>
	public override void Start()
	{
		lastFrameTime = DateTime.Now;

		this.levelButtons = new Button[0];
		
		//Fix lost finger tracking
		Input.ResetInputAxes();
		Debug.LogWarning("LevelSelect.Start() :ResetInput");
		Input.multiTouchEnabled = true;		
		
		//Fix lost finger tracking
		Input.ResetInputAxes();
		Debug.LogWarning("LevelSelect.Start() :ResetInput");
		
		// x uses the design width and y the real screen height over APP_SCALE. For example, a
		// height of 960 with APP_SCALE 2 gives 240.
		this.halfScreen = new Vector3(Main.BASE_WIDTH / 2f, Screen.height / 2 / Main.APP_SCALE, 0f);

		this.map = GameObject.Find( "Map" ).transform;
		// An empty child of the map. After each scale change, the zoom code calls FocusToObject on
		// it so the camera stays on the same map point while the map grows or shrinks.
		this.focusTarget = new GameObject().transform;
		this.focusTarget.name = "MapFocusTarget";
		this.focusTarget.parent = this.map;

		Debug.LogWarning("LevelSelect:Start ");
		borderLowerLeft = map.FindChild("BorderLowerLeft");
		borderUpperRight = map.FindChild("BorderUpperRight");
		
		this.originalMapPosition = this.transform.position;
		this.levelButtons = this.map.GetComponentsInChildren<Button>();
		this.balloonButtons = this.map.GetComponentsInChildren<BalloonPopupManager>();
		this.userIndicator = this.map.FindChild("UserInd");
		this.topGUI = this.gameObject.transform.FindChild("TopGUI");
		// Pins the top bar to the top screen edge in scaled units.
		this.topGUI.position = new Vector3(this.topGUI.position.x, (float)Screen.height / Main.APP_SCALE, this.topGUI.position.z);
		this.hp = this.topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("HeartGrp");
		this.extraHp = this.topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("ExtraHeart");
		this.timeText = this.topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("Time").GetComponent<tk2dTextMesh>();
		this.goldText = this.topGUI.FindChild("Anim").FindChild("GoldPanel").FindChild("Text").GetComponent<tk2dTextMesh>();
		this.moreTicketButton = this.topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("ButtonMoreTicket").GetComponent<Button>();
		this.moreGoldButton = this.topGUI.FindChild("Anim").FindChild("GoldPanel").FindChild("Button").GetComponent<Button>();
		this.shopButton = this.topGUI.FindChild("Anim").FindChild("ShopPanel").FindChild("Button").GetComponent<Button>();
		this.mailButton = this.topGUI.FindChild("Anim").FindChild("MailPanel").FindChild("Button").GetComponent<Button>();
				
		// Needs topGUI, so it must stay after the lookups above.
		setTopGUIText();
		
		// Needs mailButton from above, and returns early if that lookup gave null.
		this.UpdateMailCount();
		
		this.botGUI = this.gameObject.transform.FindChild("BotGUI");
		this.achButton = this.botGUI.FindChild("Anim").FindChild("ButtonAch").GetComponent<Button>();
				
		this.optionButton = this.botGUI.FindChild("Anim").FindChild("ButtonOption").GetComponent<Button>();
		
		stageScene = 0;

			// Starts the top bar's animated child 400 units higher. The bottom bar starts at full
			// scale.
			this.topGUI.FindChild("Anim").Translate(0f, 400f, 0f);
			this.botGUI.FindChild("Anim").localScale = Vector3.one;
		
			// Keeps the achievement button 60 units from the right screen edge at any resolution.
			this.botGUI.FindChild("Anim").FindChild("ButtonAch").position = new Vector3((Screen.width/Main.APP_SCALE)-60, this.achButton.transform.position.y, this.achButton.transform.position.z);
		
		//pastiin timer ke sembunyiin diawal
		this.UpdateGold();
		// All hearts are hidden first. currentTicket is still -1, so the UpdateTicket call below
		// redraws exactly the hearts the player owns.
		this.extraHp.renderer.enabled = false;
		for (int i = 0; i < GameConfig.inst.TicketSlot; i++) {
			this.hp.GetChild(i).renderer.enabled = false;
		}		
		this.UpdateTicket();		
		
		//Menghitung berapa skalanya supaya BD di tengah dan selalu kelihatan di Main Menu
		var width = borderUpperRight.position.x - borderLowerLeft.position.x;
		// The lowest zoom at which the two border markers fill 110% of the screen width. For a
		// screen 1280 wide and borders 1000 apart this gives 1.408, so ZoomMax is 2.816 and
		// ZoomDefault is 1.971. An inspector ZoomMin that is already larger is kept.
		var zoommin = Screen.width / width * 1.1f;
		if (ZoomMin < zoommin) ZoomMin = zoommin;
		ZoomMax = ZoomMin * 2;
		ZoomDefault = ZoomMin * 1.4f;
		
		// Only buttons whose parent is named AirportB or AirportA are kept. A map with neither
		// leaves both fields null.
		ButtonFlyToMap[] flyButtons = this.map.GetComponentsInChildren<ButtonFlyToMap>();
		foreach (ButtonFlyToMap flyButton in flyButtons)
		{
			if (flyButton.transform.parent.name == "AirportB") this.flyToNextMapButton = flyButton;
			else if (flyButton.transform.parent.name == "AirportA") this.flyToPreviousMapButton = flyButton;
		}
		
		//boundary & camera scale
		xRightScale = MapBoundUpperRight.x / (MapBoundUpperRight.x - MapBoundLowerLeft.x);
		yUpScale = (MapBoundUpperRight.y - MapBoundLowerLeft.y) / MapBoundUpperRight.y;
		
		// On a fly-in, the plane is put at its start point. The default zoom is applied only on a
		// normal load, because the fly-in coroutines set the map scale themselves.
		if (flyToMapState == FlyingToMapType.Back)
		{
			Transform airplane = this.flyToNextMapButton.transform.parent.FindChild("PlaneBack");
			if (airplane != null)
			{
				airplane.localPosition = new Vector3(-1240, 746, 0);
				airplane.localScale = Vector3.one;
			}
		} else if (flyToMapState == FlyingToMapType.FirstForth || flyToMapState == FlyingToMapType.Forth)
		{
			Transform airplane = this.flyToPreviousMapButton.transform.parent.FindChild("PlaneForth");
			if (airplane != null)
			{	
				airplane.localPosition = new Vector3(1414, -740, 0);
				airplane.localScale = Vector3.one; 	
			}
		} else {
			this.map.localScale = new Vector3(this.ZoomDefault, this.ZoomDefault, 1f);
		}

	ServerUserManager.inst.DoLoadMessageCount(null, null);

	base.Start();
	
	SceneStateManager.IsLoading = false;
	SceneStateManager.ResetSceneState();
	SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
	
    //Fix lost finger tracking
    Input.ResetInputAxes();
    Debug.LogWarning("LevelSelect.Start() :ResetInput");
    Input.multiTouchEnabled = true;
		
		
	// Amazon builds hide the achievement icon. Other builds show a trophy when signed in to Google
	// Play and the Google icon otherwise, and CheckPlayServiceMessage swaps it later on login or
	// sign-out.
	if (PurchaseUtility.AndroidDistributionChannel == PurchaseUtility.DistributionChanel.Amazon) {
		achButton.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().renderer.enabled = false;
		this.botGUI.FindChild("Anim").FindChild("ButtonAch").FindChild("Anim").animation.Play("ScaleOUT");
	} else {
		if (GooglePlayServiceManager.IsSignIn())
		{
			achButton.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().Play("trophy");
		} 
		else 
		{
			achButton.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().Play("google");
		}
	}
	
	// Rebuilds achievement progress from the saved level data each time the scene starts.
	this.SyncDataWithAchievementManager();

	bool isLocalTimeMeetPrometion = GoogleTime.inst.IsLocalTimeMeetPromotion();

	// A promotion counts only when the local time passes GoogleTime's check and an event matches
	// the current time. Otherwise currentPromotion is cleared.
	if(isLocalTimeMeetPrometion){
		currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);	
		if (currentPromotion != null) {
			// This must run before the XMas change below, because ChangeShopSprite resets the shop
			// icon to the plain shop sprite for any event other than Valentine.
			SuccessCheckTime(true);
			if(currentPromotion!=null && currentPromotion.EventName == "XMas"){
				if(GoogleTime.IsCountryPass){
					// Reaches the shop icon through a full path from the object named Camera,
					// rather than through topGUI.
					tk2dSprite spriteShop = GameObject.Find("Camera").transform.FindChild("TopGUI").FindChild("Anim").FindChild("ShopPanel").FindChild("Button").FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
					spriteShop.SetSprite(76);
				}	
			}
		} else {
			SuccessCheckTime(false);
		}
	}else{
		SuccessCheckTime(false);
	}

	}
		
	/// <summary>
	/// The unused string parameter lets this method be passed as the gold popup's callback in
	/// ProcessInput.
	/// </summary>
	public void UpdateGold(string param = "")
	{
		this.goldText.text = "" + Main.inst.userInfo.gold;
		this.goldText.Commit();
	}
	
	//Temporary adding update ticket here due to UI Update
	private void UpdateTicket() {		
		if(this.timeText == null) {
			return;
		}
		
		bool cheat = false;
		lastFrameTime = DateTime.Now;
		
		if (!cheat) {
			var remain = Main.inst.userInfo.UpdateTicket();
			// The countdown shows only while a refill is pending, the remaining time is not
			// negative, and the count is at or below the slot count and not full. Minutes and
			// seconds are zero-padded, so 2 minutes 5 seconds shows as 02:05.
			if (remain != TimeSpan.Zero && Main.inst.userInfo.ticket <= GameConfig.inst.TicketSlot && !Main.inst.userInfo.IsTicketFull() && remain.TotalSeconds >= 0) {
				this.timeText.text = remain.Minutes.ToString("00") + ":" + remain.Seconds.ToString("00");
				this.timeText.Commit();
			}
			
			// Hearts are redrawn only when the count changes, not on every frame.
			if (currentTicket != Main.inst.userInfo.ticket) {
				currentTicket = Main.inst.userInfo.ticket;
				int last_n_enable = currentTicket;
				// With TicketSlot 5 and 7 tickets, the label reads " +2", all five hearts are lit
				// and the extra heart shows. With 3 tickets and not full, hearts 0 to 2 are lit
				// and the label keeps the countdown.
				if (Main.inst.userInfo.ticket <= GameConfig.inst.TicketSlot && Main.inst.userInfo.IsTicketFull()) {
					timeText.text = "";
					extraHp.renderer.enabled = false;
				} else if (Main.inst.userInfo.ticket > GameConfig.inst.TicketSlot) {
					timeText.text = " +" + (Main.inst.userInfo.ticket - GameConfig.inst.TicketSlot);
					last_n_enable = GameConfig.inst.TicketSlot;
					extraHp.renderer.enabled = true;
				}
				this.timeText.Commit();
				
				for (int i = 0; i < GameConfig.inst.TicketSlot; i++) {
					this.hp.GetChild(i).renderer.enabled = i < last_n_enable;
				}
				extraHp.renderer.enabled = Main.inst.userInfo.ticket > GameConfig.inst.TicketSlot;
			}
		} else {
            Debug.Log("TimeCheatDetected!!");
			Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
		}
	}
	
	/// <summary>
	/// Update calls this every frame. countDownStartTime is a Windows file time, and 0 means no
	/// countdown.
	/// </summary>
	private void UpdatePassport()
	{
		if (Main.inst.userInfo.countDownStartTime > 0) {
			TimeSpan timeLeft = DateTime.Now - DateTime.FromFileTime(Main.inst.userInfo.countDownStartTime);
			
			// Once more than 24 hours have passed, ShowLottoPopup fires. It zeroes
			// countDownStartTime, so it fires only once per countdown.
			if (timeLeft > new TimeSpan(24, 0, 0)) {
				ShowLottoPopup();	
			}
		}
	}
	
	/// <summary>
	/// Marks the check as done first. It clears the mark again while the not-installed friend list
	/// is still null, so Update retries on a later frame.
	/// </summary>
	private void CheckInvite() {
		checkedInvite = true;
		
		DateTime lastInviteDate = DateTime.FromFileTime(Main.inst.userInfo.lastInviteTime);
		// The invite cooldown is GameConfig.InviteCountDown seconds after the last invite, stored
		// as a file time.
		DateTime inviteCDown = lastInviteDate.AddSeconds(GameConfig.inst.InviteCountDown);		
		TimeSpan invitationLeft = inviteCDown - DateTime.Now;
		
		// Debug builds, and users never invited (lastInviteTime 0), skip the cooldown.
		if (Debug.isDebugBuild || Main.inst.userInfo.lastInviteTime == 0) {
			if (ServerUserManager.inst.fbFriendNotInstallList == null) {
				checkedInvite = false;
				return;
			} else ShowInvitePopup();
		} else if (invitationLeft.TotalMilliseconds <= 0) {
			if (ServerUserManager.inst.fbFriendNotInstallList == null) {
				checkedInvite = false;
				return;
			} else ShowInvitePopup();
		}
	}
	
	/// <summary>
	/// The success and failure callbacks both clear the shared handlers and try the invite popup,
	/// whatever the result.
	/// </summary>
	public void SuccessLoadFriendsNotinstall(string result) {
		ServerUserManager.inst.successEventCallBack = null;
		ServerUserManager.inst.failedEventCallBack = null;
		this.ShowInvitePopup();		
	}
	
	public void FailedLoadFriendsNotinstall(string result) {
		ServerUserManager.inst.successEventCallBack = null;
		ServerUserManager.inst.failedEventCallBack = null;
		this.ShowInvitePopup();		
	}	

	public override void Update()
	{
		this.UpdatePassport();
		
		bool isLocalTimeMeetPrometion = GoogleTime.inst.IsLocalTimeMeetPromotion();

			// Runs before the stage check, so the shop icon follows promotion changes even during
			// cutscenes.
			if(isLocalTimeMeetPrometion){
				if(currentPromotion == null){
					currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
					SuccessCheckTime(true);
				} else {
					// A different event object for the current time clears the promotion on this
					// frame. On the next frame, the null branch picks up the new event.
					if (currentPromotion != PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime)) {
						SuccessCheckTime(false);	
					}
				}
			} else{
				if(currentPromotion!=null){
					SuccessCheckTime(false);
				}
			}

		if (stageScene == STAGE_NOT_READY) {
			return;
		}
		if (stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal) {
				// About 3 seconds into the normal stage, a single request for not-installed
				// friends is sent if that list is still null and the user is logged in. The
				// counter is then set to -1 so it stops.
				if (currentDelayGetFriend >=0)
				{
					currentDelayGetFriend += Time.deltaTime;
				}
				if (currentDelayGetFriend > 3) {
					if (ServerUserManager.inst.fbFriendNotInstallList == null) {
						currentDelayGetFriend = -1;
						//Make Sure logged in no successEvent callback
						if (ServerUserManager.inst.IsLoggedIn) {			
							ServerUserManager.inst.successEventCallBack = null;
							ServerUserManager.inst.failedEventCallBack = null;
							if(NetworkChecker.inst.IsInternetReachable())
								ServerUserManager.inst.GetFriendNotInstallApp();
						}
					}
				}
				// The summer popup is tried at most once per scene (isSummerPopup), only for the
				// XMas event in passing countries.
				if (checkedInvite == false && ServerUserManager.inst.IsLoggedIn && NetworkChecker.inst.IsInternetReachable()) {
					if(currentPromotion != null && isSummerPopup==false){
						if(currentPromotion.EventName == "XMas"){
							if(GoogleTime.IsCountryPass){
								ShowSummerPopup();
							}	
						}
					}
				if (checkedInvite == false && ServerUserManager.inst.IsLoggedIn) {
          // The invite check waits until no popup is open, and it runs only when no lotto
          // countdown was started or GetLottoTime still returns a non-zero span.
          if (Main.inst.userInfo.startLottoTime == 0 || Main.inst.userInfo.GetLottoTime() != TimeSpan.Zero) {
			if(PopupManager.inst.AreActivePopups() == false) {
				CheckInvite();
    			}
	      }
	    }
				}
	
				UpdateTicket();
			
				// Edge bounce and momentum run only while no finger holds the map.
				if(this.pressed == false) {
					Vector3 originalMapPos = this.transform.localPosition;
					
					// Both thresholds grow with the zoom. At scale 2, Reflect is 100 and
					// SafeVelocity is 400.
					Reflect = 50f * map.localScale.x;
					float SafeVelocity = 200f * map.localScale.x;
					
		  		// When the view's right edge has passed the right border, a fast fling toward it
		  		// (speed above Reflect) is capped at SafeVelocity and mirrored. Otherwise the view
		  		// is pushed back at Reflect plus five times the overshoot, so Reflect 100 and an
		  		// overshoot of 20 give 200.
		  		if (transform.position.x + Screen.width > borderUpperRight.position.x) {
						var vX = moveVelocity.x;
						if (vX < -SafeVelocity) vX = -SafeVelocity;
						if (vX < -Reflect) { 
							moveVelocity.x = startMoveVelocity.x = -vX;
						} else {
			  			moveVelocity.x = startMoveVelocity.x = (Reflect + (transform.position.x + Screen.width - borderUpperRight.position.x) * 5f);
						}
					}
					
					// Mirror case for the left border, with the signs reversed.
					if (transform.position.x < borderLowerLeft.position.x) {
						var vX = moveVelocity.x;
						if (vX > SafeVelocity) vX = SafeVelocity;
						if (vX > Reflect) { 
							moveVelocity.x = startMoveVelocity.x = -vX;
						} else {
							moveVelocity.x = startMoveVelocity.x = (-Reflect - (borderLowerLeft.position.x - transform.position.x) * 5f);
						}
					}
					
					if (transform.position.y + Screen.height > borderUpperRight.position.y) {
						var vY = moveVelocity.y;
						if (vY < -SafeVelocity) vY = -SafeVelocity;
						if (vY < -Reflect) { 
							moveVelocity.y = startMoveVelocity.y = -vY;
						} else {
							moveVelocity.y = startMoveVelocity.y = (Reflect + (transform.position.y + Screen.height - borderUpperRight.position.y) * 5f);
						}
					}
					
					if (this.transform.position.y < borderLowerLeft.position.y) {
						var vY = moveVelocity.y;
						if (vY > SafeVelocity) vY = SafeVelocity;
						if (vY > Reflect) { 
							moveVelocity.y = startMoveVelocity.y = -vY;
						} else {
							moveVelocity.y = startMoveVelocity.y = (-Reflect - (borderLowerLeft.position.y - transform.position.y) * 5f);
						}
					}
	
					// A fling moves by (2v minus v0) times deltaTime, and v shrinks by that step
					// times MoveFriction. The camera moves opposite to the step, so the content
					// follows the finger's direction.
					if (!this.moveVelocity.Equals(Vector2.zero)) {
						// With v and v0 both 100, deltaTime 0.02 and MoveFriction 1, the first
						// step is 2, v becomes 98, and the next step is (196 - 100) times 0.02,
						// which is 1.92.
						var delta = (2 * this.moveVelocity - this.startMoveVelocity) * Time.deltaTime;
						this.moveVelocity -= delta * this.MoveFriction;
						SceneManager.inst.TranslateCamera (-delta);
						
						// A squared speed below 250 (about 15.8 units per second) stops the fling,
						// so it does not creep forever.
						if (this.moveVelocity.sqrMagnitude < 250) {
							this.moveVelocity = Vector2.zero;
						}
					}
					
					//This zooms
					if (this.map.localScale.x < ZoomMin || this.map.localScale.x > ZoomMax) {
						// When the scale is out of range, it moves back at twice its own value per
						// second, and any zoom inertia is dropped. For example, scale 0.9 with
						// ZoomMin 1 and deltaTime 0.02 gains 0.036 on that frame.
						var zs = 0f;
						if (this.map.localScale.x < ZoomMin)
							zs = this.map.localScale.x * 2f * Time.deltaTime;
				        else
							zs = -(this.map.localScale.x * 2f) * Time.deltaTime;
						Vector3 newZ = new Vector3(this.map.localScale.x + zs, this.map.localScale.y + zs, 1f);
						map.localScale = newZ;
						FocusToObject (focusTarget);
						LevelSelect.lastZoomLevel = newZ.x;
		         		this.zoomVelocity = 0f;
			        } else if (this.zoomVelocity != 0f) {
						var delta = (2 * this.zoomVelocity - this.startZoomVelocity) * Time.deltaTime;
						Vector3 newZ = new Vector3(this.map.localScale.x + delta, this.map.localScale.y + delta, 1f);
						this.zoomVelocity -= delta * this.ZoomFriction;
		         
						if (newZ.x > ZoomMin && newZ.x < ZoomMax) {
			           		map.localScale = newZ;
							FocusToObject (focusTarget);
							LevelSelect.lastZoomLevel = newZ.x;
			         	} else {
							zoomVelocity = 0f;
						}
					}
				}
				// Input is polled only in the normal stage, so taps during cutscenes never reach
				// buttons or the map.
				this.ProcessInput();
				SceneManager.inst.OnChangeCameraPosition();
				this.CheckSceneStateMessage();
				this.CheckPlayServiceMessage();
        }
		if (stageScene == STAGE_UNLOCKING_CHAPTER) {
			UpdateTicket();
        }
		// During the story balloon, any new tap sets pressed. StoryTelling waits on that flag, so
		// its callers must put the scene in this stage first.
		if(stageScene == STAGE_FINISHING_CHAPTER) {
			UpdateTicket();
			
			//validate press 1st touch
			if (Application.isEditor || Application.isWebPlayer) {
				this.pressed = Input.GetMouseButtonDown(0);													
			} else {
				// On touch devices the last touch in the list decides the value.
				foreach (Touch touch in Input.touches) {
					pressed = (touch.phase == TouchPhase.Began);				
				}
			}	
		}
		if (stageScene == STAGE_UNLOCKING_LEVEL) {
			this.UpdateTicket();
		}
	}
	
	public override void Init()
	{
		this.initial();
		
        //Fix lost finger tracking
        Input.ResetInputAxes();
        Debug.LogWarning("LevelSelect.Init() :ResetInput");
        Input.multiTouchEnabled = true;
	}
	
	/// <summary>
	/// Rebuilds node states and chooses the entry sequence. It is called from Init and again on a
	/// ReInitialize message.
	/// </summary>
	private void initial()
	{
		Debug.LogWarning("LevelSelect:Init ");
		int prevUnlockLevel = 0;
		
		Debug.Log("LevelSelect: last " + this.lastUnlockedLevel + " : new last " + Main.inst.userInfo.GetLastUnlockedLevel(false));
		
		// When the highest unlocked level is unchanged since the last full pass, the whole rebuild
		// is skipped.
		if (this.lastUnlockedLevel == Main.inst.userInfo.GetLastUnlockedLevel(false)) { 	//no rerender to optimize screen loading time 
			return;
		}

		Debug.Log("LevelSelect Really init");
		bool isUnlocked;
		this.RenderFriendsProgress();
		this.RenderGiftIcon();
		
		// Coming from WelcomeScreen skips the friend score and progress reloads. In that case only
		// the render above, using cached data, shows friends.
		if (SceneManager.inst.previousSceneName != "WelcomeScreen") {
			ServerUserManager.inst.DoLoadFriendsScore(null, null, false);
			ServerUserManager.inst.DoLoadFriendsProgressWithLastPlay(this.RenderFriendsProgress, this.RenderFriendsProgress, false);
		}
		
		// The mail panel is hidden by zero scale, not deactivated, when the user is not logged in.
		if (this.topGUI.FindChild("Anim").FindChild("MailPanel") != null) {
			Transform mailButton = this.topGUI.FindChild("Anim").FindChild("MailPanel");
			if (!ServerUserManager.inst.IsLoggedIn) mailButton.localScale = Vector3.zero;
			else mailButton.localScale = Vector3.one;
		}

		// Nodes are walked chapter by chapter in numeric order. That leaves lastUnlockedLevel at
		// the last unlocked node and prevUnlockLevel at the unlocked node before it, so with
		// levels 1 to 5 unlocked they end as 5 and 4.
		for (var ch = 1; ch <= LevelDataManager.ChapterCount; ch++) {
			Transform chapter = this.map.FindChild("Chapter" + ch);
			if (chapter != null) {
			    Button[] chapterNodes = this.map.FindChild("Chapter" + ch).GetComponentsInChildren<ButtonWithStar>();
				// Every ButtonWithStar under a chapter must be named "Level" plus digits, or
				// int.Parse throws here.
				System.Array.Sort(chapterNodes, delegate(Button b1, Button b2){
					return (int.Parse(b1.name.Replace("Level", "")) - int.Parse(b2.name.Replace("Level", "")));
				});
				
			    foreach (ButtonWithStar node in chapterNodes) {
			        int currID = System.Convert.ToInt32(node.name.Replace("Level", ""));
			        isUnlocked = Main.inst.userInfo.GetLevelUnlocked(currID);
			        node.SetStar(currID);
			        if (!isUnlocked) {
			            node.disabled = true;
			        }
			        else {
			            node.disabled = false;
						prevUnlockLevel = lastUnlockedLevel;
						lastUnlockedLevel = currID;
			        }
			    }
			}
		}
		
		// When a level was just won, lastLevelChapter is the chapter of the node unlocked before,
		// so a newly reached chapter stays hidden until its reveal plays. Otherwise both values
		// are the same chapter.
		this.currentChapter = LevelDataManager.GetCurrentChapterNo(lastUnlockedLevel);
		this.lastLevelChapter = (Main.inst.userInfo.isPassLevel ? LevelDataManager.GetCurrentChapterNo(prevUnlockLevel) : this.currentChapter);

		// Chapters beyond lastLevelChapter are hidden, and the ones up to it are shown.
		for (var ch = 1; ch <= LevelDataManager.ChapterCount; ch++) {
			Transform chapter = this.map.FindChild("Chapter" + ch);
			if (chapter != null) {
		    	SetChapterForbidden(chapter, (ch > lastLevelChapter));
			}
		}
		
		currentLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + this.lastUnlockedLevel); }) as ButtonWithStar;
		prevLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + prevUnlockLevel); }) as ButtonWithStar;
		bool isPassedBorder = lastLevelChapter != currentChapter;
		// Tells whether the previous unlocked level is the border level of lastLevelChapter. The
		// border list is indexed by chapter number minus one.
		bool isPassNewLevel = prevUnlockLevel == LevelDataManager.GetBorderLevelList()[lastLevelChapter - 1].level;
		
		// The next-map plane stays disabled until the last unlocked level belongs to a later map
		// than this one.
		if (flyToNextMapButton != null) {
			if (this.currentMapNo >= LevelDataManager.GetCurrentLevelMap(Main.inst.userInfo.GetLastUnlockedLevel(false))) {
		      	flyToNextMapButton.disabled = true;
			} else {
				flyToNextMapButton.disabled = false;
			}
		}

		// After a win, the camera starts on the level just won. The new node stays disabled and
		// unlabelled until the avatar walks there.
		if (Main.inst.userInfo.isPassLevel) { // Last Level was won
		    this.SetShowGUI(true);
		    this.FocusToObject(prevLevel.transform);
		    this.currentLevel.disabled = true;
		    // hide the level text
			currentLevel.transform.FindChild("Anim").FindChild("Text").renderer.enabled = false;
		    // The avatar's map position is the node's local offset plus its chapter's offset, with
		    // z fixed at -215.
		    this.userIndicator.localPosition = new Vector3(prevLevel.transform.parent.localPosition.x + prevLevel.transform.localPosition.x, prevLevel.transform.parent.localPosition.y + prevLevel.transform.localPosition.y, -215f);
		    if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn) {
				Debug.Log("Check FacebookPostPassFriend");
				// Any exception in this post, for example when no friend entry matches
				// prevUnlockLevel, is logged and the scene continues.
				try {
			        ServerFriendsLatestLevelWithLastPlay friendLatestLevel = ServerUserManager.inst.serverFriendProgressWithLastPlay.friendLatestLevelList.Find(x => x.levelID ==prevUnlockLevel);
			        List<FacebookFriend> friendListByLatestUnlockedLevel = new List<FacebookFriend>();
					Debug.Log("friendLatestLevel currents Length" + friendLatestLevel.currents.Length);
			        if (friendLatestLevel.currents.Length > 0) {
			          foreach (string friendId in friendLatestLevel.currents) {
			            friendListByLatestUnlockedLevel.Add(ServerUserManager.inst.fbFriendList.GetFriendById(friendId));
			          }
			          
			          ((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostPassFriend(prevUnlockLevel, ServerUserManager.inst.fbUser.Name, friendListByLatestUnlockedLevel);
			        }
				}
				catch (Exception e) {
					Debug.LogError(e.ToString());
				}
	        }
			// Winning level 6 plays the story of the current chapter and then the avatar walk,
			// with no chapter reveal.
			if (prevUnlockLevel == 6) {
				Transform chapter = map.FindChild("Chapter" + this.lastLevelChapter);
				stageScene = STAGE_FINISHING_CHAPTER;
				StartCoroutine(StoryTelling(chapter, null, true));
			} else if (isPassNewLevel) {
				// After passing a border level, the chapter's story plays first. If the player
				// also crossed into a new chapter, StoryTelling then hands on to that chapter's
				// reveal.
				if (isPassedBorder) {
					Transform nextChapter = this.map.FindChild("Chapter" + this.currentChapter);
					if (nextChapter != null) {
						this.unlockingChapter = nextChapter;
						showingColor = HiddingColor;
					}
				}
				Transform toDespawnChapter = this.map.FindChild("Chapter" + this.lastLevelChapter);
				stageScene = STAGE_FINISHING_CHAPTER;
				StartCoroutine(StoryTelling(toDespawnChapter, unlockingChapter, true));
			} else if (isPassedBorder) {
				// Crossing into a chapter without a border pass goes straight to the reveal, which
				// later chains into StoryTelling.
				Transform nextChapter = this.map.FindChild("Chapter" + this.currentChapter);
				if (nextChapter != null) {
					this.unlockingChapter = nextChapter;
					showingColor = HiddingColor;
					stageScene = STAGE_UNLOCKING_CHAPTER;
					StartCoroutine(ShowingChapter(unlockingChapter));
				}
			} else {
				// An ordinary win only walks the avatar to the new node.
				StartCoroutine(MoveAvatarToNextLevel());				
			}
		} else {
			// Without a win, a normal load focuses the level last opened, or the newest node if
			// none was opened.
			if (flyToMapState == FlyingToMapType.None) {
				if (PopupManager.inst.IsClean()) this.SetShowGUI(true);
				Button focused = Main.inst.currentLevelData != null ? System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + Main.inst.currentLevelData.id); }) : this.currentLevel;
				FocusToObject(focused.transform);
				// A pending passport unlock takes over here. The early return skips the avatar
				// placement and activity push at the end.
				if (PlayUnlockNewChapterSequence()) return;
				stageScene = STAGE_NORMAL;
			} else if (flyToMapState == FlyingToMapType.Forth || flyToMapState == FlyingToMapType.FirstForth) {
				// Forward arrivals show the forward plane and hide the back plane. Back arrivals
				// do the reverse below.
				Transform airplane = this.flyToPreviousMapButton.transform.parent;
				if (airplane != null) {
					airplane.FindChild("PlaneForth").FindChild("Anim").localScale = Vector3.one;
					airplane.FindChild("PlaneBack").FindChild("Anim").localScale = Vector3.zero;
					if (flyToMapState == FlyingToMapType.Forth) StartCoroutine(FlyInFromPreviousMap());
					else StartCoroutine(FirstFlyInFromPreviousMap());
				}
			} else if (flyToMapState == FlyingToMapType.Back) {
				Transform airplane = this.flyToNextMapButton.transform.parent;
				if (airplane != null) {
					airplane.FindChild("PlaneForth").FindChild("Anim").localScale = Vector3.zero;
					airplane.FindChild("PlaneBack").FindChild("Anim").localScale = Vector3.one;
					StartCoroutine(FlyInFromNextMap());
				}
			}
			
			// The avatar and glow appear only on the map that holds the last unlocked level, and
			// not on a first arrival, where FirstFlyInFromPreviousMap places the avatar.
			if (LevelDataManager.GetCurrentLevelMap(Main.inst.userInfo.GetLastUnlockedLevel(false)) == this.currentMapNo && flyToMapState != FlyingToMapType.FirstForth) { // Player is at current map
				this.userIndicator.localPosition = new Vector3(currentLevel.transform.parent.localPosition.x + currentLevel.transform.localPosition.x, currentLevel.transform.parent.localPosition.y + currentLevel.transform.localPosition.y, -215f);
				// The glow goes only on nodes whose number has fewer than five digits, which
				// leaves out the 10000-plus nodes that open the passport popup.
				if (currentLevel.name.Replace("Level", "").Length < 5) {
					if (sunray != null) {
						GameObject.DestroyObject(sunray.gameObject);
					}
					sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
					sunray.parent = currentLevel.transform;
					sunray.localPosition = Vector3.zero;
					sunray.localScale = Vector3.one;
				}
			} else {
		        // On other maps the avatar sprite is scaled to zero and any old glow is destroyed.
		        userIndicator.FindChild("Anim").FindChild("Sprite").localScale = Vector3.zero;
		        if (sunray != null) { 
		          GameObject.DestroyObject(sunray.gameObject);
		        }
			}
		}
	  ServerUserManager.inst.DoPushActivity(null, null);
	  SceneManager.inst.OnChangeCameraPosition();
	  SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
	}
	
	#endregion

	
#region ProcessInput
	
	/// <summary>
	/// Checks in order: popups, then GUI buttons, then map drag and zoom, then balloons, planes,
	/// level nodes and friend groups, stopping at the first one that consumes the input. A button
	/// still reporting touch keeps a press that began on it from scrolling the map.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		// Frames with no press, hold or release do nothing.
		if (!pressed && !hold && !released) return false;

		Ray ray = GetRay(inputPosition);
		
		if (PopupManager.inst.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		if 	(this.optionButton.ProcessInput(pressed, hold, released, ray)) {
			this.SetShowGUI(false);
		    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.OPTION, string.Empty);
			return true;
		} else if (this.optionButton.touch) {
			return true;
		}
		
		if(this.achButton.ProcessInput(pressed, hold, released, ray)) {
			if(GooglePlayServiceManager.IsSignIn()) { 
				GooglePlayServiceManager.ShowAchievement();
			} else {
				GooglePlayServiceManager.Init();
			}
		} else if (this.achButton.touch) {
			return true;
		}
		
		
		// Check Top GUI
		if (this.moreTicketButton.ProcessInput(pressed, hold, released, ray)) {
			this.SetShowGUI(false);
		    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.NO_TICKET, "CenterPosition");
			return true;
		} else if (this.moreTicketButton.touch) {
			return true;
		}
		
		if (this.moreGoldButton.ProcessInput(pressed, hold, released, ray)) {
			this.SetShowGUI(false);
		    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, string.Empty, this.UpdateGold);
			return true;
		} else if (this.moreGoldButton.touch) {
			return true;
		}
		
		if (this.shopButton.ProcessInput(pressed, hold, released, ray)) {
			this.SetShowGUI(false);
		    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.SHOP, string.Empty);
			return true;
		} else if (this.shopButton.touch) {
			return true;
		}
		
		if (this.mailButton.ProcessInput(pressed, hold, released, ray)) {
			this.SetShowGUI(false);
			this.mailButton.transform.FindChild("Anim").animation.Play("button_up");
		    PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.MSG_CENTER, string.Empty);
			return true;
		} else if (this.mailButton.touch) {
			return true;
		}
		
		//MAP
		if (pressed)
		{
			// Each press resets validClick and both inertias. A second finger landing while two or
			// more touches are down records the pinch baseline.
			validClick = true;
			oldInputPosition = inputPosition;
			
			this.pressed = true;
			this.moveVelocity = this.startMoveVelocity = Vector2.zero;
			this.zoomVelocity = this.startZoomVelocity = 0f;
			if (Input.touchCount > 1 && fingerId == 1) {
				this.startDistant = MathUtils.DistanceVector2d(Input.GetTouch(0).position, Input.GetTouch(1).position);
				this.startMapScale = this.map.localScale.x;
				this.startMapPosition = this.transform.position;
			}
		} else if (released && fingerId == 0) {
			// Only finger 0's release ends the drag and clears the pinch baseline.
			this.pressed = false;
			
			this.startDistant = 0.0f;
			this.startMapScale = 0.0f;
			this.startMapPosition = Vector3.zero;
			
			oldInputPosition = Vector2.zero;
      dragStopCount = 0;
		}
		if (hold) {
			// The pinch runs on finger 0's hold events, and only after a baseline exists.
			if (Input.touchCount > 1) { // Multitouch
				if (fingerId == 0) {
					if (this.startMapScale != 0) { // not null distance when first touch
						oldInputPosition = Vector2.zero;

						var endDistant = MathUtils.DistanceVector2d(Input.GetTouch(0).position, Input.GetTouch(1).position);
						// The scale grows with the finger spread. Start scale 1.5 with the
						// distance going from 200 to 300 gives 2.25.
						var newScale = this.startMapScale * endDistant / this.startDistant;
						zoomVelocity = (newScale - map.localScale.x);
						// Inertia for after the release: six times the step when growing, three
						// times when shrinking.
						zoomVelocity = startZoomVelocity = (zoomVelocity > 0 ? zoomVelocity * 6 : zoomVelocity * 3);
						
						var diffScale = newScale - this.startMapScale;
						// ZoomSensitivity scales how far the pinch moves away from the starting
						// scale.
						newScale = this.startMapScale + diffScale * ZoomSensitivity;
						if (newScale <= ZoomMin || newScale >= ZoomMax) {
							// Past the limits, most of the excess is removed. Above the maximum,
							// 10% of the excess stays, so max 2 and a raw 2.5 give 2.05. Below the
							// minimum, 40% of the shortfall stays. Update then eases the scale
							// back into range.
							var overload = (diffScale > 0 ? (newScale - ZoomMax)*0.9f : (newScale - ZoomMin)*0.6f);
							newScale = this.startMapScale + diffScale * ZoomSensitivity - overload;
							Debug.Log("scale" + map.localScale.x + " new scale" + newScale + " overload "  + overload +" start scale" + this.startMapScale + " diffScale" + diffScale);
						}
						this.map.localScale = new Vector3(newScale, newScale, 1f); 
						FocusToObject (focusTarget);

						this.moveVelocity = Vector2.zero;
						
						return true;
					}
				}
			} else if (!oldInputPosition.Equals(Vector2.zero)) { // One Finger drag
				
				// A one-finger drag needs a stored previous position. A pinch clears it, so
				// lifting one finger does not cause a jump.
				var diff = inputPosition - oldInputPosition;
				
				//move x
				if (diff.x < 0) { 
					// Dragging further past a border moves the map at only 10% of the finger's
					// motion, which gives the edge a rubber feel.
					if (transform.position.x + Screen.width > borderUpperRight.position.x) {
						diff.x = diff.x * 0.1f;	
					}
		  		} else if (diff.x > 0) {
					if (transform.position.x < borderLowerLeft.position.x) { 
						diff.x = diff.x * 0.1f;	
					}
				}
				
				//move y
				if (diff.y < 0) { 
					if (transform.position.y + Screen.height > borderUpperRight.position.y) {
						diff.y = diff.y * 0.1f;	
					}
		  		} else if (diff.y > 0) { 
					if (transform.position.y < borderLowerLeft.position.y) {
						diff.y = diff.y * 0.1f;	
					}
				}
				
				var tmpMoveVelocity = diff / Time.deltaTime;
				// Near-zero speeds (squared below 10) are ignored for up to 5 frames, so pausing
				// just before lifting the finger does not kill the fling.
				if (tmpMoveVelocity.sqrMagnitude < 10 && dragStopCount < 5) {
					tmpMoveVelocity = moveVelocity;
          dragStopCount++;
				}
        
				this.moveVelocity = this.startMoveVelocity = tmpMoveVelocity;
				
				var dis = moveVelocity.SqrMagnitude();
				// A squared speed above 50000 (about 224 units per second) marks the gesture as a
				// drag, and the release will not click a node or balloon.
				if (dis > 50000) {
					validClick = false;
				}
				SceneManager.inst.TranslateCamera(new Vector3(-diff.x, -diff.y, 0));
				oldInputPosition = inputPosition;
			}
		}
		
		// A balloon click acts only if the gesture was not a drag. Its bubbles take the input even
		// when the balloon itself does not.
		foreach (BalloonPopupManager balloonButton in this.balloonButtons) {
			if (balloonButton.TheProcessInput(pressed, hold, released, ray)) {
				if (!validClick) return false;
				balloonButton.ClickAction();
		        return true;
		      }
			else {
		        if (balloonButton.bubbleA != null) {
		          if (balloonButton.bubbleA.ProcessInput(pressed, hold, released, ray)) {
		            return true;
		          }
		        }
		        if (balloonButton.bubbleB != null) {
		          if (balloonButton.bubbleB.ProcessInput(pressed, hold, released, ray)) {
		            return true;
		          }
		        }
			}
		}
		
		// Plane taps start a flight but do not return, so the rest of the checks still run this
		// frame.
		if (flyToNextMapButton != null && flyToNextMapButton.ProcessInput(pressed, hold, released, ray) && validClick) {
			StartCoroutine(FlyToNextMap());
		}
		if (flyToPreviousMapButton != null && flyToPreviousMapButton.ProcessInput(pressed, hold, released, ray) && validClick) {
			StartCoroutine(FlyBackToPreviuosMap());
		}
		
		foreach (Button level in this.levelButtons) {
			if (level.ProcessInput(pressed, hold, released, ray)) {
				// An invalid click, or a button not named like a level, stops the level scan and
				// falls through to the friend groups.
				if (!validClick) break;
				if (!level.name.Contains("Level")) break;
				OnClickLevelNode(level);
		        return true;
		      }
		}
		
		foreach (FriendIndGroup friendIndGroup in friendIndGroupList) {
			if (friendIndGroup.ProcessInput(pressed, hold, released, ray)) {
				return true;
			}
		}
		
		return false;
	}
	
	private void OnClickLevelNode(Button level) {
		// The level id comes from the node's name after "Level", and the level data is loaded
		// before any popup opens.
		Main.inst.userInfo.levelId = System.Convert.ToInt32(level.name.Replace("Level", ""));
		Main.inst.userInfo.levelName = level.name;
		Main.inst.currentLevelData = LevelDataManager.LoadLevel(Main.inst.userInfo.levelId);
		
		Input.ResetInputAxes();
		Debug.LogWarning("LevelSelect.OnClickLevelNode() :ResetInput");
		Input.multiTouchEnabled = true;
		Input.ResetInputAxes();	
		// The coming-soon level opens its own popup and keeps the GUI. Ids above 10000 ask for a
		// passport. Any other level pushes a message asking the popup controller for the level
		// brief.
		if (Main.inst.userInfo.levelId == LevelDataManager.GetCommingSoonLevel()) {
			PopupManager.inst.SpawnPopup(POPUP_TYPE.COMMING_SOON, string.Empty, null);
			SetShowGUI(true);
		} else if (Main.inst.userInfo.levelId > 10000) {
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ASK_PASSPORT, string.Empty);
			SetShowGUI(false);
		} else {
		    MessageData msgData = new MessageData();
		    msgData.To = (int)ControllerName.POPUP;
		    msgData.From = SceneEnum.WelcomeScreen;
		    msgData.EventType = SceneEvent.GotoScene;
		    msgData.Data.Add(POPUP_TYPE.BRIEF);
		    SceneManager.inst.PushMessageData(msgData);
			SetShowGUI(false);
		}		
	}
	
	IEnumerator MoveAvatarToNextLevel()
	{
		// The stage change keeps input off while the avatar walks.
		stageScene = STAGE_UNLOCKING_LEVEL;
		currentChapter = LevelDataManager.GetCurrentChapterNo(Main.inst.userInfo.GetLastUnlockedLevel(false));
		// A share is offered only when the chapter changed and the previous chapter was not 1.
		bool isPassChapter = currentChapter != lastLevelChapter && lastLevelChapter != 1;		
		currentLevel.disabled = true;
		userIndicator.FindChild("Anim").FindChild("Sprite").animation.Play("player_idle");
		// The camera jumps to the avatar, then pans to the new node over the same time the avatar
		// takes to walk.
		FocusToObject(userIndicator.transform);
		FocusToObject(currentLevel.transform, true, IndicatorMovingTime);
		// The target uses the same local position and z as the avatar placement in initial.
		Vector3 pos = new Vector3(currentLevel.transform.parent.localPosition.x + currentLevel.transform.localPosition.x, currentLevel.transform.parent.localPosition.y + currentLevel.transform.localPosition.y, -215f);
		AnimationDriver.SetupMovingSprite(userIndicator.GetComponent<Transition>(), pos, IndicatorMovingTime);
		AudioManager.inst.PlayGUISfx(GUI_SFX.WALKING, 0f);
		yield return new WaitForSeconds(IndicatorMovingTime);
		if (currentLevel.name.Replace("Level", "").Length < 5) {
	        Transform sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
	        sunray.parent = currentLevel.transform;
	        sunray.localPosition = Vector3.zero;
	        sunray.localScale = Vector3.one;
	        sunray.FindChild("Sparkle").GetComponent<tk2dAnimatedSprite>().Play();
	    }
		currentLevel.disabled = false;
		AudioManager.inst.PlayGUISfx(GUI_SFX.UNLOCK_LEVEL, 0f);
		// Clearing isPassLevel and saving at once makes the walk play only once, even if the app
		// closes before the brief opens.
		Main.inst.userInfo.isPassLevel = false;
		UserInfoManager.Save();

		yield return new WaitForSeconds(1f);
		// The coroutine waits while more than one finger is down, checking once a second, before
		// any popup opens.
		while (Input.touches.Length > 1) {
			Debug.LogWarning("LevelSelect.MoveAvatarToNextLevel() :Input Touch >=1");
			yield return new WaitForSeconds(1.0f);
		}
		
		// The share popup is keyed by 10000 plus the finished chapter. Its callback opens the new
		// level, so the brief follows the share.
		if (isPassChapter && (ServerUserManager.inst.IsLoggedIn || Application.isEditor) && isArrivedNewWorld) {
			//Show Popup Choose Share
			PopupManager.inst.SpawnPopup(POPUP_TYPE.SHAREPOPUP, (10000+this.lastLevelChapter).ToString(), delegate(string param) {
	        	OnClickLevelNode(currentLevel);
			});
		} else {
			int nextlevelId = System.Convert.ToInt32(currentLevel.name.Replace("Level", ""));
			// For border nodes, a tracking event named after the chapter's border level is logged
			// before opening.
			if (nextlevelId > 10000) {
				BorderLevel border = LevelDataManager.GetChapterBorder(nextlevelId);
				AdXUtillity.logEvent("Level_"+border.level);
			}
			OnClickLevelNode(this.currentLevel);
		}
		
		// Re-enables the previous-map plane, which the fly-in disabled, and returns control to the
		// player.
		if (flyToPreviousMapButton != null) flyToPreviousMapButton.disabled = false;
		stageScene = STAGE_NORMAL;
	}

	/// <summary>
	/// forbid hides each node, the story button and the islands by zero scale. disableAllNode also
	/// disables the buttons.
	/// </summary>
	private void SetChapterForbidden(Transform chapter, bool forbid, bool disableAllNode = false)
	{
		Color col = forbid? HiddingColor : new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
    	foreach (Button node in chapter.GetComponentsInChildren<Button>()) {
			node.transform.FindChild("Anim").animation.Stop();
  			node.transform.FindChild("Anim").localScale = forbid? Vector3.zero : Vector3.one;
			if (disableAllNode) {
				node.disabled = true;
			}
  		}
		chapter.FindChild("StoryButton").FindChild("Anim").localScale = forbid? Vector3.zero : Vector3.one;
		// Whatever forbid says, the story button stays hidden while the last unlocked level is
		// below 7.
		int lastUnlock = Main.inst.userInfo.GetLastUnlockedLevel(false);
		
		if(lastUnlock < 7){
			chapter.FindChild("StoryButton").FindChild("Anim").localScale = Vector3.zero;
		}
		
		// Islands are found as Island1, Island2 and so on, up to the first missing number, so a
		// gap in the numbering hides the rest from this loop.
		int islandNo = 1;
		Transform island = chapter.FindChild("Island" + islandNo);
		while (island != null) 
		{
			island.FindChild("Anim").localScale = forbid? Vector3.zero : Vector3.one;
			islandNo++;
			island = chapter.FindChild("Island" + islandNo);
		}
		
		// The RalrezoMap object is active only during the XMas event in passing countries, and
		// inactive in every other case.
		if (ralrezoMap == null) ralrezoMap = GameObject.Find("RalrezoMap");
		if (ralrezoMap!=null){
			if(currentPromotion!=null){
				if(currentPromotion.EventName == "XMas"){
					if(GoogleTime.IsCountryPass){
						ralrezoMap.SetActive(true);
					}else{
						ralrezoMap.SetActive(false);
					}
				}else{
					ralrezoMap.SetActive(false);
				}
			}else{
				ralrezoMap.SetActive(false);	
			}
            
		}
	}

	/// <summary>
	/// Reveals a chapter. It pans to the midpoint of its Focus1 and Focus2 markers, zooms so their
	/// span fills the screen, plays the islands and then the nodes, and hands on to StoryTelling.
	/// </summary>
	IEnumerator ShowingChapter(Transform chapter)
	{
		isArrivedNewWorld = true;
		int isl = 1;
		Transform island = chapter.FindChild("Island" + isl);
		Vector3 focus1Pos = chapter.FindChild("Focus1").position;
		Vector3 focus2Pos = chapter.FindChild("Focus2").position;
		Vector3 focusPos = (focus1Pos + focus2Pos)/2;
		GameObject focus = new GameObject("Focus");
		focus.transform.parent = chapter;
		focus.transform.position = focusPos;
		
		// The pan takes 2 seconds, and the wait below matches it.
		FocusToObject(focus.transform, true, 2f);
		
		yield return new WaitForSeconds(2);
		
		float startZoom = this.map.localScale.x;
		float st = 0f;
		
		float zoomOutWidth = Mathf.Abs(focus1Pos.x - focus2Pos.x);
		
		// The span between the markers is scaled to the screen width. Width 1280, a span of 640
		// and current scale 1.5 give 3.0.
		float zoomOut = (float)Screen.width / zoomOutWidth * this.map.localScale.x;
		Debug.Log("Unlock:: "+zoomOutWidth +":"+ Screen.width + ":" + zoomOut + " - " + focus1Pos.x + ":" + focus2Pos.x);

		// LoopZoom yields once per step, so this loop lets one frame pass per zoom step.
		foreach (bool isRunning in this.LoopZoom(zoomOut, focus.transform.localPosition)) {
			yield return null;
		}
		
		// Islands animate 0.2 seconds apart, in number order, until the first missing number.
		while (island!=null) {
			island.FindChild("Anim").animation.Play();
			isl++;
			island = chapter.FindChild("Island" + isl);
			yield return new WaitForSeconds(0.2f);
		}
		yield return new WaitForSeconds(0.5f);
		
		// Nodes scale in by level number, again 0.2 seconds apart.
		ButtonWithStar[] btnList = chapter.GetComponentsInChildren<ButtonWithStar>();
		System.Array.Sort(btnList, delegate(Button b1, Button b2){
		    return (int.Parse(b1.name.Replace("Level", "")) - int.Parse(b2.name.Replace("Level", "")));
		});
		
		foreach (ButtonWithStar button in btnList) {
			button.transform.FindChild("Anim").animation.Play("ScaleIN");
			yield return new WaitForSeconds(0.2f);
		}
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(1f);
		
		// The finishing stage must be set before StoryTelling so that Update records the tap it
		// waits for.
		stageScene = STAGE_FINISHING_CHAPTER;
		StartCoroutine(StoryTelling(chapter, null, true));
	
	}
	
	//display colored nodes only previous area or unlocked area	
	IEnumerator StoryTelling(Transform chapter, Transform nextChapter, bool showBalloon) {
		// Hides the story button, pans and zooms to the StoryFocus markers, and shows the button
		// again. If asked, it opens the story balloon until the next tap. It then returns to the
		// avatar at default zoom and chains to a chapter reveal or the avatar walk.
		BalloonPopupManager storyButton = chapter.FindChild("StoryButton").GetComponent<BalloonPopupManager>();
		storyButton.transform.FindChild("Anim").localScale = Vector3.zero;
		
		Vector3 focus1Pos = chapter.FindChild("StoryFocus1").position;
		Vector3 focus2Pos = chapter.FindChild("StoryFocus2").position;
		Vector3 focusPos = (focus1Pos + focus2Pos)/2;
		GameObject focus = new GameObject("Focus");
		focus.transform.parent = chapter;
		focus.transform.position = focusPos;
		FocusToObject(focus.transform, true, 2f);

		yield return new WaitForSeconds(2f);

		// Unlike ShowingChapter, the zoom target here uses the scale captured before any zoom
		// step.
		float startZoom = this.map.localScale.x;
		float st = 0f;		
		float zoomOutWidth = Mathf.Abs(focus1Pos.x - focus2Pos.x);
		float zoomOut = (float)Screen.width / zoomOutWidth * startZoom;
		Debug.Log("Unlock:: "+zoomOutWidth +":"+ Screen.width + ":" + zoomOut + " - " + focus1Pos.x + ":" + focus2Pos.x);
		// Eases the scale each frame and refocuses the marker point. The loop ends only when the
		// scale equals zoomOut exactly.
		while(this.map.localScale.x != zoomOut) {
			float sx = MathUtils.EaseOutQuad(startZoom, zoomOut, st);
			this.map.localScale = new Vector3( sx, sx, 1f); 
			FocusToObject (focus.transform);
			st += Time.deltaTime;
	         
			yield return null;
		}
		foreach (bool isRunning in this.LoopZoom(zoomOut, focus.transform.localPosition)) {
			yield return null;
		}
		
		// The button scales in only if it is still hidden. The one-second wait lets that animation
		// finish before the balloon opens.
		if (storyButton.transform.FindChild("Anim").localScale.x == 0) {
			storyButton.transform.FindChild("Anim").animation.Play("ScaleIN");
			storyButton.disabled = false;
			yield return new WaitForSeconds(1f);
		}

		if (showBalloon) {
			storyButton.ClickAction();
			
			// Clears pressed so that only a tap after the balloon opens, recorded by Update in the
			// finishing stage, closes it.
			this.pressed = false;

			while (this.pressed != true) {
				yield return null;
			}
			storyButton.DespawnAllBalloon();
		}
		
		// Pans back to the avatar over 2 seconds, then eases the zoom to ZoomDefault.
		FocusToObject(userIndicator.transform, true, 2f);
		yield return new WaitForSeconds(2f);
		foreach (bool isRunning in this.LoopZoom(ZoomDefault, userIndicator.transform.localPosition)) {
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		
		// With a next chapter, the reveal plays. Otherwise the avatar walks to the new node.
		if (nextChapter != null) {
			this.stageScene = STAGE_UNLOCKING_CHAPTER;
			StartCoroutine(ShowingChapter(nextChapter));
		} else {
			this.stageScene = STAGE_UNLOCKING_LEVEL;
			StartCoroutine(MoveAvatarToNextLevel());
		}
	}
	
	IEnumerator FirstFlyToNextMap()
	{
		flyToNextMapButton.disabled = true;		
		Transform airplane = flyToNextMapButton.transform.parent.FindChild("PlaneForth");
		if (airplane != null) {
			// The plane's world position is turned into the avatar parent's local space: the
			// offset is divided by the parent scale, and the avatar's z is kept.
			Vector3 target = (airplane.position - userIndicator.parent.position)/userIndicator.parent.localScale.x;
			target.z = userIndicator.localPosition.z;
			FocusToObject(airplane.position, true, IndicatorMovingTime);
			AnimationDriver.SetupMovingSprite(userIndicator.GetComponent<Transition>(), target, IndicatorMovingTime);
			yield return new WaitForSeconds(IndicatorMovingTime);
			
			userIndicator.FindChild("Anim").FindChild("Sprite").animation.Play("player_scaleout");
		}
		// Marks the flight as a first arrival, so FlyToNextMap keeps that state and the next map
		// plays its chapter reveal.
		flyToMapState = FlyingToMapType.FirstForth;
		StartCoroutine(FlyToNextMap());
	}
	
	IEnumerator FlyToNextMap()
	{
		// Stage 0 stops Update from polling input, and the GUI is hidden while the plane departs.
		stageScene = STAGE_NOT_READY;
		SetShowGUI(false);
		flyToNextMapButton.disabled = true;
		Transform airplane = flyToNextMapButton.transform.parent.FindChild("PlaneForth");
		if (airplane != null) {
			Vector3 target = airplane.position;
			FocusToObject(flyToNextMapButton.transform, true, 0.2f);
			
			yield return new WaitForSeconds(0.2f);
			
			airplane.animation.Play("GoForth_Start");
			// The next map loads only after the departure animation stops playing.
			while (airplane.animation.isPlaying) {
				yield return null;
			}
		}
		// A first arrival stays FirstForth. Any other forward flight is marked Forth for the next
		// scene.
		if (flyToMapState != FlyingToMapType.FirstForth) flyToMapState = FlyingToMapType.Forth;
		
		SceneManager.inst.LoadScene("LevelSelect" + (this.currentMapNo+1));
	}
	
	IEnumerator FlyBackToPreviuosMap()
	{
		stageScene = STAGE_NOT_READY;
		SetShowGUI(false);
		flyToPreviousMapButton.disabled = true;
		Transform airplane = flyToPreviousMapButton.transform.parent.FindChild("PlaneBack");
		if (airplane != null) {
			Vector3 target = airplane.position;
			FocusToObject(flyToPreviousMapButton.transform, true, 0.2f);
			
			yield return new WaitForSeconds(0.2f);
			
			airplane.animation.Play("GoBack_Start");
			while (airplane.animation.isPlaying) {
				yield return null;
			}
		}
		// The previous map will be entered in the Back state, which places the plane and plays the
		// return landing.
		flyToMapState = FlyingToMapType.Back;
		SceneManager.inst.LoadScene("LevelSelect" + (this.currentMapNo-1));
	}
	
	IEnumerator FirstFlyInFromPreviousMap()
	{
		// The map is set to APP_SCALE here, because Start skips the default zoom during a fly-in.
		map.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1f);
		// The chapter just past the previous map's last chapter is hidden and fully disabled
		// before its reveal plays.
		int lastChapter = LevelDataManager.GetLastChapterByMapNo(this.currentMapNo-1);
		Transform chapter = map.FindChild("Chapter" + (lastChapter+1));
		SetChapterForbidden(chapter, true, true);

		flyToPreviousMapButton.disabled = true;
		Transform airplane = flyToPreviousMapButton.transform.parent.FindChild("PlaneForth");
		if (airplane != null) {
			airplane.localScale = Vector3.one;
			
			yield return new WaitForSeconds(0.1f);
			airplane.localPosition = new Vector3(1414, -740, 0);
			airplane.animation.Play("GoForth_End");
		}
		FocusToObject(flyToPreviousMapButton.transform);
		
		while (airplane.animation.isPlaying) {
			yield return null;
		}
		SetShowGUI(true);
		flyToMapState = FlyingToMapType.None;
		// The avatar appears where the plane landed, keeping its own z.
		userIndicator.position = new Vector3(airplane.position.x, airplane.position.y, userIndicator.position.z);
		userIndicator.FindChild("Anim").FindChild("Sprite").animation.Play("player_scalein");
		
		yield return new WaitForSeconds(1f);
		// The landing ends in a chapter reveal rather than the normal stage. Swapping the plane
		// icons continues after the reveal starts.
		showingColor = HiddingColor;
		stageScene = STAGE_UNLOCKING_CHAPTER;
		StartCoroutine(ShowingChapter(chapter));
		
		yield return new WaitForSeconds(0f);
		airplane.FindChild("Anim").animation.Play("ScaleOUT");
		yield return new WaitForSeconds(.5f);
		flyToPreviousMapButton.transform.parent.FindChild("PlaneBack").FindChild("Anim").animation.Play("ScaleIN");
	}
	
	/// <summary>
	/// Plays an ordinary forward landing: the map is set to APP_SCALE, the plane lands, the GUI
	/// returns and the stage goes back to normal.
	/// </summary>
	IEnumerator FlyInFromPreviousMap()
	{
		map.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1f);
		flyToPreviousMapButton.disabled = true;
		Transform airplane = flyToPreviousMapButton.transform.parent.FindChild("PlaneForth");
		if (airplane != null) {
			airplane.localPosition = new Vector3(1414, -740, 0);
			airplane.localScale = Vector3.one;
			
			yield return new WaitForSeconds(0.1f);
			airplane.animation.Play("GoForth_End");
		}
		FocusToObject(flyToPreviousMapButton.transform);
		
		while (airplane.animation.isPlaying) {
			yield return null;
		}
		SetShowGUI(true);
		flyToMapState = FlyingToMapType.None;
		
		// Input comes back as soon as the plane has landed, while the icon swap is still
		// animating.
		stageScene = STAGE_NORMAL;
		yield return new WaitForSeconds(0f);
		airplane.FindChild("Anim").animation.Play("ScaleOUT");
		yield return new WaitForSeconds(.5f);
		flyToPreviousMapButton.transform.parent.FindChild("PlaneBack").FindChild("Anim").animation.Play("ScaleIN");
	    flyToPreviousMapButton.disabled = false;
		// Runs after landing, so a passport unlock that is still pending plays on arrival. Its
		// return value is not used.
		PlayUnlockNewChapterSequence();
	}
	
	/// <summary>
	/// Mirror of the forward landing for a return from the next map, ending with the next-map plane
	/// shown and enabled.
	/// </summary>
	IEnumerator FlyInFromNextMap()
	{
		map.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1f);
		flyToNextMapButton.disabled = true;
		Transform airplane = flyToNextMapButton.transform.parent.FindChild("PlaneBack");
		if (airplane != null) {
			airplane.localPosition = new Vector3(-1240, 746, 0);
			airplane.localScale = Vector3.one;
			
			yield return new WaitForSeconds(0.1f);
			airplane.animation.Play("GoBack_End");
		}
		FocusToObject(flyToNextMapButton.transform);
		while (airplane.animation.isPlaying) {
			yield return null;
		}
		SetShowGUI(true);
		flyToMapState = FlyingToMapType.None;
		
		stageScene = STAGE_NORMAL;
		yield return new WaitForSeconds(0f);
		airplane.FindChild("Anim").animation.Play("ScaleOUT");
		yield return new WaitForSeconds(.5f);
		flyToNextMapButton.transform.parent.FindChild("PlaneForth").FindChild("Anim").animation.Play("ScaleIN");
	    flyToNextMapButton.disabled = false;
	}
	
	/// <summary>
	/// Puts the target at the screen centre by subtracting half the screen in scaled units and
	/// keeping the camera's z. A target at x 1000 with halfScreen.x 320 and APP_SCALE 2 gives a
	/// camera x of 360.
	/// </summary>
	private void FocusToObject(Transform target, bool doAnimation = false, float movingTime = 2f) {
		Vector3 pos = new Vector3(target.position.x - halfScreen.x*Main.APP_SCALE, target.position.y - halfScreen.y*Main.APP_SCALE, this.transform.position.z);
	    if (doAnimation) {
	    	StartCoroutine(AnimateFocus(pos, movingTime));
	    } else {
		    SceneManager.inst.SetCameraPosition(pos);
		}
	}
	
	/// <summary>
	/// Same as the Transform version, for a world position.
	/// </summary>
	private void FocusToObject(Vector3 position, bool doAnimation = false, float movingTime = 2f) {
		Vector3 pos = new Vector3(position.x - halfScreen.x*Main.APP_SCALE, position.y - halfScreen.y*Main.APP_SCALE, this.transform.position.z);
	    if (doAnimation) {
	    	StartCoroutine(AnimateFocus(pos, movingTime));
	    } else {
		    SceneManager.inst.SetCameraPosition(pos);
		}
	}
	
	/// <summary>
	/// Eases the camera from its current position to the target with ease-in-out. A duration of 0
	/// or less jumps straight to the end.
	/// </summary>
	IEnumerator AnimateFocus(Vector3 target, float duration) {
		var timer = 0f;
		Vector3 _start = transform.position;
		float t = 0f;
		while (t < 1f) {
			// t is computed before the move, so the last frame of the loop places the camera at or
			// past the end of the easing curve.
			t = (duration > 0f) ? timer / duration : 1f;
			SceneManager.inst.SetCameraPosition(new Vector3(MathUtils.EaseInOutQuad(_start.x, target.x, t), MathUtils.EaseInOutQuad(_start.y, target.y, t), target.z));
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Consumed by a foreach inside coroutines that yield null per item, so each zoom step takes
	/// one frame.
	/// </summary>
	IEnumerable<bool> LoopZoom(float zoomTarget, Vector3 pos) {

		float t = 0f;
		float startZoom = this.map.localScale.x;
		// Keeps easing and refocusing on the map-centre target until the scale equals zoomTarget
		// exactly, starting from the scale at the first step.
		while(this.map.localScale.x != zoomTarget) {
			float xs = MathUtils.EaseOutQuad(startZoom, zoomTarget, t);
			this.map.localScale = new Vector3( xs, xs, 1f); 
			FocusToObject (focusTarget);
			t += Time.deltaTime;
	         
			yield return true;
		}
	}
	
	/// <summary>
	/// Spends passports on a chapter border node. It charges gold and adds the passports to the
	/// node's hiScore. Once the count is reached, it unlocks the next level and plays a flight or a
	/// chapter reveal. It returns true only when one of those started.
	/// </summary>
	private bool UnlockNewChapterByPassport(int levelId) {
		var userLevel = Main.inst.userInfo.userLevelData.Find(m => m.levelId == levelId);
		var borderData = LevelDataManager.GetChapterBorder(userLevel.levelId);
		// Counts map pieces bought, taken from the hiScore before the passports are added. Gold
		// and hiScore are already changed when any of the false returns below is reached.
		var bought = (3 - userLevel.hiScore);
		//decrement the gold
		Main.inst.userInfo.gold -= GameConfig.inst.PassportSale[userLevel.hiScore];
		// For example, hiScore 0 with 3 passports gives 3 bought, charges PassportSale[0], and
		// sets hiScore to 3 and passports to 0.
		userLevel.hiScore += Main.inst.userInfo.passport;
		Main.inst.userInfo.passport = 0;
		if (userLevel.hiScore >= borderData.requiredPassportNo) {
						if (Main.inst.userInfo.startLottoTime > 0) { // reset countdown
							Main.inst.userInfo.startLottoTime = 0;
						}
						
						// The border id minus 10000 gives the chapter number, so 10003 gives 3.
						var lastUnlockedLevel = levelId % 10000;
						
						// When the border closes this map's last chapter, the next level is
						// unlocked and the player flies to the next map as a first arrival.
						if (lastUnlockedLevel == LevelDataManager.GetLastChapterByMapNo(currentMapNo)) {
							var user = Main.inst.userInfo.userLevelData.Find (m => m.levelId == borderData.level + 1);
							
							// Returns false when the save data has no record for the level after
							// the border.
							if(user == null) {
							  	return false;	
							}
							
							Main.inst.userInfo.userLevelData.Find (m => m.levelId == borderData.level + 1).unlocked = true;
							
							ServerUserManager.inst.AddServerActivity(ActivityType.unlockedLevel, new string[] { (borderData.level + 1).ToString() });
							
							stageScene = STAGE_UNLOCKING_CHAPTER;
							// The border node's star is refreshed in place.
							prevLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + (10000 + currentChapter)); }) as ButtonWithStar;
							prevLevel.SetStar(10000 + currentChapter, false);
							StartCoroutine(FirstFlyToNextMap());
						} else if (lastUnlockedLevel < LevelDataManager.GetLastChapterByMapNo(currentMapNo)) {
							// For a chapter inside this map, the next level is unlocked, the next
							// chapter is revealed, and an unlock achievement is recorded.
							var user = Main.inst.userInfo.userLevelData.Find (m => m.levelId == borderData.level + 1);
							
							if(user == null) {
							  	return false;	
							}
							
							Main.inst.userInfo.userLevelData.Find (m => m.levelId == borderData.level + 1).unlocked = true;
						
						  ServerUserManager.inst.AddServerActivity(ActivityType.unlockedLevel, new string[] { (borderData.level + 1).ToString() });
							
							Transform unlockingChapter = map.FindChild("Chapter" + (lastUnlockedLevel + 1));
							prevLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + (10000 + currentChapter)); }) as ButtonWithStar;
							currentLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + (borderData.level + 1)); }) as ButtonWithStar;
							
							this.unlockingChapter = unlockingChapter;
							prevLevel.SetStar(10000 + currentChapter, false);
							showingColor = HiddingColor;
							stageScene = STAGE_UNLOCKING_CHAPTER;
							StartCoroutine(ShowingChapter(this.unlockingChapter));			
							string gaEvent = Main.inst.userInfo.levelId.ToString();
							AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.UnlockLevel, gaEvent);
							AchievementManager.SaveAchievementStatus();
						} else {// No more chapter
							return false;
						}
						if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn) 
		        			((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostUnlockIsland(ServerUserManager.inst.fbUser.Name);
						// For each piece bought, a placeholder friend score named "BUY" plus a
						// counter is added under this border level, along with a buy activity, and
						// the friend scores are then saved.
						if (bought > 0) {
						    var levelIdString = new List<string> () {
								levelId.ToString ()	
							};
						    if (ServerUserManager.inst.serverFriendScoreList != null) {
						    	if (ServerUserManager.inst.serverFriendScoreList.friendScoreList == null)
						    		ServerUserManager.inst.serverFriendScoreList.friendScoreList = new List<ServerFriendScore>();
						    	var serverFriendScore = ServerUserManager.inst.serverFriendScoreList.friendScoreList.Find(m => m.levelID == levelId);
						    	if (serverFriendScore == null) {
							    	serverFriendScore = new ServerFriendScore() { levelID = levelId, friendScores = new List<ServerFriendScoreDetail>()};
						        	ServerUserManager.inst.serverFriendScoreList.friendScoreList.Add(serverFriendScore);
						      	}
						      	for (int i = 1; i <= bought; i++) {
						        	serverFriendScore.friendScores.Add(new ServerFriendScoreDetail() { facebookID = "BUY"+i});
									ServerUserManager.inst.AddServerActivity(ActivityType.buyMapPiece, levelIdString.ToArray());
						      	}
						      	ServerUserManager.inst.Save();
						    }
						}
						// Pushes activities and saves the user either way once an unlock has
						// started.
						ServerUserManager.inst.DoPushActivity(null, null);
						UserInfoManager.Save();
						return true;
		} else return false;
	}

	// Show or hide the top and bottom GUI
	private void SetShowGUI(bool show) {
		// Each direction acts only on a real change of GUIShowing, so repeated calls do not replay
		// the animations. Showing the GUI also refreshes the gold text.
		if (show) {
			if (!GUIShowing) {
				GUIShowing = true;
				this.topGUI.gameObject.SetActive(true);
				this.botGUI.gameObject.SetActive(true);
				this.topGUI.FindChild("Anim").animation.Play("BARtop-In");
				this.botGUI.FindChild("Anim").FindChild("ButtonOption").FindChild("Anim").animation.Play("ScaleIN");
					
					// The achievement button is animated only for the Google Play channel.
					if (PurchaseUtility.AndroidDistributionChannel == PurchaseUtility.DistributionChanel.GooglePlay) {
						this.botGUI.FindChild("Anim").FindChild("ButtonAch").FindChild("Anim").animation.Play("ScaleIN");
					}
					
					goldText.text = Main.inst.userInfo.gold.ToString();
					goldText.Commit();
			}
		} else {
			if (GUIShowing) {
				GUIShowing = false;
				this.topGUI.FindChild("Anim").animation.Play("BARtop-Out");
				this.botGUI.FindChild("Anim").FindChild("ButtonOption").FindChild("Anim").animation.Play("ScaleOUT");
				if (PurchaseUtility.AndroidDistributionChannel == PurchaseUtility.DistributionChanel.GooglePlay) {
					this.botGUI.FindChild("Anim").FindChild("ButtonAch").FindChild("Anim").animation.Play("ScaleOUT");
				}
			}
		}
	}

	/// <summary>
	/// A positive message count starts the mail animation and shows the number. Zero stops the
	/// animation and hides the badge.
	/// </summary>
	private void UpdateMailCount() {
		if (mailButton == null) return;
		if (Main.inst.userInfo.messageCount > 0) {
			this.mailButton.transform.FindChild("Anim").animation.Play("MailAnimation");
			this.mailButton.transform.FindChild("Notification").gameObject.SetActive(true);
			tk2dTextMesh exclamation = (tk2dTextMesh) this.mailButton.transform.FindChild("Notification").FindChild("Exclamation").GetComponent<tk2dTextMesh>();
			Debug.Log("Message Count " + Main.inst.userInfo.messageCount);
			exclamation.text = Main.inst.userInfo.messageCount.ToString();
		    exclamation.Commit();
			
		} else {
			this.mailButton.transform.FindChild("Anim").animation.Stop("MailAnimation");
			this.mailButton.transform.FindChild("Notification").gameObject.SetActive(false);
		}
	}
	
	#endregion
	
	#region Message Handling
	
	/// <summary>
	/// Dispatches scene events: GUI show and hide, passport purchase, mail and gift refresh, full
	/// re-init, passport exchange and language reload. It returns true for every event.
	/// </summary>
	public override bool MessageReciever(MessageData data)
	{
        if (data.EventType == SceneEvent.Open) {// From ingame back into level
			this.SetShowGUI(true);
        } else if (data.EventType == SceneEvent.Ready) {// When screen swap occurs
			this.SetShowGUI(false);
		} else if (data.EventType == SceneEvent.BuyPassFromLevelNode) {
			// Uses the level id stored on the last node click, or the one ShowLottoPopup relies
			// on.
			UnlockNewChapterByPassport(Main.inst.userInfo.levelId);
		} else if (data.EventType == SceneEvent.ReceiveSceneEvent) {
			UpdateMailCount();
		} else if (data.EventType == SceneEvent.ReInitialize) {
			initial();
		} else if (data.EventType == SceneEvent.ReceiveGiftData) {
			RenderGiftIcon();
		
		} else if (data.EventType == SceneEvent.InternalExchangePassport) {
			//To eliminate potential lost in close app scenario.
			int levelId = Main.inst.userInfo.GetLastUnlockedLevel(true);
			
			//we need to calculate again by last unlocked level
			int lastUnlock = 10000 + LevelDataManager.GetCurrentChapterNo(levelId);
			
			// Recomputes the border node from the chapter of the last unlocked level, so it does
			// not depend on a level id from before an app restart.
			prevLevel = System.Array.Find(levelButtons, delegate(Button element) { return element.name == ("Level" + lastUnlock); }) as ButtonWithStar;
			
			// Below the coming-soon level, the border node's star is refreshed, and the chapter is
			// unlocked once its hiScore reaches 3.
			if(levelId < LevelDataManager.GetCommingSoonLevel()) {
				if(prevLevel) {
					prevLevel.SetStar(lastUnlock, false);
				}
			
				if (Main.inst.userInfo.GetLevelHiscore(lastUnlock) >= 3) {
					UnlockNewChapterByPassport(lastUnlock);
				}
			}
		} else if (data.EventType == SceneEvent.GetLatestLanguageFromServer) {
			this.UpdateLocalization();
		}
		return true;
	}
	
	/// <summary>
	/// Puts the user's picture on the avatar, destroys all old friend avatars, then builds one
	/// group per level where friends currently are.
	/// </summary>
	public void RenderFriendsProgress (string message ="") {
		if (ServerUserManager.inst.fbUser != null) {
			Transform sprite = this.userIndicator.FindChild("Anim").FindChild("Sprite");
			
			ServerUserManager.inst.fbUser.LoadPicture(sprite);

			float z = 0f;
		}
		
		if (friendIndGroupList != null && friendIndGroupList.Count > 0) {
			foreach (FriendIndGroup indGroup in friendIndGroupList) {
				if (indGroup.FriendIndList != null && indGroup.FriendIndList.Count > 0) {
			foreach (Transition child in indGroup.FriendIndList) {
						Destroy(child.gameObject);
					}
					indGroup.FriendIndList.Clear();
				}
			}
			friendIndGroupList.Clear();
		}
		
		// Nothing is rebuilt until both the friend progress and the friend list have loaded.
		if (ServerUserManager.inst.serverFriendProgressWithLastPlay != null && ServerUserManager.inst.fbFriendList != null) {
			foreach (ServerFriendsLatestLevelWithLastPlay friendLatestLevel in ServerUserManager.inst.serverFriendProgressWithLastPlay.friendLatestLevelList) {
				if (friendLatestLevel.currents.Length > 0) {
					int chapterNo = LevelDataManager.GetCurrentChapterNo(friendLatestLevel.levelID);
					Transform chapter = map.FindChild("Chapter" + chapterNo);
					if (chapter != null) {
						Transform level = chapter.FindChild("Level" + friendLatestLevel.levelID);
						// Levels whose chapter object is missing on this map are skipped, so only
						// this map's nodes get avatars.
						FriendIndGroup indGroup = new FriendIndGroup();
						int i = 0;
						foreach (string friendId in friendLatestLevel.currents) {
							Transform child = Instantiate(FriendIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
							child.parent = level;
							// Each new avatar starts 60 units right of its node, where Switch
							// places the first one.
							child.localPosition = new Vector3(60, 0, 0);
							child.localScale = FriendIndPrefab.localScale;
							FacebookFriend friend = ServerUserManager.inst.fbFriendList.GetFriendById(friendId);
							if (friend != null) friend.LoadPicture(child.FindChild("Sprite"));
							indGroup.FriendIndList.Add(child.GetComponent<Transition>());
							i++;
							// At most 4 avatars per node, so 6 friends at one level show 4.
							if (i>=4) break;
						}
						// Groups start expanded, so this first Switch collapses them into a stack.
						indGroup.Switch();
						friendIndGroupList.Add(indGroup);
					}
				}
			}
			
		}
	}
	
	private void CheckOutOfBorder() {	
		Vector3 mapPos = this.transform.localPosition * -1;
		
		safeBorderDistanceScale = SafeBorderDistance * map.localScale.x;
		Vector2 safeDistance = new Vector2(safeBorderDistanceScale, safeBorderDistanceScale);
		moveLowerLeftScale = MoveLowerLeft - safeDistance;
		moveUpperRightScale = MoveUpperRight + safeDistance;
		
		Vector3 tmpPos = new Vector3();
		if (mapPos.x - safeBorderDistanceScale < moveLowerLeftScale.x) {
		    tmpPos = this.transform.localPosition;
		    tmpPos.x = -moveLowerLeftScale.x - safeBorderDistanceScale;
		    this.transform.localPosition = tmpPos;
		} else if (mapPos.x + safeBorderDistanceScale > moveUpperRightScale.x) {
		    tmpPos = this.transform.localPosition;
		    tmpPos.x = -moveUpperRightScale.x - safeBorderDistanceScale;
		    this.transform.localPosition = tmpPos; 
		}
		
		if (mapPos.y - safeBorderDistanceScale < moveLowerLeftScale.y) {
		    tmpPos = this.transform.localPosition;
		    tmpPos.y = -moveLowerLeftScale.y - safeBorderDistanceScale;
		    this.transform.localPosition = tmpPos;
		} else if (mapPos.y + safeBorderDistanceScale > moveUpperRightScale.y) {
		    tmpPos = this.transform.localPosition;
		    tmpPos.y = -moveUpperRightScale.y - safeBorderDistanceScale;
		    this.transform.localPosition = tmpPos;
		}
	}
	
	/// <summary>
	/// Handles messages sent to LevelSelect only in the normal stage, but clears them in every
	/// case, so messages that arrive during a cutscene or fade are dropped, not kept.
	/// </summary>
	private void CheckSceneStateMessage() {
		List<MessageData> msgs = SceneStateManager.GetMessageDataListFromDestination(SceneEnum.LevelSelect);
		if (msgs != null && msgs.Count > 0) {
			Utils.LogWarning("LevelSelect.CheckSceneStateMessage() MSG.Count: " + msgs.Count);
		    // GotoScene returns to WelcomeScreen unless a fade is running. Open hides the GUI and
		    // shows the options popup.
		    if (this.stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal) {
				foreach(MessageData msg in msgs) {
			        if (msg.EventType == SceneEvent.GotoScene) {
						if (SceneManager.inst != null && !SceneManager.inst.IsFading()) {
							Utils.LogWarning("LevelSelect.CheckSceneStateMessage() msg.EventType: SceneEvent.GotoScene");
			        		SceneManager.inst.LoadScene("WelcomeScreen", false, true);
							SceneStateManager.ResetSceneState();
				        }
			        } else if (msg.EventType == SceneEvent.Open) {
						Utils.LogWarning("LevelSelect.CheckSceneStateMessage() msg.EventType: SceneEvent.Open");			        
					    this.SetShowGUI(false);
				        PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.OPTION, string.Empty);
			        }
				}
		    }
			SceneStateManager.ClearMessageDataFromDestination(SceneEnum.LevelSelect);
		}
	}
	
	/// <summary>
	/// Same gating and clearing for Play Games messages. Login switches the achievement icon to the
	/// trophy and sign-out switches it back to the Google icon.
	/// </summary>
	private void CheckPlayServiceMessage() {
		List<MessageData> msgs = GooglePlayServiceManager.GetMessageDataListFromDestination(SceneEnum.LevelSelect);
		if (msgs != null && msgs.Count > 0) {
			Utils.LogWarning("LevelSelect.CheckPlayServiceMessage() MSG.Count: " + msgs.Count);
		    if (this.stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal) {
				foreach(MessageData msg in msgs) {
			        if (msg.EventType == (int)GooglePlayServiceManager.PlayServiceEventType.LOGIN_SUCCESS) {
						Utils.LogWarning("LevelSelect.CheckPlayServiceMessage() msg.EventType: PlayServiceEventType.LOGIN_SUCCESS");
	            		achButton.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().Play("trophy");
			        } else if (msg.EventType == (int)GooglePlayServiceManager.PlayServiceEventType.SIGN_OUT) {
						Utils.LogWarning("LevelSelect.CheckPlayServiceMessage() msg.EventType: PlayServiceEventType.SIGN_OUT");		        
		            	achButton.transform.FindChild("Anim").FindChild("icon").GetComponent<tk2dAnimatedSprite>().Play("google");
			        }
				}
		    }
			GooglePlayServiceManager.ClearMessageDataFromDestination(SceneEnum.LevelSelect);
		}
	}
	
	/// <summary>
	/// Re-applies the translated top-bar labels and the story balloon texts after a language
	/// update.
	/// </summary>
	private void UpdateLocalization() {
  		this.setTopGUIText();
        foreach (BalloonPopupManager balloonButton in this.balloonButtons) {
			balloonButton.StorySetText();
        }
	}
	
	#endregion
	
#region Other methods
	/// <summary>
	/// Ends the passport countdown. It closes all popups, gives the last unlocked node a hiScore of
	/// 3, and queues a passport purchase message to this scene, which MessageReciever turns into
	/// UnlockNewChapterByPassport.
	/// </summary>
	private void ShowLottoPopup() {	
		PopupManager.inst.DespawnAllPopup();
		
		Main.inst.userInfo.SetLevelHiscore(Main.inst.userInfo.GetLastUnlockedLevel(false), 3);
		MessageData msgData = new MessageData();
	    msgData.EventType = SceneEvent.BuyPassFromLevelNode;
		msgData.From = SceneEnum.GameScene;
		msgData.To = SceneEnum.LevelSelect;
		
		SceneManager.inst.PushMessageData(msgData);
		
		// Zeroing the start time stops UpdatePassport from firing again.
		Main.inst.userInfo.countDownStartTime = 0;
		UserInfoManager.Save();
	}
	
	/// <summary>
	/// Starts an unlock if the border node of the last unlocked chapter already has a hiScore of 3
	/// or more but the level after it is still locked. It returns true when a sequence began.
	/// </summary>
	private bool PlayUnlockNewChapterSequence() {
		int levelId = Main.inst.userInfo.GetLastUnlockedLevel(true);
		int lastUnlock = 10000 + LevelDataManager.GetCurrentChapterNo(levelId);
		BorderLevel borderLevel = LevelDataManager.GetChapterBorder(lastUnlock);
		var chapterBorderUserData = Main.inst.userInfo.userLevelData.Find(m => m.levelId == lastUnlock);
		if(borderLevel != null && chapterBorderUserData.hiScore >= 3) {
			var user = Main.inst.userInfo.userLevelData.Find(m => m.levelId == borderLevel.level+1);
			if(user != null && !user.unlocked) {
				if (UnlockNewChapterByPassport(lastUnlock)) {
					var lastUnlockButton = Array.Find(levelButtons, delegate(Button element) { return element.name == "Level" + lastUnlock; });
	        		// Moves the avatar to the border node's local position without adding the
	        		// chapter offset.
	        		userIndicator.localPosition = new Vector3(lastUnlockButton.transform.localPosition.x, lastUnlockButton.transform.localPosition.y, -215f);
					
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Clears and rebuilds the 3-star and unlock achievement progress from every saved level, then
	/// saves the status.
	/// </summary>
	private void SyncDataWithAchievementManager() {
		Utils.LogWarning("LevelSelect.SyncDataWithAchievementManager()");
		if (Main.inst != null) {
			//Clear Existing Data
			AchievementManager.ClearAchievementProgressBeforeSyncWithSaveData(AchievementEventDefinition.EventDataType.Attain3Stars);
			//Init the Achievement Status with the star>=3
			List<UserLevelData> userStarLevels = (from lv in Main.inst.userInfo.userLevelData 
				where Main.inst.userInfo.GetLevelStar(lv.levelId) == 3 
				select lv).ToList<UserLevelData>();

			foreach (UserLevelData level in userStarLevels) {
				AchievementManager.SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType.Attain3Stars, 1, level.levelId.ToString());	
			}

			List<UserLevelData> unlockedLevels = (from lv in Main.inst.userInfo.userLevelData 
				where lv.unlocked == true 
				select lv).ToList<UserLevelData>();
			
			AchievementManager.ClearAchievementProgressBeforeSyncWithSaveData(AchievementEventDefinition.EventDataType.UnlockLevel);
			foreach (UserLevelData level in unlockedLevels) {
				AchievementManager.SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType.UnlockLevel, 1, level.levelId.ToString());	
			}
			
			AchievementManager.SaveAchievementStatus();		
		}
	}
	
	/// <summary>
	/// The invite time is stored before the check, so the cooldown starts even when no popup is
	/// shown.
	/// </summary>
	private void ShowInvitePopup() {
		PopupManager.inst.DespawnAllPopup();
		Main.inst.userInfo.lastInviteTime = DateTime.Now.ToFileTime();
		// The popup shows only if there are friends to invite: friends with 0 idle days, or
		// friends who have not installed.
		if (
			//Need friend list of friends installed apps but does not play the game
			ServerUserManager.inst.GetFreindsFbidByIdleDays(0).Count > 0
			|| ServerUserManager.inst.fbFriendNotInstallList.GetFacebookFriendsList().Count > 0
		) {
			// Show Invitation Popup
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.INVITEPOPUP, string.Empty);
		}
		UserInfoManager.Save();
	}
	
	/// <summary>
	/// The first call stores an expiry three days ahead of Google time in PlayerPrefs and shows the
	/// popup.
	/// </summary>
	private void ShowSummerPopup(){
		isSummerPopup = true;
		string expireDate;
		if(PlayerPrefs.GetString("ExpireDate")==null || PlayerPrefs.GetString("ExpireDate")==string.Empty){
			expireDate = (GoogleTime.LocalGoogleTime.AddDays(3).ToBinary()).ToString();
    		PlayerPrefs.SetString("ExpireDate",expireDate);
    		PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.SUMMERPOPUP, string.Empty);
		}else{
			expireDate = PlayerPrefs.GetString("ExpireDate");
			// The stored value is a DateTime in binary form, written as a number string.
			DateTime date = System.DateTime.FromBinary(System.Convert.ToInt64(expireDate));
			TimeSpan diff = date - GoogleTime.LocalGoogleTime;
			Debug.Log(diff.ToString());
			// Later, the popup shows only while at least one whole day remains and it has not yet
			// been shown in this process. One day and 5 hours left shows it, and 20 hours does
			// not.
			if(diff.Days>0){
				if(isCheckSummer==false){
					PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.SUMMERPOPUP, string.Empty);
				}
			}
		}
		isCheckSummer = true;
	}
	
	/// <summary>
	/// Destroys the old markers, then puts a plus marker on each node with a gift amount above
	/// zero, but only for chapters present on this map.
	/// </summary>
	public void RenderGiftIcon(){
		foreach (Transform icon in giftIconList) {
			if (icon != null) Destroy(icon.gameObject);
		}
		giftIconList.Clear();
		foreach (GiftData data in GiftManager.inst.UserGiftData.GiftData) {
			if (data.amount > 0) {
				int chapterNo = LevelDataManager.GetCurrentChapterNo(data.levelId);
				Transform chapter = map.FindChild("Chapter" + chapterNo);
				if (chapter != null) {
					Transform level = chapter.FindChild("Level" + data.levelId);
					Transform child = Instantiate(PlusIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
					child.parent = level;
					child.localPosition = new Vector3(-4, -12, -1);
					child.localScale = PlusIndPrefab.localScale;
					giftIconList.Add(child);
				}
			}
		}
	}
	
	/// <summary>
	/// true re-reads the event for the current time and false clears it. Either way the shop icon
	/// is updated.
	/// </summary>
	private void SuccessCheckTime(bool promotion) {
		if (promotion) {
			currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
		} else {
			currentPromotion = null;
		}
		ChangeShopSprite();
	}
	
	private void ChangeShopSprite() {
		if (topGUI != null) {
			tk2dSprite shopSprite = topGUI.FindChild("Anim").FindChild("ShopPanel").FindChild("Button").FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
			// Only the Valentine event changes the icon here, and any other state resets it to the
			// plain shop sprite.
			if (currentPromotion != null && currentPromotion.EventName == "Valentine") {
				shopSprite.SetSprite("cupid_arrow");
			} else {
				shopSprite.SetSprite("Shop");
			}
		}
	}
	
	/// <summary>
	/// The shop and mail labels come from Localization resources in upper case.
	/// </summary>
	private void setTopGUIText() {
		Transform shopPanel = topGUI.FindChild("Anim").FindChild("ShopPanel");
		Transform mailPanel = topGUI.FindChild("Anim").FindChild("MailPanel");
		Localization.setLocalizeText(shopPanel, "Text", Localization.res.BeachShop.ToUpper());
		Localization.setLocalizeText(mailPanel, "Text", Localization.res.Mail.ToUpper());
	}
	
	#endregion
	/// <summary>
	/// A stack of up to four friend avatars at one node. A tap toggles it between a 2 by 2 grid and
	/// a tight fan.
	/// </summary>
	private class FriendIndGroup {
		
		public bool IsExpanded = true;
		public List<Transition> FriendIndList = new List<Transition>();
		/// <summary>
		/// Grid spacing between avatars, in the node's local units.
		/// </summary>
		private float gap = 45;
		
		public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
			foreach (Transition child in FriendIndList) {
				// Only a release counts, when the ray hits any avatar's Sprite collider.
				if (released) {
					Bounds mouBounds = child.transform.FindChild("Sprite").collider.bounds;
					if (mouBounds.IntersectRay(ray)) {
						this.Switch();
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void Switch() {
			IsExpanded = !IsExpanded;
			
			if (IsExpanded) {
				// Grid slots from the node: (60, 0), (105, 0), (60, -45) and (105, -45). Any
				// avatar after the fourth would share the last slot. z carries the index.
				int i = 0;
				Vector4 dest = Vector4.zero;
				foreach (Transition child in FriendIndList) {
					if (i == 0) {
						dest = new Vector4(60, 0, i, 0);
					} else if (i == 1) {
						dest = new Vector4(60 + gap, 0, i, 0);
					} else if (i == 2) {
						dest = new Vector4(60, -gap, i, 0);
					} else {
						dest = new Vector4(60 + gap, -gap, i, 0);
					}
					AnimationDriver.SetupMovingSprite(child, dest, 0.3f);
					i++;
				}
			} else {
				Vector4 dest = new Vector4(60, 0, 0, 0);
				int i = 0;
				foreach (Transition child in FriendIndList) {
					// The collapsed fan shifts each avatar 5 units right, so three avatars sit at
					// x 60, 65 and 70 with z set to 0, 1 and 2.
					dest.x = 60 + i*5;
					dest.z = i;
					AnimationDriver.SetupMovingSprite(child, dest, 0.3f);
					i++;
				}
			}
		}
	}
}
