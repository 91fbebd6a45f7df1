/*
 * One thumbnail in the help page list. Initialize stores the page and scroll view, starts the
 * thumbnail download and tags child analytics overrides with the page name. The finished download
 * passes through ThumbnailDownloadComplete and IOManager.GetTexture to ReceiveThumbnailTexture,
 * which shows the image. A click opens "HelpTutorial", downloads the page overlay and recenters
 * the list. Initialize must run before any click, because OnClick uses pageItem and
 * scrollViewComp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fail Safe: Select Pages / Coloring Pages
/// </summary>
public class HelpPageThumbnails : MonoBehaviour
    , IHasOnClick
{
    #region Fields

    public UITexture backgroundComp;
    public UILabel labelComp;
    public UIButton buttonComp;
    PageHelperItem pageItem;
    public Texture2D pageTexture;
    public Color unlockedColor = Color.white;
    public Color lockedColor = Color.gray;
    UIScrollView scrollViewComp;

    #endregion

    #region IHasOnClick interface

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
            return "Failsafe_" + this.name;
        }
    }

    #endregion

    /// <summary>
    /// Updates thumbnail
    /// </summary>
    /// <param name="page"></param>
    /// <param name="_scrollView"></param>
    /// <param name="fromHelper"></param>
    public void Initialize(PageHelperItem page, UIScrollView _scrollView, bool fromHelper = false)
    {
        pageItem = page;
        scrollViewComp = _scrollView;

        UIDragScrollView dragScrollView = base.gameObject.GetComponentInChildren<UIDragScrollView>();
        if (dragScrollView != null)
        {
            // Removing the child UIDragScrollView means drags on this thumbnail no longer pass
            // through to the scroll view.
            Destroy(dragScrollView);
        }

        // The download starts before the manager checks, so the thumbnail still loads when the
        // early returns below skip the analytics setup.
        IOManager.Download(pageItem.ThumbnailPath, ThumbnailDownloadComplete);

        ApplicationManager appManager = ApplicationManager.Instance;
        if (appManager == null)
        {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the ApplicationManager.", null);
            return;
        }

        AnalyticsReporter analyticsReporter = appManager.AnalyticsReporter;
        if (analyticsReporter == null)
        {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the AnalyticsReporter.", null);
            return;
        }

        // Passing true also finds overrides on inactive children.
        AnalyticsParameterizedTargetOverride[] analyticsOverrides = gameObject.GetComponentsInChildren<AnalyticsParameterizedTargetOverride>(true);
        for (int i = 0; i < analyticsOverrides.Length; ++i)
        {
            // Each override's bookId receives the page's name.
            analyticsOverrides[i].bookId = page.name;

            AnalyticsReporter.SetInputLoggerValues(analyticsReporter,
                                                   analyticsOverrides[i].gameObject,
                                                   "Button",
                                                   AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME);
        }
    }

    /// <summary>
    /// Obtains Text2D images.
    /// </summary>
    /// <param name="requestedURLs"></param>
    /// <param name="error"></param>
    void ThumbnailDownloadComplete(string[] requestedURLs, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            // Only the first requested URL is turned into a texture.
            IOManager.GetTexture(requestedURLs[0], ReceiveThumbnailTexture, 300);
        }
        else
        {
            Debug.LogError(error);
        }
    }

    // When user selects the page, check and download page overlay.
    void OnClick()
    {
        // The menu changes before the overlay download finishes, so the tutorial can open while
        // the overlay is still loading.
        UIManager.ChangeMenuState("HelpTutorial");
        DownloadOverlay();
        scrollViewComp.centerOnChild.Recenter();
    }

    void CheckLockStatus(bool unlocked)
    {
        if (unlocked)
        {
            buttonComp.defaultColor = unlockedColor;
            buttonComp.UpdateColor(true);
        }
        else
        {
            buttonComp.defaultColor = lockedColor;
            buttonComp.UpdateColor(true);
        }
    }

    /// <summary>
    /// Download the overlay for the selected page.
    /// </summary>
    void DownloadOverlay()
    {
        IOManager.Download(pageItem.OverlayPath, OverlayDownloadComplete);
    }

    /// <summary>
    /// Overlay download complete: saves the page in the ScreenCapture object.
    /// </summary>
    /// <param name="requestedURLs"></param>
    /// <param name="error"></param>
    void OverlayDownloadComplete(string[] requestedURLs, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            // The page is published only after its overlay downloads; on error selectedPage keeps
            // whatever page it held before.
            ScreenCapture.selectedPage = pageItem;
        }
        else
        {
            Debug.LogError("Download error url = " + requestedURLs[0] + " error = " + error);
        }
    }

    /// <summary>
    /// This will assign the texture to the thumbnail on PageGallery Scroll List.
    /// </summary>
    /// <param name="t"></param>
    void ReceiveThumbnailTexture(Texture2D t, string url, string error)
    {
        if (t != null)
        {
            backgroundComp.mainTexture = t;
            // Once the image is in place, the label text is set to a single space.
            labelComp.text = " ";
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Thumbnail Missing...");
        }
    }
}
