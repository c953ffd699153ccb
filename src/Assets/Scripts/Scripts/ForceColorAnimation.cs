using UnityEngine;

/// <summary>
/// ForceColorAnimationUpdating on a cube's sprite (a time bomb's flashing colour), which the board stops when the cube goes.
/// </summary>
public class ForceColorAnimation : ForceColorAnimationUpdating
{
	public void StopUpdateColor()
	{
		enabled = false;
	}
}
