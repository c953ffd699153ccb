/*
 * At Start, copies each child tk2dSprite's Transform local scale into the sprite's scale, then
 * resets the Transform to unit scale.
 */
using UnityEngine;

public class TransferObjectScale : MonoBehaviour {

	private tk2dSprite[] sprites;

	// Use this for initialization
	void Start () {
		sprites = transform.GetComponentsInChildren <tk2dSprite> ();

		foreach (tk2dSprite temp in sprites) {
			GameObject tempGO = temp.gameObject;
			temp.scale = new Vector3 (tempGO.transform.localScale.x, tempGO.transform.localScale.y, tempGO.transform.localScale.z);
			tempGO.transform.localScale = Vector3.one;

		}
	}

}
