/*
 * Main menu scene that queues a summary-win popup message on Init and forwards every input to the
 * popup manager as a ray.
 */
using UnityEngine;


public class MainMenu : BaseScene {


	public MainMenu()
	{
	}


	public override void Start()
	{
		base.Start();
	}

	private void Update()
	{
		if (ProcessInput())
		{
		}
	}
	
	public override void Init()
	{
		MessageData messageData = new MessageData();
		
		messageData.From = 4;
		messageData.To = 6;
		messageData.EventType = 0;
		messageData.Data.Add(POPUP_TYPE.SUMMARY_WIN);
		SceneManager.inst.PushMessageData(messageData);

	}
	
	/// <summary>
	/// Logs the ray only on press; always returns false.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray ray = this.GetRay(inputPosition);
		if (pressed)
		{
			Debug.Log(ray);
		}
		PopupManager.inst.ProcessInput(pressed, hold, released, ray);
		return false;
	}

}
