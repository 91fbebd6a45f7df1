/*
 * While enabled, waits the fail-safe HelpTimer seconds. If a prompt is already showing it waits
 * again; otherwise, in the AR application state, it offers a fail-safe prompt. "Yes" clears the
 * prompt and restarts the wait, and "no" opens HelpSelectBook. Finding a tracked target, an
 * imminent pause or disabling all clear the prompt, and the pause hooks stop the countdown and
 * restart it on resume.
 */
using System;
using System.Collections;
using UnityEngine;

public class HelpTimer : MonoBehaviour
{
    public float waitTime;

    void OnEnable()
    {
        // Outside the AR menu state, a prompt left over from before is cleared on enable.
        if (UIManager.CurrentState != "AR")
        {
            ClearPrompt();
        }
        waitTime = FailSafeManifest.failSafeData.HelpTimer;
        StartCoroutine(CountDown(waitTime));

        Targets.TargetManager.TrackingFoundEvent += HandleTrackingFoundEvent;

        ApplicationManager.DoOnApplicationPause += HandleDoOnApplicationPause;
        ApplicationManager.DoOnApplicationWillPause += HandleDoOnApplicationWillPause;

    }

    private void HandleDoOnApplicationPause(bool pause)
    {
        // WillPause already stopped every coroutine, so resuming starts a fresh full countdown.
        if (!pause)
        {
            this.StartCoroutine(this.CountDown(waitTime));
        }
    }

    private void HandleDoOnApplicationWillPause()
    {
        this.ClearPrompt();

        this.StopAllCoroutines();
    }

    private void HandleTrackingFoundEvent(Targets.IARTarget obj)
    {
        this.ClearPrompt();
    }

    private IEnumerator CountDown(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // A showing prompt defers the helper: another full wait starts in a new coroutine.
        if (EvmevanManager.Instance.PromptManager.CurrentController != null)
        {
            this.StartCoroutine(CountDown(waitTime));
        }
        else
        {
            if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR)
            {
                CreateHelperPrompt();
            }
        }
    }

    void OnDisable()
    {
        ClearPrompt();
        this.StopAllCoroutines();

        Targets.TargetManager.TrackingFoundEvent -= HandleTrackingFoundEvent;

        ApplicationManager.DoOnApplicationPause -= HandleDoOnApplicationPause;
        ApplicationManager.DoOnApplicationWillPause -= HandleDoOnApplicationWillPause;
    }

    private void CreateHelperPrompt()
    {
        // The analytics event is logged even when the prompt manager turns out to be missing.
        ApplicationManager.Instance.AnalyticsReporter.LogCustomEvent("Failsafe_Prompt_Displayed");

        if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null)
        {
            EvmevanManager.Instance.PromptManager.CreateFailSafePrompt(String.Empty, String.Empty, Localization.Get("failsafePromptText"), () => { }, Localization.Get("yes"), this.ResetTimerClearPrompt, Localization.Get("no"), this.ChangeToHelpSelectBook);
        }
    }

    private void ChangeToHelpSelectBook()
    {
		UIManager.ChangeMenuState ("HelpSelectBook");
    }

    private void ClearPrompt()
    {
        // Each link is null-checked, so this does nothing when no prompt is showing.
        if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
        {
            EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
        }
    }

    private void ResetTimerClearPrompt()
    {
        ClearPrompt();
        StartCoroutine(CountDown(waitTime));
    }

}
