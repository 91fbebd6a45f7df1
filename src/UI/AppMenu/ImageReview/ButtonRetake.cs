/*
 * Leaves the review when clicked and raises the static pressedRetake flag for other code to read;
 * this file never clears it.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ButtonRetake : ImageReviewButton {

    public static bool pressedRetake = false;
    public string AnalyticsNameOfInput {
      get {
        return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
      }
    }
    #region MonoBehaviour
    private void OnClick() {
      if(!enabled) {
        return;
      }

      if (UIManager.Transitioning) {
        return;
      }

      pressedRetake = true;
      ReviewManager.ReturnToPreviousMenu();
    }
    #endregion
  }
}
