/*
 * Passes Vuforia tracking-state changes on this GameObject's TrackableBehaviour to callbacks
 * supplied for one target. Start registers this handler with the TrackableBehaviour.
 * RegisterTracking stores the target and its found, lost, extended and destroyed callbacks. Each
 * state change leads to the found, lost or extended path, which logs an event and passes the
 * stored target to the matching callback. On destruction the target is disposed, the handler is
 * unregistered, and the destroyed callback runs last.
 */
using Targets;
using UnityEngine;
using Vuforia;

public class CoreTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
	private TrackableBehaviour trackableBehaviour;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingFound;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingLost;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended;
	private TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed;

	private IInitializableTarget target;

	private TrackableBehaviour.Status? lastStatus;
	private TrackableBehaviour.Status? currentStatus;

	private void Start()
	{
		trackableBehaviour = GetComponent<TrackableBehaviour>();

		// Unity's bool conversion is false both for a missing component and for a destroyed one.
		if (trackableBehaviour)
		{
			trackableBehaviour.RegisterTrackableEventHandler(this);
		}
		else
		{
			Utilities.Log.Error("Core TrackableEvent Handler: Trackable Behaviour null");
		}
	}

	/// <summary>
	/// Calling this again replaces all five values. Until it is called, a state change finds null
	/// callbacks and only logs.
	/// </summary>
	public void RegisterTracking(IInitializableTarget target, TargetManager.TrackingUpdate<IInitializableTarget> trackingFound,
		TargetManager.TrackingUpdate<IInitializableTarget> trackingLost, TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended,
		TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed)
	{
		this.trackingFound = trackingFound;
		this.trackingLost = trackingLost;
		this.trackingExtended = trackingExtended;
		this.trackingDestroyed = trackingDestroyed;
		this.target = target;
	}

	public string GetTrackingStatus()
	{
		// Reports the target's own status rather than the Vuforia status, and falls back to
		// Unloaded when no target is registered.
		return target != null ? target.CurrentTrackingStatus.ToString() : TrackingStatus.Unloaded.ToString();
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		lastStatus = previousStatus;
		currentStatus = newStatus;

		// DETECTED and TRACKED both count as found, and EXTENDED_TRACKED takes its own path. For
		// example, TRACKED followed by EXTENDED_TRACKED calls the extended callback, not the lost
		// one. A status matching no case triggers nothing.
		switch (newStatus)
		{
			case TrackableBehaviour.Status.NOT_FOUND:
			case TrackableBehaviour.Status.UNKNOWN:
			case TrackableBehaviour.Status.UNDEFINED:
				OnTrackingLost();
				break;
			case TrackableBehaviour.Status.DETECTED:
			case TrackableBehaviour.Status.TRACKED:
				OnTrackingFound();
				break;
			case TrackableBehaviour.Status.EXTENDED_TRACKED:
				OnTrackingExtended();
				break;
		}
	}

	private void OnTrackingFound()
	{
		Utilities.Log.ReportEvent("Tracking Found", gameObject.name);

		if (trackingFound != null)
		{
			trackingFound(target);
		}
		else
		{
			// A missing found callback is logged as an error, while missing lost or extended
			// callbacks are only logged at debug level.
			Utilities.Log.Error("Core Trackable Event Handler: No Tracking Found Action");
		}
	}

	private void OnTrackingLost()
	{
		Utilities.Log.ReportEvent("Tracking Lost", gameObject.name);

		if (trackingLost != null)
		{
			trackingLost(target);
		}
		else
		{
			Utilities.Log.Debug("Core Trackable Event Handler: No Tracking Lost Action");
		}
	}

	private void OnTrackingExtended()
	{
		Utilities.Log.ReportEvent("Tracking Extended", gameObject.name);

		if (trackingExtended != null)
		{
			trackingExtended(target);
		}
		else
		{
			Utilities.Log.Debug("Core Trackable Event Handler: No Tracking Extended Action");
		}
	}

	private void OnDestroy()
	{
		// Dispose runs before trackingDestroyed, so that callback receives the target after it has
		// been disposed, or null if none was registered.
		if (target != null)
		{
			target.Dispose();
		}

		if (trackableBehaviour)
		{
			trackableBehaviour.UnregisterTrackableEventHandler(this);
		}

		if (trackingDestroyed != null)
		{
			trackingDestroyed(target);
		}
	}

	public void RequestFinderClearMap()
	{
		// The reset is handed to ARManager.WaitVuforiaInitialized as a callback rather than run
		// directly.
		ARManager.WaitVuforiaInitialized(() => { TrackerManagerTools.TrackerManager.ResetExtendedTracking(); });
	}
}
