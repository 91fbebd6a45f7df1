/*
 * Drives a static image review flow. ShowReview stores the image path, the return menus and the
 * review type, pauses playing media and switches to the review menu state. It then starts a
 * coroutine that waits for that state to settle before loading the texture, capped at 2048 pixels
 * per side. When the texture arrives it is published in ReviewTexture and the matching show state
 * is entered, while a failed load or an empty path goes back through ReturnToPreviousMenu. The
 * review type's integer value indexes both menuStatesReview and menuStatesShow, so every value
 * must fall within their two entries.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ReviewManager {
  #region Fields
  static readonly int MAX_TEXTURE_DIMENSION = 2048;
  
  static string fullImagePath = string.Empty;
  static string menuToReturnTo = string.Empty;
  static UI.AppMenu.ImageReview.ReviewType reviewType = UI.AppMenu.ImageReview.ReviewType.Photo;
  static Target targetViewedWhenEntering = null;
  static string menuToReturnToIfTargetChanged = null;

  static bool reviewActive = false;

  static readonly string[] menuStatesReview = new string[] {"ReviewPhoto", "ReviewPrint"};
  static readonly string[] menuStatesShow = new string[] {"ShowPhoto", "ShowPrint"};
  #endregion
  
  #region Properties
  public static Texture2D ReviewTexture = null;

  public static bool ReviewActive {
    get {
      return reviewActive;
    }
  }

  public static string PathToImageFile {
    get;
    private set;
  }

  public static string PrintImageFile {
    get {
      // Falls back to the review path when no full-size path was given, e.g. ShowReview("a.jpg",
      // ...) with fullImagePath null makes this return "a.jpg".
      return string.IsNullOrEmpty(fullImagePath) ? PathToImageFile : fullImagePath;
    }
  }
  #endregion
  
  #region Fields
  private static System.Collections.IEnumerator setup = null;
  #endregion

  #region Methods
  public static void ShowReview(
    string imagePath,
    string menuToReturnTo,
    UI.AppMenu.ImageReview.ReviewType reviewType,
    string fullImagePath = null,
    Target theTargetViewedWhenEntering = null,
    string theMenuToReturnToIfTargetChanged = null
  ) {
    // Set first so that GotTexture, which drops callbacks while this is false, accepts the texture
    // for this review.
    reviewActive = true;
    PathToImageFile = imagePath;
    
    ReviewManager.fullImagePath = fullImagePath;
    ReviewManager.menuToReturnTo = menuToReturnTo;
    ReviewManager.reviewType = reviewType;
    targetViewedWhenEntering = theTargetViewedWhenEntering;
    menuToReturnToIfTargetChanged = theMenuToReturnToIfTargetChanged;
    
    MediaPlayer.Utils.PauseAllPlayingMedia();

    // The menu change is only requested here; WaitForUIState then polls until the state is current
    // and no transition runs before loading.
    UIManager.ChangeMenuState(menuStatesReview[(int)reviewType]);
    StartSetup();
  }

  public static void ReturnToPreviousMenu() {
    StopSetup();
    string previousMenuState = menuToReturnTo;
    menuToReturnTo = string.Empty;
    
    // The target check happens only when a target was supplied on entry; the alternate menu
    // replaces the normal one only when the current target differs and an alternate was given,
    // otherwise the normal menu is kept and an error logged.
    if (targetViewedWhenEntering != null) {
      if (targetViewedWhenEntering != EvmevanManager.Instance.CurrentTarget) {
        if (!string.IsNullOrEmpty(menuToReturnToIfTargetChanged)) {
          previousMenuState = menuToReturnToIfTargetChanged;
        }
        else {
          Utilities.Log.Error("ReviewBehavior: ReturnToPreviousMenu: targetViewedWhenEntering has changed and the menuToReturnToIfTargetChanged was not set.");
        }
      }
        
      targetViewedWhenEntering = null;
    }
    
    menuToReturnToIfTargetChanged = null;
    
    // ClearValues, which also sets reviewActive to false, runs only on this branch.
    if(!string.IsNullOrEmpty(previousMenuState)) {
      UIManager.ChangeMenuState(previousMenuState);
      ClearValues();
    }
    else {
      Utilities.Log.Error("ReviewBehavior: ReturnToPreviousMenu: Menu state was not set.");
    }
    
    // Media resumes on both branches.
    MediaPlayer.Utils.ResumeAllPreviouslyPlayingMedia();
  }
  
  private static void StartSetup() {
    // Stopping first keeps a single tracked wait, so calling ShowReview again restarts the wait
    // for the new state.
    StopSetup();
    setup = WaitForUIState();
    
    Loom.Current.StartCoroutine(setup);
  }
  
  private static void StopSetup() {
    if (setup != null) {
      Loom.Current.StopCoroutine(setup);
      setup = null;
    }
  }
  
  private static System.Collections.IEnumerator WaitForUIState() {
    // Loops once per frame until the current state equals the review state and no transition is
    // running; if that state never arrives, only StopSetup ends the loop.
    while (UIManager.CurrentState != menuStatesReview[(int)reviewType] || UIManager.Transitioning) {
      yield return new WaitForEndOfFrame();
    }

    LoadTexture();
  }
  
  private static void LoadTexture() {

    if (!string.IsNullOrEmpty(PathToImageFile)) {

      // GotTexture receives the result, whether it succeeds or fails.
      IOManager.GetTexture(PathToImageFile, GotTexture, MAX_TEXTURE_DIMENSION);
    } else {
      Utilities.Log.Error("ReviewBehavior: AppMenuFinished: PathToImageFile is null or empty");
      ReturnToPreviousMenu();
    }
  }

  private static void GotTexture(Texture2D data, string url, string error) {
    // A texture that arrives after the review was left is dropped.
    if(!reviewActive) {
      return;
    }
    // On success the texture is published before the show state is requested; on error the review
    // is left.
    if(string.IsNullOrEmpty(error)) {
      ReviewTexture = data;
      UIManager.ChangeMenuState(menuStatesShow[(int)reviewType]);
    }
    else {
      Utilities.Log.Warning("ReviewBehavior: GotTexture: Could not locate texture at: " + PathToImageFile + " error: " + error);
      ReturnToPreviousMenu();
    }
  }
  
  /// <summary>
  /// Resets the session fields; with reviewActive false, any texture callback still pending becomes
  /// a no-op. The target fields are cleared in ReturnToPreviousMenu itself.
  /// </summary>
  static void ClearValues() {
    fullImagePath = null;
    menuToReturnTo = null;
    reviewType = UI.AppMenu.ImageReview.ReviewType.Photo;
    ReviewTexture = null;
    PathToImageFile = null;

    reviewActive = false;
  }
  #endregion
}
