using System;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics4D
{
	// Reports where the tracked targets are, as the camera sees them, once a second, and in between
	// whenever a target came, went, or moved or turned past a threshold since the last report.
	public class ScenePositionComparer : AComparer<ScenePositionSampler, ScenePositionData>
	{
		public const float POSITION_THRESHOLD = 0.1f;
		public const float ROTATION_THRESHOLD = 10f;

		public ScenePositionComparer(ScenePositionSampler sampler) : base(sampler, "scene_position")
		{
			timespan = TimeSpan.FromSeconds(1);
			minTimespan = TimeSpan.FromSeconds(0.1);
		}

		protected override bool SurpassedThreshold(ScenePositionData previous, ScenePositionData current)
		{
			if (previous.targets.Count != current.targets.Count)
			{
				return true;
			}

			foreach (KeyValuePair<string, PositionData> target in current.targets)
			{
				PositionData before;
				if (!previous.targets.TryGetValue(target.Key, out before))
				{
					return true;
				}

				if (Vector3.Distance(before.position, target.Value.position) > POSITION_THRESHOLD
					|| Quaternion.Angle(Quaternion.Euler(before.rotation), Quaternion.Euler(target.Value.rotation)) > ROTATION_THRESHOLD)
				{
					return true;
				}
			}

			return false;
		}

		protected override void SendData(ScenePositionData current, DateTime comparisonTime, SendReason reason)
		{
			Dictionary<string, object> data = current.GetData();
			data.Add("comparer", model);
			data.Add("send_reason", reason.ToString());
			reportChange(data, comparisonTime);
		}
	}
}
