/*
 * Drives a store button for one in-app purchase. It finds the item whose Id matches purchaseID and
 * shows either its price or a purchased state, based on the manifest. On click it starts the
 * purchase after an age-gate prompt. It refreshes its display whenever PurchasableManager raises
 * UpdatePurchaseGUI, subscribing in Awake and unsubscribing in OnDestroy so the static event does
 * not call a destroyed button.
 */
using UnityEngine;
using System;
using System.Net;

public class PurchasableButton : MonoBehaviour, IHasOnClick
{
	public UILabel buttonText;
	public PurchasableItem pItem;
	public UILabel priceText;
	public UILabel purchasedText;
	public UITexture buttonImage;
	public string purchaseID;

	public GameObject comingSoon;
	
	private Color defaultLabelColor = new Color(1f,1f,1f,1f);
	private Color fadeLabelColor	= new Color(1f,1f,1f,0.4f);
	
	public string AnalyticsNameOfInputType {
		get {
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}

	public string AnalyticsNameOfInput {
		get {
			return this.name;
		}
	}

	public void Initialize(string text, PurchasableItem item)
	{
		buttonText.text 		= text;
		pItem					= item;
	}

	void Awake()
	{
		PurchasableManager.UpdatePurchaseGUI += new System.Action(UpdatePurchaseGUIButton);
	}
	
	
	void Start()
	{
		PurchasableItem[] purchasedItems = PurchasableManager.Instance.Items;
		if(purchasedItems != null)
		{
			for(int i = 0; i < purchasedItems.Length; i++)
			{
				if(purchaseID ==  purchasedItems[i].Id)
				{
					EnableComingSoon(purchasedItems[i]);

					SetupButton(purchasedItems[i]);
				}
			}
		}	
	}

	/// <summary>
	/// Shows the coming-soon overlay when the item's Id is listed in ApplicationManager's
	/// ComingSoonIAP; nothing here hides it again.
	/// </summary>
	private void EnableComingSoon(PurchasableItem item)
	{
		//Check For Visible
		if(comingSoon != null && ApplicationManager.Instance.ComingSoonIAP != null)
		{
			foreach(string bItem in ApplicationManager.Instance.ComingSoonIAP)
			{
				if(bItem == item.Id)
				{
					comingSoon.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// A purchased item clears pItem, which makes OnClick log an error instead of opening the age
	/// gate, and the image is faded to 40% alpha. If several manifest entries share the Id, the
	/// last one decides.
	/// </summary>
	private void SetupButton(PurchasableItem item)
	{		
		foreach(PurchasableData data in EvmevanManager.Instance.Manifest.PurchasableDataList)
		{
			if(data.PurchasableID == item.Id)
			{
				if(data.isPurchased == true)
				{
					pItem					= null;
					buttonText.gameObject.SetActive(false);
					priceText.gameObject.SetActive(false);
					purchasedText.gameObject.SetActive(true);
					
					buttonImage.color = fadeLabelColor;
				}
				else
				{
					pItem = item;
					priceText.text		= item.localizedPriceString;
					buttonText.gameObject.SetActive(true);
					priceText.gameObject.SetActive(true);
					purchasedText.gameObject.SetActive(false);
					
					buttonImage.color = defaultLabelColor;
				}
			}
		}
	}
	
	
	private void OnClick()
	{
		// Without a network connection the click raises a hard error and opens no prompt.
		if(IOManager.IsDisconnectedFromNetwork)
		{
			string exceptionMessage = string.Format("UI.AppMenu.StandardMenu.Elements.StandardMenuButton: CheckNetwork: IOManager.GetConnectivityStatus=\"{0}\".",IOManager.GetConnectivityStatus());
			ErrorSystem.RaiseHardError(new WebException(exceptionMessage), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
			return;
		}
		

		if(pItem != null)
		{
			// Age gate: the number pad, empty prefill and 4-character limit collect a year, which
			// InputCallback checks.
			EvmevanManager.Instance.PromptManager.CreateInputPrompt(
					buttonImage.mainTexture as Texture2D,
					Localization.Get("ageGateQuestion"),
					new Action(CancelCallBack),
					Localization.Get("enterButton"),
					new Action<string>(InputCallback),
					prefilledText: string.Empty,
					keyboardType: UIInput.KeyboardType.NumberPad,
					characterLimit: 4);
		}
		else
		{
			UnityEngine.Debug.LogError("PurchasableItem is null");
		}
	}
	
	
	
	private void InputCallback(string returnString)
	{
		int age;
		// The input is read as a birth year, and the check passes when the current year minus it
		// is at least 13. A value 12 below the current year shows the ageCheck prompt, and
		// non-numeric or empty input shows ageCheckInvalid.
		int ageGateAge = 13;
		if(int.TryParse(returnString, out age)) 
		{
			if(System.DateTime.Today.Year - age >= ageGateAge)
			{
				// The button image is handed to PurchasableManager before Unibiller starts the
				// purchase of pItem.
				PurchasableManager.Instance.CurrentPurchaseTexture = buttonImage.mainTexture as Texture2D;
				Unibiller.initiatePurchase(pItem, "");
			}
			else
			{
				EvmevanManager.Instance.PromptManager.CreatePrompt(
					buttonImage.mainTexture as Texture2D,
					Localization.Get("ageCheck"),
					Localization.Get("ageCheckText"),
					new Action(CancelCallBack),
					Localization.Get("ok"),
					new Action(CancelCallBack));
			}
		}
		else
		{
			EvmevanManager.Instance.PromptManager.CreatePrompt(
				buttonImage.mainTexture as Texture2D,
				Localization.Get("ageCheck"),
				Localization.Get("ageCheckInvalid"),
				new Action(CancelCallBack),
				Localization.Get("ok"),
				new Action(CancelCallBack));
		}
	}

	
	private void CancelCallBack()
	{
		UnityEngine.Debug.LogWarning("User Cancelled.......");
	}
	
	private void UpdatePurchaseGUIButton()
	{
		PurchasableItem[] purchasedItems = PurchasableManager.Instance.Items;
		if(purchasedItems != null)
		{
			for(int i = 0; i < purchasedItems.Length; i++)
			{
				if(purchaseID ==  purchasedItems[i].Id)
				{
					SetupButton(purchasedItems[i]);
				}
			}
		}
	}
	
	void OnDestroy()
	{
		PurchasableManager.UpdatePurchaseGUI -= this.UpdatePurchaseGUIButton;
	}
}
