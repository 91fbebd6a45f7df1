/*
 * Drives Vuforia cloud recognition and turns its results into targets. Init stores the keys
 * statically; once Vuforia is ready, the scanner configures the cloud recognition behaviour,
 * registers itself as its handler and hands it to the tracker manager. DoActivate and DoDeactivate
 * follow connectivity and AR state and defer their work through WaitInitialized until that setup
 * is done. Each named search result becomes a VWSTargetData, which downloads and initializes the
 * target before passing it to addTarget. Update errors are throttled, and the behaviour, flags and
 * counters are static, shared by every instance.
 */
using System;

using UnityEngine;
using Vuforia;


using Targets;

using Utilities;
using GlobalDataKeys;


/// <summary>
/// Monitors available cloud-recognition targets and takes action to make them retrievable
/// Downloads and makes available the target
/// </summary>
public class VWSScanner : ScannerBase, ICloudRecoEventHandler, IConnectivityResponder
{
	/// <summary>
	/// Static, so all instances share one pair of keys; Init sets them, and DoInit copies them onto
	/// the cloud recognition behaviour once Vuforia is ready.
	/// </summary>
	static string accessKey = null;
	static string secretKey = null;

	/// <summary>
	/// Smallest gap in seconds between two hard errors from RaiseHardError; Init replaces this
	/// default.
	/// </summary>
	static double errorTimeoutSeconds = 7.5;

	// Helps with squashing error spew
	const int BAD_FRAME_MAX = 5;
	const int BAD_FRAME_WINDOW = 1; // 1 frame window

	public VWSScanner()
	{
	}

	/// <summary>
	/// Static and shared. The property finds the component on this game object or adds one on first
	/// read, so after DoDestroy sets it to null the next read creates a fresh behaviour.
	/// </summary>
	private static Vuforia.CloudRecoBehaviour _cloudReco = null;
	private Vuforia.CloudRecoBehaviour cloudReco
	{
		get
		{
			if (_cloudReco == null)
			{
				_cloudReco = gameObject.GetComponent<Vuforia.CloudRecoBehaviour>();

				if (_cloudReco == null)
				{
					_cloudReco = gameObject.AddComponent<Vuforia.CloudRecoBehaviour>();
				}
			}

			return _cloudReco;
		}
		set { _cloudReco = value; }
	}

	/// <summary>
	/// Set once OnInit has run; until then WaitInitialized only stores actions. DoDestroy resets
	/// it.
	/// </summary>
	static bool inited = false;
	/// <summary>
	/// Holds only the newest action given to WaitInitialized and is kept after it runs, so a later
	/// call with null runs it again.
	/// </summary>
	static Action finishedInitAction = null;
	static readonly object initLock = new object();

