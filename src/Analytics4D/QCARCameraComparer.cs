using System;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics4D
{
	// Reports the AR camera's pose once a second, and in between whenever it has moved or turned
	// past a threshold since the last report.
	public class QCARCameraComparer : AComparer<QCARCameraSampler, CameraPoseData>
	{
		public const float POSITION_THRESHOLD = 0.1f;
		public const float ROTATION_THRESHOLD = 10f;

		public QCARCameraComparer(QCARCameraSampler sampler) : base(sampler, "qcar_camera")
		{
			timespan = TimeSpan.FromSeconds(1);
			minTimespan = TimeSpan.FromSeconds(0.1);
		}

		protected override bool SurpassedThreshold(CameraPoseData previous, CameraPoseData current)
		{
			return Vector3.Distance(previous.pose.position, current.pose.position) > POSITION_THRESHOLD
				|| Quaternion.Angle(Quaternion.Euler(previous.pose.rotation), Quaternion.Euler(current.pose.rotation)) > ROTATION_THRESHOLD;
		}

		protected override void SendData(CameraPoseData current, DateTime comparisonTime, SendReason reason)
		{
			Dictionary<string, object> data = current.GetData();
			data.Add("comparer", model);
			data.Add("send_reason", reason.ToString());
			reportChange(data, comparisonTime);
		}
	}
}
