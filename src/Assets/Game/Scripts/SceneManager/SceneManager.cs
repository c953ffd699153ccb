/*
 * Drives scene transitions for the game and keeps loader and fade overlays lined up with the
 * active camera; one instance persists across level loads. LoadScene only records the target and
 * sets state to Destroying. Update then waits for PopupManager to be clean, switches to Loading
 * and starts StartLoader, which tears down the old camera and map, loads the new level additively
 * and either runs LoadSceneDone at once or first holds on an ad screen. While Loading, Update
 * builds a mini loader or an ads loader and feeds input to ProcessInput; once LoadSceneDone sets
 * Normal, Update destroys that loader. A fade works by copying a screenshot onto a screen block
 * and playing its FadeOut node.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GameScene;
using MilenorUtility = NestCode.Utility;

/**
 * For loading another scene
 * */

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the latest instance; DontDestroyOnLoad keeps that object alive through
    /// every additive level load below.
    /// </summary>
    public static SceneManager inst;

    /// <summary>
    /// Root of the loaded scene, found by the name "Camera"; StartLoader renames the old one
    /// "PrevCamera" so the lookup after the new level loads finds the new root.
    /// </summary>
    public GameObject currentScene;				// current opened scene 
    public GameObject mask;

    /// <summary>
    /// Cycle: LoadScene sets Destroying, Update moves it to Loading once popups are gone, and
    /// LoadSceneDone returns it to Normal.
    /// </summary>
    public enum ScenceState {
        Loading,
        Normal,
        Destroying,
    }
    public ScenceState state = ScenceState.Normal;

    // the pages by name: where PushMessageData delivers (MessageData.DestinationEnum) or where a page hears the Back key (PageDestination)
    public enum SceneName {
        MAP_SCENE = (int)MessageData.DestinationEnum.LEVEL_SELECT,
        GAME_SCENE = (int)MessageData.DestinationEnum.LEVEL_SELECT,
        LANGUAGE_POPUP = (int)PageDestination.LanguageScene,
        INVITE_POPUP = (int)PageDestination.MessageCenterScene,
    }

    public enum EScene {
        Popup_UnlockLevel = (int)MessageData.DestinationEnum.LEVEL_SELECT,
    }

    /// <summary>
    /// Holds the requested name; for LevelSelect, StartLoader appends the map number to it.
    /// </summary>
    public string currentSceneName;
    public string previousSceneName;

    [HideInInspector]
    public GameObject previousScene;				// previous scene

    public Transform screenBlockPrefab;
    public Transform miniLoaderPrefab;
    public Transform adsLoaderPrefab;
    public Transform airplaneForth;
    public Transform airplaneBack;
    public Transform airplaneBG;

    public Transform adsLoaderMilenor;

    // objects to fade in/out 
    private Transform miniLoader;

    /// <summary>
    /// Child "MapFocusTarget" of the new scene's "Map", found in LoadSceneDone and kept at screen
    /// centre relative to the camera.
    /// </summary>
    private Transform mapFocusTarget;

    private float DPI;
    /// <summary>
    /// Screen centre in pixels, set in Start; on a 1280x720 screen it is (640, 360, 0). Used to
    /// place the mini loader and the screenshot sprite.
    /// </summary>
    private Vector3 initPos;
    private Transform adsLoader;
    private ClickItem screenBlock;

    /// <summary>
    /// Chosen in LoadScene; picks which loader Update builds and whether StartLoader runs the ad
    /// countdowns.
    /// </summary>
    private bool toShowAds;
    private bool showFading;
    /// <summary>
    /// True from SpawnFadingScreen until DespawnScreenBlock; StartLoader and LoadSceneDone poll it
    /// to wait for a fade.
    /// </summary>
    private bool isFading;
    /// <summary>
    /// Set by ProcessInput when the continue button fires; ends the second ad wait in StartLoader
    /// early.
    /// </summary>
    private bool clickContinue;
    /// <summary>
    /// Counts down in StartLoader; CheckSceneStateMessage only acts on CloseApp while it is zero or
    /// below.
    /// </summary>
    private float adsDelayTime;

    private Button buttonContinue;
    private Button buttonNext;
    private ClickItem buttonLostCubesAds;

    private Texture2D screenShot;
    private MilenorManager milenorManager;

    #region implementation
    /// <summary>
    /// A MilenorManager must already be in the scene, because the result of the first lookup is
    /// dereferenced directly.
    /// </summary>
    private void Awake()
    {
        Debug.Log("!!!!!!!!! SceneManager.Awake()");
        inst = this;
        DontDestroyOnLoad(gameObject);

        string feed = "googleplay";

        GameObject thisMilenorObject = FindObjectOfType<MilenorManager>().gameObject;
		milenorManager = FindObjectOfType<MilenorManager> ();
        MilenorAds.StartSession();

        MilenorUtility.Init(thisMilenorObject, Debug.isDebugBuild, feed, "1.25.15", string.Empty);
    }

    // Use this for initialization
    void Start()
    {
        DPI = Screen.dpi;
        // Screen.dpi reports 0 when the device gives no value, so a fixed fallback is used.
        if (DPI == 0)
        {
            DPI = 163;
        }


        initPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);

        Utils.LogWarning("SceneManager:Start() "); 

        EtceteraAndroid.initTTS();
        string UID = SystemInfo.deviceUniqueIdentifier;
        Utils.LogWarning("UID : " + UID); 
        // Init must run before SetCurrentSceneState; Update also calls SceneStateManager.Update
        // every frame.
        SceneStateManager.Init();
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.SceneManager);
    }
    #endregion

    #region public method
    /// <summary>
    /// Both camera movers dereference currentScene before OnChangeCameraPosition checks it, so
    /// currentScene must be set.
    /// </summary>
    public void SetCameraPosition(Vector3 newPos)
    {
        currentScene.transform.position = newPos;
        OnChangeCameraPosition();
    }

    public void TranslateCamera(Vector3 diff)
    {
        currentScene.transform.Translate(diff);
        OnChangeCameraPosition();
    }

    /// <summary>
    /// Overlays fall into two groups: mask, mini loader, screen block and the ServerUserManager
    /// object copy the camera root's position, with the block moved 0.3 along z; the ads loader and
    /// map focus target use the camera component's position plus half the screen, so a camera at
    /// the origin on 1280x720 gives (640, 360).
    /// </summary>
    public void OnChangeCameraPosition()
    {
        if(currentScene != null)
        {
            if(mask != null)
            mask.transform.position = currentScene.transform.position;

            if (screenBlock != null)
                screenBlock.transform.position = new Vector3(
                        currentScene.transform.position.x,
                        currentScene.transform.position.y,
                        currentScene.transform.position.z + 0.3f);
        
            if (miniLoader != null)
            miniLoader.transform.position = currentScene.transform.position;

            if (adsLoader != null)
			{
				Vector3 pos = currentScene.camera.transform.position;
				pos.x += Screen.width * 0.5f;
				pos.y += Screen.height * 0.5f;
				// The ads loader's depth is pinned to a fixed z rather than offset from the
				// camera.
				pos.z = -17f;
                adsLoader.transform.position = pos;
			}

            if (mapFocusTarget)
            {
                Vector3 pos = currentScene.camera.transform.position;
                pos.x += Screen.width * 0.5f;
                pos.y += Screen.height * 0.5f;

                mapFocusTarget.position = pos;
            }

            if(ServerUserManager.inst != null)
            {
                ServerUserManager.inst.transform.position = currentScene.transform.position;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
		// Polled every frame; Initialize is called again each frame until isInitialized reports
		// true.
		if (MilenorManager.isInitialized == false)
        {
			milenorManager.Initialize();
        }

        if (state == ScenceState.Loading)
        {
			#region create loader ui
            if (!toShowAds)
            {
                // Built once per load; the null check stops a rebuild on later Loading frames.
                if (miniLoader == null)
                {
                    Vector3 pos = currentScene.camera.transform.position;
					pos.x += Screen.width * 0.5f;
					pos.y += Screen.height * 0.5f;
                    pos.z += 0.305f;

                    // The Instantiate position does not hold: the clone is parented to a new root
                    // at the origin and given initPos plus one on z, so on 1280x720 it ends at
                    // (640, 360, 1).
                    miniLoader = new GameObject("MiniLoader").transform;
                    Transform tmpTransform = Instantiate(miniLoaderPrefab, pos, Quaternion.identity) as Transform;
                    tmpTransform.parent = miniLoader;
                    tmpTransform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);

                    Vector3 tmpPos = initPos;
                    tmpPos.z += 1;
                    tmpTransform.localPosition = tmpPos;

                    Transform Background = tmpTransform.FindChild("Background");
                    Transform LogoNode = tmpTransform.FindChild("LogoNode");
                    Transform LoadingText = tmpTransform.FindChild("LoadingText");

                    Background.localPosition = new Vector3(0, 0, 0);
                    Background.localScale = new Vector3(1, 1.109f, 1);

                    // Offsets are divided by APP_SCALE so they equal pixel offsets after the
                    // clone's scale; at height 720 and scale 1 the logo sits 160 up and the text
                    // 90 down.
                    LogoNode.localPosition = new Vector3(0, Screen.height / (4.5f * Main.APP_SCALE), -0.001f);
                    LoadingText.localPosition = new Vector3(0, -Screen.height / (8f * Main.APP_SCALE), -0.001f);

                    Localization.setLocalizeText(LoadingText.transform, "Text", Localization.res.Loading.ToUpper());

                    miniLoader.position = Vector3.zero;
                }
            }
            else
            {
                // The first Loading frame creates the ads loader; every later frame takes the else
                // branch and routes input to it.
                if (adsLoader == null)
                {
                    bool isTipOfDay = false;

                    Vector3 pos = currentScene.camera.transform.position;
                    pos.x += Screen.width * 0.5f;
                    pos.y += Screen.height * 0.5f;
					pos.z = -17f;

                    // The tip-of-the-day prefab is used when AdsLoaderManager asks for it for the
                    // current level; otherwise an ad is shown and the other loader prefab is used.
                    if (AdsLoaderManager.inst.IsShowTipOfTheDay(Main.inst.userInfo.levelId))
                    {
                        adsLoader = Instantiate(adsLoaderPrefab, pos, Quaternion.identity) as Transform;
                        isTipOfDay = true;

                        if (Main.inst.userInfo.ticket <= 0)
                        {
                            Utils.LogWarning("SceneManager.Update() Ticket is 0");
                        }

                    }
                    else
                    {
                        System.Random rand = new System.Random();
                        int rndNum = rand.Next(0, 100);
                        Debug.Log("[MilenorAds]: Show Ad :" + rndNum);
                        // If the LevelStartInterstitial video isn't ready, the PauseMenuPromo ad
                        // is shown instead; StartLoader hides that ad when the wait ends.
                        if (MilenorUtility.IsAdsReady("LevelStartInterstitial") == false)
                        {
                            MilenorAds.ShowAd("PauseMenuPromo");
                        }
                        else
                        {
                            MilenorUtility.ShowVideoAds("LevelStartInterstitial", string.Empty);
                        }

                        adsLoader = Instantiate(adsLoaderMilenor, pos, Quaternion.identity) as Transform;
                        Localization.setLocalizeText(adsLoader.FindChild("ContentGrp").FindChild("Anim").FindChild("plank").transform,
                            "Text", Localization.res.News.ToUpper());
                        Localization.setLocalizeText(adsLoader.FindChild("LoadingText").transform, "Text", Localization.res.Loading.ToUpper());
                    }

					float scale = Main.APP_SCALE;
					adsLoader.transform.localScale = new Vector3(scale, scale, 1);

                    // The tip-of-the-day loader has its ButtonMore and ClickAds children stored
                    // when they exist, so ProcessInput can react to them.
                    if (isTipOfDay)
                    {
						Localization.setLocalizeText(adsLoader.FindChild("LoadingText").transform, "Text", Localization.res.Loading.ToUpper());

						// start AdsLoaderManager
                        AdsLoaderManager.inst.InitializeAds(Main.inst.userInfo.levelId, adsLoader, buttonNext);

                        //// get the next button
                        Transform nextButtonTrans = adsLoader.FindChild("ContentGrp").FindChild("Ads").FindChild("ButtonMore");
                        if (nextButtonTrans != null)
                        {
                            buttonNext = nextButtonTrans.GetComponent<Button>();
                        }

                        // get the disclaimer
                        Transform lostCubesTrans = adsLoader.FindChild("ContentGrp").FindChild("Ads").FindChild("ClickAds");
                        if (lostCubesTrans != null)
                        {
                            buttonLostCubesAds = lostCubesTrans.GetComponent<ClickItem>();
                        }
                    }
                }
                else
                {
                    // screen block the input until scene is loaded
                    if (!Application.isEditor)
                    {
                        foreach (Touch touch in Input.touches) 
                        {
                            if (ProcessInput( 
                                touch.phase == TouchPhase.Began, 
                                touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary, 
                                touch.phase == TouchPhase.Ended,
                                touch.position, 
                                touch.fingerId 
                            )) 
                            {
                                
                            }
                        }
                    }
                    else
                    {
                        if (ProcessInput(
                                        Input.GetMouseButtonDown(0),
                                        Input.GetMouseButton(0),
                                        Input.GetMouseButtonUp(0),
                                        Input.mousePosition,
                                        0)) 
                        {
                            
                        }
                    }
                }
            }
			#endregion
        }

        else if (state == ScenceState.Normal)
        {
			#region hide loader ui

            //destroy all loaders
            if (!toShowAds && miniLoader != null)
            {
                Destroy(miniLoader.gameObject);
            }
            else if (adsLoader != null)
            {
                Destroy(adsLoader.gameObject);
                toShowAds = false;
            }
			#endregion
        }
        else if (state == ScenceState.Destroying && PopupManager.inst.IsClean() == true)
        {
            state = ScenceState.Loading;  
            SceneStateManager.IsLoading = true; 
            StartCoroutine(StartLoader(currentSceneName));
        }

        // These run every frame in every state, after the state handling above.
        SceneStateManager.Update();

        CheckSceneStateMessage();
		AchievementManager.Update ();
    }
    #endregion
    /// <summary>
    /// Routes a message by its To value to the matching component on currentScene. If currentScene
    /// is null, the component is missing or the destination has no case, the message is dropped;
    /// SPLASH_SCREEN is accepted but does nothing.
    /// </summary>
    public void PushMessageData (MessageData messageData)
    {
        if (currentScene != null)
        {
            switch (messageData.To)
            {
                case (int)MessageData.DestinationEnum.LEVEL_SELECT:
                    LevelSelect levelSelectScene = currentScene.GetComponent<LevelSelect>();
                    if (levelSelectScene != null)
                        levelSelectScene.MessageReciever(messageData);
                    break;
                
                case (int)MessageData.DestinationEnum.GAME_SCENE:
                    GameScene.GameSceeneManager scene = currentScene.GetComponent<GameScene.GameSceeneManager>();
                    if (scene != null)
                        scene.MessageReciever(messageData);
                    break;

                case (int)MessageData.DestinationEnum.SPLASH_SCREEN:
                    break;

                case (int)MessageData.DestinationEnum.POPUP_MANAGER:
                    PopupManager.inst.MessageReciever(messageData);
                    break;

            }
        }
    }

    #region Scene Loader and Transition
    // Load another scene
    public void LoadScene(string sceneName, bool toShowAds = false, bool fading = true)
    {
        Debug.Log("Load " + sceneName);

        if (state == ScenceState.Normal)
        {
			if (toShowAds == true)
			{
				toShowAds = AdsLoaderManager.inst.IsAdsNeeded(Main.inst.userInfo.levelId);
			}

            this.toShowAds = toShowAds;
            showFading = fading;

            previousSceneName = currentSceneName;
            currentSceneName = sceneName;

            PopupManager.inst.DespawnAllPopup();

            state = ScenceState.Destroying;
        }
    }
    // coroutine for destroy all objects, load next scene and unload previous scene 
    IEnumerator StartLoader(string loadSceneName)
    {
        SceneStateManager.IsLoading = true;
        state = ScenceState.Loading;

        // Renaming frees the names "Map" and "Camera" so the lookups after the additive load find
        // the new scene's objects.
        GameObject map = GameObject.Find("Map");
        if (map)
        {
            map.name = "PrevMap";
        }

        currentScene.name = "PrevCamera";

        if (loadSceneName == "LevelSelect" || loadSceneName == "LevelSelect")
        {
            // The map comes from the current level if one is set, else from the last unlocked
            // level; a result of 2 loads "LevelSelect2".
            if (Main.inst.currentLevelData != null)
            {
                loadSceneName += LevelDataManager.GetCurrentLevelMap(Main.inst.currentLevelData.id);
            }
            else
            {
                loadSceneName += LevelDataManager.GetCurrentLevelMap(Main.inst.userInfo.GetLastUnlockedLevel());
            }
            currentSceneName = loadSceneName;   // the map's number too (FriendPanel reads it)
        }

        // Yields one frame when the loader for the chosen mode doesn't exist yet, so Update can
        // build it before teardown; it does not wait longer than that.
        if (toShowAds == false && miniLoader == null)
        {
            yield return null;
        }
        else if (toShowAds == true  && adsLoader == null)
        {
            yield return null;
        }

        //destroy all objects in current scene
        currentScene.GetComponent<BaseScene>().Destroy();

        // Change Music according to Scene
        if (loadSceneName.Equals("GameScreen"))
        {
            // The level's bgm string is parsed as a BGM value; any failure, including a missing
            // level, falls back to GAMEPLAY.
            ServerUserManager.inst.RemoveSyncStatus();
            // If gamescene, play music according to current level data. 
            // Play gameplay music as a default.
            try
            {
                BGM type = (BGM)Enum.Parse(typeof(BGM), Main.inst.currentLevelData.bgm);
                AudioManager.inst.PlayBGM(type, true);
            }
            catch
            {
                AudioManager.inst.PlayBGM(BGM.GAMEPLAY, true);
            }

            // Append the background number of the level to the scene name
            string backgroundName = Main.inst.currentLevelData.backgroundName;
            // A trailing digit of the level's background name picks the scene variant: "forest3"
            // loads "GameScreen3", while "forest" leaves the name unchanged.
            string backgroundNumber = backgroundName[backgroundName.Length - 1].ToString();
            int number;
            if (int.TryParse(backgroundNumber, out number))
            {
                loadSceneName += backgroundNumber;
            }
        }
        else
        {
            // If Menu Scene, play menu music.
            AudioManager.inst.PlayBGM(BGM.MENU_MAP, true);
        }

        if (showFading)
        {
            // The camera is reset to the origin first so the screen block and overlays line up
            // with it.
            SetCameraPosition(Vector3.zero);
            SpawnFadingScreen();
            //Spawn screen block before we actually destroy things.
            yield return 0;

            if (currentScene)
            {
                foreach(Transform children in currentScene.transform)
                {
                    Destroy(children.gameObject);
                }
            }

            if (map)
            {
                foreach(Transform children in map.transform)
                {
                    Destroy(children.gameObject);
                }
                Destroy(map);
            }

            Resources.UnloadUnusedAssets();

            StartCoroutine(PlayFadeTransition());
            // Polls every 0.1 seconds until DespawnScreenBlock clears isFading.
            while (isFading)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // Same teardown without the screenshot and fade.
            SetCameraPosition(Vector3.zero);

            if (currentScene)
            {
                foreach (Transform children in currentScene.transform)
                {
                    Destroy(children.gameObject);
                }
            }

            if (map)
            {
                foreach (Transform children in map.transform)
                {
                    Destroy(children.gameObject);
                }
                Destroy(map);
            }

            Resources.UnloadUnusedAssets();
        }

        LoaderScene.isFinishFileUpdate = true;
        yield return new WaitForSeconds(0.1f);

        // Load the new scene
        AsyncOperation async = Application.LoadLevelAdditiveAsync(loadSceneName);
        yield return async;

        // Destroy the previous camera
        Destroy(currentScene);

        currentScene = GameObject.Find("Camera");
        mask = GameObject.Find("Camera Mask");

        yield return new WaitForSeconds(0.1f);

        //make sure skip view when info is active
        if (!toShowAds)
        {
            StartCoroutine(LoadSceneDone());
        }
        else
        {
            adsDelayTime = GameConfig.inst.StaticAdsRemainingTime;
            // First wait is StaticAdsRemainingTime seconds; the second lasts up to
            // StaticAdsContinueTime or until continue is clicked, so values of 3 and 5 give
            // between about 3 and 8 seconds.
            while (adsDelayTime > 0)
            {
                adsDelayTime -= Time.deltaTime;
                yield return null;
            }


            adsDelayTime = GameConfig.inst.StaticAdsContinueTime;
            clickContinue = false;
            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdvertisementScene);
            // The continue button is looked up only now, so presses on it count only during the
            // second wait.
            buttonContinue = adsLoader != null ? adsLoader.FindChild("ButtonContinue").GetComponent<Button>() : null;
        
            while (adsDelayTime > 0 && !clickContinue)
            {
                adsDelayTime -= Time.deltaTime;
                yield return null;
            }
            Utils.LogWarning("[MilenorAds]: Hide Ad");
            MilenorAds.HideAd("PauseMenuPromo");
            StartCoroutine(LoadSceneDone());
        }
    }
    /// <summary>
    /// Finishes a load: re-finds the new camera, scales it, waits for the scene's isDone, calls
    /// Init, syncs overlays, then fades in from a fresh screenshot when fading is on.
    /// </summary>
    IEnumerator LoadSceneDone()
    {
        // Find the new camera and camera mask
        currentScene = GameObject.Find("Camera");
        mask = GameObject.Find("Camera Mask");

        currentScene.transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);

        //wait until scene is done loading.
        BaseScene scene = currentScene.GetComponent<BaseScene>();
        while (scene.isDone == false)
        {
            yield return null;
        }

		scene.Init();

        GameObject map = GameObject.Find("Map");
        if (map)
        {
            // Find focus target for zooming camera.
            mapFocusTarget = map.transform.FindChild("MapFocusTarget");
        }

        //initialize first time
        OnChangeCameraPosition();

        //destroy black screen
        yield return new WaitForSeconds(0.1f);
        if(showFading)
            SpawnFadingScreen();
        // Normal is set before the fade ends, so IsLoading turns false and Update removes the
        // loader while the block still covers the screen.
        state = ScenceState.Normal;
        SceneStateManager.IsLoading = false;
		yield return 0;

        if (showFading)
        {
            StartCoroutine(PlayFadeTransition());

            while (isFading)
            {
                yield return 0;
            }

            showFading = false;
        }

        // References are cleared so the next load builds new loaders and a new block.
        miniLoader = null;
        screenBlock = null;
		adsLoader = null;
        buttonContinue = null;
    }

    public bool IsLoading()
    {
        return state == ScenceState.Loading;
    }

    public bool IsFading()
    {
        return isFading;
    }
    /// <summary>
    /// The block is created once and scaled to the screen in units of 128 pixels, so 1280x720 gives
    /// (10, 5.625, 1). Its sprite stays hidden until CaptureScreen gives it the screenshot.
    /// </summary>
    private void SpawnFadingScreen()
    {
        isFading = true;
        if (screenBlock == null)
        {
            screenBlock = (Instantiate(screenBlockPrefab, Vector3.zero, Quaternion.identity) as Transform).gameObject.GetComponent<ClickItem>();
            screenBlock.Init();

            screenBlock.transform.localScale = new Vector3(Screen.width / 128f, Screen.height / 128f, 1);
            screenBlock.transform.Find("Anim").Find("Sprite").renderer.enabled = false;
        }
        StartCoroutine(CaptureScreen());
    }
    private void DespawnScreenBlock()
    {
        if (screenBlock != null)
        {

            // The screenshot texture is destroyed explicitly, since a Texture2D made in code is
            // not freed when its GameObject is destroyed.
            DestroyImmediate(screenBlock.transform.Find("Anim").Find("Sprite").renderer.material.mainTexture);
            Destroy(screenBlock.gameObject);
            screenBlock = null;
            // This is the only place isFading turns false, and only when a block exists.
            isFading = false;
        }
    }
    private IEnumerator CaptureScreen()
    {
        // ReadPixels needs the finished frame, so the copy happens at the end of the frame.
        yield return new WaitForEndOfFrame();
        screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();
        Transform sprite = screenBlock.transform.Find("Anim").Find("Sprite");
        sprite.renderer.material.mainTexture = screenShot;
        sprite.renderer.enabled = true;
        sprite.transform.position = initPos;
        // The texture now lives only on the sprite's material and is freed in DespawnScreenBlock.
        screenShot = null;
    }

    /// <summary>
    /// Aligns the block with the camera, triggers the sprite's FadeOut node and removes the block
    /// after 0.5 seconds.
    /// </summary>
    private IEnumerator PlayFadeTransition()
    {
        if (screenBlock != null)
        {
            OnChangeCameraPosition();

            Transition transition = screenBlock.transform.Find("Anim").Find("Sprite").GetComponent<Transition>();

            transition.ActivateNode("FadeOut");


            yield return new WaitForSeconds(0.5f);
            DespawnScreenBlock();
        }
    }
    
    #endregion

    #region Input
    /// <summary>
    /// Only the first button that reacts is handled, in this order: continue, the ClickAds item
    /// (opens the configured URL), then next, whose replacement button comes from InitNextPage.
    /// Always returns false.
    /// </summary>
    public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        Ray ray = GetRay(inputPosition);

        if (buttonContinue != null && buttonContinue.ProcessInput(pressed, hold, released, ray))
        {
            clickContinue = true;
        }
		else if (buttonLostCubesAds != null && buttonLostCubesAds.ProcessInput(pressed, hold, released, ray))
		{
			Application.OpenURL(GameConfig.inst.StaticAdsAndroidUrl);
		}
		else if (buttonNext != null && buttonNext.ProcessInput(pressed, hold, released, ray))
		{
			buttonNext = AdsLoaderManager.inst.InitNextPage(adsLoader);
		}

        return false;
    }

    public Ray GetRay(Vector2 inputPosition)
    {
        // Looks up the camera by name on each call; without one a default Ray is returned.
        GameObject obj = GameObject.Find("Camera");
        if(obj != null)
            return obj.camera.ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y));

        return new Ray();
    }
    #endregion

	#region android specific

	/// <summary>
	/// Each Escape press adds the handler and shows the alert; the handler removes itself on either
	/// answer.
	/// </summary>
	void CheckExitAndroidAppCondition()
	{
		bool show = true;
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraExitOkCancelPressed;
			EtceteraAndroid.showAlert("Warning", "Do you want to exit game?", "OK", "Cancel");
		}
	}

	void onEtceteraExitOkCancelPressed(string msg)
	{
		// The button text is compared case-insensitively; notifications are scheduled before the
		// app quits.
		if (msg.ToLowerInvariant() == "ok")
		{
			Utils.LogWarning("Main:Exit App OK");
			StopAllCoroutines();

            SetNotificationForTotalTimeToGenerateFullTicket();

			Application.Quit ();

            System.Diagnostics.Process.GetCurrentProcess().Kill();

            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }
		else
		{
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }
    }

    /// <summary>
    /// Schedules local notifications for full tickets and lotto rewards; -1 switches a notification
    /// off.
    /// </summary>
    void SetNotificationForTotalTimeToGenerateFullTicket()
    {
        int totalTicker = 0;
        if (Main.inst.userInfo.moreTicket)
        {
            totalTicker = GameConfig.inst.ExtraTicketSlot;
        }
        else
        {
            totalTicker = GameConfig.inst.TicketSlot;
        }

        Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() totalTicker: " + totalTicker);
        // The gap is measured against ExtraTicketSlot when moreTicket is set, else TicketSlot.
        int diffTicket = totalTicker - Main.inst.userInfo.ticket;
        Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() DiffTicket: " + diffTicket);

        if (diffTicket == 0)
        {
            LocalNotificationUtility.SetTimeCount((int)LocalNotificationUtility.LocalNotificationType.RegainTicket, -1);   //set notification as off
        }
        else
        {
            // Full gap time is whole countdowns for all but one missing ticket plus the time left
            // on the current one: 5 slots, 2 tickets, a 600-second countdown and 120 seconds left
            // give 600*2+120 = 1320.
            int totalSecond = GameConfig.inst.TicketCountDown * (diffTicket-1);
            totalSecond += Convert.ToInt32(Main.inst.userInfo.UpdateTicket().TotalSeconds);
            LocalNotificationUtility.SetTimeCount((int)LocalNotificationUtility.LocalNotificationType.RegainTicket, totalSecond);

            Utils.LogWarning("Main.GetTotalTimeToGenerateFullTicket() totalSecond: "+ totalSecond);
            
        }
        // Once lotto has started, a nonzero remaining span schedules that many seconds and a zero
        // span schedules 5 seconds; otherwise the notification is off.
        if (Main.inst.userInfo.startLottoTime != 0)
        {
            TimeSpan lottoTimeSpan = Main.inst.userInfo.GetLottoTime();
            if (lottoTimeSpan != TimeSpan.Zero)
            {
                LocalNotificationUtility.SetTimeCount((int)LocalNotificationUtility.LocalNotificationType.RegainRewards, Convert.ToInt32(lottoTimeSpan.TotalSeconds));
            }
            else if(Main.inst.userInfo.startLottoTime != 0)
            {
                LocalNotificationUtility.SetTimeCount((int)LocalNotificationUtility.LocalNotificationType.RegainRewards, 5);
            }
        }
        else
        {
            LocalNotificationUtility.SetTimeCount((int)LocalNotificationUtility.LocalNotificationType.RegainRewards, -1);     //set notification as off
        }
        LocalNotificationUtility.StartLocalNotification();
    }

	#endregion
	
	#region loader debugger

    /// <summary>
    /// Reads SceneStateManager's queue for this destination. CloseApp is acted on only when no ad
    /// countdown is running (adsDelayTime at or below zero); it finishes the load and returns to
    /// the previous scene state.
    /// </summary>
    void CheckSceneStateMessage()
    {
        List<MessageData> MessageDataList = SceneStateManager.GetMessageDataListFromDestination((int)MessageData.DestinationEnum.SCENE_STATE_MANAGER);
        if (MessageDataList != null && MessageDataList.Count > 0)
        {
            Utils.LogWarning("SceneManager.CheckSceneStateMessage() MSG.Count: " + MessageDataList.Count);
            foreach (MessageData msg in MessageDataList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.CloseApp)
                {
                    Utils.LogWarning("SceneManager.CheckSceneStateMessage() msg.EventType: SceneEvent.CloseApp");
                    if (adsDelayTime <= 0)
                    {
                        StartCoroutine(LoadSceneDone());
                        SceneStateManager.SwitchToPreviousScene();
                    }
                }
            }
            // Clears every message for this destination, including ones of other types.
            SceneStateManager.ClearMessageDataFromDestination((int)MessageData.DestinationEnum.SCENE_STATE_MANAGER); //clear all msg from Destination
        }
    }

	#endregion
	
}
