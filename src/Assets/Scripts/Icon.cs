/*
 * Keeps an on/off flag in step with calls to Play("on") or Play("off").
 */
using UnityEngine;

public class Icon : AnimatedSprite {
	
	/// <summary>
	/// Starts true without calling Play, so the first clip is unset.
	/// </summary>
	private bool _isOn = true;
	
	public void On() {
		Play("on");
		_isOn = true;
	}
	
	public void Off() {
		Play("off");
		_isOn = false;
	}
	
	public bool isOn {
		get { return _isOn; }
		set {
			if (value) {
				On();
			} else {
				Off();
			}
		}
	}
}
