using System.Collections.Generic;
using UnityEngine;

namespace Analytics4D
{
	// The AR camera's pose in the scene. Sampled on the main thread; the sample holds values only, so
	// comparers may read it on other threads.
	public class QCARCameraSampler : ISampler<CameraPoseData>
	{
		private readonly Vuforia.QCARBehaviour qcarBehaviour;

		public QCARCameraSampler(Vuforia.QCARBehaviour qcarBehaviour)
		{
			this.qcarBehaviour = qcarBehaviour;
		}

		public CameraPoseData Sample()
		{
			Transform cameraTransform = qcarBehaviour.transform;
			return new CameraPoseData(new PositionData { position = cameraTransform.position, rotation = cameraTransform.eulerAngles });
		}
	}

	public class CameraPoseData : IData
	{
		public readonly PositionData pose;

		public CameraPoseData(PositionData pose)
		{
			this.pose = pose;
		}

		public Dictionary<string, object> GetData()
		{
			return new Dictionary<string, object> {
				{"camera_position", new float[] { pose.position.x, pose.position.y, pose.position.z }},
				{"camera_rotation", new float[] { pose.rotation.x, pose.rotation.y, pose.rotation.z }}
			};
		}
	}
}
