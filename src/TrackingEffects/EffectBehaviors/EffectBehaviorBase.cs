using UnityEngine;

namespace TrackingEffects.EffectBehaviors
{
	/// <summary>
	/// One visual of a tracking effect (bar, spinner, particles). Activate shows its object and
	/// starts it; DeActivate stops it and leaves hiding to the behaviour.
	/// </summary>
	public abstract class EffectBehaviorBase : MonoBehaviour
	{
		public bool IsActivated { get; private set; }

		public void Activate()
		{
			if (IsActivated)
			{
				return;
			}
			// Shown first, since a behaviour starts its coroutines in DoActivate.
			gameObject.SetActive(true);
			IsActivated = DoActivate();
		}

		public void DeActivate()
		{
			if (!IsActivated)
			{
				return;
			}
			IsActivated = false;
			DoDeActivate();
		}

		/// <summary>
		/// Starts the visual; false when it could not start.
		/// </summary>
		protected abstract bool DoActivate();

		protected abstract void DoDeActivate();
	}
}