	/// <summary>
	/// Going offline always deactivates. Coming back online activates only while the application is
	/// in its AR state and does nothing otherwise.
	/// </summary>
	public void GotConnectionResponse(ConnectivityStatus connectivity)
	{
		if (connectivity == ConnectivityStatus.Offline)
		{
			DoDeactivate();
		}
		else if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR)
		{
			DoActivate();
		}
	}

	/// <summary>
	/// Count of bad-quality frames in the current run and the frame number of the latest one, used
	/// by UpdateBadFrame.
	/// </summary>
	static int badFrameCount = 0;
	static int badFrameTime = 0;


	static bool registered = false;

	public void OnInitialized()
	{
		Log.Debug("VWS Scanner: Cloud Reco: OnInitialized");
	}

	public void OnInitError(Vuforia.TargetFinder.InitState initState)
	{
		ErrorSystem.RaiseSoftError(new Exception("VWS Scanner: On Init Error: " + initState.ToString()));
	}

	/// <summary>
	/// Starts at MinValue so the first hard error always passes the timeout check.
	/// </summary>
	static DateTime lastCloudContentError = DateTime.MinValue;

	public void OnUpdateError(Vuforia.TargetFinder.UpdateState updateState)
	{
		// Timestamp, service and network errors go through throttled hard errors, bad frame
		// quality is counted, and any other state is only a soft error.
		switch (updateState)
		{
			case TargetFinder.UpdateState.UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE:
				RaiseHardError("VWS Scanner: On Update Error: " + updateState.ToString(), ErrorKeys.DATETIME_ERROR);
				break;
			case TargetFinder.UpdateState.UPDATE_ERROR_BAD_FRAME_QUALITY:
				UpdateBadFrame();
				break;
			case TargetFinder.UpdateState.UPDATE_ERROR_SERVICE_NOT_AVAILABLE:
			case TargetFinder.UpdateState.UPDATE_ERROR_NO_NETWORK_CONNECTION:
				RaiseHardError("VWS Scanner: On Update Error: " + updateState.ToString(), ErrorKeys.CLOUD_CONTENT_ERROR);
				break;
			default:
				ErrorSystem.RaiseSoftError(new Exception("VWS Scanner: On Update Error: " + updateState.ToString()));
				break;
		}
	}

	void RaiseHardError(string errorString, string errorKey)
	{
		var exception = new Exception(errorString);
		// With the default 7.5 s, an error 3 s after the last hard one becomes soft, while one 8 s
		// after it is hard and restarts the clock. Both error keys share this one timestamp.
		if (DateTime.UtcNow.Subtract(lastCloudContentError).TotalSeconds >= errorTimeoutSeconds)
		{
			lastCloudContentError = DateTime.UtcNow;
			ErrorSystem.RaiseHardError(exception, errorKey);
		}
		else
		{
			ErrorSystem.RaiseSoftError(exception);
		}
	}

	public void OnStateChanged(bool scanning)
	{
		base.Status = scanning ? ObjectStatus.Active : ObjectStatus.Inactive;
	}

	public void OnNewSearchResult(TargetFinder.TargetSearchResult searchResult)
	{
		Log.Debug("VWS Scanner: Cloud Reco: OnNewSearchResult: " + searchResult.TargetName);
		if (string.IsNullOrEmpty(searchResult.TargetName))
			return;
		var data = new VWSTargetData(searchResult);

		addTarget(data);

		// A usable result ends any run of bad frames.
		badFrameCount = 0;
	}

	protected override bool DoActivate()
	{
		// The work is deferred until Vuforia and this scanner are initialized, so true is returned
		// before anything is enabled.
		WaitInitialized(() =>
			{
				if (cloudReco != null)
				{
					if (!cloudReco.enabled)
					cloudReco.enabled = true;

					cloudReco.FeaturePointColor = new Color(255, 255, 255);
					cloudReco.ScanlineColor = new Color(255, 255, 255);

					if (cloudReco.CloudRecoInitialized == false)
					{
						Log.Warning("VWS Scanner: DoActivate: Cloud Reco was not initialized yet.");
						UnityEngine.Debug.LogError("SAM-TODO: cloudReco.OnInitialized();");
					}
				}
			});
		return true;
	}

	protected override bool DoDeactivate()
	{
		// Replaces any pending activation as the stored action, so whichever of DoActivate and
		// DoDeactivate runs last before init wins.
		WaitInitialized(() =>
		{
			if (cloudReco != null)
			{
				if (cloudReco.enabled)
				{
					cloudReco.enabled = false;
				}
			}

			RequestFinderClearTrackables(false);
		});
		return true;
	}

	protected override bool DoDestroy()
	{
		if (cloudReco != null)
		{
			cloudReco.enabled = false;

			// Tells the tracker manager that cloud recognition is gone before clearing trackables
			// and unregistering this handler.
			var trackerManagerVuforia = PluginFactory.TrackerManager as TrackerManager_Vuforia;
			if (trackerManagerVuforia != null)
			{
				trackerManagerVuforia.SetCloudReco(null);
			}
			else
			{
				Log.Error("VWSScanner: DoDestroy: Failed to cast the TrackerManager to a TrackerManager_Vuforia to allow it know that cloud reco is now unavailable.");
			}

			RequestFinderClearTrackables(false);
			
			cloudReco.UnregisterEventHandler(this);
			GameObject.Destroy(cloudReco);
			// Resetting the shared behaviour, the stored action and the init flag lets a later
			// Init set everything up again.
			cloudReco = null;

			finishedInitAction = null;
			inited = false;
		}
		return true;
	}

	public void Init(string accessKey, string secretKey, double errorTimeoutSeconds, ARManager.ARStateChangedRegister register, Action<ScannerTargetData> addTarget)
	{

		// Order matters: the base gets the target callback and the AR state hook first, then the
		// keys are stored statically before DoInit reads them.
		Init(addTarget); // Passing the action up to the ScannerBase
		RegisterARStateChanged(register);

		Log.Verbose(string.Format("VWSScanner::Init('{0}', '{1}')", accessKey.Substring(0, 4), "****"));
		VWSScanner.accessKey = accessKey;
		VWSScanner.secretKey = secretKey;
		VWSScanner.errorTimeoutSeconds = errorTimeoutSeconds;

		DoInit();
	}

	void OnInit()
	{
		if (inited)
			return;

		inited = true;

		var trackerManagerVuforia = PluginFactory.TrackerManager as TrackerManager_Vuforia;
		if (trackerManagerVuforia != null)
		{
			trackerManagerVuforia.SetCloudReco(cloudReco);
		}
		else
		{
			Log.Error("VWSScanner: OnInit: Failed to cast the TrackerManager to a TrackerManager_Vuforia to allow it know that cloud reco is now available.");
		}

		IOManager.RegisterConnectivityResponder(this);

		// Runs any action stored by a DoActivate or DoDeactivate call made before init finished.
		WaitInitialized(null);
	}

	void WaitInitialized(Action initAction)
	{
		ARManager.WaitVuforiaInitialized(() =>
			{
				lock (initLock)
				{
					if (initAction != null)
					{
						finishedInitAction = initAction;
					}

					if (inited)
					{
						if (finishedInitAction != null)
						{
							finishedInitAction();
						}
					}
				}
			});
	}

	void RequestFinderClearTrackables(bool reactivate)
	{
		ARManager.WaitVuforiaInitialized(() =>
		{
			PluginFactory.TrackerManager.StopAndClearTrackables(reactivate);
		});
	}

	void DoInit()
	{
		ARManager.WaitVuforiaInitialized(() =>
		{
			cloudReco.enabled = false;

			cloudReco.AccessKey = accessKey;
			cloudReco.SecretKey = secretKey;

			cloudReco.UnregisterEventHandler(this); // To prevent double registration
			cloudReco.RegisterEventHandler(this); // do this before even init-ing. fails to init without this registered

			OnInit();
		});
	}

	/// <summary>
	/// A bad frame on the same frame as the previous one, or the next frame, adds to the run; a
	/// longer gap starts over at 1. Frames 100 to 104 give counts 1 to 5, and the fifth clears
	/// trackables with reactivation. After that the count stays at 5 until OnNewSearchResult resets
	/// it to 0.
	/// </summary>
	void UpdateBadFrame()
	{
		if (badFrameCount < BAD_FRAME_MAX)
		{
			Log.Debug("Bad frame count = " + badFrameCount);
			if (Time.frameCount - badFrameTime > BAD_FRAME_WINDOW)
			{
				badFrameCount = 1;
				badFrameTime = Time.frameCount;
			}
			else
			{
				badFrameCount++;
				badFrameTime = Time.frameCount;
				if (badFrameCount >= BAD_FRAME_MAX)
				{
					Log.Debug("Exceeded bad frame count. Clearing trackables.");
					RequestFinderClearTrackables(true);
				}
			}
		}
	}

	/// <summary>
	/// On pause, trackables are stopped and cleared without reactivation; on quit, both handlers
	/// are removed.
	/// </summary>
	public static void RegisterForGlobal()
	{
		if (!registered) // true for init-singleton
		{
			registered = true;

			ApplicationManager.DoOnApplicationWillPause += StopAndClearTrackables;
			ApplicationManager.DoOnApplicationQuit += UnregisterClearTrackables;
		}
	}

	/// <summary>
	/// registered stays true after this, so RegisterForGlobal will not hook the handlers again.
	/// </summary>
	static void UnregisterClearTrackables()
	{
		ApplicationManager.DoOnApplicationQuit -= UnregisterClearTrackables;
		ApplicationManager.DoOnApplicationWillPause -= StopAndClearTrackables;
	}

	public static void StopAndClearTrackables()
	{
		PluginFactory.TrackerManager.StopAndClearTrackables(false);
	}
}


