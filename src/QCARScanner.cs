/*
 * Downloads an image-target dataset and the content for each of its targets, loads the dataset
 * into the Vuforia tracker, and hands each matched trackable on through the addTarget callback.
 * Init copies the paths and normally calls Setup, whose download completion goes to
 * HandleDataSetIORequestComplete; that requests each target's content, answered one key at a time
 * in GotTargetAsset, and once Vuforia is up calls LoadOrGetDataSet. That reuses or loads the
 * dataset and starts CreateTrackables, which waits until no key is pending before adding targets
 * and marking the scanner initialized. Tracker start and stop requests from activation are held
 * until then. trackerActive and trackerLock are static, so every instance shares one tracker
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galdarix.App.AR.TrackerManagers;
using PreloadingElements = Galdarix.PreloadingElements;
using UnityEngine;
using Vuforia;

public class QCARScanner : ScannerBase, IConnectivityResponder
{
	/// <summary>
	/// Taken from the static counter in Init and used only to tag log lines, so messages from
	/// several scanners can be told apart.
	/// </summary>
	int instanceID;

	/// <summary>
	/// Each Init takes the current value and increments it, so the first scanner logs as 1 and the
	/// second as 2.
	/// </summary>
	private static int nextInstanceID = 1;

	string datPath;
	string xmlPath;
	/// <summary>
	/// Maps each target key, later matched against trackable names in AddTargets, to its content
	/// URL; Init copies the caller's dictionary, so rewriting values here leaves the caller's
	/// untouched.
	/// </summary>
	Dictionary<string, string> targetDataPaths;
	bool preload;
	bool downloadOnly;
	DataSet dataSet;
	/// <summary>
	/// Keys whose content request has been sent but not yet answered; CreateTrackables waits for
	/// this set to become empty.
	/// </summary>
	readonly HashSet<string> targetDataPathsWaitingOnIO = new HashSet<string>();
	/// <summary>
	/// Downloaded target content by key; AddTargets looks each trackable up here by its name.
	/// </summary>
	Dictionary<string, Targets.IInitializableTarget> targetDatas = new Dictionary<string, Targets.IInitializableTarget>();
	bool inited = false;
	/// <summary>
	/// initLock guards the init check and the stored action; dataSetLock serializes dataset lookup
	/// and loading.
	/// </summary>
	object initLock = new object();
	object dataSetLock = new object();

	/// <summary>
	/// Static, so it describes the one tracker shared by every scanner; the Request methods read
	/// and write it only under trackerLock.
	/// </summary>
	private static bool trackerActive = false;
	private static object trackerLock = new object();

	/// <summary>
	/// Only the latest non-null action given to WaitInitialized is kept, and it is never cleared,
	/// so it runs again on each later call once inited is true.
	/// </summary>
	Action finishedInitAction = null;

	/// <summary>
	/// Handle from ApplicationManager.WaitForElementToLoad; CallAndClearLoadingStatus releases it
	/// and nulls it.
	/// </summary>
	PreloadingElements.PreloadingElementsStatus preloadingWaitingStatus = null;

	/// <summary>
	/// Flips at once, even though the tracker call it queues may wait for initialization.
	/// </summary>
	bool scannerIsActive;

	#region Vuforia Background Thread
	public string DatPath
	{
		get
		{
			return datPath;
		}
	}

	public string XMLPath
	{
		get
		{
			return xmlPath;
		}
	}

	public bool Initialized
	{
		get
		{
			return inited;
		}
	}

	/// <summary>
	/// Sets inited before replaying, so the start or stop stored by an earlier DoActivate or
	/// DoDeactivate now runs; passing null keeps that stored action.
	/// </summary>
	public void OnInitialized()
	{
		inited = true;
		WaitInitialized(null);
	}

	/// <summary>
	/// Before initialization the action is only stored, so a later call replaces it: activating and
	/// then deactivating before init leaves only the stop to run.
	/// </summary>
	public void WaitInitialized(Action initAction)
	{
		ARManager.WaitVuforiaInitialized(()=>{
			lock(initLock)
			{
				if (initAction != null)
				{
					finishedInitAction = initAction;
				}
				if (inited && finishedInitAction != null)
				{
					finishedInitAction();
				}
			}
		});
	}

	// can only be called from the Vuforia thread
	private void RequestTrackerStart()
	{
		lock (trackerLock)
		{
			if (trackerActive)
			{
				return;
			}
			
			// The start's result is stored, so a failed start leaves trackerActive false and the
			// next request tries again.
			trackerActive = TrackerManagerTools.TrackerManager.StartImageTracking();
		}
	}

	// can only be called from the Vuforia thread
	private void RequestTrackerStop()
	{
		lock (trackerLock)
		{
			if (!trackerActive)
			{
				return;
			}

			TrackerManagerTools.TrackerManager.StopImageTracking();
			trackerActive = false;
		}
	}

	// can only be called from the Vuforia thread
	private void RequestTrackerDispose()
	{
	}

	// can only be called from the Vuforia thread
	private DataSet RequestTrackerNewDataSet()
	{
		lock (trackerLock)
		{
			return TrackerManagerTools.TrackerManager.CreateDataSet();
		}
	}

	// can only be called from the Vuforia thread
	private void RequestTrackerActivateDataSet(DataSet dataSet)
	{
		lock (trackerLock)
		{
            // When tracking runs, activation is bracketed by a stop and a restart; when it is off,
            // the dataset is only activated and tracking stays off.
            if (trackerActive)
            {
                TrackerManagerTools.TrackerManager.StopImageTracking();
            }

			TrackerManagerTools.TrackerManager.ActivateDataSet(dataSet);

            if (trackerActive)
            {
                TrackerManagerTools.TrackerManager.StartImageTracking();
            }
		}
	}
	#endregion

	/// <summary>
	/// Each value is rewritten in place through JSONSerializer.InsertContentBase, so calling this
	/// twice applies it twice to the same URLs.
	/// </summary>
	public void ApplyContentBase()
	{
		for(int i = 0; i < targetDataPaths.Keys.Count; i++)
		{
			string key = targetDataPaths.Keys.ElementAt(i);
			targetDataPaths[key] = JSONSerializer.InsertContentBase(targetDataPaths[key]);
		}
	}

	/// <summary>
	/// Order matters: the base Init runs first, the copied paths then get their content base, and
	/// Setup starts downloading unless autoInit is false, in which case the caller must call Setup.
	/// </summary>
	public void Init(bool preload, string datPath, string xmlPath, Dictionary<string, string> targetDataPaths, ARManager.ARStateChangedRegister register, bool downloadOnly, Action<ScannerTargetData> addTarget, bool autoInit = true)
	{
		instanceID = nextInstanceID;
		nextInstanceID++;

		Utilities.Log.Debug(string.Format("({0})QCAR Scanner: Init.", instanceID.ToString()));
		Init(addTarget);
		this.preload = preload;
		this.datPath = datPath;
		this.xmlPath = xmlPath;
		this.targetDataPaths = new Dictionary<string, string>(targetDataPaths);
		this.downloadOnly = downloadOnly;
		this.addTarget = addTarget;
		ApplyContentBase();
		RegisterARStateChanged(register);
		if(autoInit)
		{
			Setup();
		}
	}

	public void Setup()
	{
		if(!downloadOnly)
		{
			ListenForConnectivityUpdates(false);
		}
		
		// The download list is the target URLs plus the dat and xml paths when the dataset is not
		// bundled: three targets and a remote dataset give five URLs, and a "#QCAR/" xml path
		// gives three.
		string[] urlsToDownload = targetDataPaths.Values.ToArray();
		if(!xmlPath.StartsWith("#QCAR/"))
		{
			Array.Resize(ref urlsToDownload, urlsToDownload.Length + 2);
			urlsToDownload[urlsToDownload.Length - 2] = datPath;
			urlsToDownload[urlsToDownload.Length - 1] = xmlPath;
		}
		if(urlsToDownload.Length > 0)
		{
			// Any earlier loading status is released before a new one is taken, so a repeated
			// Setup holds at most one.
			CallAndClearLoadingStatus();
			preloadingWaitingStatus = ApplicationManager.WaitForElementToLoad(this);
		}
		// The download is requested whatever the list holds; all further setup happens in its
		// callback.
		IOManager.Download(urlsToDownload, HandleDataSetIORequestComplete);
	}

	/// <summary>
	/// Returns true even when already active; the tracker start runs now if initialized, otherwise
	/// when OnInitialized fires.
	/// </summary>
	protected override bool DoActivate()
	{
		if(scannerIsActive)
		{
			Utilities.Log.Warning(string.Format("({0})QCARSCanner::DoActivate() instance is already active", instanceID.ToString()));
			return true;
		}
		WaitInitialized(RequestTrackerStart);
		Utilities.Log.Debug(string.Format("({0})QCAR Scanner: Activating", instanceID.ToString()));
		scannerIsActive = true;
		return true;
	}

	protected override bool DoDeactivate()
	{
		if(!scannerIsActive)
		{
			Utilities.Log.Warning(string.Format("({0})QCARSCanner::DoDeactivate() instance is already inactive", instanceID.ToString()));
			return true;
		}
		WaitInitialized(RequestTrackerStop);
		Utilities.Log.Debug("(" + instanceID.ToString() + ")QCAR Scanner: Deactivating");
		scannerIsActive = false;
		return true;
	}

	/// <summary>
	/// Clearing the pending keys first means late content answers match no key and release nothing;
	/// dataSet is nulled only after DestroyTargets, which returns early without one.
	/// </summary>
	protected override bool DoDestroy()
	{
		targetDataPathsWaitingOnIO.Clear();
		CallAndClearLoadingStatus();
		Deactivate();
		DestroyTargets();
		dataSet = null;
		RequestTrackerDispose();
		return true;
	}

	/// <summary>
	/// Called once per target key; the loading status is released when the last pending key comes
	/// back, whether or not it failed.
	/// </summary>
	void GotTargetAsset(Targets.IInitializableTarget data, string url, string error)
	{
		// warning: this method can get called on the Vuforia background thread
		// Maps the URL back to the first key still waiting on it, so keys sharing a URL each get
		// their own answer.
		string key = targetDataPaths.FirstOrDefault(x => x.Value == url && targetDataPathsWaitingOnIO.Contains(x.Key)).Key;
		// A null key means the answer matched no pending key, such as one arriving after
		// DoDestroy; it is logged and its content is not stored.
		if(key != null)
		{
			targetDataPathsWaitingOnIO.Remove(key);
			if(targetDataPathsWaitingOnIO.Count == 0)
			{
				CallAndClearLoadingStatus();
			}
		}
		else
		{
			Utilities.Log.Error(string.Format("QCARScanner: GotTargetAsset: Could not locate the pending status to remove for the url {0}.", url), null);
		}

		if(string.IsNullOrEmpty(error))
		{
			if(preload)
			{
				Utilities.Log.Debug(string.Format("QCAR Scanner: Preloading: {0}", url));
				// With preload, each successful target starts downloading its own content, even in
				// download-only mode.
				data.BeginDownloading();
			}
			// Download-only scanners keep no targets, since they never load a dataset or create
			// trackables.
			if(!downloadOnly && key != null)
			{
				// Replacing an earlier entry (from a repeated Setup) keeps one target per key.
				if (targetDatas.ContainsKey(key))
				{
					targetDatas.Remove(key);
				}
				targetDatas.Add(key, data);
			}
		}
		else
		{
			// The key was already removed above, so a failed target still lets CreateTrackables
			// stop waiting.
			ErrorSystem.RaiseHardError(new IOException(string.Format("QCAR Scanner: Handle Target IO Request Complete: Target Download Error: {0}", error)), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
		}
	}

	/// <summary>
	/// Releases the status taken in Setup; a scanner that tracks or preloads then takes a new one
	/// and requests every target, and the last answer in GotTargetAsset releases it.
	/// </summary>
	void HandleDataSetIORequestComplete(string[] requestedURLs, string error)
	{
		CallAndClearLoadingStatus();
		if(string.IsNullOrEmpty(error))
		{
			if(!downloadOnly || preload)
			{
				// Cleared before refilling so keys left from an earlier run do not keep
				// CreateTrackables waiting.
				targetDataPathsWaitingOnIO.Clear();
				if(targetDataPaths.Values.Count > 0)
				{
					preloadingWaitingStatus = ApplicationManager.WaitForElementToLoad(this);
				}
				foreach (string key in targetDataPaths.Keys)
				{
					// Each key enters the pending set before its request, since GotTargetAsset
					// only accepts keys it finds there.
					targetDataPathsWaitingOnIO.Add(key);
					IOManager.GetTarget(targetDataPaths[key], GotTargetAsset, false);
				}
			}
			if(!downloadOnly)
			{
				// A bundled dataset is in no cache: its path is the one it loads from under StreamingAssets.
				string path = xmlPath.StartsWith("#QCAR/") ? Utilities.DeviceData.StreamingAssetsPath + "/QCAR/" + xmlPath.Remove(0, "#QCAR/".Length) : IOManager.GetLocalPath(xmlPath);
				// Dataset loading waits for Vuforia and runs alongside the target requests;
				// CreateTrackables then waits for those.
				ARManager.WaitVuforiaInitialized(()=>{
					LoadOrGetDataSet(path);
				});
			}
			// A scanner activated before its downloads finished stays Active instead of being
			// reset to Inactive.
			if(Status != ObjectStatus.Active)
			{
				Status = ObjectStatus.Inactive;
			}
		}
		else
		{
			ErrorSystem.RaiseHardError(new IOException(string.Format("QCARScanner::HandleDataSetIORequestComplete - DataSet Download Error: {0}", error)), GlobalDataKeys.ErrorKeys.LOCAL_CONFIGURATION_ERROR);
			Status = ObjectStatus.Error;
		}
	}

	void ListenForConnectivityUpdates(bool listen)
	{
		if(listen)
		{
			IOManager.RegisterConnectivityResponder(this);
		}
		else
		{
			IOManager.UnregisterConnectivityResponder(this);
		}
	}

	/// <summary>
	/// Only full connectivity restarts setup, queued through Loom onto the main thread rather than
	/// run here; other statuses are ignored.
	/// </summary>
	public void GotConnectionResponse(ConnectivityStatus connectivityStatus)
	{
		if(connectivityStatus == ConnectivityStatus.FullConnectivity)
		{
			Status = ObjectStatus.Init;
			Loom.QueueOnMainThread(Setup);
		}
	}

	/// <summary>
	/// Under dataSetLock, reuses a dataset the tracker already holds at the same full path,
	/// otherwise creates one and loads it: bundled sets by their name without the "#QCAR/" prefix,
	/// others from the absolute local path. A missing manager or a failed load returns before
	/// activation.
	/// </summary>
	void LoadOrGetDataSet(string filePath)
	{
		Utilities.Log.Debug(string.Format("({0})QCAR Scanner: Load or Get Data Set: {1}", instanceID.ToString(), filePath));
		lock(dataSetLock)
		{
			filePath = Path.GetFullPath(filePath);
			ITrackerManager mgr = TrackerManagerTools.TrackerManager;
			if (mgr == null)
			{
				Utilities.Log.Error("QCARScanner: LoadOrGetDataSet: TrackerManager is null.", null);
				return;
			}

			IEnumerable<DataSet> loadedSets = mgr.GetDataSets();
			if (loadedSets == null)
			{
				Utilities.Log.Error("QCARScanner: LoadOrGetDataSet: TrackerManager datasets is null.", null);
				return;
			}

			// Full paths compared ignoring case, so a relative path and its absolute form, or
			// paths differing only in letter case, match the same loaded set.
			DataSet[] matchingLoadedSets = loadedSets.Where(loadedSet => string.Compare(Path.GetFullPath(loadedSet.Path), filePath, System.StringComparison.InvariantCultureIgnoreCase) == 0).ToArray();
			if (matchingLoadedSets.Length > 0)
			{
				dataSet = matchingLoadedSets[0];
			}
			else
			{
				dataSet = RequestTrackerNewDataSet();
				if (xmlPath.StartsWith("#QCAR/"))
				{
					string xmlRenamedPath = xmlPath.Remove(0, "#QCAR/".Length);
					if (!dataSet.Load(xmlRenamedPath))
					{
						ErrorSystem.RaiseHardError(new Exception(string.Format("({0})QCAR Scanner: Load Data Set: Failed to load data set.", instanceID.ToString())), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
						Status = ObjectStatus.Error;
						return;
					}
				}
				else
				{
					if (!dataSet.Load(filePath, DataSet.StorageType.STORAGE_ABSOLUTE))
					{
						ErrorSystem.RaiseHardError(new Exception(string.Format("({0})QCAR Scanner: Load Data Set: Failed to load data set.", instanceID.ToString())), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
						Status = ObjectStatus.Error;
						return;
					}
				}
			}
			StartCoroutine(CreateTrackables());
		}
		// Activation runs after the lock is released.
		RequestTrackerActivateDataSet(dataSet);
	}

	/// <summary>
	/// Once no key is pending, selects the state manager's trackable behaviours that belong to this
	/// dataset and passes them to AddTargets; only then is the scanner marked initialized, which
	/// releases any queued tracker start or stop.
	/// </summary>
	IEnumerator CreateTrackables()
	{
		if(!TrackerManagerTools.TrackerManager.IsTrackerManagerAvailable)
		{
			Utilities.Log.Warning("QCARScanner::CreateTrackables -- TrackerManager is NULL.  Aborting.");
			yield break;
		}

		// Polls once per frame until every target's download has come back; a target whose
		// download failed has no entry, and AddTargets skips its trackable.
		while(targetDataPathsWaitingOnIO.Count > 0)
		{
			Utilities.Log.Debug("QCAR Scanner: Create Trackables: MISMATCHING DATA TO TARGETS");
			string[] datapaths = targetDataPaths.Values.ToArray();
			string[] downloadedpaths = targetDatas.Keys.ToArray();
			// The longer of the two lists, so both are logged in full: 4 defined paths and 2
			// downloaded keys give 4 Defined lines and 2 Downloading lines.
			int maxIt = datapaths.Length > downloadedpaths.Length ? datapaths.Length : downloadedpaths.Length;
			for(int i = 0; i < maxIt; i++)
			{
				if(i < datapaths.Length)
				{
					Utilities.Log.Debug(string.Format("QCAR Scanner: Create Trackables: Defined: {0}", datapaths[i].ToString()));
				}
				if(i < downloadedpaths.Length)
				{
					Utilities.Log.Debug(string.Format("QCAR Scanner: Create Trackables: Downloading: {0}", downloadedpaths[i].ToString()));
				}
			}
			yield return null;
		}
		Utilities.Log.Debug("Getting trackables");
		IEnumerable<TrackableBehaviour> trackables = TrackerManagerTools.TrackerManager.GetStateManager.GetTrackableBehaviours().Where((trackableBehaviour) =>
		                                                                                                       dataSet.GetTrackables().Contains(trackableBehaviour.Trackable));
		// A NullReferenceException is logged and OnInitialized is skipped, so queued tracker
		// actions stay pending.
		try
		{
			AddTargets(trackables);
			OnInitialized();
		}
		catch(NullReferenceException ex)
		{
			Utilities.Log.Error(ex.Message, null);
		}
	}

	/// <summary>
	/// Hands on a target for each trackable whose content came down under its name, sized by its
	/// image target; a trackable without content is skipped.
	/// </summary>
	void AddTargets(IEnumerable<TrackableBehaviour> trackables)
	{
		foreach (TrackableBehaviour trackableBehaviour in trackables)
		{
			Targets.IInitializableTarget data;
			if (!targetDatas.TryGetValue(trackableBehaviour.TrackableName, out data))
			{
				Utilities.Log.Warning(string.Format("({0})QCAR Scanner: Add Targets: No content for the trackable {1}.", instanceID.ToString(), trackableBehaviour.TrackableName));
				continue;
			}
			ImageTargetAbstractBehaviour imageTarget = trackableBehaviour as ImageTargetAbstractBehaviour;
			// A trackable that is not an image target gets a zero size.
			Vector2 size = imageTarget != null ? imageTarget.GetSize() : Vector2.zero;
			// The cast gives null when the content is not a Target, and QCARTargetData.Create then
			// reports the creation as failed.
			addTarget(new QCARTargetData(data as Target, trackableBehaviour, size));
		}
	}

	/// <summary>
	/// Destroys every active dataset except one whose path contains the excluded constant, not only
	/// this scanner's: each set's trackable behaviours go first, then the set is deactivated and
	/// destroyed. Returns early, leaving inited unchanged, when the state manager or dataSet is
	/// missing.
	/// </summary>
	public void DestroyTargets()
	{
		if(!TrackerManagerTools.TrackerManager.IsStateManagerAvailable || dataSet == null)
		{
            Utilities.Log.Warning(string.Format("({0})QCARScanner::DestroyTargets aborting due to null value(s)", instanceID.ToString()));
			return;
		}
		targetDatas = new Dictionary<string, Targets.IInitializableTarget>();

		ObjectTracker tracker = Vuforia.TrackerManager.Instance.GetTracker<ObjectTracker>();
		if(tracker != null)
		{
			List<DataSet> tmp = tracker.GetActiveDataSets().Where(p => !p.Path.Contains(EvmevanUtilities.COLORALIVE_CRAYONS_DATASET)).ToList();
			for (int i = 0; i < tmp.Count; i++)
			{
				StateManager stateManager = Vuforia.TrackerManager.Instance.GetStateManager();
		        List<TrackableBehaviour> tbList = stateManager.GetTrackableBehaviours().ToList();
		        foreach (TrackableBehaviour tb in tbList)
		        {
		            // Check if this image target is part of the dataset
		            if (tmp[i].Contains(tb.Trackable))
		            {
		                // Destroy the Trackable Behaviour
		                stateManager.DestroyTrackableBehavioursForTrackable(tb.Trackable, true);
		            }
		        }

		        tracker.DeactivateDataSet(tmp[i]);
		        tracker.DestroyDataSet(tmp[i], true);
				Debug.LogWarning("Destroyed Targets for: " + xmlPath);
			}
			// Each scanner whose dataset went, another book's too, is set up again when its book is chosen.
			foreach (QCARScanner scanner in ARManager.Scanners.OfType<QCARScanner>().Where(s => tmp.Contains(s.dataSet)))
			{
				// Other scanners on a destroyed set lose their targets and initialized flag, so
				// their next WaitInitialized only stores its action.
				scanner.targetDatas = new Dictionary<string, Targets.IInitializableTarget>();
				scanner.inited = false;
			}
		}

		// Cleared even when no tracker was found, so any queued activation waits for a new
		// initialization.
		inited = false;
	}

	/// <summary>
	/// Polls the asset unload at each frame end, stopping early if play mode ends, then forces a
	/// garbage collection.
	/// </summary>
	IEnumerator CleanUp()
	{
		AsyncOperation op = Resources.UnloadUnusedAssets();

		while(!op.isDone && Application.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.LogWarning("Finished Cleaning up targets.");
		System.GC.Collect();
	}

	/// <summary>
	/// Stops waiting only while the status still waits, and nulls the handle either way, so a
	/// second call does nothing.
	/// </summary>
	void CallAndClearLoadingStatus()
	{
		if(preloadingWaitingStatus != null)
		{
			if(preloadingWaitingStatus.StillWaiting)
			{
				ApplicationManager.StopWaitingForElementToLoad(this);
			}
			preloadingWaitingStatus = null;
		}
	}
}
