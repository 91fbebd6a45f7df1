/*
 * Uploads the reviewed image and opens a share panel with the returned link when clicked. A click
 * with no network raises a hard connectivity error instead. Otherwise every review button is
 * disabled, the upload starts and a coroutine adds up frame time. If ten seconds pass first, the
 * coroutine marks the upload canceled, raises an upload error and re-enables the buttons, and
 * UploadFinished then ignores the late result. Disabling the component stops the timer and
 * re-enables the buttons.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ButtonShare : ImageReviewButton, IHasOnClick {
    /// <summary>
    /// Seconds, counted by summing Time.deltaTime, so time scaling changes how long it takes.
    /// </summary>
    private const float MAX_UPLOAD_TIME = 10;
    /// <summary>
    /// Flags combined with bitwise or and passed as the set of share targets.
    /// </summary>
    private const GlobalDataKeys.ShareType SHARE_TYPES =
      GlobalDataKeys.ShareType.FACEBOOK |
      GlobalDataKeys.ShareType.TWITTER |
      GlobalDataKeys.ShareType.EMAIL |
      GlobalDataKeys.ShareType.PINTEREST;
    #region Field
    private System.Collections.IEnumerator uploadTimeoutMonitor;
    private bool uploadCanceled;
    #endregion

    #region Properties
    public string AnalyticsNameOfInputType {
      get {
        return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
      }
    }
    public string AnalyticsNameOfInput {
      get {
        return name;
      }
    }
    #endregion

    #region MonoBehaviour
    private void OnDisable() {
      StopTimeUpload();
      ToggleSiblingButtons(true);
    }

    private void OnClick() {
      if(!enabled) {
        return;
      }

      if (UIManager.Transitioning) {
        return;
      }

      if(IOManager.IsDisconnectedFromNetwork) {
        string message = string.Format("UI.AppMenu.ImageReview.ButtonShare: OnClick: IOManager.GetConnectivityStatus=\"{0}\".", IOManager.GetConnectivityStatus());
        System.Net.WebException e = new System.Net.WebException(message);
        ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
        return;
      }
      
      StartUpload();
    }
    #endregion

    #region Methods
    private void ToggleSiblingButtons(bool enabled) {
      ImageReviewButton[] imageButtons = FindObjectsOfType<ImageReviewButton>();
      foreach(ImageReviewButton button in imageButtons) {
        UIButton uib = button.GetComponent<UIButton>();
        if(uib != null) {
          uib.isEnabled = enabled;
        }
      }
    }
    
    private void ShowSharePanel(string url, string mediaUrl) {
          Utilities.SharePanels.ShowSharePanelForURL(url, Localization.Get(GlobalDataKeys.MessageKeys.SHARE_CONTENT),
              Localization.Get(GlobalDataKeys.MessageKeys.SHARE_SUBJECT), SHARE_TYPES, null, -1, mediaUrl);

    }

    private void UploadFinished(string url, string mediaUrl, string error) {
      // Unity's overloaded equality makes this == null true once the component is destroyed, so a
      // callback after that does nothing.
      if (this == null || uploadCanceled) {
        // do nothing
        return;
      }

      // On success the timer stops, the panel opens and the buttons return; on error only a log is
      // written, and the buttons stay disabled until the timeout re-enables them.
      if(string.IsNullOrEmpty(error)) {
        StopTimeUpload();
        ShowSharePanel(url, mediaUrl);
        ToggleSiblingButtons(true);
      }
      else {
        Utilities.Log.Error(string.Format("ButtonShare: UploadFinished: URL: {0} Error: {1}", url, error));
      }
    }

    private void StartUpload() {
      if(string.IsNullOrEmpty(ReviewManager.PathToImageFile)) {
        Utilities.Log.Error("PhotoButtonShare: StartUpload: ReviewBehavior.PathToImageFile null or empty.");
      } else {
        ToggleSiblingButtons(false);
        uploadCanceled = false;
        Identity identity = ConfigurationManager.CurrentIdentity;
        // The identity's AppID is sent when an identity exists, otherwise null.
        IOManager.UploadScreenshotAtPath(UploadFinished, ReviewManager.PathToImageFile, (identity != null) ? identity.AppID.ToString() : null, null, null);
        StartTimeUpload();
      }
    }

    private void StartTimeUpload() {
      // Stopping first keeps a single monitor, so a new upload restarts the count from zero.
      StopTimeUpload();

      uploadTimeoutMonitor = MonitorUploadForTimeout();

      StartCoroutine(uploadTimeoutMonitor);
    }

    private void StopTimeUpload() {
      if (uploadTimeoutMonitor != null) {
        StopCoroutine(uploadTimeoutMonitor);
        uploadTimeoutMonitor = null;
      }
    }

    private System.Collections.IEnumerator MonitorUploadForTimeout() {
      uploadCanceled = false;
      float currentTime = 0;
      // The loop also ends when the component is disabled.
      while (enabled && !uploadCanceled) {
        currentTime += Time.deltaTime;

        if(currentTime > MAX_UPLOAD_TIME) {
          // The flag ends the loop at its next check and makes UploadFinished drop the result.
          uploadCanceled = true;
          ErrorSystem.RaiseHardError(new System.Exception("Button Share: Time Upload: Upload Timed Out"), GlobalDataKeys.ErrorKeys.UPLOAD_ERROR);
          ToggleSiblingButtons(true);
        }
        else {
          yield return new WaitForEndOfFrame();
        }
      }
      // Cleared so StopTimeUpload finds nothing to stop once the monitor has ended on its own.
      uploadTimeoutMonitor = null;
    }
    #endregion
  }
}