/// <summary>
/// Turns one cloud search result into a target. The constructor enables tracking at once, Create
/// keeps the callbacks and starts the download, and TargetRequestComplete initializes and registers
/// the target.
/// </summary>
public class VWSTargetData : ScannerTargetData
{
	private Vuforia.TargetFinder.TargetSearchResult searchResult;
	private Action<Targets.IInitializableTarget, ScannerTargetData> addTarget;
	private Action<ScannerTargetData> targetCreationFailed;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingFound;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingLost;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended;
	private Vuforia.ImageTargetBehaviour trackable;

	public VWSTargetData(Vuforia.TargetFinder.TargetSearchResult result)
		: base()
	{
		this.searchResult = result;
		// Null here means tracking could not be enabled; Create then reports failure without
		// downloading.
		this.trackable = TrackerManagerTools.TrackerManager.EnableTracking(searchResult);
	}

	public override void Create(TargetManager.TrackingUpdate<IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<IInitializableTarget> trackingLost, TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed, Action<Targets.IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		// Kept because the download completes later and TargetRequestComplete needs them.
		this.addTarget = addTarget;
		this.targetCreationFailed = targetCreationFailed;

		this.trackingFound = trackingFound;
		this.trackingLost = trackingLost;
		this.trackingExtended = trackingExtended;
		this.trackingDestroyed = trackingDestroyed;

		if (trackable != null)
		{
			IOManager.DownloadTarget(
				searchResult.UniqueTargetId,
				TargetRequestComplete // our-> VWSTargetData.TargetRequestComplete() <-our finisher for the async-get request
			);
		}
		else
		{
			targetCreationFailed(this);
			/// Error
			ErrorSystem.RaiseHardError(new Exception("VWS Target Data: Create: Failed to enable tracking on " + searchResult.TargetName), ErrorKeys.INTERNAL_ERROR);
		}
	}

