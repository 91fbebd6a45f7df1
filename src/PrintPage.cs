/*
 * When enabled with a relativePath, joins it to the streaming assets path. On each menu transition
 * into "InstructionB" it reads that file, writes the bytes to fileName in the temporary cache and
 * prints the written file.
 */
using UnityEngine;

public class PrintPage : MonoBehaviour {
	
	public string relativePath;
	private string completePath;
	
	public string fileName;

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(relativePath))
		{
			// Plain concatenation adds no separator, so relativePath must begin with one.
			completePath = Application.streamingAssetsPath + relativePath;
			
			UIManager.AppMenuTransitionFinished += HandleAppMenuTransitionFinished;
		}
	}

	void OnDisable()
	{
		UIManager.AppMenuTransitionFinished -= HandleAppMenuTransitionFinished;
	}

	private void HandleAppMenuTransitionFinished (string currentState)
	{
		if (currentState == "InstructionB" && !string.IsNullOrEmpty(completePath))
		{			
			IOManager.GetBytes(completePath, this.SavePDFAndPrint);
		}
	}

	private void SavePDFAndPrint(byte[] bytes,string localPath,string error)
	{
		if(string.IsNullOrEmpty(error))
		{
			if(!string.IsNullOrEmpty(fileName))
			{
				// completePath is replaced by the cache copy, so later InstructionB transitions
				// read that copy.
				completePath = System.IO.Path.Combine(Application.temporaryCachePath, fileName);
				System.IO.File.WriteAllBytes(completePath,bytes);
				
				Utilities.Printing.PrintImage(completePath);
			}
		}
	}
}
