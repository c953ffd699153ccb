/*
 * A button that carries the purchase item its owner assigns and reads back.
 */
using UnityEngine;

public class ButtonBuyItem : Button
{

	PurchaseItemData itemData;

	public void SetPurchaseItemData(PurchaseItemData item)
	{
		itemData = item;
	}

	public PurchaseItemData GetPurchaseItemData()
	{
		return itemData;
	}
}
