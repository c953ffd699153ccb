/*
 * Shows a scaled splash image and a mini loader in front of the loader camera, fades the splash
 * out, then loads "MainScene" additively in the background. IsFading is the shared gate: the fade
 * coroutines set it and the despawn methods clear it, so StartLoader waits on it before loading
 * and Update won't tear down mid-fade. Teardown happens in Update only once the async load has set
 * isDestroy and the static isFinishFileUpdate is true. A second fade path captures the current
 * frame onto a full-screen block and fades that out. The XML coroutines start downloads
 * concurrently and poll XML.IsDownloading until they end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoaderScene : BaseScene {

	public GameObject currentScene;
	public Transform splashScreenImagePrefab;
	public Transform miniLoaderPrefab;
	public Transform screenBlockPrefab;
	public Transform errorPopup;

	private Transform miniLoader;
	private Transform splashScreenImage;
	private ClickItem screenBlock;
	private float BASE_WIDTH = 640.0f;
	private float BASE_HEIGHT= 960.0f;
	private float APP_SCALE = 1.0f;
	private bool BASED_WIDTH = true;
	private Vector3 initPos;
	private Texture2D screenShot;
	private bool IsFading = false;
	private bool IsLoadingXML = false;
	private bool isStartLoad = false;
	private int LATEST_LEVEL = 460;
	public List<string> xmlDownloadList;
	public static bool isDestroy = false;
	public static bool isFinishFileUpdate = false;
	private void Start(){
		currentScene = GameObject.Find("LoaderCamera");
		// With BASED_WIDTH true the scale follows screen width, e.g. a 1280-pixel-wide screen
		// gives 1280 / 640 = 2.0.
		APP_SCALE = BASED_WIDTH? (float)Screen.width / BASE_WIDTH :  (float)Screen.height / BASE_HEIGHT;
		initPos = new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0.0f);

		Vector3 pos = currentScene.camera.transform.position;
		// Offsetting the camera position by half the screen centres the sprite in the camera's
		// view.
		pos.x += Screen.width*0.5f;
		pos.y += Screen.height*0.5f;
		pos.z += 0.705f;
		splashScreenImage = Instantiate (splashScreenImagePrefab, pos, Quaternion.identity) as Transform;
		// The extra 1.109 on Y matches the loader background's Y stretch below.
		splashScreenImage.localScale = new Vector3(APP_SCALE,APP_SCALE*1.109f,1.0f);
		StartCoroutine(StartLoader());
	}

	private IEnumerator StartLoader(){

		isStartLoad = true;

		HTMLInjector.ResizeIFrame();

		Vector3 pos = currentScene.camera.transform.position;
		pos.x += Screen.width*0.5f;
		pos.y += Screen.height*0.5f;
		// Its z offset of 0.708 differs from the splash's 0.705, so the two sit at different
		// depths.
		pos.z += 0.708f;
		miniLoader = Instantiate (miniLoaderPrefab, pos, Quaternion.identity) as Transform;
		miniLoader.localScale = new Vector3(APP_SCALE, APP_SCALE, 1.0f);

		Transform background = miniLoader.FindChild("Background");
		background.localPosition = new Vector3(0.0f,0.0f,0.0f);
		background.localScale = new Vector3(1.0f,1.109f,1.0f);

		// Waits one frame before starting the fade.
		yield return 0;
		StartCoroutine(PlayFadeSplashScreenTransition());

		// PlayFadeSplashScreenTransition sets IsFading before its first yield, so this loop sees
		// true at once and polls until DespawnSplashScreen clears it about 0.5 s later.
		while(IsFading)
			yield return new WaitForSeconds(0.1f);


		// Additive loading keeps the loader objects alive while MainScene loads; isDestroy then
		// lets Update tear them down.
		AsyncOperation async = Application.LoadLevelAdditiveAsync("MainScene");
		yield return async;
		isDestroy = true;

	}

	private void SpawnFadingScreen(){

		IsFading = true;

		if (screenBlock == null) {
			screenBlock = ((Transform)Instantiate (screenBlockPrefab, Vector3.zero, Quaternion.identity)).gameObject.GetComponent<ClickItem>();
			screenBlock.Init();
			// Scale is screen size over 128, e.g. a 640-pixel-wide screen gives an X scale of 5.
			screenBlock.transform.localScale = new Vector3(Screen.width/128.0f, Screen.height/128.0f,1.0f);
			// The sprite stays hidden until CaptureScreen has put the screenshot on it.
			screenBlock.transform.Find("Anim").Find("Sprite").renderer.enabled = false;
		}
		screenBlock.transform.position = initPos + new Vector3(0.0f, currentScene.camera.transform.position.y, currentScene.camera.transform.position.z + 0.3f);

		StartCoroutine(CaptureScreen());

	}

	private void DespawnScreenBlock(){
		if (screenBlock != null) {
			// The runtime-created screenshot texture is destroyed explicitly; destroying the game
			// object alone leaves it in memory.
			DestroyImmediate(screenBlock.transform.Find ("Anim").Find ("Sprite").renderer.material.mainTexture);
			Destroy(screenBlock.gameObject);
			screenBlock = null;
			IsFading = false;
		}
	}

	private IEnumerator CaptureScreen(){

		// ReadPixels needs the finished frame, so capture waits for the end of rendering.
		yield return new WaitForEndOfFrame();

		screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screenShot.ReadPixels (new Rect(0,0,Screen.width,Screen.height), 0, 0);
		screenShot.Apply ();
		screenBlock.transform.Find ("Anim").Find ("Sprite").renderer.material.mainTexture = screenShot;
		screenBlock.transform.Find ("Anim").Find ("Sprite").renderer.enabled = true;
		// The material now holds the texture; DespawnScreenBlock frees it.
		screenShot = null;
	}

	private IEnumerator PlayFadeTransition(){
		if (screenBlock != null) {
			Transition transition = screenBlock.transform.Find ("Anim").Find ("Sprite").GetComponent<Transition>();
			transition.ActivateNode("FadeOut");
			
			yield return new WaitForSeconds(0.5f);
			DespawnScreenBlock();
		}
	}

	/// <summary>
	/// If the splash is already gone, IsFading is left untouched and StartLoader moves on at once.
	/// </summary>
	private IEnumerator PlayFadeSplashScreenTransition(){
		if (splashScreenImage != null) {
			IsFading = true;
			Transition transition = splashScreenImage.GetComponent<Transition>();
			transition.ActivateNode("FadeOut");
			
			yield return new WaitForSeconds(0.5f);
			DespawnSplashScreen();
		}
	}

	private void DespawnSplashScreen(){
		if (splashScreenImage != null) {
			Destroy(splashScreenImage.gameObject);
			splashScreenImage = null;
			IsFading = false;
		}
	}

	private void DestroyScene(){
		// Cleared first so Update does not call this again on the next frame.
		isDestroy = false;

		if (miniLoader != null) {
			Destroy(miniLoader.gameObject);
		}

		if (currentScene) {
			foreach (Transform child in currentScene.transform) {
				Destroy (child.gameObject);
			}
		}
		Destroy (currentScene.gameObject);

		miniLoader = null;
		splashScreenImage = null;
		screenBlock = null;
		Debug.Log ("LoadScene Done");

		// Frees assets no longer referenced after the loader objects are gone.
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator LoadWebXMLData(){
		IsLoadingXML = true;
		Debug.Log ("LoadScene : LoadWebXMLData() Start");
		foreach (string filename in xmlDownloadList) {
			StartCoroutine(XML.LoadXMLDataFromWeb(filename, string.Empty));
		}

		while (XML.IsDownloading)
			yield return new WaitForSeconds (0.1f);

		Debug.Log ("LoadScene : LoadWebXMLData() Done");

		IsLoadingXML = false;
	}

	/// <summary>
	/// For toLevel 3 this starts six downloads: Board01.xml to Board03.xml and Level1.xml to
	/// Level3.xml; only board numbers are zero-padded.
	/// </summary>
	private IEnumerator LoadLevelXMLData(int toLevel){
		IsLoadingXML = true;
		Debug.Log ("LoadScene : LoadLevelXMLData() Start");
		for (int i = 1; i <= toLevel; ++i) {
			string filename = "BoardData/Board" + i.ToString("00") + ".xml";
			StartCoroutine (XML.LoadXMLDataFromWeb (filename, string.Empty));
			filename = "LevelData/Level" + i + ".xml";
			StartCoroutine (XML.LoadXMLDataFromWeb (filename, string.Empty));
		}
		
		while (XML.IsDownloading)
			yield return new WaitForSeconds (0.1f);
		
		Debug.Log ("LoadScene : LoadLevelXMLData() Done");
		
		IsLoadingXML = false;
	}
	
	/// <summary>
	/// Runs the list downloads to completion before starting any level downloads.
	/// </summary>
	private IEnumerator LoadAllXMLData(int toLevel){
		IsLoadingXML = true;
		Debug.Log ("LoadScene : LoadWebXMLData() Start");
		foreach (string xmlfilename in xmlDownloadList) {
			StartCoroutine(XML.LoadXMLDataFromWeb(xmlfilename, string.Empty));
		}
		while (XML.IsDownloading)
			yield return new WaitForSeconds (0.1f);
		Debug.Log ("LoadScene : LoadLevelXMLData() Start");
		for (int i = 1; i <= toLevel; ++i) {
			string filename = "BoardData/Board" + i.ToString("00") + ".xml";
			StartCoroutine (XML.LoadXMLDataFromWeb (filename, string.Empty));
			filename = "LevelData/Level" + i + ".xml";
			StartCoroutine (XML.LoadXMLDataFromWeb (filename, string.Empty));
		}
		
		while (XML.IsDownloading)
			yield return new WaitForSeconds (0.1f);
		
		Debug.Log ("LoadScene : LoadLevelXMLData() Done");
		
		IsLoadingXML = false;
	}

	private void Update(){
		// Teardown needs all three: no fade running, main scene loaded, file update finished.
		if (!IsFading && isDestroy && isFinishFileUpdate) {
			DestroyScene();
		}
	}

}
