/*
 * A scrollable thumbnail for a printable page. Initialize keeps the page, wires drag scrolling,
 * starts the thumbnail download, tags analytics overrides with the page's ID and follows the
 * page's lock-status event, unsubscribing in OnDestroy. Once the texture arrives it shows the
 * thumbnail and page name, enables the button and tints it by lock status. Clicks start the print
 * sequence or ready prompt for an unlocked page, or a locked sequence whose OK opens the Get More
 * Stuff menu.
 */
using UnityEngine;
using System.Collections;

public class PrintableThumbnails : MonoBehaviour,IHasOnClick {
	
	public UITexture backgroundComp;
	
	public UILabel labelComp;
	
	public UIButton buttonComp;
	
	private EvmevanPageItem pageItem;
	
	public Color unlockedColor= Color.white, lockedColor=Color.gray;
	
	public Texture2D pageTexture;
	
	private UIScrollView scrollViewComp;
	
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
	
	public void Initialize(EvmevanPageItem page, UIScrollView _scrollView)
	{
		// The button stays disabled until ReceiveThumbnailTexture gets a texture.
		buttonComp.isEnabled=false;
		
		pageItem = page;

		scrollViewComp = _scrollView;

		gameObject.GetComponentInChildren<UIDragScrollView>().scrollView = _scrollView;
		
		IOManager.Download(pageItem.ThumbnailPath, DownloadFinished);
		
		print (pageItem.ThumbnailPath);

		ApplicationManager manager = ApplicationManager.Instance;
		// A missing manager or reporter returns early, which also skips the lock-status
		// subscription below.
		if (manager == null)
		{
			Utilities.Log.Error("SetCharacter: Initialize: Could not access the ApplicationManager.");
			return;
		}
		AnalyticsReporter reporter = manager.AnalyticsReporter;
		if (reporter == null)
		{
			Utilities.Log.Error("SetCharacter: Initialize: Could not access the AnalyticsReporter.");
			return;
		}
		
		
		AnalyticsParameterizedTargetOverride[] overrides = gameObject.GetComponentsInChildren<AnalyticsParameterizedTargetOverride>(true);
		foreach (AnalyticsParameterizedTargetOverride targetOverride in overrides)
		{
			targetOverride.bookId = page.ItemID;
			AnalyticsReporter.SetInputLoggerValues(reporter, targetOverride.gameObject, "Button",AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME);
		}
		
		
		pageItem.OnLockStatusUpdated += pageItem_OnLockStatusUpdated;
	}
	
	
	
	private void DownloadFinished(string[] requestedURLs, string error)
	{
		if(string.IsNullOrEmpty(error))
		{
			// The texture is loaded from the same path only after a successful download.
			IOManager.GetTexture(pageItem.ThumbnailPath, ReceiveThumbnailTexture,300);
		}
		
		else
		{
			Debug.LogError(error);
		}
	}
	
	private void pageItem_OnLockStatusUpdated(bool obj)
	{
		CheckLockStatus(obj);
	}
	
	/// <summary>
	/// Shows the download prompt, waits at least a second and then frame by frame until the
	/// download is done, clears it, and shows the ready prompt 0.2 seconds later.
	/// </summary>
	IEnumerator LoadingPrompts()
	{
		pageItem.CreateDownloadPrompt();
		yield return new WaitForSeconds(1);
		while (!pageItem.downloadDone) {
			yield return null;
		}
		pageItem.ClearDownloadPrompt();
		yield return new WaitForSeconds(0.2f);
		pageItem.LetsGetStartedPrompt();
	}
	
	/// <summary>
	/// Running coroutines are stopped while the page is still downloading. An unlocked, downloaded
	/// page shows the ready prompt; an unlocked one still pending starts printing; a locked one
	/// starts the locked sequence. The scroll view recentres in every case.
	/// </summary>
	void OnClick()
	{
		if(!pageItem.downloadDone)
		{
			StopAllCoroutines();
		}
		if(pageItem.IsUnlocked)
		{
			if(pageItem.downloadDone)
			{
				pageItem.LetsGetStartedPrompt();
			}
			else
				pageItem.StartPrintSequence();
		}
		else
		{
			pageItem.StartLockedSequence(CancelCallback,OkButtonCallBack);
		}
		scrollViewComp.centerOnChild.Recenter();
	}
	
	void CheckLockStatus(bool unlocked)
	{
		if(unlocked)
		{
			buttonComp.defaultColor = unlockedColor;
		}
		else
		{
			buttonComp.defaultColor = lockedColor;
		}
		buttonComp.UpdateColor(true);
	}
	
	void CancelCallback()
	{
		CheckLockStatus(pageItem.IsUnlocked);
		scrollViewComp.centerOnChild.Recenter();
	}
	
	void OkButtonCallBack()
	{
		UIManager.ChangeMenuState("Get More Stuff");
		EvmevanManager.Instance.preIndexGetMore = true;
	}
	
	void OnDestroy()
	{
		pageItem.OnLockStatusUpdated -= pageItem_OnLockStatusUpdated;
	}
	
	void ReceiveThumbnailTexture(Texture2D t, string url, string error)
	{
		if(t != null)
		{
			backgroundComp.mainTexture =t;
			labelComp.text=pageItem.CPIName;
			buttonComp.isEnabled=true;
			CheckLockStatus(pageItem.IsUnlocked);
		}
		else
		{
			Debug.LogError("CRITICAL ERROR: Thumbnail Missing...");
		}
	}
}
