using UnityEngine;
using System;
using System.Collections.Generic;

namespace Analytics4D
{
	public class SensorSupplier
	{
		public static Analytics4D.IComparer[] GetComparers()
		{
			// Without a QCARBehaviour with its camera in the scene the array is empty, and
			// Begin4DCollection then logs an error instead of collecting.
			var trackerBehavior = UnityEngine.Object.FindObjectOfType<Vuforia.QCARBehaviour>();

			if (trackerBehavior != null && trackerBehavior.camera != null)
			{
				var cameraSampler = new QCARCameraSampler(trackerBehavior);
				var cameraComparer = new QCARCameraComparer(cameraSampler);

				var scenePositionSampler = new ScenePositionSampler(trackerBehavior.camera.transform, Targets.TargetManager.AllActiveTargetTransforms);
                var scenePositionComparer = new ScenePositionComparer(scenePositionSampler);

				// Order sets the order of comparer_names in reported events.
				return new Analytics4D.IComparer[2] { cameraComparer, scenePositionComparer};
			}
			else
			{
				return new Analytics4D.IComparer[0] { };
			}
		}
	}
}
