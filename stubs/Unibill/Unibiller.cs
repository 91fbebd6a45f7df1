// Stand-in for Unibill (the purchase library): Unibiller, the store. It answers unpaid: every purchase
// fails as declined unless a test's own call sets StandInApprovesPurchases. The inventory is the app's
// Resources/unibillInventory (a JSON list of {"id", "price"}); restoreTransactions gives back what was
// bought through it.
// Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Unibiller
{
	static PurchasableItem[] inventory;
	static readonly List<PurchasableItem> bought = new List<PurchasableItem>();

	// Host side, not Unibill's API: off by default, so no purchase succeeds.
	public static bool StandInApprovesPurchases;

	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static PurchasableItem[] AllPurchasableItems
	{
		get
		{
			if (inventory == null)
			{
				TextAsset file = Resources.Load<TextAsset>("unibillInventory");
				inventory = file == null ? new PurchasableItem[0] : Newtonsoft.Json.Linq.JArray.Parse(file.text)
					.Select(i => new PurchasableItem((string)i["id"], (string)i["price"])).ToArray();
			}
			return inventory;
		}
	}

	// Each item bought is completed again, then onTransactionsRestored(true).
	public static void restoreTransactions()
	{
		foreach (PurchasableItem item in bought.ToList())
		{
			if (onPurchaseComplete != null)
				onPurchaseComplete(item);
		}
		if (onTransactionsRestored != null)
			onTransactionsRestored(true);
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		if (item == null)
		{
			Debug.LogError("Unibiller: initiatePurchase without an item");
			return;
		}
		if (StandInApprovesPurchases)
		{
			Debug.Log("Unibiller: purchase of " + item.Id + " complete");
			if (!bought.Contains(item))
				bought.Add(item);
			if (onPurchaseComplete != null)
				onPurchaseComplete(item);
		}
		else
		{
			Debug.Log("Unibiller: purchase of " + item.Id + " declined");
			if (onPurchaseFailed != null)
				onPurchaseFailed(item);
		}
	}
}
