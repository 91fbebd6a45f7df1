/*
 * Carries a downloaded target, its Vuforia trackable and its size until Create attaches tracking
 * to the trackable's game object and reports the outcome through the given callbacks.
 */
using UnityEngine;
using System;
using Vuforia;
using Targets;

public class QCARTargetData : ScannerTargetData
{
	Target target = null;
	TrackableBehaviour trackable;
	Vector2 size;

	public QCARTargetData(Target target, TrackableBehaviour trackable)
	{
		this.target = target;
		this.trackable = trackable;
		// Vector3.zero converts implicitly to a zero Vector2.
		this.size = Vector3.zero;
	}
	
	public QCARTargetData(Target target, TrackableBehaviour trackable, Vector2 size)
	{
		this.target = target;
		this.trackable = trackable;
		this.size = size;
	}
	
	/// <summary>
	/// Replacing any existing handler keeps one CoreTrackableEventHandler per trackable, registered
	/// with the current callbacks; the target is then initialized on the trackable's object and
	/// passed to addTarget. Without a target, targetCreationFailed runs and a hard error is raised.
	/// </summary>
	public override void Create(TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingLost, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingDestroyed, Action<IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		if(target != null)
		{
			// remove pre-existing coretrackableeventhandler
			var pre_existing = trackable.gameObject.GetComponent<CoreTrackableEventHandler>();
			if (pre_existing != null)
			{
				GameObject.Destroy(pre_existing);
				pre_existing = null;
			}

			// set up a coretrackableeventhandler
			var trackable_event = trackable.gameObject.AddComponent<CoreTrackableEventHandler>();
			trackable_event.RegisterTracking(target, trackingFound, trackingLost, trackingExtended, trackingDestroyed);

			if (target.ExtendedTracking)
			{
				// The explicit cast throws when the trackable is not an ExtendedTrackable.
				TrackerManagerTools.TrackerManager.StartExtendedTracking((ExtendedTrackable)trackable.Trackable);
			}

			target.Init(trackable.gameObject, this.GetType(), size);

			addTarget(target, this);
		}
		else
		{
			targetCreationFailed(this);
			ErrorSystem.RaiseHardError(new Exception("QCAR Target Data: Create: Failed to create target."), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
		}
	}
}
