/*
 * Turns the current set of tracked targets into a snapshot of where each one sits relative to the
 * camera. Every Sample call invokes getTargets afresh. It skips entries whose Transform is null or
 * destroyed. It stores each remaining target's position and rotation in the camera's local frame,
 * under the same id. ScenePositionData.GetData then flattens that snapshot into plain dictionaries
 * and float arrays under "target_positions".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics4D
{
	// The pose of each tracked target as the camera sees it, by target id. Sampled on the main
	// thread; the sample holds values only.
	public class ScenePositionSampler : ISampler<ScenePositionData>
	{
		private readonly Transform cameraTransform;
		private readonly Func<Dictionary<string, Transform>> getTargets;

		public ScenePositionSampler(Transform cameraTransform, Func<Dictionary<string, Transform>> getTargets)
		{
			this.cameraTransform = cameraTransform;
			this.getTargets = getTargets;
		}

		public ScenePositionData Sample()
		{
			var targets = new Dictionary<string, PositionData>();
			// This is computed once per sample. Multiplying a target's world rotation by it gives
			// the target's rotation relative to the camera. For example, a camera yawed 90° and a
			// target yawed 90° give (0, 0, 0).
			Quaternion toCamera = Quaternion.Inverse(cameraTransform.rotation);

			foreach (KeyValuePair<string, Transform> target in getTargets())
			{
				if (target.Value == null)
				{
					continue;
				}

				targets[target.Key] = new PositionData {
					position = cameraTransform.InverseTransformPoint(target.Value.position),
					rotation = (toCamera * target.Value.rotation).eulerAngles
				};
			}

			return new ScenePositionData(targets);
		}
	}

	public class ScenePositionData : IData
	{
		public readonly Dictionary<string, PositionData> targets;

		public ScenePositionData(Dictionary<string, PositionData> targets)
		{
			this.targets = targets;
		}

		public Dictionary<string, object> GetData()
		{
			var positions = new Dictionary<string, object>();
			foreach (KeyValuePair<string, PositionData> target in targets)
			{
				positions.Add(target.Key, new Dictionary<string, object> {
					{"position", new float[] { target.Value.position.x, target.Value.position.y, target.Value.position.z }},
					{"rotation", new float[] { target.Value.rotation.x, target.Value.rotation.y, target.Value.rotation.z }}
				});
			}

			return new Dictionary<string, object> {
				{"target_positions", positions}
			};
		}
	}
}
