/*
 * Pause menu shown over the game. Each of its three buttons sends one event to the game controller
 * and closes the popup; Retry and Quit also load a scene. The level name label is filled from
 * Main's current level data in Start.
 */
using UnityEngine;

public class PausePopup : BasePopup
{
    private Button buttonRetry;
    private Button buttonQuit;
    private Button buttonResume;
	
	private Switch switchSound;
	
	private void Start ()
    {
        // The buttons and the label are direct children of the popup root, with no TransformNode
        // in between.
        node = transform;
        buttonRetry = transform.FindChild("ButtonRetry").gameObject.GetComponent<Button>();
        buttonQuit = transform.FindChild("ButtonQuit").gameObject.GetComponent<Button>();
        buttonResume = transform.FindChild("ButtonResume").gameObject.GetComponent<Button>();

		tk2dTextMesh levelText = transform.FindChild("Level").gameObject.GetComponent<tk2dTextMesh>();
		levelText.text = Main.inst.currentLevelData.name;
		levelText.Commit();
	}
	
	private void Update ()
    {
		
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
        // Once the popup is closing, all input is ignored.
        if (toDestroy) return false;
        
		if (buttonRetry != null &&
            buttonRetry.ProcessInput(pressed, hold, released, ray))
        {
            MessageData msg = new MessageData();
            msg.To = (int)ControllerName.GAME;
            msg.From = (int)ControllerName.POPUP;
            msg.EventType = (int)PopupButtonEvent.RETRY;
			
            // The message is pushed before the popup despawns and before GameScreen is reloaded.
            SceneManager.inst.PushMessageData(msg);
            PopupManager.inst.DespawnPopup(this, false);
            SceneManager.inst.LoadScene("GameScreen", false, true  );
			// Returning on the first handled button means one press triggers at most one action.
			return true;
		}

		if (buttonQuit != null &&
            buttonQuit.ProcessInput(pressed, hold, released, ray))
        {
            MessageData msg = new MessageData();
            msg.To = (int)ControllerName.GAME;
            msg.From = (int)ControllerName.POPUP;
            msg.EventType = (int)PopupButtonEvent.QUIT;
			
            SceneManager.inst.PushMessageData(msg);
            PopupManager.inst.DespawnPopup(this, false);
            SceneManager.inst.LoadScene("LevelSelect", false, true  );
			return true;
		}

		if (buttonResume != null &&
            buttonResume.ProcessInput(pressed, hold, released, ray))
        {
			MessageData msg = new MessageData();
            msg.To = (int)ControllerName.GAME;
            msg.From = (int)ControllerName.POPUP;
            // Resume uses the scene's own RESUME event type rather than a PopupButtonEvent value.
            msg.EventType = (int)BaseScene.MessageEventType.RESUME;
			
            SceneManager.inst.PushMessageData(msg);
			PopupManager.inst.DespawnPopup(this, false);
			return true;
		}

		return false;
	}
}
