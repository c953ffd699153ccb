/*
 * Shows a loading screen that waits three seconds, then plays animations to hide the loading text
 * and bring in a continue button. Each frame, input is passed to the button, and a hit on it loads
 * the level select scene.
 */
using System.Collections;
using UnityEngine;

public class InGameLoaderScreen : BaseScene
{
	private Button buttonContinue;
	private Transform loadingText;
	
	public InGameLoaderScreen()
	{
	}
	
	public override void Start()
	{
		base.Start();
		// Both named children must exist under this object, or later calls on these fields hit a
		// null.
		this.buttonContinue = base.transform.FindChild("ButtonContinue").GetComponent<Button>();
		this.loadingText = base.transform.FindChild("LoadingText");
	}
	
	private void Update()
	{
		this.ProcessInput();
		return;
	}
	
	public override void Init()
	{
		// The coroutine reads fields that Start assigns, and only after a three-second wait, so
		// they must be set by then.
		base.StartCoroutine(this.loadingDelay());
		return;
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray ray = base.GetRay(inputPosition);
		// The button checks the ray from the screen position against itself. A true result
		// switches to the LevelSelect scene.
		if (this.buttonContinue.ProcessInput(pressed, hold, released, ray))
		{
			SceneManager.inst.LoadScene("LevelSelect", false, true);
		}
		return false;
	}
	
	private IEnumerator loadingDelay()
	{
		yield return new WaitForSeconds(3f);
		this.loadingText.FindChild("Anim").animation.Play("BARbottom-Out");
		this.buttonContinue.transform.FindChild("Anim").animation.Play("ScaleIN");
		yield break;
	}
}
