/*
 * Runs a fallback character view for a target. EnableFailSafeMode marks the mode active, has
 * SelfieMode set up a fail-safe camera, starts SelfieMode's extraction coroutine and switches the
 * menu to "FailSafeExperienceMode". The coroutine hands the extracted holder back through
 * FinishedExtractions. From there, GoToSelfieMode passes the holder and cameras on to SelfieMode,
 * or DisableFailSafeMode destroys the fail-safe camera and holder and restores the main camera.
 * The static instance is set in Awake, so other scripts reach the last instance to wake.
 */
using UnityEngine;
using Vuforia;

public class FailSafeCharacterMode :  MonoBehaviour
{
    public static FailSafeCharacterMode instance;
    GameObject failSafeExperienceHolder;
    GameObject failSafeCameraObject;
    GameObject mainCamera;

    string EXPERIENCE_HOLDER_NAME = "Fail Safe Experience Holder";
    string FAILSAFE_CAMERAOBJECT_NAME = "Fail Safe Camera";
    [SerializeField]
    bool failsafeActive;
    public bool FailSafeActive
    {
        get
        {
            return failsafeActive;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void EnableFailSafeMode(Target targetObject)
    {
        failsafeActive = true;

        // Both camera fields are passed by ref so SetCamera can fill them in; the disable and
        // selfie paths later rely on them.
        SelfieMode.Instance.SetCamera(ref failSafeCameraObject, ref mainCamera, FAILSAFE_CAMERAOBJECT_NAME);

        StartCoroutine(SelfieMode.Instance.PullOutCharacterExperience(FinishedExtractions, targetObject, EXPERIENCE_HOLDER_NAME));

        UIManager.ChangeMenuState("FailSafeExperienceMode");
    }

    /// <summary>
    /// A null item leaves any earlier holder in place.
    /// </summary>
    void FinishedExtractions(GameObject item)
    {
        if(item != null)
        {
            failSafeExperienceHolder = item;
        }
    }

    public void DisableFailSafeMode()
    {
        DisableFailSafeCamera();
        DisableFailSafeExperience();
    }

    public void GoToSelfieMode()
    {
        SelfieMode.Instance.UseFrontCam = true;
        SelfieMode.Instance.EnableSelfieFromFailSafe(failSafeExperienceHolder, mainCamera, failSafeCameraObject);

        // Ownership of the holder and both cameras passes to SelfieMode and fail-safe mode ends;
        // clearing them stops DisableFailSafeMode from destroying or reactivating them afterwards.
        failsafeActive = false;
        failSafeExperienceHolder = null;
        failSafeCameraObject = null;
        mainCamera = null;
    }

    void DisableFailSafeExperience()
    {
        // The flag is cleared even when no holder was ever received.
        failsafeActive = false;
        if (failSafeExperienceHolder != null)
        {
            Destroy(failSafeExperienceHolder);
            failSafeExperienceHolder = null;
        }
    }

    void DisableFailSafeCamera()
    {
        if(failSafeCameraObject != null)
        {
            Destroy(failSafeCameraObject);
        }
        if(mainCamera != null)
        {
            mainCamera.SetActive(true);
            // Restoring the "MainCamera" tag lets tag-based lookups such as Camera.main find this
            // camera again.
            mainCamera.tag = "MainCamera";
        }
    }
}
