/*
 * Creates prompt dialogs by loading a prefab from Resources, parenting a copy under one holder
 * object, and passing the caller's text, thumbnail and callbacks to its PromptController. Each
 * CreatePrompt overload picks the prefab by how many buttons it needs, and the texture and path
 * variants forward to the matching controller overloads. currentController holds the controller of
 * the most recently created prompt; earlier prompts are not tracked and close themselves on click.
 */
using UnityEngine;
using System;

public class PromptManager
{
	/// <summary>
	/// Null if the last prefab had no PromptController. The reference also outlives the prompt,
	/// which destroys itself after a click, and Unity's null comparison then reports it as null.
	/// </summary>
	public PromptController CurrentController
	{
		get{ return currentController;}
	}

	PromptController currentController;
	GameObject rootItem;
	
	/// <summary>
	/// One holder named PopUpHolder, at the world origin, parents every prompt this manager
	/// creates.
	/// </summary>
	public PromptManager()
	{
		rootItem = new GameObject("PopUpHolder");
		rootItem.transform.position = Vector3.zero;
		rootItem.transform.localScale = Vector3.one;
		rootItem.transform.rotation = Quaternion.identity;
	}
	
	public void CreatePrompt(
		Texture2D thumbnailImage,
		string titleText,
		string bodyText)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/NoButtonPrompt");
		// If the prefab lacks a PromptController, the setup call is skipped and the prefab is
		// shown with its own default content.
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.NoButtonPrompt(thumbnailImage, titleText,bodyText);
		}
		
	}
	
	public void CreatePrompt(
		string thumbnailPath,
		string titleText,
		string bodyText)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/NoButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();

        if (currentController != null)
		{
            currentController.NoButtonPrompt(thumbnailPath, titleText,bodyText);
		}
	}
	
	/// <summary>
	/// Callers pass the close callback before the button text; the manager reorders them to match
	/// SingleButtonPrompt's signature.
	/// </summary>
	public void CreatePrompt(
		Texture2D thumbnailImage,
		string titleText,
		string bodyText,
		Action closeButtonCallback,
		string buttonText,
		Action buttonCallBack)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/SingleButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.SingleButtonPrompt(thumbnailImage, titleText,bodyText, buttonText, closeButtonCallback, buttonCallBack);
		}
	}
	
	public void CreatePrompt(
		string thumbnailPath,
		string titleText,
		string bodyText,
		Action closeButtonCallback,
		string buttonText,
		Action buttonCallBack)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/SingleButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.SingleButtonPrompt(thumbnailPath,titleText,bodyText, buttonText, closeButtonCallback, buttonCallBack);
		}

	}
	
	public void CreatePrompt(
		Texture2D thumbnailImage,
		string titleText,
		string bodyText,
		Action closeButtonCallback,
		string buttonText,
		Action buttonCallBack,
		string button2Text,
		Action button2CallBack)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/DoubleButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.DoubleButtonPrompt(thumbnailImage, titleText,bodyText, closeButtonCallback, buttonText, buttonCallBack, button2Text, button2CallBack);
		}
	}
	
	public void CreatePrompt(
		string thumbnailPath,
		string titleText,
		string bodyText,
		Action closeButtonCallback,
		string buttonText,
		Action buttonCallBack,
		string button2Text,
		Action button2CallBack)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/DoubleButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.DoubleButtonPrompt(thumbnailPath,titleText,bodyText, closeButtonCallback, buttonText, buttonCallBack, button2Text, button2CallBack);
		}
	}

	/// <summary>
	/// Input prompts default to a single space of prefilled text, an ASCII keyboard and a character
	/// limit of 0, all passed straight to InputPrompt.
	/// </summary>
	public void CreateInputPrompt(
		Texture2D thumbnailImage,
		string titleText,
		Action closeButtonCallback,
		string buttonText,
		Action<string> buttonCallBack,
		
		string prefilledText	 = " ",
		UIInput.KeyboardType keyboardType = UIInput.KeyboardType.ASCIICapable,
		int characterLimit 		 = 0
		)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/InputButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.InputPrompt(
				thumbnailImage,
				titleText,
				closeButtonCallback,
				
				buttonText,
				buttonCallBack,
				
				prefilledText,
				keyboardType,
				characterLimit
				);
		}
	}

	public void CreateInputPrompt(
		string thumbnailPath,
		string titleText,
		Action closeButtonCallback,
		string buttonText,
		Action<string> buttonCallBack,
		string prefilledText 	= " ",
		UIInput.KeyboardType keyboardType = UIInput.KeyboardType.ASCIICapable,
		int characterLimit 		= 0
		)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/InputButtonPrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.InputPrompt(
				thumbnailPath,
				titleText,
				closeButtonCallback,
				
				buttonText,
				buttonCallBack,
				
				prefilledText,
				keyboardType,
				characterLimit
				);
		}
	}
	
	/// <summary>
	/// Takes the same arguments as the path-based two-button prompt but uses a different prefab. It
	/// goes through the DoubleButtonPrompt overload that tolerates a missing title label.
	/// </summary>
	public void CreateFailSafePrompt(
		string thumbnailPath,
		string titleText,
		string bodyText,
		Action closeButtonCallback,
		string buttonText,
		Action buttonCallBack,
		string button2Text,
		Action button2CallBack)
	{
		GameObject prompt = CreateMenuItem("_EvmevanMenu/Prompts/FailSafePrompt");
		currentController = prompt.GetComponent<PromptController>();
		
        if (currentController != null)
		{
            currentController.DoubleButtonPrompt(thumbnailPath,titleText,bodyText, closeButtonCallback, buttonText, buttonCallBack, button2Text, button2CallBack);
		}
	}
	
	/// <summary>
	/// Resources.Load returns null for a path with no GameObject prefab, and Instantiate then
	/// throws, so every prefab path above must exist under a Resources folder. Setting the parent
	/// keeps the world transform, which is why the local position, scale and rotation are reset
	/// afterwards to place the prompt at the holder's origin.
	/// </summary>
	private GameObject CreateMenuItem(string location)
	{
		GameObject item = Resources.Load(location) as GameObject;
		GameObject itemClone = UnityEngine.Object.Instantiate(item) as GameObject;
		itemClone.transform.parent = rootItem.transform;
		itemClone.transform.localPosition = Vector3.zero;	
		itemClone.transform.localScale = Vector3.one;
		itemClone.transform.localRotation = Quaternion.identity;
		
		// Activating here makes a prefab saved inactive run Awake and OnEnable before the
		// controller's setup method is called.
		itemClone.SetActive(true);
		return itemClone;
	}
}
