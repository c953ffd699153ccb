using UnityEngine;

public class ralrezoMap : MonoBehaviour {



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Needs a collider on this object. A click opens the summer popup.
	/// </summary>
	void OnMouseDown () {
		PopupManager.inst.SpawnSpecialPopup (POPUP_TYPE.SUMMERPOPUP, string.Empty, null, false);
	}
}
