/*
 * Leaves the image review when clicked; the click is ignored while this component is disabled or a
 * menu transition runs, and otherwise ReviewManager returns to the stored menu.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ButtonCancel : ImageReviewButton, IHasOnClick {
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

      ReviewManager.ReturnToPreviousMenu();
    }
    #endregion
  }
}
