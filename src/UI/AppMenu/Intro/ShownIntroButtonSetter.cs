/*
 * Records in PlayerPrefs under "showedIntro" that the intro was shown, writing 1 when clicked and,
 * if setIntroOnAwake is true, already on Awake.
 */
using UnityEngine;

namespace UI.AppMenu.Intro {
  public class ShownIntroButtonSetter : MonoBehaviour, IHasOnClick {
    public bool setIntroOnAwake = false;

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

    #region MonoBehaviour
    private void Awake() {
      if(setIntroOnAwake) {
        // Written only when not already 1; a missing key reads as 0, so the first call always
        // writes.
        if(PlayerPrefs.GetInt("showedIntro") != 1) {
          PlayerPrefs.SetInt("showedIntro", 1);
        }
      }
    }

    private void OnClick() {
      if(PlayerPrefs.GetInt("showedIntro") != 1) {
        PlayerPrefs.SetInt("showedIntro", 1);
      }
    }
    #endregion
  }
}
