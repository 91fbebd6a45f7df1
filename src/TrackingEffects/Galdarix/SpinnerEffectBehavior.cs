/*
 * Rotates a transform about its z axis while enabled, tinting the optional sprite on activation;
 * deactivating stops the coroutine and hides the GameObject.
 */
using System.Collections;
using TrackingEffects.Data;
using TrackingEffects.EffectBehaviors;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
	public class SpinnerEffectBehavior : EffectBehavior<SpinnerEffectData>
	{
		[SerializeField]
		private Transform spinningTransform;
		
		[SerializeField]
		private UISprite sprite;
		
		public SpinnerEffectBehavior ()
		{
		}
				
		protected override bool DoActivate()
		{
			if ( sprite != null )
			{
				sprite.color = data.Color;
			}
			
			StartCoroutine( "Spin" );

			return true;
		}
		
		protected override void DoDeActivate()
		{
			StopAllCoroutines();
			
			gameObject.SetActive(false);
		}
		
		private IEnumerator Spin()
		{
			while ( enabled && spinningTransform != null )
			{
				// RotationPerSecond counts turns: 0.5 over a 0.02 s frame gives 0.5 × 0.02 × 360 =
				// 3.6 degrees.
				spinningTransform.Rotate( Vector3.forward * data.RotationPerSecond * Time.deltaTime * 360f );
				
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
