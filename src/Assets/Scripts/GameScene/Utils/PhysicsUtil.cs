using UnityEngine;

/// <summary>
/// The cubes' fall: the time a cube takes to drop a distance (scene units, a tile is 80) from rest under the board's gravity.
/// </summary>
public static class PhysicsUtil
{
	public const float GRAVITY = 7000f;

	public static float GetTimeFromDistance(float distance)
	{
		return Mathf.Sqrt(2f * Mathf.Abs(distance) / GRAVITY);
	}
}
