/*
 * Lays the review buttons out in a row centered on zero. Each button takes its creation order from
 * a static counter in Awake, and in Start moves its grandparent transform by that order. A
 * zero-delay Invoke then resets the counter so the next set of buttons starts from 0 again.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public abstract class ImageReviewButton : MonoBehaviour {
    private const float BUTTON_WIDTH = 120;
    #region Fields
    private int index;
    private Transform transformCache;
    private static int buttonCount = 0;
    #endregion
    
    #region MonoBehaviour
    private void Awake() {
      transformCache = transform;
      index = buttonCount;
      buttonCount++;
      if(NGUITools.FindInParents<ViewElement>(transformCache) == null) {
        Utilities.Log.Error("Button: OnEnable: Could not locate parent ViewElement.");
      }
    }
    
    private void Start() {
      Transform viewElementTransform = transformCache.parent.parent;
      // Offset is index times 120 minus half the span, e.g. 3 buttons sit at -120, 0 and 120; this
      // relies on every button's Awake running before any Start.
      viewElementTransform.localPosition = Vector3.right * ((index * BUTTON_WIDTH) - (buttonCount - 1) * BUTTON_WIDTH * 0.5f);
      Invoke("ResetCount", 0);
    }

    private void ResetCount() {
      buttonCount = 0;
    }
    #endregion
  }
}
