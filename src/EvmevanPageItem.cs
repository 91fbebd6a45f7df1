/*
 * A page item that can be unlocked, downloaded and then printed or saved. StartPrintSequence
 * starts the file download and shows a downloading prompt; DownloadComplete then replaces it with
 * a print-or-save prompt, or with a no-connectivity prompt on error. The cancel flag set from the
 * downloading prompt stops a late successful download from showing the next prompt. Paths are
 * stored with a "#ContentBase" placeholder that the getters resolve against ARManager.ContentBase.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EvmevanPageItem : UnlockableItem
{
    [SerializeField, JsonProperty]
    string cpiName;

    [SerializeField, JsonProperty]
    public string cpiThumbnailpath;

    [SerializeField, JsonProperty]
    public string cpiFilePath;

    public bool downloadDone;

    bool downloadCanceled;


    public EvmevanPageItem()
    {
    }

    public EvmevanPageItem(string id):base(id)
    {

    }
    public string CPIName
    {
        get
        {
			// Any "Enchanted Garden" in the name is rewritten to "Enchanted Forest", and the field
			// keeps the new text.
			if (!string.IsNullOrEmpty(cpiName) && cpiName.Contains("Enchanted Garden"))
			{
				cpiName = cpiName.Replace("Enchanted Garden", "Enchanted Forest");
			}

            return cpiName;
        }
        set
        {
            cpiName = value;
        }
    }
    public string CPIFilePath
    {
        get
        {
            // Every "#ContentBase" is replaced on each read; the stored field keeps the
            // placeholder.
            return cpiFilePath.Replace("#ContentBase", ARManager.ContentBase);
        }
    }
    public string ThumbnailPath
    {
        get
        {
            return cpiThumbnailpath.Replace("#ContentBase", ARManager.ContentBase);
        }
    }

    public void ClearDownloadPrompt()
    {
       EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
    }

    public void NoInternetPrompt()
    {
        EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, " ",Localization.Get("noConnectivity"), CancelDownloadPressed, Localization.Get("cancel"), CancelDownloadPressed);
    }
    public void CreateDownloadPrompt()
    {
        EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, Localization.Get("downloading"), Localization.Get("pleaseWait"), CancelDownloadPressed, Localization.Get("cancel"),CancelDownloadPressed);
    }

	/// <summary>
	/// EndsWith is case-sensitive here, so a path ending in ".PNG" falls to the print-only prompt.
	/// </summary>
	public void LetsGetStartedPrompt()
	{
		// If CPIFilePath ends in .png then we give them the option to print or save. Anything else, we just have print option
		if(CPIFilePath.EndsWith(".png"))
		{
			EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, Localization.Get("letsGetStarted"), Localization.Get("printOrSaveYourPage"), CancelPressed, Localization.Get("print"), PrintPressed, Localization.Get("saveButton"), SavePressed);

		}
		else
		{
			EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, Localization.Get("letsGetStarted"), Localization.Get("printYourPages"), CancelPressed, Localization.Get("print"), PrintPressed);
		}
    }

    public void StartPrintSequence()
    {
        // The cancel flag is reset for this attempt, and both the cancel action and the button of
        // the downloading prompt call CancelDownloadPressed.
        IOManager.Download(CPIFilePath, DownloadComplete);
        downloadCanceled = false;
        CreateDownloadPrompt();
    }

    public void StartLockedSequence(Action cancelCallback, Action okButtonCallBack)
    {

        // Item IDs containing "Bundle" get the plural title; the body text is the same for both.
        if (!ItemID.Contains("Bundle"))
        {
            EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, Localization.Get("pageUnavailableTitle"), Localization.Get("pageUnavailableText"), cancelCallback, Localization.Get("ok"), okButtonCallBack);
        }else
        {
            EvmevanManager.Instance.PromptManager.CreatePrompt(ThumbnailPath, Localization.Get("pagesUnavailableTitle"), Localization.Get("pageUnavailableText"), cancelCallback, Localization.Get("ok"), okButtonCallBack);

        }
    }

    void DownloadComplete(string[] requestedURLs, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            // A canceled download ends here with no prompt and downloadDone left false.
            if (!downloadCanceled)
            {
                downloadDone = true;
                // The prompt chain is null-checked, here and on an error, because the download can
                // finish after the manager or its prompt has gone away.
                if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
                {
                    ClearDownloadPrompt();
                }
                LetsGetStartedPrompt();
            }
        }
        else
        {

            // An error shows the no-connectivity prompt and logs only the first requested URL.
            if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
            {
                ClearDownloadPrompt();
            }
            NoInternetPrompt();
            Debug.LogError("Download error url = " + requestedURLs[0] + " error = " + error);
        }
    }

    void CancelDownloadPressed()
    {
        // Marks the attempt canceled; DownloadComplete checks this flag before showing the print
        // prompt.
        downloadCanceled = true;
        downloadDone = false;
    }

	void CancelPressed()
	{

	}

	void PrintPressed()
	{
		// Prints the local copy that IOManager holds for the downloaded URL, then logs a Print
		// analytics event with the item and selected book IDs.
		Utilities.Printing.PrintImage(IOManager.GetLocalPath(CPIFilePath));

        ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, "Print", new Dictionary<string, object>{{"itemID", ItemID}, {"bookID", EvmevanManager.Instance.bookIDSelected}});
    }

	void SavePressed()
	{
		// Same as printing, but saves the image and logs a Save event.
		Utilities.Core.SaveImage(IOManager.GetLocalPath(CPIFilePath));

        ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, "Save", new Dictionary<string, object>{{"itemID", ItemID}, {"bookID", EvmevanManager.Instance.bookIDSelected}});
    }
}
