// Stand-in of Prime31's Amazon In-App Purchasing plug-in (AmazonIAP, AmazonIAPManager, AmazonItem,
// AmazonReceipt). Item data and the user id answer, but a purchase answers UNPAID: it ends in
// purchaseFailedEvent. Only a test may make it answer paid, by setting AmazonIAP.testAnswerPaid.
// Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonItem
{
	public string sku;
}

public class AmazonReceipt
{
	public string sku;
	public string token;

	public override string ToString() { return "<AmazonReceipt> sku: " + sku + ", token: " + token; }
}

public class AmazonIAP
{
	// for tests only: true makes a purchase answer paid
	public static bool testAnswerPaid;

	static int tokens;

	public static void initiateItemDataRequest(string[] items)
	{
		Debug.Log("AmazonIAP.initiateItemDataRequest " + string.Join(",", items));
		List<AmazonItem> available = new List<AmazonItem>();
		foreach (string sku in items) available.Add(new AmazonItem { sku = sku });
		PluginMessages.Send(() => AmazonIAPManager.itemDataRequestFinished(new List<string>(), available));
	}

	public static void initiateGetUserIdRequest()
	{
		PluginMessages.Send(() => AmazonIAPManager.onGetUserIdResponse("amzn1.account.standin"));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Debug.Log("AmazonIAP.initiatePurchaseRequest " + sku + (testAnswerPaid ? " (test: paid)" : " (unpaid)"));
		if (!testAnswerPaid)
		{
			PluginMessages.Send(() => AmazonIAPManager.purchaseFailed("FAILED"));
			return;
		}
		AmazonReceipt receipt = new AmazonReceipt { sku = sku, token = "test-token-" + (++tokens) };
		PluginMessages.Send(() => AmazonIAPManager.purchaseSuccessful(receipt));
	}
}

public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> onGetUserIdResponseEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;

	internal static void itemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems) { if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, availableItems); }
	internal static void onGetUserIdResponse(string userId) { if (onGetUserIdResponseEvent != null) onGetUserIdResponseEvent(userId); }
	internal static void purchaseFailed(string reason) { if (purchaseFailedEvent != null) purchaseFailedEvent(reason); }
	internal static void purchaseSuccessful(AmazonReceipt receipt) { if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(receipt); }
}
