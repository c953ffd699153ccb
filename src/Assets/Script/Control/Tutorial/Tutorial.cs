using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

// data structure for tutorial
public class Tutorial {

	public string Name;
	public List<TutorialPhase> phraseList;
	
	/// <summary>
	/// Not serialized, so a tutorial loaded from xml always starts at phase 0.
	/// </summary>
	[XmlIgnore]
	int currentPhase;
	
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor.
	/// </summary>
	public Tutorial(){
		
	}
	/// <summary>
	/// Get current phase to player at
	/// </summary>
	/// <returns>Current Phase.</returns>
	public TutorialPhase GetCurrentPhase(){
		// Past the last phase this returns null instead of throwing, and NextPhase relies on that
		// to signal the end. An empty phraseList gives null at once.
		if(currentPhase >= phraseList.Count){
			return null;
		}
		return phraseList[currentPhase];
	}
	/// <summary>
	/// move to the next phase and return it
	/// </summary>
	/// <returns>Next Phase.</returns>
	public TutorialPhase NextPhase(){
		// The index keeps growing on calls past the end, so every later call also returns null.
		currentPhase ++;
		return GetCurrentPhase();
	}
	/// <summary>
	/// Get the example object for xml
	/// </summary>
	/// <returns>Tutorial instance</returns>
	public static Tutorial GetSampleTutorial(){
		// Builds one Info phase with one animation, as a template for the xml layout.
		var tutorial = new Tutorial();
		tutorial.Name = "Test";
		var list = new List<TutorialPhase>();
		tutorial.phraseList = list;
		// Page 1
		var phase1 = new TutorialPhase();
		phase1.Name = "Info";
		phase1.TargetCondition = "Next";
		phase1.ShowingObjectList = new List<TutorialAnimation>();
		phase1.ValidInputList = new List<string>{"Tile32", "Tile33", "Tile34"};
		// add them to the list
		var ta1 = new TutorialAnimation();
		ta1.Attr = "InfoSandDetail";
		ta1.AnimIn = "BARtop-In";
		ta1.AnimOut = "BARtop-Out";
		ta1.Position = new Vector3(0,0,0);
		ta1.Delay = 1.1f;
		phase1.ShowingObjectList.Add(ta1);
		list.Add(phase1);
		return tutorial;
	}		
}

public class TutorialPhase{
	
	public string Name;
	public TutorialPhaseType PhaseType;
	
	public List<string> ValidInputList;
	
	public string TargetCondition;
	
	public List<TutorialAnimation> ShowingObjectList;
	
	[XmlIgnore]
	public bool IsReady;
	
	public TutorialPhase(){}
}

public class TutorialAnimation{
	public TutorialAnimType TaType;
	public TutorialAnimSpriteType SpriteName;
	public string Attr;
	public float Delay;
	public string AnimIn;
	public string AnimOut;
	public TutorialAnimPositionType PositionType;
	public Vector3 Position;
	
	public TutorialAnimation(){}
}
