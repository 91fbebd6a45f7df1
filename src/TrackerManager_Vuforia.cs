/*
 * Puts Vuforia's tracker manager, object tracker, target finder and state manager behind
 * ITrackerManager, with null checks and logging on each call. ReInit drives setup: it
 * deinitializes the camera, can start the marker and object trackers, then inits and starts the
 * camera. It sets the initialized flag only when every camera step succeeds. The Vuforia objects
 * are fetched lazily and cached through private properties, each built on the one before it:
 * tracker manager, then image tracker, then target finder or state manager. Cloud recognition is
 * usable only after SetCloudReco supplies a CloudRecoBehaviour, whose enabled flag serves as its
 * running state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galdarix.App.AR.TrackerManagers;
using Vuforia;

public class TrackerManager_Vuforia : ITrackerManager
{
	#region Platform
	/// <summary>
	/// Set only by a fully successful ReInit. It gates lazy fetching of the tracker manager and
	/// both extended-tracking calls.
	/// </summary>
	private bool initialized;

	public bool ReInit(bool initAndStartTrackers)
	{
		// Set first so VuforiaTrackerManager resolves during this call before initialized is true.
		// After an early return it stays true, so later lookups still resolve.
		initializing = true;

		if (!PluginFactory.CameraDevice.DeInit())
		{
			Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to DeInit the CameraDevice!  Aborting.");
			return false;
		}

		// The trackers are started while the camera device is deinitialized, before the camera is
		// initialized and started again.
		if (initAndStartTrackers)
		{
			StartTracker<MarkerTracker>();
			StartTracker<ObjectTracker>();
		}

		if (!PluginFactory.CameraDevice.Init(Galdarix.App.AR.Cameras.CameraDirection.DEFAULT))
		{
			Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to Init the CameraDevice!  Aborting.");
			return false;
		}

		if (!PluginFactory.CameraDevice.Start())
		{
			Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to Start the CameraDevice!  Aborting.");
			return false;
		}

		Utilities.Log.Debug("TrackerManager_Vuforia::Init -- Success!");

		initialized = true;
		initializing = false;

		return true;
	}
	#endregion

	#region ITrackerManager
	public bool IsTrackerManagerAvailable { get { return null != VuforiaTrackerManager; } }

	public bool IsImageTrackerAvailable { get { return null != VuforiaImageTracker; } }
	public bool IsImageTrackerActive { get { return IsImageTrackerAvailable && VuforiaImageTracker.IsActive; } }
	public bool IsStateManagerAvailable { get { return null != VuforiaStateManager; } }

	/// <summary>
	/// Active means the behaviour's enabled flag is set; Available means only that a behaviour was
	/// supplied.
	/// </summary>
	public bool IsCloudRecognitionActive { get { return IsCloudRecognitionAvailable && cloudReco.enabled; } }
	public bool IsCloudRecognitionAvailable { get { return cloudReco != null; } }

	public bool StartCloudRecognition()
	{
		if (!IsCloudRecognitionAvailable)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StartCloudRecognition -- Cloud Recognition Is Not Available.  Aborting.");
			return false;
		}

		if (cloudReco.enabled)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StartCloudRecognition -- Cloud recognition has already been started.");
			// A recognition that is already running counts as success.
			return true;
		}

		cloudReco.enabled = true;

		// The flag is read back after setting it, and that re-read value is the result.
		if (!cloudReco.enabled)
		{
			Utilities.Log.Error("TrackerManager_Vuforia::StartCloudRecognition -- Failed!");
		}

		return cloudReco.enabled;
	}

	public bool StopCloudRecognition()
	{
		if (!IsCloudRecognitionAvailable)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StopCloudRecognition -- Cloud Recognition Is Not Available.  Aborting.");
			return false;
		}

		if (!cloudReco.enabled)
		{
			// A recognition that is already stopped counts as success.
			return true;
		}

		cloudReco.enabled = false;

		if (cloudReco.enabled)
		{
			Utilities.Log.Error("TrackerManager_Vuforia::StopCloudRecognition -- Failed!");
		}

		return !cloudReco.enabled;
	}

	public bool StopAndClearTrackables(bool restartCloudRecognition)
	{
		if (!IsCloudRecognitionAvailable)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StopAndClearTrackables -- Cloud Recognition Is Not Available.  Aborting.");
			return false;
		}

		if (null == VuforiaTargetFinder)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StopAndClearTrackables -- TargetFinder is NULL.  Aborting.");
			return false;
		}

		// If recognition is not active, success is true without calling StopCloudRecognition. If
		// it is active, success is the stop result.
		bool success = !IsCloudRecognitionActive || StopCloudRecognition();

		// Trackables are cleared and the finder updated whether or not the stop succeeded.
		VuforiaTargetFinder.ClearTrackables(true);

		VuforiaTargetFinder.Update();

		// When restarting, the return value is the start result alone.
		if (restartCloudRecognition)
		{
			return StartCloudRecognition();
		}

		return success;
	}

	public bool ResetExtendedTracking()
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::ResetExtendedTracking -- ImageTracker is NULL.  Aborting.");
			return false;
		}

		// The tracker is stopped around the reset and restarted only if it was active before. For
		// example, if it was active and the reset succeeds but Start fails, the call returns
		// false.
		bool isImageTrackerActive = VuforiaImageTracker.IsActive;

		if (isImageTrackerActive)
		{
			VuforiaImageTracker.Stop();
		}

		bool success = VuforiaImageTracker.ResetExtendedTracking();

		if (isImageTrackerActive && !VuforiaImageTracker.Start())
		{
			Utilities.Log.Error("TrackerManager_Vuforia::ResetExtendedTracking -- Could not re-activate the image tracker after reset.");
			return false;
		}

		return success;
	}

	public bool StartImageTracking()
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StartImageTracking -- ImageTracker is NULL.  Aborting.");
			return false;
		}

		return VuforiaImageTracker.Start();
	}

	public bool StopImageTracking()
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StopImageTracking -- ImageTracker is NULL.  Aborting.");
			return false;
		}

		VuforiaImageTracker.Stop();

		return true;
	}

	public void SetCloudReco(CloudRecoBehaviour cloudRecoBehaviour)
	{
		cloudReco = cloudRecoBehaviour;
	}

	public ImageTargetBehaviour EnableTracking(TargetFinder.TargetSearchResult result)
	{
		if (null == VuforiaTargetFinder)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::EnableTracking -- TargetFinder is NULL.  Returning NULL Trackable.");
			return null;
		}

		// The as-cast yields null when the enabled trackable is not an ImageTargetBehaviour.
		return VuforiaTargetFinder.EnableTracking(result, result.TargetName) as ImageTargetBehaviour;
	}

	public IEnumerable<DataSet> GetDataSets()
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::GetDataSets -- ImageTracker is NULL.  Returning NULL.");
			return null;
		}

		return VuforiaImageTracker.GetDataSets();
	}

	public bool ActivateDataSet(DataSet dataSet)
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::ActivateDataSet -- ImageTracker is NULL.  Aborting.");
			return false;
		}

		return VuforiaImageTracker.ActivateDataSet(dataSet);
	}

	public DataSet CreateDataSet()
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::CreateDataSet -- ImageTracker is NULL.  Returning NULL.");
			return null;
		}

		return VuforiaImageTracker.CreateDataSet();
	}

	public bool IsDataSetActive(DataSet dataSet)
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::IsDataSetActive -- ImageTracker is NULL.  Aborting.");
			return false;
		}

		// The membership test runs over the active data sets through LINQ Contains.
		return VuforiaImageTracker.GetActiveDataSets().Contains(dataSet);
	}

	public bool StartExtendedTracking(ExtendedTrackable trackable)
	{
		// Requires a completed ReInit; being mid-initialization is not enough.
		if (!initialized)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StartExtendedTracking -- Initialization is not complete.  Aborting!");
			return false;
		}

		return trackable.StartExtendedTracking();
	}

	public bool StopExtendedTracking(ExtendedTrackable trackable)
	{
		if (!initialized)
		{
			Utilities.Log.Warning("TrackerManager_Vuforia::StopExtendedTracking -- Initialization is not complete.  Aborting!");
			return false;
		}

		return trackable.StopExtendedTracking();
	}

	/// <summary>
	/// Can be null, and fetching it logs an error when the state manager cannot be located.
	/// </summary>
	public StateManager GetStateManager { get { return VuforiaStateManager; } }

	public bool SetPersistentMode(bool on)
	{
		if (null == VuforiaImageTracker)
		{
			Utilities.Log.Error("TrackerManager_Vuforia::TogglePersistentMode -- Failed get ImageTracker to set Persistent Mode " + on);
			return false;
		}

		return VuforiaImageTracker.PersistExtendedTracking(on);
	}

	/// <summary>
	/// Reuses an existing tracker of type T and falls back to InitTracker when there is none. It
	/// returns false if neither call yields a tracker or if Start fails.
	/// </summary>
	private bool StartTracker<T>() where T : Vuforia.Tracker
	{
		string T_name = typeof(T).ToString();

		if (null == VuforiaTrackerManager)
		{
			Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- TrackerManager is NULL.  Aborting.");
			return false;
		}

		T tracker = VuforiaTrackerManager.GetTracker<T>();

		if (null == tracker)
		{
			Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- QCARBehavior failed to Init the " + T_name + "!  Attempting to Init.");

			tracker = VuforiaTrackerManager.InitTracker<T>();

			if (null == tracker)
			{
				Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- Failed to Init the " + T_name + "!  Crash is imminent.");
				return false;
			}
		}

		if (!tracker.Start())
		{
			Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- Failed to Start the " + T_name + "!  Crash is imminent.");
			return false;
		}

		return true;
	}
	#endregion

	#region Members
	private TrackerManager _trackerManager;

	private TrackerManager VuforiaTrackerManager
	{
		get
		{
			// Once non-null the value is cached. While neither initialized nor initializing is
			// set, it returns null without caching, so a later access can still succeed.
			if (null == _trackerManager)
			{
				if (!initialized && !initializing)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTrackerManager -- TrackerManager_Vuforia is not initialized.  Aborting.");
					return null;
				}

				_trackerManager = TrackerManager.Instance;

				// A null Instance is logged but not cached, so the next access tries again.
				if (null == _trackerManager)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTrackerManager -- TrackerManager is NULL.");
				}
			}

			return _trackerManager;
		}
	}

	private ObjectTracker _imageTracker;

	private ObjectTracker VuforiaImageTracker
	{
		get
		{
			if (null == _imageTracker)
			{
				if (null == VuforiaTrackerManager)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaImageTracker -- TrackerManager is NULL.  Aborting.");
					return null;
				}

				// GetTracker only looks up and never initializes, so this stays null until an
				// object tracker exists. Each failed access repeats the lookup and logs again.
				_imageTracker = VuforiaTrackerManager.GetTracker<ObjectTracker>();

				if (null == _imageTracker)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaImageTracker -- Could not find the ImageTracker.");
				}
			}

			return _imageTracker;
		}
	}

	private TargetFinder _targetFinder;

	private TargetFinder VuforiaTargetFinder
	{
		get
		{
			if (null == _targetFinder)
			{
				// Depends on VuforiaImageTracker. A failed lookup leaves the cache empty, so every
				// access repeats the whole chain until it succeeds.
				if (null != VuforiaImageTracker)
				{
					_targetFinder = VuforiaImageTracker.TargetFinder;
				}

				if (null == _targetFinder)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTargetFinder -- Could not locate the TargetFinder.");
				}
			}

			return _targetFinder;
		}
	}

	private StateManager _stateManager;

	private StateManager VuforiaStateManager
	{
		get
		{
			if (null == _stateManager)
			{
				// Depends on VuforiaTrackerManager, with the same retry on each access while the
				// result is null.
				if (null != VuforiaTrackerManager)
				{
					_stateManager = VuforiaTrackerManager.GetStateManager();
				}

				if (null == _stateManager)
				{
					Utilities.Log.Error("TrackerManager_Vuforia::VuforiaStateManager -- Could not locate the StateManager.");
				}
			}

			return _stateManager;
		}
	}

	/// <summary>
	/// True from the start of ReInit until ReInit succeeds.
	/// </summary>
	private bool initializing;
	/// <summary>
	/// Supplied through SetCloudReco. Null means cloud recognition is unavailable.
	/// </summary>
	private CloudRecoBehaviour cloudReco;
	#endregion
}
