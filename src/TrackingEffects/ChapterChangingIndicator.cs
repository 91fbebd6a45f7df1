/*
 * Shares one indicator effect among tracking effects. It is activated when a subscriber is added
 * while it is inactive, and deactivated when the last subscriber leaves. Init replaces any earlier
 * effect, destroying its GameObject, and hides the new effect's object.
 */
using System.Collections.Generic;
using TrackingEffects.EffectBehaviors;

namespace TrackingEffects
{
	public static class ChapterChangingIndicator
	{
		private static EffectBehaviorBase effect = null;
		private static readonly HashSet<TrackingEffectBase> subscribers = new HashSet<TrackingEffectBase>();

		public static int MilliSecondDelay { get; private set; }

		public static void Init(EffectBehaviorBase effect, int milliSecondDelay)
		{
			if ( ChapterChangingIndicator.effect != null )
			{
				Utilities.Log.Warning( "ChapterChangingIndicator: Init: Effect already initialized." );
				
				// Unity's bool check is false for a destroyed object; in that case the old
				// reference is simply overwritten below.
				if (ChapterChangingIndicator.effect.gameObject)
				{
					ChapterChangingIndicator.effect.DeActivate();
					UnityEngine.Object.Destroy(ChapterChangingIndicator.effect.gameObject);
					ChapterChangingIndicator.effect = null;
				}
			}

			ChapterChangingIndicator.effect = effect;
			MilliSecondDelay = milliSecondDelay;
			
			if (ChapterChangingIndicator.effect != null)
			{
				ChapterChangingIndicator.effect.gameObject.SetActive(false);
			}
		}

		public static void AddSubscriber( TrackingEffectBase trackingEffect )
		{
			// Null and repeated subscribers are ignored, so adding the same effect twice never
			// re-activates it.
			if ( trackingEffect != null && !subscribers.Contains( trackingEffect ) )
			{
				UnityEngine.Debug.Log("AddSubscriber");
				subscribers.Add( trackingEffect );
				
				if ( effect != null && !effect.IsActivated )
				{
					effect.Activate();
				}
			}
		}

		public static void RemoveSubscriber( TrackingEffectBase trackingEffect )
		{
			if ( trackingEffect != null && subscribers.Contains( trackingEffect ) )
			{
				UnityEngine.Debug.Log("RemoveSubscriber");
				subscribers.Remove( trackingEffect );

				if ( effect != null && effect.IsActivated && subscribers.Count == 0 )
				{
					effect.DeActivate();
				}
			}
		}
	}
}
