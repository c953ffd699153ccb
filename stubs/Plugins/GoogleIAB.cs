// Stand-in of Prime31's Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing is supported and the inventory answers, but a purchase answers UNPAID: it ends in
// purchaseFailedEvent, as when the user cancels. Only a test may make it answer paid, by setting
// GoogleIAB.testAnswerPaid; a product bought so can be consumed once. Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public string purchaseToken;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public class GoogleIAB
{
	// for tests only: true makes a purchase answer paid
	public static bool testAnswerPaid;

	static List<GooglePurchase> owned = new List<GooglePurchase>();
	static int tokens;

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init");
		PluginMessages.Send(GoogleIABManager.billingSupported);
	}

	public static void enableLogging(bool shouldEnable) { }

	public static void unbindService() { Debug.Log("GoogleIAB.unbindService"); }

	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory " + string.Join(",", skus));
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) infos.Add(new GoogleSkuInfo { productId = sku, price = string.Empty });
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		PluginMessages.Send(() => GoogleIABManager.queryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct " + sku + (testAnswerPaid ? " (test: paid)" : " (unpaid)"));
		if (!testAnswerPaid)
		{
			PluginMessages.Send(() => GoogleIABManager.purchaseFailed("Result: User canceled (response: 1:User Canceled)", 1));
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseToken = "test-token-" + (++tokens), purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		owned.Add(purchase);
		PluginMessages.Send(() => GoogleIABManager.purchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB.consumeProduct " + sku);
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			PluginMessages.Send(() => GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku));
			return;
		}
		owned.Remove(purchase);
		PluginMessages.Send(() => GoogleIABManager.consumePurchaseSucceeded(purchase));
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void billingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
	internal static void purchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
	internal static void purchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
	internal static void consumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
	internal static void consumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}
