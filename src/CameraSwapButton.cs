/*
 * Toggles between front and rear camera for selfie mode. Each click disables the button for three
 * seconds to block repeated taps and flips UseFrontCam. Unless the previous state is one of two
 * menu screens, it then enables or disables selfie mode and logs the change to analytics. In
 * TextureExtractionMode the button starts disabled and is re-enabled when the current target
 * reports its chapter finished. OnDisable removes that handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraSwapButton : MonoBehaviour
{
    bool isSpamming;
    UIButton myButton;

    void OnEnable()
    {
        myButton = GetComponent<UIButton>();

        // Only in this state does the button wait for the chapter-finished event before becoming
        // usable.
        if (UIManager.CurrentState == "TextureExtractionMode")
        {
            myButton.SetState(UIButtonColor.State.Disabled, true);
            myButton.UpdateColor(true);

            EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished += HandleOnChangeChaptersFinished;
        }
    }

    void OnDisable()
    {
        // The target is checked first because it may already be gone when the button is disabled.
        if (EvmevanManager.Instance.CurrentTarget != null)
            EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished -= HandleOnChangeChaptersFinished;
    }

    void HandleOnChangeChaptersFinished()
    {
        myButton.SetState(UIButtonColor.State.Normal, true);
        myButton.UpdateColor(true);
    }

    void OnClick()
    {
        myButton.SetState(UIButtonColor.State.Disabled, true);
        myButton.UpdateColor(true);

        StartCoroutine(WaitSpamButton());
   
        // The flag is flipped before the menu check, so on those two screens only the preference
        // changes and selfie mode itself is left untouched.
        SelfieMode.Instance.UseFrontCam = !SelfieMode.Instance.UseFrontCam;

        if (SelfieMode.Instance.PreviousState == "SavedCharacters" || 
            SelfieMode.Instance.PreviousState == "CharacterSelectionScreen")
        {
            return;
        }

        if (SelfieMode.Instance.UseFrontCam)
        {
            // Selfie mode needs a target with a game object; without one, the flag is already
            // flipped but nothing is enabled and an error is logged.
            if (EvmevanManager.Instance != null && EvmevanManager.Instance.CurrentTarget != null && EvmevanManager.Instance.CurrentTarget.TargetGameObject != null)
            {
                SelfieMode.Instance.Enable(EvmevanManager.Instance.CurrentTarget);

                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData["selfieMode"] = "activated";

                ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(
                    AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, "CameraFlip", analyticsData);
            }
            else
            {
                Debug.LogError("Current target has no experience!");
            }
        }
        else
        {
            SelfieMode.Instance.Disable(false);

            Dictionary<string, object> analyticsData = new Dictionary<string, object>();
            analyticsData["selfieMode"] = "deactivated";

            ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(
                AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, "CameraFlip", analyticsData);
        }
    }

    IEnumerator WaitSpamButton()
    {
        // After three seconds the button returns to its normal state, regardless of the chapter
        // event.
        yield return new WaitForSeconds(3f);
        myButton.SetState(UIButtonColor.State.Normal, true);
        myButton.UpdateColor(true);
        yield break;
    }
}
