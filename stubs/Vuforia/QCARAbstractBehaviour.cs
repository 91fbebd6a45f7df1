// Stand-in for Vuforia 4 (QCAR): the AR camera's behaviour. On Start it makes the object and marker trackers
// and calls the QCAR-initialized callbacks; each frame it runs the tracking step (CameraStandIn); disabled, it
// stops the camera, and enabled again, starts it. Also the Unity player holders and the behaviour component
// factory. Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public abstract class QCARAbstractBehaviour : MonoBehaviour
	{
		readonly List<Action> initializedCallbacks = new List<Action>();
		bool initialized;
		bool cameraWasStarted;

		public void SetUnityPlayerImplementation(IUnityPlayer implementation)
		{
		}

		// A callback registered after initialization is called at once.
		public void RegisterQCARInitializedCallback(Action callback)
		{
			initializedCallbacks.Add(callback);
			if (initialized)
			{
				callback();
			}
		}

		public void UnregisterQCARInitializedCallback(Action callback)
		{
			initializedCallbacks.Remove(callback);
		}

		void Start()
		{
			TrackerManager.Instance.InitTracker<ObjectTracker>();
			TrackerManager.Instance.InitTracker<MarkerTracker>();
			initialized = true;
			foreach (Action callback in initializedCallbacks.ToList())
			{
				callback();
			}
		}

		// Turning the AR camera's object off stops the camera; turning it on again starts it, as it was.
		void OnDisable()
		{
			cameraWasStarted = CameraDevice.Instance.IsStarted;
			CameraDevice.Instance.Stop();
		}

		void OnEnable()
		{
			if (cameraWasStarted)
			{
				CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_DEFAULT);
				CameraDevice.Instance.Start();
			}
		}

		void Update()
		{
			if (initialized)
			{
				CameraStandIn.UpdateTrackables(this);
			}
		}
	}

	public interface IUnityPlayer
	{
	}

	public class NullUnityPlayer : IUnityPlayer
	{
	}

	public class AndroidUnityPlayer : IUnityPlayer
	{
	}

	public class IOSUnityPlayer : IUnityPlayer
	{
	}

	public class PlayModeUnityPlayer : IUnityPlayer
	{
	}

	// Marks the methods of ComponentFactoryStarterBehaviour that set a factory.
	[AttributeUsage(AttributeTargets.Method)]
	public class FactorySetter : Attribute
	{
	}

	public interface IBehaviourComponentFactory
	{
		ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject);
	}

	// Makes the behaviours of new trackables; the app sets the factory of its own behaviour classes.
	public static class BehaviourComponentFactory
	{
		class NullBehaviourComponentFactory : IBehaviourComponentFactory
		{
			public ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject)
			{
				return null;
			}
		}

		public static IBehaviourComponentFactory Instance { get; set; } = new NullBehaviourComponentFactory();
	}
}
