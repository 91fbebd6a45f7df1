using UnityEngine;
using Utilities;

using Galdarix.App.AR.Cameras;
using Galdarix.App.AR.TrackerManagers;

public static class TrackerManagerTools {

	private static CameraDeviceEmpty cameraDeviceEmptyInstance;
	private static CameraDevice_Vuforia cameraDeviceVuforiaInstance = null;
	private static TrackerManager_Vuforia trackerManagerVuforiaInstance;
	private static TrackerManagerEmpty trackerManagerEmptyInstance;

	#region Public Methods

	public enum TrackingMode {
		None,
		Vuforia,
		Vision
	}

	/// <summary>
	/// Defaults to None until ToggleVuforia runs. None and Vision both select the empty
	/// implementations.
	/// </summary>
	public static TrackingMode Mode { get; private set; }

	public static ICameraDevice CameraDevice {
		get {
			if(Mode == TrackingMode.Vuforia) {
				// One instance is kept per implementation, so toggling modes back and forth reuses
				// the same objects; the Vuforia ones are PluginFactory's.
				return (cameraDeviceVuforiaInstance ?? (cameraDeviceVuforiaInstance = (CameraDevice_Vuforia)PluginFactory.CameraDevice));
			} else {
				return (cameraDeviceEmptyInstance ?? (cameraDeviceEmptyInstance = new CameraDeviceEmpty()));
			}
		}
	}

	public static ITrackerManager TrackerManager {
		get {
			if(Mode == TrackingMode.Vuforia) {
				return (trackerManagerVuforiaInstance ?? (trackerManagerVuforiaInstance = (TrackerManager_Vuforia)PluginFactory.TrackerManager));
			} else {
				return (trackerManagerEmptyInstance ?? (trackerManagerEmptyInstance = new TrackerManagerEmpty()));
			}
		}
	}

	/// <summary>
	/// Registers clearing trackables on quit or application pause.
	/// </summary>
	public static void RegisterClearTrackablesForGlobal() {
		ApplicationManager.DoOnApplicationWillPause += StopAndClearTrackables;
		// Quitting removes both handlers, so pause clearing no longer runs after quit.
		ApplicationManager.DoOnApplicationQuit += UnregisterClearTrackables;
	}

	/// <summary>
	/// Stops and clears targets and recognition.
	/// </summary>
	public static void StopAndClearTrackables() {
		Vuforia.QCARBehaviour arCameraBehaviour = ApplicationManager.ARCamera;
		// Skipped while the AR camera object is inactive, that is, when Vuforia is switched off.
		if(arCameraBehaviour != null && arCameraBehaviour.gameObject.activeSelf) {
			TrackerManager.StopAndClearTrackables(true);
		}
	}

	/// <summary>
	/// Toggles whether to use Vuforia or not.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enables Vuforia.</param>
	public static void ToggleVuforia(bool enabled) {
		if(!enabled) {
			// Stopped before Mode leaves Vuforia, while this getter still returns the Vuforia manager.
			if(TrackerManager != null) {
				if(TrackerManager.IsStateManagerAvailable && TrackerManager.IsImageTrackerActive) {
					TrackerManager.StopImageTracking();
				}
			}
		}
		// Disabling selects Vision, never None.
		Mode = enabled ? TrackingMode.Vuforia : TrackingMode.Vision;
		ToggleVuforiaCameraGameObjects();
		ToggleCameraDevices();
	}

	#endregion // PUBLIC_METHODS

	#region Private Methods

	private static void UnregisterClearTrackables() {
		ApplicationManager.DoOnApplicationQuit -= UnregisterClearTrackables;
		ApplicationManager.DoOnApplicationWillPause -= StopAndClearTrackables;
	}

	/// <summary>
	/// Toggles the game objects for Vuforia based on Mode.
	/// </summary>
	private static void ToggleVuforiaCameraGameObjects() {
		bool enabled = (Mode == TrackingMode.Vuforia);
		Vuforia.QCARBehaviour arBehaviour = ApplicationManager.ARCamera;
		if(arBehaviour != null && arBehaviour.gameObject != null) {
			bool activatedState = arBehaviour.gameObject.activeSelf;
			if(activatedState != enabled) {
				arBehaviour.gameObject.SetActive(!arBehaviour.gameObject.activeSelf);
			}
		}
	}

	/// <summary>
	/// Toggles the camera devices to initialize/deinitialize based on Mode.
	/// </summary>
	private static void ToggleCameraDevices() {
		// Initializes the device for the new mode first, then de-initializes the other one. An
		// instance never created is null and is skipped.
		ToggleCameraDeviceInitialization(CameraDevice, true);
		ToggleCameraDeviceInitialization(
			(Mode == TrackingMode.Vuforia) ? (ICameraDevice)cameraDeviceEmptyInstance :
				(ICameraDevice)cameraDeviceVuforiaInstance,
			false
		);
	}

	/// <summary>
	/// Toggles camera device initialization.
	/// </summary>
	/// <param name="cameraDevice">Camera device.</param>
	/// <param name="shouldInitialize">If <c>true</c> initialize, otherwise <c>false</c> de-initialize.</param>
	private static void ToggleCameraDeviceInitialization(ICameraDevice cameraDevice, bool shouldInitialize) {
		if(cameraDevice != null) {
			if(shouldInitialize) {
				if(!cameraDevice.IsInitialized) {
					if(!cameraDevice.Init(CameraDirection.DEFAULT)) {
						Log.Error("TrackerManagerTools: ToggleCameraDeviceInitialization: Failed to initialize the ICameraDevice.");
					}
				}
			} else {
				if(cameraDevice.IsInitialized) {
					if(!cameraDevice.DeInit()) {
						Log.Error("TrackerManagerTools: ToggleCameraDeviceInitialization: Failed to De-initialize the ICameraDevice.");
					}
				}
			}
		}
	}
    
	#endregion // PRIVATE_METHODS
}
