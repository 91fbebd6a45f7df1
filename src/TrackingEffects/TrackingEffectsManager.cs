/*
 * Keeps at most one on-screen tracking effect, created from trackingEffectData only while the app
 * is in the AR state and no target is tracked. Chapter download and decompress events are
 * forwarded to that effect. Leaving AR destroys every TrackingEffectBase in the scene.
 * ClearTrackingEffect, handed to the data's Init, drops the reference when it is called with that
 * effect.
 */
using Targets;
using TrackingEffects.Data;
using UnityEngine;
using System;

namespace TrackingEffects
{
	public class TrackingEffectsManager : ITrackingEffectsCallbacks
	{
		private TrackingEffectData trackingEffectData;
		
		private TrackingEffectBase onScreenEffect;
		/// <summary>
		/// Until Init succeeds, this reports that no targets are tracked.
		/// </summary>
		private Func<bool> anyTargetsTracked = () => false;
		
		public TrackingEffectsManager ()
		{
		}

		public bool Init(
			Func<bool> anyTargetsTracked,
			out ApplicationManager.ApplicationStateChanged applicationChangedStateAction,
			out Action<IARTarget>  trackingFoundAction )
		{
			// On failure the out delegates are empty lambdas, so callers can attach them either
			// way without null checks.
			bool initSucceeded = trackingEffectData != null && trackingEffectData.Init( ClearTrackingEffect );

			if ( initSucceeded )
			{
				this.anyTargetsTracked = anyTargetsTracked;

				applicationChangedStateAction = StateChanged;

				trackingFoundAction = TrackingFound;
			}
			else
			{
				applicationChangedStateAction = (o, c) => {};

				trackingFoundAction = (t) => {};
			}

			return initSucceeded;
		}
		
		/// <summary>
		/// Creates the effect lazily; outside AR it stays null and the target is not recorded.
		/// </summary>
		public void ChapterStartedDownloading( IChapterData target )
		{
			if ( onScreenEffect == null )
			{
				GenerateOnScreenEffect();
			}
			
			if ( onScreenEffect != null )
			{
				onScreenEffect.target = target;
			}
		}
		
		public void ChapterIsDoneDownloading( IChapterData target  )
		{
			if ( onScreenEffect != null )
			{
				onScreenEffect.Deactivate();
			}
		}
		
		public void ChapterStartedDecompressing()
		{
			if ( onScreenEffect != null )
			{
				onScreenEffect.DecompressStart();
			}
		}
		
		public void ChapterDoneDecompressing()
		{
			if ( onScreenEffect != null )
			{
				onScreenEffect.Deactivate();
			}
		}
		
		public void TargetIsDeActive( ITargetTransform target )
		{
			if ( onScreenEffect != null )
			{
				onScreenEffect.Deactivate();
			}
			
			// After a target is lost, a new effect is generated only if none exists and no other
			// target is tracked.
			if ( onScreenEffect == null && !anyTargetsTracked() )
			{
				GenerateOnScreenEffect();
			}
		}
		
		private void StateChanged( ApplicationManager.ApplicationState oldState,
		                            ApplicationManager.ApplicationState currentState )
		{
			// Entering or staying in AR may generate the on-screen effect; every other state
			// destroys all effects.
			if (currentState == ApplicationManager.ApplicationState.AR )
			{
				DoARActivated();
			}
			else if ( currentState != ApplicationManager.ApplicationState.AR )
			{
				ClearAllEffects();
			}
		}
		
		private void TrackingFound( IARTarget target )
		{
		}
		
		private void ClearTrackingEffect( TrackingEffectBase trackingEffect, ITargetTransform target )
		{
			// Reference comparison; any other effect passed in is ignored.
			if ( trackingEffect == onScreenEffect )
			{
				onScreenEffect = null;
			}
		}
		
		private void DoARActivated()
		{
			if ( onScreenEffect == null && !anyTargetsTracked() )
			{
				GenerateOnScreenEffect();
			}
		}
		
		private void ClearAllEffects()
		{
			// clear the existing effects
			TrackingEffectBase[] trackingVisualsBase = UnityEngine.Object.FindObjectsOfType<TrackingEffectBase>();
			
			foreach ( TrackingEffectBase tb in trackingVisualsBase )
			{
				// Unity's bool check skips objects that are already destroyed.
				if ( tb && tb.gameObject )
				{
					UnityEngine.Object.Destroy( tb.gameObject );
				}
			}
			
			// Cleared at once because Destroy only takes effect later in the frame.
			onScreenEffect = null;
		}
		
		private void GenerateOnScreenEffect()
		{
			if ( onScreenEffect == null &&
			    ApplicationManager.Instance &&
			    ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR )
			{
				// The effect is created with a null target.
				onScreenEffect = GenerateTrackingEffect(null);
			}
		}
		
		private TrackingEffectBase GenerateTrackingEffect(IARTarget target)
		{
			// only ar contents have visuals automatically
			if ( ApplicationManager.Instance.State != ApplicationManager.ApplicationState.AR ||
			    trackingEffectData == null )
			{
				return null;
			}
			
			// create a new visual on the target
			return trackingEffectData.Create( (ITargetTransform)target );
		}
	}
}
