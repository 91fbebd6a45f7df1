// Stand-in for Vuforia 4 (QCAR): trackables and their behaviours. A TrackableBehaviour holds its status and
// tells the registered ITrackableEventHandlers of each change; the statuses come from what the host shows
// (CameraStandIn). Written from the callers in src/; see README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public interface Trackable
	{
		string Name { get; }
	}

	public interface ExtendedTrackable : Trackable
	{
		bool StartExtendedTracking();
		bool StopExtendedTracking();
	}

	public interface ImageTarget : ExtendedTrackable
	{
		Vector2 GetSize();
	}

	// An image target of a dataset, or one that the cloud finder enabled (dataSet null).
	internal sealed class StandInTarget : ImageTarget
	{
		readonly string name;
		readonly Vector2 size;
		internal readonly DataSet dataSet;
		internal bool extendedTracking;

		internal StandInTarget(string name, Vector2 size, DataSet dataSet)
		{
			this.name = name;
			this.size = size;
			this.dataSet = dataSet;
		}

		public string Name
		{
			get { return name; }
		}

		public Vector2 GetSize()
		{
			return size;
		}

		public bool StartExtendedTracking()
		{
			extendedTracking = true;
			return true;
		}

		public bool StopExtendedTracking()
		{
			extendedTracking = false;
			return true;
		}
	}

	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public abstract class TrackableBehaviour : MonoBehaviour
	{
		public enum Status
		{
			UNDEFINED,
			UNKNOWN,
			NOT_FOUND,
			DETECTED,
			TRACKED,
			EXTENDED_TRACKED
		}

		readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
		Status status = Status.NOT_FOUND;
		// Seen since the tracker last started; extended tracking keeps such a target after it leaves the view.
		internal bool poseKnown;

		public string TrackableName { get; private set; }

		public Trackable Trackable { get; private set; }

		internal void SetTrackable(Trackable trackable)
		{
			Trackable = trackable;
			TrackableName = trackable.Name;
		}

		internal bool InActiveSet(ObjectTracker tracker)
		{
			StandInTarget target = Trackable as StandInTarget;
			return target != null && (target.dataSet == null || tracker.GetActiveDataSets().Contains(target.dataSet));
		}

		// A handler registered while the target is in view hears the current status at once.
		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			if (!handlers.Contains(handler))
			{
				handlers.Add(handler);
			}
			if (status == Status.TRACKED || status == Status.EXTENDED_TRACKED)
			{
				handler.OnTrackableStateChanged(status, status);
			}
		}

		public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			return handlers.Remove(handler);
		}

		internal void SetStatus(Status newStatus)
		{
			if (newStatus == Status.TRACKED)
			{
				poseKnown = true;
			}
			else if (newStatus == Status.NOT_FOUND)
			{
				poseKnown = false;
			}
			if (newStatus == status)
			{
				return;
			}
			Status previous = status;
			status = newStatus;
			foreach (ITrackableEventHandler handler in handlers.ToList())
			{
				handler.OnTrackableStateChanged(previous, newStatus);
			}
		}

		// A disabled trackable is lost at once; enabled again, it is found on the next frame if still in view.
		void OnDisable()
		{
			SetStatus(Status.NOT_FOUND);
		}
	}

	public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour
	{
		public Vector2 GetSize()
		{
			ImageTarget target = Trackable as ImageTarget;
			return target != null ? target.GetSize() : Vector2.zero;
		}
	}
}
