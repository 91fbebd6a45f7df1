/*
 * Saves the reviewed image file when clicked and then leaves the review; clicks are ignored while
 * this component is disabled or a menu transition runs.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ButtonSave : ImageReviewButton, IHasOnClick {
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

    /// <summary>
    /// Write-only: setting it enables or disables the UIButton on every active ImageReviewButton in
    /// the scene, this one included.
    /// </summary>
    private bool siblingButtons {
      set {
        ImageReviewButton[] imageButtons = FindObjectsOfType<ImageReviewButton>();
        foreach(ImageReviewButton button in imageButtons) {
          UIButton uib = button.GetComponent<UIButton>();
          if(uib) {
            uib.isEnabled = value;
          }
        }
      }
    }
    #endregion

    #region MonoBehaviour
    private void OnClick() {
      if(!enabled) {
        return;
      }

      if (UIManager.Transitioning) {
        return;
      }

      SaveImage();
    }
    #endregion
    
    #region Methods
    private void SaveImage() {
      // The buttons are disabled first so no further click lands before the menu changes; they are
      // not re-enabled here.
      siblingButtons = false;
      if(string.IsNullOrEmpty(ReviewManager.PathToImageFile)) {
        Utilities.Log.Error("ButtonSave: ReviewBehavior.PathToImageFile null or empty.");
      } else {
        Utilities.Core.SaveImage(ReviewManager.PathToImageFile);
      }
      ReviewManager.ReturnToPreviousMenu();
    }
    #endregion
  }
}
