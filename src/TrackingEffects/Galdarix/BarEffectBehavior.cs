using System.Collections;
using TrackingEffects.Data;
using TrackingEffects.EffectBehaviors;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
	public class BarEffectBehavior : EffectBehavior<BarEffectData>
	{
		[SerializeField]
		private UIWidget barArea;

		[SerializeField]
		private UISprite bar;

		private float currentPercent;
		private bool done;

		public BarEffectBehavior()
		{
		}

		public bool finished
		{
			get { return done; }
		}

		protected override bool DoActivate()
		{
			bar.color = data.Color;
			
			StartCoroutine( "ChasePercent" );

			return true;
		}

		protected override void DoDeActivate()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Eases toward the phase completion by a fraction of the remaining gap per second. For
		/// example, with a gap of 0.5, a rate of 0.2 and a frame of 0.1 s, the step is 0.01.
		/// </summary>
		private IEnumerator ChasePercent()
		{
			currentPercent = 0f;
			
			while ( enabled )
			{
				float delta = PhaseCompletion.FullPercent - currentPercent;

				currentPercent = Mathf.Clamp01(
					currentPercent +
					delta * data.FillPercentPerSecond * Time.deltaTime);

				// The width is truncated to whole pixels of the bar area.
				bar.width = (int)(currentPercent * barArea.width);

				yield return new WaitForEndOfFrame();
			}

			// Reached only when the component is disabled. StopAllCoroutines ends the loop without
			// setting this.
			done = true;

			yield break;
		}
	}
}
