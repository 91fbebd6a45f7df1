using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The app's side of the store (Unibill). A completed purchase marks the item's PurchasableData in the
/// manifest as purchased and unlocks what it sells: the whole book when it lists no items, else the
/// listed pages (a bundle's first ID is the bundle item itself); then the manifest is saved and
/// UpdatePurchaseGUI tells the buttons. It asks the store to restore earlier purchases once, when it is
/// made, and those go through the same unlock.
/// </summary>
public class PurchasableManager : MonoBehaviour
{
	private static PurchasableManager instance;

	public static event Action UpdatePurchaseGUI = delegate { };

	/// <summary>
	/// The picture of the item being bought, shown in the purchase result prompt.
	/// </summary>
	public Texture2D CurrentPurchaseTexture;

	private bool restoring;

	/// <summary>
	/// Made on first use, on its own object that lives as long as the app.
	/// </summary>
	public static PurchasableManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject host = new GameObject("PurchasableManager");
				DontDestroyOnLoad(host);
				host.AddComponent<PurchasableManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The store's items, with their prices.
	/// </summary>
	public PurchasableItem[] Items
	{
		get { return Unibiller.AllPurchasableItems; }
	}

	void Awake()
	{
		instance = this;
		Unibiller.onPurchaseComplete += OnPurchaseComplete;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;

		restoring = true;
		Unibiller.restoreTransactions();
	}

	void OnDestroy()
	{
		Unibiller.onPurchaseComplete -= OnPurchaseComplete;
		Unibiller.onPurchaseFailed -= OnPurchaseFailed;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		if (instance == this)
		{
			instance = null;
		}
	}

	void OnPurchaseComplete(PurchasableItem item)
	{
		EvmevanManifest manifest = EvmevanManager.Instance.Manifest;
		PurchasableData data = manifest.PurchasableDataList.FirstOrDefault(p => p.PurchasableID == item.Id);
		if (data == null)
		{
			Utilities.Log.Error("PurchasableManager: OnPurchaseComplete: no purchasable data for " + item.Id);
			return;
		}

		data.isPurchased = true;
		if (data.unlockableItemIDs.Count == 0)
		{
			manifest.UnlockBookItems(data.bookID);
		}
		else
		{
			manifest.UnlockEvmevanPageItems(data.bookID, data.unlockableItemIDs);
		}
		EvmevanManager.Instance.ContentManager.SaveManifest(manifest);
		Debug.Log("PurchasableManager: unlocked " + item.Id + " of book " + data.bookID);

		UpdatePurchaseGUI();

		if (!restoring)
		{
			ShowResult("purchaseComplete", "purchaseCompleteText");
		}
	}

	void OnPurchaseFailed(PurchasableItem item)
	{
		Debug.LogWarning("PurchasableManager: purchase of " + item.Id + " failed");
		ShowResult("purchaseFailed", "purchaseFailedText");
	}

	void OnTransactionsRestored(bool success)
	{
		restoring = false;
		if (!success)
		{
			Debug.LogWarning("PurchasableManager: restoring purchases failed");
		}
	}

	void ShowResult(string titleKey, string textKey)
	{
		EvmevanManager.Instance.PromptManager.CreatePrompt(
			CurrentPurchaseTexture,
			Localization.Get(titleKey),
			Localization.Get(textKey),
			() => {},
			Localization.Get("ok"),
			() => {});
	}
}
