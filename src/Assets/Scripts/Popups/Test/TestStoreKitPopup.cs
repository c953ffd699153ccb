/*
 * Start finds the close button and console under TransformNode, clears and commits the console,
 * puts child Buttons into a local list instead of btnList, and sets toShow. ProcessInput consumes
 * nothing, and DespawnPopup plays the slide-out clip and flags toDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestStoreKitPopup : BasePopup
{

    #region Variables
    Button buttonClose;
	List<Button> buttonList;
	
	tk2dTextMesh titleText;
	tk2dTextMesh logText;
    #endregion
    #region Methods

    // Use this for initialization
	void Start ()
	{
		node = transform.FindChild("TransformNode");
		
		buttonClose			= node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		
		logText				= node.FindChild("Console").gameObject.GetComponent<tk2dTextMesh>();
		
		logText.text = string.Empty;
		logText.Commit(); 
		
		buttonList = new List<Button>();
		buttonList.AddRange(node.GetComponentsInChildren<Button>());
		
		toShow = true;
	}

	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
        return false;
	}
	
	public override void DespawnPopup()
	{
		node.animation.Play("Slide-TopOUT");
		toDestroy = true;
	}

    #endregion
}
