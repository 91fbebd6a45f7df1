/*
 * Shows the splash while the application is paused and hides it once the UI has a menu state
 * again. Pausing cancels any pending wait, activates this object and all its children, and
 * disables ListRoot's GUI camera. It also restarts SelfieMode's camera coroutine with the current
 * front-camera choice. Resuming starts WaitForUI, which polls each frame, then deactivates the
 * children and re-enables that camera.
 */
using System.Collections;

using UI.Cards.Lists;

using UnityEngine;

namespace UI.AppMenu
{
public class SplashUI : MonoBehaviour
{
    [SerializeField] private Camera guiCamera;

    private IEnumerator waitForUI;

	private void OnApplicationPause(bool pause)
	{
        if(pause)
        {
            StopWaitForUI();
            Activate();
            SelfieMode.Instance.StartCoroutine("UpdateCamera", SelfieMode.Instance.UseFrontCam);
        }
        else
        {
            StartWaitForUI();
        }
	}

    private void StartWaitForUI()
    {
        // Stopping first keeps at most one waiter running, so a double resume cannot deactivate
        // twice.
        StopWaitForUI();
        waitForUI = WaitForUI();
        StartCoroutine(waitForUI);
    }

    private void StopWaitForUI()
    {
        if(waitForUI != null)
        {
            StopCoroutine(waitForUI);
            waitForUI = null;
        }
    }

    private IEnumerator WaitForUI()
    {
        while(string.IsNullOrEmpty(UIManager.GetMenuState()))
            yield return new WaitForEndOfFrame();

        Deactivate();

        waitForUI = null;
    }

    private void Activate()
    {
        gameObject.SetActive(true);
        for(int i = 0 ; i < transform.childCount ; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        if(ListRoot.guiCamera != null)
        {
            ListRoot.guiCamera.enabled = false;
        }

        if(guiCamera == null)
        {
            Utilities.Log.Error("SplashUI: Activate: The camera has not been set.");
        }
        else
        {
            // The camera is disabled around a manual Render() so the splash is drawn once during
            // this call rather than waiting for the next frame.
            guiCamera.enabled = false;
            guiCamera.Render();
            guiCamera.enabled = true;
        }
    }

    private void Deactivate()
    {
        for(int i = 0 ; i < transform.childCount ; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        if(ListRoot.guiCamera != null)
        {
            ListRoot.guiCamera.enabled = true;
        }
    }
}
}
