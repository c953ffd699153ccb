/*
 * Shows a paged tutorial built from prefabs. Start instantiates ContentList[pageNo] under node,
 * fills its two text fields through SetTextDesc and registers the Next and Close buttons. Each
 * Next press destroys the current page and builds the following one; once the last page is shown
 * the button reads OK, and pressing it despawns the popup. Update also closes the popup on a
 * SceneEvent queued for HowToPlayScene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HowToPlayPopup : BasePopup
{
	#region member vars
	private Button buttonClose;
	private Button buttonNext;
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	
	/// <summary>
	/// Zero-based index into ContentList. It starts at the default 0, so Start shows the first
	/// prefab.
	/// </summary>
	private int pageNo; 
	/// <summary>
	/// Page prefabs; Start needs at least one entry.
	/// </summary>
	public Transform[] ContentList;
	private Transform content;
	#endregion
	
	#region method
	
	private void Start()
	{		
		node = transform.FindChild("TransformNode");
		
		//Get Reference
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonNext = node.FindChild("ButtonNext").gameObject.GetComponent<Button>();
		buttonNext.SetText(Localization.res.Next.ToUpper());
		Localization.setLocalizeText(node.transform, "Title", Localization.res.How2PlayTitle.ToUpper());
        
		// Each page is parented to node, placed 80 units above its origin and given unit scale.
		// NextPage repeats these steps.
		content = Instantiate(ContentList[pageNo], Vector3.zero, Quaternion.identity) as Transform;	
		content.parent = node;	
		content.localPosition = new Vector3(0,80f,0);
		content.localScale = Vector3.one;
		SetTextDesc(content);
		
		btnList.Add(buttonNext);
		btnList.Add(buttonClose);
		
		toShow = true;
		
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.HowToPlayScene);
	}
	
	#endregion
	
	#region Override method
	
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
		if (buttonNext != null && buttonNext.ProcessInput(pressed, hold, released, ray))
		{
			// Advances only while another page exists. With 3 pages, pageNo goes 0 to 1 with Next
			// kept, then 1 to 2 where NextPage returns true and the label becomes OK; the next
			// press at 2 closes.
			if (pageNo < (ContentList.Length - 1))
			{				
				if (NextPage())
					buttonNext.SetText(Localization.res.OK.ToUpper());
			}
			else
			{			
				PopupManager.inst.DespawnPopup(this, false, false);
				SceneStateManager.SwitchToPreviousScene();
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Destroys the shown page before building the next one. Returns whether the new page is the
	/// last.
	/// </summary>
	private bool NextPage()
	{
		if (content != null)
		{
			Destroy(content.gameObject);
		}
		
		pageNo ++;
		content = Instantiate(ContentList[pageNo], Vector3.zero, Quaternion.identity) as Transform;	
		content.parent = node;
		content.localPosition = new Vector3(0,80f,0);
		content.localScale = Vector3.one;
		
		SetTextDesc(content);		
		return pageNo >= ContentList.Length-1;
	} 	
	
	#endregion		
	
	/// <summary>
	/// Reads messages queued for HowToPlayScene and closes on a SceneEvent. It clears that queue
	/// after handling.
	/// </summary>
	private void CheckSceneStateMessage()
	{
		List<MessageData> messageDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.HowToPlayScene);
		if (messageDataList != null && messageDataList.Count > 0)
		{
			Utils.LogWarning("HowToPlayPopup.CheckSceneStateMessage() MSG.Count: " + messageDataList.Count);
			foreach(MessageData msg in messageDataList)
			{
				if (msg.EventType == (int)MessageManager.MessageEventType.SceneEvent)
				{
					Utils.LogWarning("HowToPlayPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					PopupManager.inst.DespawnPopup(this, false, false);
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.HowToPlayScene);
		}		
	}

	public override void Update()
	{
		base.Update();
		CheckSceneStateMessage();
	}
	
	/// <summary>
	/// Picks the title and body from the 1-based page number; the tips are not in numeric order.
	/// Pages beyond 8 keep the prefab's own text.
	/// </summary>
	private void SetTextDesc(Transform content)
	{		
		switch (pageNo+1)
		{			
			case 1:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle3.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody5.ToUpper());
				break;
			case 2:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody1.ToUpper());
				break;
			case 3:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody2.ToUpper());
				break;
			case 4:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody3.ToUpper());				
				break;			
			case 5:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle4.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody6.ToUpper());		
				break;
			case 6:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle2.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody4.ToUpper());		
				break;
			case 7:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle5.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody7.ToUpper());		
				break;
			case 8:
				Localization.setLocalizeText(content.transform, "Text", Localization.res.TipTitle6.ToUpper());
				Localization.setLocalizeText(content.transform, "Text2", Localization.res.TipBody8.ToUpper());		
				break;
			default:
				break;
		}
	}
}
