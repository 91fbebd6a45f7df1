/*
 * Debug click handler that opens a randomly chosen sample prompt through the shared PromptManager,
 * using its inspector strings and texture, and logs which callback the prompt invokes.
 */
using UnityEngine;
using System;

public class PromptTest : MonoBehaviour, IHasOnClick
{
	public Texture2D tTexture;
	public string 	titleString 	= "Go Derper";
	public string 	bodyString		= "You should go derper";
	
	
	public string button1String		= "Yes";
	public string button2String		= "No";
	
	public string AnalyticsNameOfInputType {
		get {
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}

	/// <summary>
	/// Reports the GameObject's name as the analytics input name.
	/// </summary>
	public string AnalyticsNameOfInput {
		get {
			return this.name;
		}
	}
	
	public void OnClick()
	{
		// The picked number is logged before dispatch, so the console shows which case ran.
		int magicNum = UnityEngine.Random.Range(0,2);
		
		Debug.LogWarning("Magic Number: " + magicNum);
		
		switch(magicNum)
		{
		case 0:
			EvmevanManager.Instance.PromptManager.CreatePrompt(
				tTexture,
				titleString,
				bodyString,
						
				new Action(CancelCallBack),
				button1String,
				new Action(Button1Pressed)
				);
			break;
		case 1:
			EvmevanManager.Instance.PromptManager.CreatePrompt(
				tTexture,
				titleString,
				bodyString,
						
				new Action(CancelCallBack),
				button1String,
				new Action(Button1Pressed),
				button2String,
				new Action(Button2Pressed)
				);
			break;
		case 2:
			// Input variant with a number pad, prefilled text and a 20-character limit; the typed
			// text reaches InputCallback.
			EvmevanManager.Instance.PromptManager.CreateInputPrompt(
				tTexture,
				titleString,
						
					new Action(CancelCallBack),
					
					button1String,
					new Action<string>(InputCallback),
					
					"Derpness....",
					UIInput.KeyboardType.NamePhonePad,
					20
				);
			break;	
		}
	}
	
	private void Button1Pressed()
	{
		Debug.LogWarning("Button 1 pressed......");
	}

	private void Button2Pressed()
	{
		Debug.LogWarning("Button 2 pressed......");
	}
	
	private void CancelCallBack()
	{
		Debug.LogWarning("User Cancelled.......");
	}
	
	private void InputCallback(string returnString)
	{
		Debug.LogWarning("OOOOH Return String: " + returnString);
	}
	
	
}
