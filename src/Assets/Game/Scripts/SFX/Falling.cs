using UnityEngine;

/// <summary>
/// A piece of an effect (a sliced fruit's half, a bit of ice or sand) thrown up and falling under gravity.
/// SFXManager calls reset() each time it spawns the effect again.
/// </summary>
public class Falling : MonoBehaviour
{
	public float gravity = 2000f;
	public float minSpeedX = -150f;
	public float maxSpeedX = 150f;
	public float minSpeedY = 100f;
	public float maxSpeedY = 400f;
	public float maxSpin = 360f;

	private Vector3 startLocalPosition;
	private Quaternion startLocalRotation;
	private bool hasStart = false;
	private Vector3 velocity;
	private float spin;

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (hasStart)
			return;
		startLocalPosition = transform.localPosition;
		startLocalRotation = transform.localRotation;
		hasStart = true;
	}

	public void reset()
	{
		Remember();
		transform.localPosition = startLocalPosition;
		transform.localRotation = startLocalRotation;
		velocity = new Vector3(Random.Range(minSpeedX, maxSpeedX), Random.Range(minSpeedY, maxSpeedY), 0);
		spin = Random.Range(-maxSpin, maxSpin);
	}

	void Update()
	{
		velocity.y -= gravity * Time.deltaTime;
		transform.localPosition += velocity * Time.deltaTime;
		transform.Rotate(Vector3.forward * spin * Time.deltaTime);
	}
}
