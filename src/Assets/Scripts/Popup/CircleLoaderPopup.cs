using UnityEngine;

public class CircleLoaderPopup : BasePopup {
	
	// Use this for initialization
	void Start () 
	{
		// Only looks up the node. This popup registers no buttons.
		node = transform.FindChild("TransformNode");
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
