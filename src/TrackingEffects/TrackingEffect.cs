using System.Collections;
using TrackingEffects.Data;
using TrackingEffects.EffectBehaviors;
using UnityEngine;

namespace TrackingEffects
{
	/// <summary>
	/// A tracking effect whose scanning, loading and chapter-change visuals are effect behaviours
	/// built from the settings in its data. Each frame it runs the OnUpdate step of its state;
	/// subclasses say what each state shows.
	/// </summary>
	public abstract class TrackingEffect<TData, TScanningData, TLoadingData, TChapterChangeData> : TrackingEffectBase
		where TData : TrackingEffectData
		where TScanningData : EffectBehaviorData
		where TLoadingData : EffectBehaviorData
		where TChapterChangeData : EffectBehaviorData
	{
		protected TData data;
		protected EffectBehavior<TScanningData> scanningEffect;
		protected EffectBehavior<TLoadingData> loadingEffect;
		protected EffectBehavior<TChapterChangeData> chapterChangeEffect;

		protected override void DoInit(TrackingEffectData data)
		{
			this.data = data as TData;
			StartCoroutine(UpdateStates());
		}

		protected override void DoDeactivate()
		{
			StopAllCoroutines();
			if (scanningEffect != null)
			{
				scanningEffect.DeActivate();
			}
			if (loadingEffect != null)
			{
				loadingEffect.DeActivate();
			}
			if (chapterChangeEffect != null)
			{
				chapterChangeEffect.DeActivate();
			}
		}

		protected virtual IEnumerator OnUpdateScanning()
		{
			yield break;
		}

		protected virtual IEnumerator OnUpdateTransitionToTracking()
		{
			yield break;
		}

		protected virtual IEnumerator OnUpdateDownloadStart()
		{
			yield break;
		}

		protected virtual IEnumerator OnUpdateDecompressStart()
		{
			yield break;
		}

		/// <summary>
		/// True when the scanning behaviour exists (made now or earlier).
		/// </summary>
		protected bool InstantiateScanningEffect()
		{
			return InstantiateEffect(ref scanningEffect, data != null ? data.ScanningEffect as TScanningData : null);
		}

		protected bool InstantiateLoadingEffect()
		{
			return InstantiateEffect(ref loadingEffect, data != null ? data.LoadingEffect as TLoadingData : null);
		}

		/// <summary>
		/// Shows the shared chapter-change indicator, and this effect's own chapter-change
		/// behaviour when its data names one.
		/// </summary>
		protected void DisplayChapterChangeEffect()
		{
			ChapterChangingIndicator.AddSubscriber(this);
			if (InstantiateEffect(ref chapterChangeEffect, data != null ? data.ChapterChangeEffect as TChapterChangeData : null))
			{
				chapterChangeEffect.Activate();
			}
		}

		private IEnumerator UpdateStates()
		{
			while (true)
			{
				State stepped = state;
				switch (stepped)
				{
					case State.Scanning:
						yield return OnUpdateScanning();
						break;
					case State.TransitionToTracking:
						yield return OnUpdateTransitionToTracking();
						break;
					case State.DownloadStart:
						yield return OnUpdateDownloadStart();
						break;
					case State.DecompressStart:
						yield return OnUpdateDecompressStart();
						break;
				}
				// A state set during the step (as the chapter's phases do) is stepped at once, not a
				// frame later, so that the chapter change shows before its experiences can appear.
				if (state == stepped)
				{
					yield return null;
				}
			}
		}

		private bool InstantiateEffect<T>(ref EffectBehavior<T> effect, T effectData) where T : EffectBehaviorData
		{
			if (effect != null)
			{
				return true;
			}
			if (effectData == null || string.IsNullOrEmpty(effectData.PrefabPath))
			{
				return false;
			}
			GameObject prefab = Resources.Load(effectData.PrefabPath) as GameObject;
			if (prefab == null)
			{
				Utilities.Log.Warning(string.Format("TrackingEffect: InstantiateEffect: No prefab at \"{0}\".", effectData.PrefabPath));
				return false;
			}
			GameObject effectObject = (GameObject)Instantiate(prefab);
			effectObject.transform.parent = transform;
			effectObject.transform.MakeLocalIdentity();
			effect = effectObject.GetComponent<EffectBehavior<T>>();
			if (effect == null)
			{
				Utilities.Log.Warning(string.Format("TrackingEffect: InstantiateEffect: The prefab at \"{0}\" has no {1}.", effectData.PrefabPath, typeof(EffectBehavior<T>).Name));
				Destroy(effectObject);
				return false;
			}
			effect.Init(effectData, this);
			return true;
		}
	}
}
