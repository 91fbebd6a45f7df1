/*
 * Prints the reviewed image and then leaves the review when clicked, doing neither while this
 * component is disabled or a menu transition runs.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ButtonPrint : ImageReviewButton, IHasOnClick {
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
    private void OnClick() {
      if(!enabled) {
        return;
      }

      if (UIManager.Transitioning) {
        return;
      }

      // PrintImageFile prefers the full-size path given to ShowReview over the review path; the
      // review is left even when neither is set.
      if(!string.IsNullOrEmpty(ReviewManager.PrintImageFile)) {
        Utilities.Printing.PrintImage(ReviewManager.PrintImageFile);
      }
      else {
        Utilities.Log.Error("ButtonPrint: OnClick: Could not locate the ReviewBehavior to get the path to the image file.");
      }

      ReviewManager.ReturnToPreviousMenu();
    }
    #endregion
  }
}
