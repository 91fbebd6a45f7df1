/*
 * Switches a configured GameObject off whenever TargetManager raises TrackingLostEvent, for any
 * target; it stays subscribed only while this component is enabled.
 */
using UnityEngine;
using Targets;
using Utilities;

public class DeactivateGameObjectOnTrackingLost : MonoBehaviour 
{
    [SerializeField]
    private GameObject gameObjectToDeactivate;

    private void OnEnable()
    {
        if (gameObjectToDeactivate == null)
        {
            Log.Error("DeactivateGameObjectOnTrackingLost: OnEnable: Does not have the gameObjectToDeactivate set.");
            // Disabling here returns before subscribing, and OnDisable's removal of a handler that
            // was never added is harmless.
            enabled = false;
            return;
        }

        TargetManager.TrackingLostEvent += TargetManagerTrackingLostEvent;
    }

    private void OnDisable()
    {
        TargetManager.TrackingLostEvent -= TargetManagerTrackingLostEvent;
    }

    private void TargetManagerTrackingLostEvent(IARTarget target)
    {
        // Rechecked because the object can be destroyed after enabling; Unity's null comparison
        // treats a destroyed object as null, and disabling also unsubscribes through OnDisable.
        if (gameObjectToDeactivate == null)
        {
            Log.Error("DeactivateGameObjectOnTrackingLost: TargetManagerTrackingLostEvent: Does not have the gameObjectToDeactivate set.");
            enabled = false;
            return;
        }

        if (gameObjectToDeactivate.activeSelf)
        {
            gameObjectToDeactivate.SetActive(false);
        }
    }
}
