/*
 * Prints a file from streaming assets on click: reads its bytes, writes them to a fixed PDF name
 * in the temporary cache and passes that path to Printing.PrintImage. Clicks are ignored while
 * disabled or while the UI is transitioning.
 */
using UnityEngine;
using System.IO;
using Utilities;

public class PrintFileButton : MonoBehaviour, IHasOnClick
{
	#region Inspector Parameters
	public string relativePath;
	#endregion

	#region Local Properties
	private string completePath;
	#endregion

	#region IHasOnClick
	public string AnalyticsNameOfInputType
	{
		get
		{
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}
	
	public string AnalyticsNameOfInput
	{
		get
		{
			return name;
		}
	}
	#endregion

	#region Unity Lifecycle
	void Start()
	{
		// relativePath is appended without a separator, so it must bring its own leading one.
		completePath = Application.streamingAssetsPath + relativePath;
	}
	#endregion
	
	#region Local Methods
	void OnClick()
	{
		if (!enabled)
		{
			return;
		}

		if (UIManager.Transitioning)
		{
			return;
		}
		
		if (!string.IsNullOrEmpty(relativePath))
		{
			Debug.Log("Printing: " + relativePath);
			IOManager.GetBytes(completePath, SavePDFAndPrint);
		}
		else
		{
			Log.Error("ButtonPrint: OnClick: Could not locate the ReviewBehavior to get the path to the image file.");
		}	
	}

	void SavePDFAndPrint(byte[] bytes, string localPath, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Log.Error("PrintFileButton: SavePDFAndPrint: Could not read " + localPath + ": " + error);
			return;
		}

		// Every print writes over the same cache file.
		completePath = System.IO.Path.Combine(Application.temporaryCachePath, "CCA_Print4Pages_Opt.pdf");
		
		
		File.WriteAllBytes(completePath, bytes);
		
		Printing.PrintImage(completePath);
	}
	#endregion

}
