// Stand-in for Vuforia 4 (QCAR): cloud recognition. While a CloudRecoBehaviour is enabled and its finder runs,
// each frame the finder reports, once, every name the host shows that no dataset of the app holds, loaded or not
// (in no dataset XML under StreamingAssets/QCAR; CameraStandIn), to the registered ICloudRecoEventHandlers. No cloud
// service is contacted; the keys are only required to be set.
// Written from the callers in src/; see README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public class TargetFinder
	{
		public enum InitState
		{
			INIT_DEFAULT
		}

		public enum UpdateState
		{
			UPDATE_NO_MATCH,
			UPDATE_NO_REQUEST,
			UPDATE_RESULTS_AVAILABLE,
			UPDATE_ERROR_NO_NETWORK_CONNECTION,
			UPDATE_ERROR_SERVICE_NOT_AVAILABLE,
			UPDATE_ERROR_BAD_FRAME_QUALITY,
			UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE
		}

		public struct TargetSearchResult
		{
			public string TargetName;
			public string UniqueTargetId;
			public string MetaData;
			public Vector2 TargetSize;
		}

		// Names reported since the last ClearTrackables: each is reported once.
		readonly HashSet<string> reported = new HashSet<string>();
		readonly List<TargetSearchResult> newResults = new List<TargetSearchResult>();
		readonly List<TrackableBehaviour> enabled = new List<TrackableBehaviour>();

		internal bool IsRequesting { get; private set; }

		internal TargetFinder()
		{
		}

		internal void StartRecognition()
		{
			IsRequesting = true;
		}

		internal void Stop()
		{
			IsRequesting = false;
		}

		// Looks at what the camera shows; new results wait for the CloudRecoBehaviour to hand them on.
		public UpdateState Update()
		{
			if (!IsRequesting)
			{
				return UpdateState.UPDATE_NO_REQUEST;
			}
			foreach (TargetSearchResult result in CameraStandIn.CloudCandidates())
			{
				if (reported.Add(result.TargetName))
				{
					newResults.Add(result);
				}
			}
			return newResults.Count > 0 ? UpdateState.UPDATE_RESULTS_AVAILABLE : UpdateState.UPDATE_NO_MATCH;
		}

		internal List<TargetSearchResult> TakeNewResults()
		{
			List<TargetSearchResult> results = newResults.ToList();
			newResults.Clear();
			return results;
		}

		// Makes a trackable for a result, on a new GameObject of the given name; it tracks while the host shows it.
		public ImageTargetAbstractBehaviour EnableTracking(TargetSearchResult result, string gameObjectName)
		{
			ImageTargetAbstractBehaviour behaviour = TrackerManager.Instance.GetStateManager().CreateImageTargetBehaviour(
				new StandInTarget(result.TargetName, result.TargetSize, null));
			if (behaviour != null)
			{
				behaviour.gameObject.name = gameObjectName;
				enabled.Add(behaviour);
			}
			return behaviour;
		}

		// Forgets what was reported and drops the trackables made by EnableTracking.
		public void ClearTrackables(bool destroyGameObjects)
		{
			StateManager stateManager = TrackerManager.Instance.GetStateManager();
			foreach (TrackableBehaviour behaviour in enabled.Where(b => b != null))
			{
				stateManager.DestroyTrackableBehavioursForTrackable(behaviour.Trackable, destroyGameObjects);
			}
			enabled.Clear();
			reported.Clear();
			newResults.Clear();
		}

		internal void ResetState()
		{
			IsRequesting = false;
			enabled.Clear();
			reported.Clear();
			newResults.Clear();
		}
	}

	public interface ICloudRecoEventHandler
	{
		void OnInitialized();
		void OnStateChanged(bool scanning);
		void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
	}

	// Initialises the finder once the keys are set and the object tracker exists; runs it while enabled.
	public abstract class CloudRecoAbstractBehaviour : MonoBehaviour
	{
		public string AccessKey = "";
		public string SecretKey = "";
		public Color ScanlineColor = Color.white;
		public Color FeaturePointColor = Color.white;

		readonly List<ICloudRecoEventHandler> handlers = new List<ICloudRecoEventHandler>();

		public bool CloudRecoInitialized { get; private set; }

		public void RegisterEventHandler(ICloudRecoEventHandler handler)
		{
			if (!handlers.Contains(handler))
			{
				handlers.Add(handler);
			}
		}

		public bool UnregisterEventHandler(ICloudRecoEventHandler handler)
		{
			return handlers.Remove(handler);
		}

		TargetFinder Finder
		{
			get
			{
				ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
				return tracker != null ? tracker.TargetFinder : null;
			}
		}

		// True once the finder runs.
		bool StartFinder()
		{
			if (!CloudRecoInitialized)
			{
				if (Finder == null || string.IsNullOrEmpty(AccessKey) || string.IsNullOrEmpty(SecretKey))
				{
					return false;
				}
				CloudRecoInitialized = true;
				foreach (ICloudRecoEventHandler handler in handlers.ToList())
				{
					handler.OnInitialized();
				}
			}
			if (!Finder.IsRequesting)
			{
				Finder.StartRecognition();
				foreach (ICloudRecoEventHandler handler in handlers.ToList())
				{
					handler.OnStateChanged(true);
				}
			}
			return true;
		}

		void OnEnable()
		{
			StartFinder();
		}

		void OnDisable()
		{
			if (CloudRecoInitialized && Finder != null && Finder.IsRequesting)
			{
				Finder.Stop();
				foreach (ICloudRecoEventHandler handler in handlers.ToList())
				{
					handler.OnStateChanged(false);
				}
			}
		}

		void Update()
		{
			if (!StartFinder())
			{
				return;
			}
			Finder.Update();
			foreach (TargetFinder.TargetSearchResult result in Finder.TakeNewResults())
			{
				foreach (ICloudRecoEventHandler handler in handlers.ToList())
				{
					handler.OnNewSearchResult(result);
				}
			}
		}
	}
}
