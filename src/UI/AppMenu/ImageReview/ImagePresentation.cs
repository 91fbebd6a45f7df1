/*
 * Shows ReviewManager's texture in a UITexture scaled to 75% of an anchor widget along one side
 * while keeping the texture's aspect ratio. If either reference is unset, the texture is missing
 * or its height is zero, it leaves the review instead.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview {
  public class ImagePresentation : MonoBehaviour {
    private const float SCALE_OF_IMAGE_PRESENTING = 0.75f;

    #region Fields
    [SerializeField]
    private UIWidget anchorForScreenSize = null;
    [SerializeField]
    private UITexture uiTexture = null;
    #endregion
    
    #region MonoBehaviour
    private void Start() {
      if(!DataIsValid()) {
        ReviewManager.ReturnToPreviousMenu();
        return;
      }
     
      uiTexture.mainTexture = ReviewManager.ReviewTexture;
      float aspectRatio = (float) ReviewManager.ReviewTexture.width / ReviewManager.ReviewTexture.height;

      Vector2 anchorSize = new Vector2(anchorForScreenSize.width, anchorForScreenSize.height);
      Vector2 finalSize = Vector2.zero;
      // Portrait textures are fitted by height, square and landscape ones by width; e.g. in a
      // 1280x720 anchor, a 1000x2000 texture becomes 270x540 and a 2000x1000 one becomes 960x480.
      if(ReviewManager.ReviewTexture.width < ReviewManager.ReviewTexture.height) {
        finalSize.y = anchorSize.y * SCALE_OF_IMAGE_PRESENTING;
        finalSize.x = finalSize.y * aspectRatio;
      } else {
        finalSize.x = anchorSize.x * SCALE_OF_IMAGE_PRESENTING;
        finalSize.y = finalSize.x / aspectRatio;
      }

      // Sizes are floored to whole pixels.
      uiTexture.width = Mathf.FloorToInt(finalSize.x);
      uiTexture.height = Mathf.FloorToInt(finalSize.y);
      
    }
    #endregion
    
    #region Methods
    private bool DataIsValid() {
      if(anchorForScreenSize == null) {
        Utilities.Log.Error("ImagePresentation: DataIsValid: anchorForScreenSize is null.");
        return false;
      }
      if(uiTexture == null) {
        Utilities.Log.Error("ImagePresentation: DataIsValid: uiTexture is null.");
        return false;
      }
      if (ReviewManager.ReviewTexture == null) {
        Utilities.Log.Error("ImagePresentation: DataIsValid: ReviewBehavior texture was not valid.");
        return false;
      }
      // A zero height would make the aspect ratio a division by zero.
      if (ReviewManager.ReviewTexture.height == 0) {
        Utilities.Log.Error("ImagePresentation: DataIsValid: ReviewBehavior texture had a height of 0, could not determine aspect ratio.");
        return false;
      }
      
      return true; 
    }
    #endregion
  }
}
