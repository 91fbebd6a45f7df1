using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A component for the Vuforia mobile AR system that creates a Unity MonoBehavior
    /// object from the QCORE MonoBehaviour.
    /// This component will be added to an empty game object in the editor
    /// </summary>
    public class QCARBehaviour : QCARAbstractBehaviour
    {
        #region UNTIY_MONOBEHAVIOUR_METHODS

        protected void Awake()
        {
            // Override the default Unity player with the proper one depending on platform:
            IUnityPlayer player = new NullUnityPlayer();
            // Android and iOS are checked before play mode. If none of them match, NullUnityPlayer
            // stays in place.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                player = new AndroidUnityPlayer();
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                player = new IOSUnityPlayer();
            }
            else if (QCARRuntimeUtilities.IsPlayMode())
            {
                player = new PlayModeUnityPlayer();
            }

            // The player is set first. AddComponent below, on an active object, runs
            // ComponentFactoryStarterBehaviour.Awake at once, so the factory is set before this
            // Awake returns.
            SetUnityPlayerImplementation(player);

            // Override the Vuforia factories with the Unity implementations:
           gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
        }

        #endregion // UNTIY_MONOBEHAVIOUR_METHODS
    }
}
