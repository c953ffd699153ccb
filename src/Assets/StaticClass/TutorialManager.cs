/*
 * Runs a stage's scripted tutorial. StartTutorial loads the phases from XML, and InitPhase builds
 * each phase's sprites under a child object named after the phase, in the order and with the
 * delays the data gives. A phase ends when its Next button is pressed through ProcessInput (Info
 * phases) or when PushEvent receives its TargetCondition; NextPhase then fades and destroys the
 * old phase and builds the next. While a tutorial runs, IsInputValid tells callers which inputs
 * the current phase allows, and ShowGuide and HideGuide fade the phase's Arrow and Sprite objects.
 * After the last phase the tutorial is cleared and finishCallback runs.
 */
using System.Collections;
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	
	/// <summary>
	/// Set to this instance in Start; other code reaches the manager through it.
	/// </summary>
	public static TutorialManager inst;
	
	/// <summary>
	/// Null whenever no tutorial is running; IsOn and every handler check it first.
	/// </summary>
	private Tutorial currentTutorial;
	
	// Prefabs
	public Transform[] TutorialAnimationSpritePrefabs;
	public Transform ButtonNextPrefab;
	
	// Obj
	private Button buttonNext;
	
	/// <summary>
	/// Called once, when NextPhase moves past the last phase.
	/// </summary>
	private System.Action finishCallback;
	private static bool forceReplace = true;
	/// <summary>
	/// Screen-pixel anchors captured once in Start. For a 1024 by 768 screen, center is (512, 384,
	/// 0) and topLeft is (0, 768, 0), since Unity screen Y grows upward.
	/// </summary>
	private Vector3 centerPosition;
	private Vector3 topLeft;
	
	// Animation
	private static bool isHidden;
	/// <summary>
	/// Seconds ShowGuideSequence waits before replaying the guide animations.
	/// </summary>
	public float TutorialHiddenDelay;
	public static bool IsAlwaysShow;
	
	/// <summary>
	/// When true, tutorial objects are drawn at 0.6 scale and the Next button sits nearer the right
	/// and bottom edges of the screen.
	/// </summary>
	private bool isWeb = false;
	
	void Start () {
		inst = this;	
		transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);
		
		centerPosition = new Vector3(Screen.width/2, Screen.height/2, 0);
		topLeft = new Vector3(0, Screen.height, 0);
	}
	
	void Update () {
	}
	/// <summary>
	/// Processes the input. return true if input is process by tutorial.
	/// </summary>
	/// <returns></returns>
	/// <param name="pressed">If set to <c>true</c> pressed.</param>
	/// <param name="hold">If set to <c>true</c> hold.</param>
	/// <param name="released">If set to <c>true</c> released.</param>
	/// <param name="ray">Ray.</param>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray){
		// Returns false, leaving input to the caller, unless an Info phase with a Next button is
		// showing. In that case every input is swallowed, and only a press on the button advances
		// the tutorial.
		if(currentTutorial == null || buttonNext == null || currentTutorial.GetCurrentPhase().PhaseType != TutorialPhaseType.Info){
			return false;
		}
		if(buttonNext.ProcessInput(pressed, hold, released, ray)){
			NextPhase();
		}
		return true;
	}
	/// <summary>
	/// check for tutorial.
	/// </summary>
	/// <returns><c>true</c>, if on was ised, <c>false</c> otherwise.</returns>
	public bool IsOn(){
		return currentTutorial != null;
	}
	/// <summary>
	/// Starts the tutorial.
	/// </summary>
	/// <param name="StageName">Stage name.</param>
	/// <param name="finishCallback">Finish callback.</param>
	public bool StartTutorial(string StageName, System.Action finishCallback){
		var path = "Tutorial/" + StageName + ".xml";
		currentTutorial = FileVersionManager.LoadXMLbyVersion<Tutorial>(path);
		
		if(currentTutorial==null){ // Not found tutorial xml
			return false;
		}
		// A freshly loaded Tutorial starts at phase 0, because its phase counter is marked
		// XmlIgnore and is not read from the file.
		StartCoroutine(InitPhase(currentTutorial.GetCurrentPhase()));
		this.finishCallback = finishCallback;
		return true;
	}
	/// <summary>
	/// check if it is really target element to get tutorial 
	/// </summary>
	/// <returns><c>true</c>, if input valid was ised, <c>false</c> otherwise.</returns>
	/// <param name="stageName">Stage name.</param>
	/// <param name="inputName">Input name.</param>
	public bool IsInputValid(string stageName, string inputName){
		// With no tutorial, or another stage's tutorial, every input is allowed; while a phase is
		// still being built, nothing is. Example with ValidInputList Tile32, Tile33, Tile34 and
		// TargetCondition Next: Tile33 and Next pass, and Tile40 fails. An "Any" entry would pass
		// every input.
		if(currentTutorial == null || !currentTutorial.Name.Equals(stageName)){
			return true;
		}
		if(!currentTutorial.GetCurrentPhase().IsReady){
			return false;
		}
		var validList = currentTutorial.GetCurrentPhase().ValidInputList;
		var targetName = currentTutorial.GetCurrentPhase().TargetCondition;
		return validList.Contains(inputName) || targetName.Equals(inputName) || validList.Contains("Any");
	}
	/// <summary>
	/// Hides the guide for last time.
	/// </summary>
	public void HideGuide(){
		if(currentTutorial==null){
			return;
		}
		if(!currentTutorial.GetCurrentPhase().IsReady){
			return;
		}
		// StopCoroutine with a string stops only coroutines started by name, which is why
		// ShowGuide starts ShowGuideSequence by name.
		StopCoroutine("ShowGuideSequence");
		// isHidden keeps repeated calls from replaying FadeOut.
		if(!isHidden){
			var holder = transform.FindChild(currentTutorial.GetCurrentPhase().Name);
			var anims = holder.GetComponentsInChildren<Animation>();
			foreach(var anim in anims){
				if(anim.gameObject.name == "Arrow" || anim.gameObject.name == "Sprite"){
					anim.Play("FadeOut");
				}
			}
		}
		isHidden = true;
	}
	/// <summary>
	/// Shows the guide.
	/// </summary>
	public void ShowGuide(){
		if(currentTutorial==null){
			return;
		}
		if(!currentTutorial.GetCurrentPhase().IsReady){
			return;
		}
		StopCoroutine("ShowGuideSequence");
		// Restarting means each call begins the TutorialHiddenDelay wait again.
		StartCoroutine("ShowGuideSequence");
	}
	
	IEnumerator ShowGuideSequence(){
		yield return new WaitForSeconds(TutorialHiddenDelay);
		isHidden = false;
		var holder = transform.FindChild(currentTutorial.GetCurrentPhase().Name);
		var anims = holder.GetComponentsInChildren<Animation>();
		foreach(var anim in anims){
			if(anim.gameObject.name == "Arrow" || anim.gameObject.name == "Sprite"){
				anim.Play();
			}
		}
	}
	
	/// <summary>
	/// send compoment event to the tutorial. if it is the target phase's event, it will go to the next phase
	/// </summary>
	/// <param name="stageName">Stage name.</param>
	/// <param name="eventName">Event name.</param>
	public void PushEvent(string stageName, string eventName){
		if(currentTutorial == null || !currentTutorial.Name.Equals(stageName)){
			return;
		}
		// Events whose name differs from the phase's TargetCondition are ignored.
		if(currentTutorial.GetCurrentPhase().TargetCondition.Equals(eventName)){
			NextPhase();
		}
	}
	
	void NextPhase(){
		if(currentTutorial==null){
			return;
		}
		// The teardown coroutine runs at once up to its first wait, so buttonNext is already null
		// before the next phase is built.
		StartCoroutine(DestoryPhase(currentTutorial.GetCurrentPhase()));
		var phase = currentTutorial.NextPhase();
		if(phase == null){
			// Cleared before the callback runs, so IsOn already returns false inside it.
			currentTutorial = null;
			if(Main.inst.userInfo.levelId == 3){
				AdXUtillity.logEvent("Tutorial_passed_1");
			}else if(Main.inst.userInfo.levelId == 6){
				AdXUtillity.logEvent("Tutorial_passed_2");
			}else if(Main.inst.userInfo.levelId == 20){
				AdXUtillity.logEvent("Tutorial_passed_3");
			}
			finishCallback();
			return;
		}
		StartCoroutine(InitPhase(phase));
	}
		
	IEnumerator InitPhase(TutorialPhase phase){
		// Named after the phase so HideGuide, ShowGuideSequence and DestoryPhase can find it with
		// FindChild.
		var holder = new GameObject();
		holder.name = phase.Name;
		holder.transform.parent = transform;
		holder.transform.localScale = Vector3.one;
		
		foreach(TutorialAnimation anim in phase.ShowingObjectList){
			// Delays add up: two entries with 1.1 and 0.5 appear at 1.1 s and 1.6 s.
			yield return new WaitForSeconds(anim.Delay);
			// Scales the offset stored on the phase's own animation object.
			anim.Position *= Main.APP_SCALE;
			Vector3 pos; 
			// Example: Center with Position (10, -20, 0), scale 1, on a 1024 by 768 screen gives
			// (522, 364, 0). The other types use the offset as an absolute position.
			if(anim.PositionType == TutorialAnimPositionType.Center){
				pos = centerPosition+anim.Position;
			}else if(anim.PositionType == TutorialAnimPositionType.TopLeft){
				pos = topLeft+anim.Position;
			}else if(anim.PositionType == TutorialAnimPositionType.Others){
				pos = anim.Position;
			}else{
				pos = anim.Position;
			}
			// The prefab is picked by the enum's numeric value, and the clone is given the enum's
			// name, which DestoryPhase later searches for.
			var sprite = Instantiate(TutorialAnimationSpritePrefabs[(int)anim.SpriteName], pos, Quaternion.identity) as Transform;
			sprite.parent = holder.transform;
			sprite.localScale = Vector3.one;
			sprite.name = anim.SpriteName.ToString();
			if(anim.TaType == TutorialAnimType.Hint){
				// Without a board, the hint sprite is still created but is neither aligned nor
				// given its AnimIn.
				if(GameScene.GameSceeneManager.boardManager == null){
					continue;
				}
				// Copies the scale and the x, y of the board's child named 1_BoardTile so the hint
				// overlay lines up with it.
				var board = sprite.transform.FindChild("BoardTile");
				var boardTile = GameScene.GameSceeneManager.boardManager.transform.FindChild("1_BoardTile");
				var boardPos = boardTile.localPosition;
				board.localScale = boardTile.localScale;
				board.localPosition = new Vector3(boardPos.x, boardPos.y,0);
				var fillers = board.FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach(var filler in fillers){
					filler.animation.Play("FadeIn");
				}
			}else if(anim.TaType == TutorialAnimType.Info){
				if(isWeb){
					sprite.localScale = new Vector3(0.6f, 0.6f, 1);
				}
				if(anim.Attr!=null && !anim.Attr.Equals(string.Empty)){
					// Attr names a field of LocalizationResources; that field's value in the
					// current resources is shown upper-cased.
					Localization.setLocalizeText(sprite.FindChild("TransformNode"), "Text", ((string)typeof(LocalizationResources).GetField(anim.Attr).GetValue(Localization.res)).ToUpper());
				}
			}else if(anim.TaType == TutorialAnimType.Sprite){ // for fake animation
				if(isWeb){
					sprite.localScale = new Vector3(0.6f, 0.6f, 1);
				}
				if(sprite.FindChild("TransformNode").FindChild("Filler")!=null){
					var fillers = sprite.FindChild("TransformNode").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
					foreach(var filler in fillers){
						filler.animation.Play("FadeIn");
					}
				}
			}
			if(anim.AnimIn!=string.Empty){
				sprite.FindChild("TransformNode").animation.Play(anim.AnimIn);
			}
		}
		if(phase.PhaseType == TutorialPhaseType.Info){
			Vector3 posVec;
			if(isWeb){
				// Example on a 1024-wide screen at scale 1: the button goes to (824, 300, 0).
				posVec = new Vector3(Screen.width-127f*Main.APP_SCALE, 70f*Main.APP_SCALE, 0);
			}else{
				posVec = new Vector3(Screen.width-200f*Main.APP_SCALE, 300f*Main.APP_SCALE, 0);
			}
			var ob = Instantiate(ButtonNextPrefab, posVec, Quaternion.identity) as Transform;
			buttonNext = ob.GetComponent<Button>(); 
			buttonNext.SetText(Localization.res.Next.ToUpper());
			ob.FindChild("Anim").animation.Play("ScaleIN");
			ob.parent = holder.transform;
			ob.localScale = isWeb ? new Vector3(0.6f, 0.6f, 1) : Vector3.one;
		}else if(phase.PhaseType == TutorialPhaseType.Quest){
			
		}		
		// Set only after every sprite is placed; IsInputValid, ShowGuide and HideGuide wait for
		// it.
		phase.IsReady = true;
	}
	
	IEnumerator DestoryPhase(TutorialPhase phase){
		isHidden = false;
		StopCoroutine("ShowGuideSequence");
		var holder = transform.FindChild(phase.Name);
		foreach(TutorialAnimation anim in phase.ShowingObjectList){
			var foundObject = holder.FindChild(anim.SpriteName.ToString());
			if(anim.AnimOut!=string.Empty){
				foundObject.FindChild("TransformNode").animation.Play(anim.AnimOut);
			}
			if(anim.TaType == TutorialAnimType.Hint){
				var fillers = foundObject.FindChild("BoardTile").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach(var filler in fillers){
					filler.animation.Play("FadeOut");
				}
			}
			if(anim.TaType == TutorialAnimType.Sprite && foundObject.FindChild("TransformNode").FindChild("Filler")!=null){// for Zoom-in animation
				var fillers = foundObject.FindChild("TransformNode").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach(var filler in fillers){
					filler.animation.Play("FadeOut");
				}
			}
		}
		if(buttonNext!=null){
			buttonNext.transform.FindChild("Anim").animation.Play("ScaleOUT");
			// Clearing the field makes ProcessInput stop capturing input straight away.
			buttonNext = null;
		}
		// The one-second wait lets the out animations play before the holder and everything under
		// it is destroyed.
		yield return new WaitForSeconds(1f);
		Destroy(holder.gameObject);
	}
	
	
}
