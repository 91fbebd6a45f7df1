/*
 * Opens the privacy policy page from UIManager.privacyPolicy when clicked, and deactivates its own
 * object on Awake when no page is set.
 */
using UnityEngine;

namespace UI.AppMenu.Intro {
  public class PrivacyPolicyButton : MonoBehaviour, IHasOnClick {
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
    private void Awake() {
      if(string.IsNullOrEmpty(UIManager.privacyPolicy)) {
        gameObject.SetActive(false);
      }
    }

    private void OnClick() {
      // Checked again at click time, since Awake checks only once.
      if(!string.IsNullOrEmpty(UIManager.privacyPolicy)) {
        Utilities.Presentations.PresentWebPage(UIManager.privacyPolicy);
      }
    }
    #endregion
  }
}
