// Stand-in for Vuforia 4 (QCAR): TrackerManager, the trackers and the StateManager. Trackers hold their started
// state and datasets; the StateManager holds the trackable behaviours. Written from the callers in src/; see README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public abstract class Tracker
	{
		public bool IsActive { get; private set; }

		/// <summary>
		/// In this stub Start always returns true and only sets IsActive. Vuforia's Start starts
		/// real tracking and can fail.
		/// </summary>
		public virtual bool Start()
		{
			IsActive = true;
			return true;
		}

		public virtual void Stop()
		{
			IsActive = false;
		}
	}

	public class MarkerTracker : Tracker
	{
		internal MarkerTracker()
		{
		}
	}

	public class ObjectTracker : Tracker
	{
		readonly List<DataSet> dataSets = new List<DataSet>();
		readonly List<DataSet> activeDataSets = new List<DataSet>();

		public TargetFinder TargetFinder { get; private set; }

		internal ObjectTracker()
		{
			TargetFinder = new TargetFinder();
		}

		public DataSet CreateDataSet()
		{
			DataSet dataSet = new DataSet();
			dataSets.Add(dataSet);
			return dataSet;
		}

		public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
		{
			if (!dataSets.Contains(dataSet))
			{
				return false;
			}
			if (destroyTrackables)
			{
				StateManager stateManager = TrackerManager.Instance.GetStateManager();
				foreach (Trackable trackable in dataSet.GetTrackables())
				{
					stateManager.DestroyTrackableBehavioursForTrackable(trackable, true);
				}
			}
			activeDataSets.Remove(dataSet);
			dataSets.Remove(dataSet);
			return true;
		}

		public bool ActivateDataSet(DataSet dataSet)
		{
			if (!dataSets.Contains(dataSet))
			{
				Debug.LogError("ObjectTracker: ActivateDataSet: the data set was not created by this tracker.");
				return false;
			}
			if (!activeDataSets.Contains(dataSet))
			{
				activeDataSets.Add(dataSet);
			}
			return true;
		}

		public bool DeactivateDataSet(DataSet dataSet)
		{
			return activeDataSets.Remove(dataSet);
		}

		public IEnumerable<DataSet> GetDataSets()
		{
			return dataSets.ToList();
		}

		public IEnumerable<DataSet> GetActiveDataSets()
		{
			return activeDataSets.ToList();
		}

		// Drops what extended tracking keeps of targets out of view: they are lost on the next frame.
		public bool ResetExtendedTracking()
		{
			foreach (TrackableBehaviour behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
			{
				behaviour.poseKnown = false;
			}
			return true;
		}

		// Nothing is kept between runs here, so there is nothing to persist.
		public bool PersistExtendedTracking(bool on)
		{
			return true;
		}

		internal void ResetState()
		{
			Stop();
			dataSets.Clear();
			activeDataSets.Clear();
			TargetFinder.ResetState();
		}
	}

	public class StateManager
	{
		readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

		internal StateManager()
		{
		}

		public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
		{
			behaviours.RemoveAll(b => b == null);
			return behaviours.ToList();
		}

		public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
		{
			foreach (TrackableBehaviour behaviour in GetTrackableBehaviours().Where(b => b.Trackable == trackable))
			{
				behaviours.Remove(behaviour);
				if (destroyGameObject)
				{
					Object.Destroy(behaviour.gameObject);
				}
				else
				{
					Object.Destroy(behaviour);
				}
			}
		}

		// Made through the factory that the app's ComponentFactoryStarterBehaviour sets.
		internal ImageTargetAbstractBehaviour CreateImageTargetBehaviour(StandInTarget trackable)
		{
			GameObject gameObject = new GameObject(trackable.Name);
			ImageTargetAbstractBehaviour behaviour = BehaviourComponentFactory.Instance.AddImageTargetBehaviour(gameObject);
			if (behaviour == null)
			{
				Debug.LogError("StateManager: no behaviour component factory is set; the trackable " + trackable.Name + " has no behaviour.");
				Object.Destroy(gameObject);
				return null;
			}
			behaviour.SetTrackable(trackable);
			behaviours.Add(behaviour);
			return behaviour;
		}

		internal void Clear()
		{
			behaviours.Clear();
		}
	}

	public class TrackerManager
	{
		public static readonly TrackerManager Instance = new TrackerManager();

		readonly StateManager stateManager = new StateManager();
		ObjectTracker objectTracker;
		MarkerTracker markerTracker;

		static TrackerManager()
		{
			EngineLoop.Resetting += Instance.ResetState;
		}

		/// <summary>
		/// Only ObjectTracker and MarkerTracker exist in this stub, so asking for any other tracker
		/// type always gives null. Vuforia also provides other trackers.
		/// </summary>
		public T GetTracker<T>() where T : Tracker
		{
			if (typeof(T) == typeof(ObjectTracker))
			{
				return objectTracker as T;
			}
			return markerTracker as T;
		}

		/// <summary>
		/// Repeated calls keep the tracker already made, and a call for an unsupported type makes
		/// nothing and returns null through GetTracker.
		/// </summary>
		public T InitTracker<T>() where T : Tracker
		{
			if (typeof(T) == typeof(ObjectTracker) && objectTracker == null)
			{
				objectTracker = new ObjectTracker();
			}
			else if (typeof(T) == typeof(MarkerTracker) && markerTracker == null)
			{
				markerTracker = new MarkerTracker();
			}
			return GetTracker<T>();
		}

		public StateManager GetStateManager()
		{
			return stateManager;
		}

		// Trackers once made stay (the app keeps them), stopped and emptied.
		void ResetState()
		{
			if (objectTracker != null)
			{
				objectTracker.ResetState();
			}
			if (markerTracker != null)
			{
				markerTracker.Stop();
			}
			stateManager.Clear();
		}
	}
}
