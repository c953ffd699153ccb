using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends the receipts of the Google Play purchases to the game's backend (BackendURL.GoogleVerify), one at a time.
/// A receipt stays queued while the player is not logged in or the call fails; the backend's "duplicate" answer drops it.
/// </summary>
public class PurchaseValidator : MonoBehaviour
{
	private static PurchaseValidator _inst;
	public static PurchaseValidator inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject go = new GameObject("PurchaseValidator");
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<PurchaseValidator>();
			}
			return _inst;
		}
	}

	public float retryInterval = 30f;

	private Queue<GooglePurchaseChecking> googleQueue = new Queue<GooglePurchaseChecking>();
	private bool isSending = false;
	private float nextTry = 0f;

	void Awake()
	{
		_inst = this;
	}

	public void AddGooglePurchaseValidateQueue(string productId, string purchaseToken)
	{
		Debug.Log("PurchaseValidator.AddGooglePurchaseValidateQueue " + productId);
		googleQueue.Enqueue(new GooglePurchaseChecking() { productId = productId, purchaseToken = purchaseToken });
		nextTry = 0f;
	}

	void Update()
	{
		if (isSending || googleQueue.Count == 0 || Time.time < nextTry)
			return;
		if (ServerUserManager.inst == null || !ServerUserManager.inst.IsLoggedIn)
			return;

		isSending = true;
		ServerUserManager.inst.DoSendGoogleReceiptData(googleQueue.Peek(), onValidated, onValidateFailed);
	}

	private void onValidated(string message)
	{
		googleQueue.Dequeue();
		isSending = false;
	}

	private void onValidateFailed(string message)
	{
		if (message == "duplicate")
		{
			googleQueue.Dequeue();
		}
		else
		{
			nextTry = Time.time + retryInterval;
		}
		isSending = false;
	}
}
