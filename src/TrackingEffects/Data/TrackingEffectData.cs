using System;
using Targets;
using UnityEngine;

namespace TrackingEffects.Data
{
	/// <summary>
	/// Settings of the on-screen tracking effect, read from the configuration JSON: the Resources
	/// path of the prefab carrying the TrackingEffectBase, and the settings of its scanning,
	/// loading and chapter-change behaviours (any of which may be left out).
	/// </summary>
	public class TrackingEffectData
	{
		private GameObject prefab;
		private Action<TrackingEffectBase, ITargetTransform> clearCallback;

		public TrackingEffectData()
		{
		}

		public string PrefabPath { get; private set; }

		public EffectBehaviorData ScanningEffect { get; private set; }

		public EffectBehaviorData LoadingEffect { get; private set; }

		public EffectBehaviorData ChapterChangeEffect { get; private set; }

		/// <summary>
		/// Loads the prefab; false when it is missing or carries no TrackingEffectBase. The clear
		/// callback is handed to every effect created, which calls it when it ends.
		/// </summary>
		public bool Init(Action<TrackingEffectBase, ITargetTransform> clearCallback)
		{
			prefab = string.IsNullOrEmpty(PrefabPath) ? null : Resources.Load(PrefabPath) as GameObject;
			if (prefab == null || prefab.GetComponent<TrackingEffectBase>() == null)
			{
				Utilities.Log.Error(string.Format("TrackingEffectData: Init: No tracking effect prefab at \"{0}\".", PrefabPath));
				prefab = null;
				return false;
			}
			this.clearCallback = clearCallback;
			return true;
		}

		/// <summary>
		/// A new effect on the given target, or scanning on screen when the target is null; null
		/// before a successful Init.
		/// </summary>
		public TrackingEffectBase Create(ITargetTransform target)
		{
			if (prefab == null)
			{
				Utilities.Log.Error("TrackingEffectData: Create: Init has not succeeded.");
				return null;
			}
			GameObject effectObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
			TrackingEffectBase effect = effectObject.GetComponent<TrackingEffectBase>();
			effect.Init(this, target, clearCallback);
			return effect;
		}
	}
}
