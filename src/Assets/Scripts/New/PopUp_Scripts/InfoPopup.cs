/*
 * Shows the goal of the current level. Start reads Main.inst.currentLevelData and chooses a title,
 * a description and an objective sprite animation by its objective, then writes them into Text1
 * and Text2. The close button despawns the popup and returns to the previous scene. Update does
 * the same when a SceneEvent is queued for InstructionScene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InfoPopup : BasePopup
{
	#region member vars
	
	private Button buttonClose;
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	#endregion
	
	#region method
	
	void Start()
	{
		node = transform.FindChild("TransformNode");
		
		//Get Reference
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		LevelData currentLvData = Main.inst.currentLevelData;
		Localization.setLocalizeText(node.transform, "Title", Localization.res.HowToPlay.ToUpper());
		string title = string.Empty;
		string description = string.Empty;
		tk2dAnimatedSprite objectiveSprite = node.FindChild("Objective").gameObject.GetComponent<tk2dAnimatedSprite>();
		// An objective not listed here leaves the title and description empty and the sprite
		// unchanged.
		switch (currentLvData.objective)
		{
			case LevelData.OBJECTIVE.DestroyGel:
				title = Localization.res.InfoSand.ToUpper();			
				description = Localization.res.InfoSandDetail.ToUpper();				
				objectiveSprite.Play("sand");
				break;
			case LevelData.OBJECTIVE.DropToBottom:					
				title = Localization.res.InfoBringDown.ToUpper();			
				description = Localization.res.InfoBringDownDetail.ToUpper();				
				// Plays the animation named after the first target type, so targetType must be
				// non-empty.
				objectiveSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());
				break;
			case LevelData.OBJECTIVE.DestroyCube:	
				title = Localization.res.InfoOrder.ToUpper();			
				description = Localization.res.InfoOrdereDetail.ToUpper();				
				objectiveSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());
				break;
			case LevelData.OBJECTIVE.ReachScore:	
				// Formats the first score target with group separators for Localization.ci, for
				// example 25000 becomes "25,000" under an English culture, and puts it into {0}.
				// Move-limited levels use the move text; any other constraint uses the time text.
				string mainScore = currentLvData.scoreTarget[0].ToString("N0", Localization.ci);
				if (currentLvData.constraint == LevelData.LEVEL_CONSTRAINT.Move)
				{
					title = Localization.res.InfoMoveScore.ToUpper();			
					description = Localization.res.InfoMoveScoreDetail.Replace("{0}",mainScore).ToUpper();					
				}
				else
				{
					title = Localization.res.InfoTimeScore.ToUpper();			
					description = Localization.res.InfoTimeScoreDetail.Replace("{0}",mainScore).ToUpper();						
				}
				objectiveSprite.Play("star");												
				break;
		}
		Localization.setLocalizeText(node.transform, "Text1", title);			
		Localization.setLocalizeText(node.transform, "Text2", description);			
		
		
		btnList.Add(buttonClose);
        
		toShow = true;	
	
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.InstructionScene);
	}
	
	#endregion
	
	#region Override method
	
	/// <summary>
	/// Returns true only when the close button takes the press.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if(toDestroy)
			return false;
		
		
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false, false);
			SceneStateManager.SwitchToPreviousScene();
			return true;
		}
		return false;
	}		
	
	#endregion
	
	/// <summary>
	/// Closes on a SceneEvent queued for InstructionScene, then clears that queue so the close
	/// fires only once.
	/// </summary>
	private void CheckSceneStateMessage()
	{
		List<MessageData> messageDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.InstructionScene);
		if (messageDataList != null && messageDataList.Count > 0)
		{
			Utils.LogWarning("InfoPopup.CheckSceneStateMessage() MSG.Count: " + messageDataList.Count);
			foreach(MessageData msg in messageDataList)
			{
				if (msg.EventType == (int)MessageManager.MessageEventType.SceneEvent)
				{
					Utils.LogWarning("InfoPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					PopupManager.inst.DespawnPopup(this, false, false);
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.InstructionScene);
		}		
	}

	public override void Update()
	{
		base.Update();
		CheckSceneStateMessage();
	}
}
