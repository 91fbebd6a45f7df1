using UnityEngine;
using System.Collections;

// alerts gets triggered from C native methods.
// so far it checks permissions for camera, but can be extended for other permission alerts
public class CheckCameraAccess : MonoBehaviour
{
    IEnumerator Start()
    {
        // The first authorization check waits half a second after Start.
        yield return new WaitForSeconds(0.5f);

        PluginBindingsiOS.CheckCameraAuthorization();
    }

    // automatically called when app is paused / unpaused
    void OnApplicationPause(bool pauseStatus)
    {
        // The check runs again on resume, since the permission may have changed while the app was
        // in the background.
        if (!pauseStatus)
        {
            Debug.Log("App unpause");
            PluginBindingsiOS.CheckCameraAuthorization();
        }
    }
}