	/// <summary>
	/// A failed download, a lost trackable and a target whose Init does not return 1 all end in
	/// targetCreationFailed and a hard error; only a fully set-up target reaches addTarget.
	/// </summary>
	void TargetRequestComplete(Target target, string unused, string error)
	{
		if (string.IsNullOrEmpty(error) && target != null)
		{
			if (trackable != null)
			{
				var eventHandler = trackable.gameObject.AddComponent<CoreTrackableEventHandler>();


				// Init the Target object decoupling the target from Vuforia
				var vuforiaTarget = trackable.Trackable as ImageTarget;
				var targetGameObject = trackable.gameObject;
				var targetType = GetType();
				Vector2 targetSize = vuforiaTarget.GetSize();
				// Starts at 0 so an exception thrown by Init counts as failure below.
				int result = 0;
				try
				{
					result = target.Init(
						targetGameObject,
						targetType,
						targetSize
						);
				}
				catch (Exception ex)
				{
					Log.Warning("VWS Target Data: Target Request Complete: Caught exception when attempting to initialize target: " + ex.ToString());
				}

				// Error Handling =================
				if (result != 1)
				{
					// A target that could not be initialized is neither tracked nor added.
					UnityEngine.Object.Destroy(eventHandler);
					targetCreationFailed(this);
					var exception = new Exception("VWS Target Data: Target Request Complete: Could not initialize the target " + searchResult.TargetName + " and Init returned the value of " + result.ToString() + ".");
					ErrorSystem.RaiseHardError(exception, ErrorKeys.INTERNAL_ERROR);
					return;
				}
				// ================================

				bool cloudRecoActive = TrackerManagerTools.TrackerManager.IsCloudRecognitionActive;
				// Extended tracking starts here when the target asks for it or cloud recognition
				// is not active; otherwise it is left off.
				if (target.ExtendedTracking || !cloudRecoActive) // Extended tracking from the service already.
				{
					Log.Debug(string.Format("target.ExtendedTracking '{0}', cloudRecoActive '{1}', Not Suspending Cloud Reco...",
						target.ExtendedTracking.ToString(),
						 cloudRecoActive.ToString()));

					TrackerManagerTools.TrackerManager.StartExtendedTracking((ExtendedTrackable)trackable.Trackable);
				}
				else
				{
					Log.Debug("Setting OnTrackingFound (To Suspend Cloud Reco...)");
				}

				// Tracking callbacks are registered on the handler before the target is handed on.
				eventHandler.RegisterTracking(
					target,
					trackingFound,
					trackingLost,
					trackingExtended,
					trackingDestroyed
				);

				addTarget(target, this); // Our finisher for the "awaited" 'TargetManager.CreateTarget()'
			}
			else
			{
				targetCreationFailed(this);
				ErrorSystem.RaiseHardError(new Exception("VWS Target Data: Target Request Complete: Failed to enable tracking on " + searchResult.TargetName), ErrorKeys.INTERNAL_ERROR);
			}
		}
		else
		{
			targetCreationFailed(this);
			/// Download failed
			var exception = new Exception("VWS Target Data: Target Request Complete: Failed To Download JSON: " + error);
			ErrorSystem.RaiseHardError(exception, ErrorKeys.CLOUD_CONTENT_ERROR);
		}
	}
}
