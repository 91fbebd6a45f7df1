/*
 * Drives the tracking-effect states with simple visuals. Scanning detaches the object to the scene
 * root, calls MakeLocalIdentity and shows the scanning effect. Reaching tracking hides it and
 * jumps straight to DownloadStart. Download start shows the loading effect, and decompress start
 * shows the chapter change effect. Each handler yields once.
 */
using System.Collections;
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
	public class GaldarixTrackingEffect : TrackingEffect<TrackingEffectData, BarEffectData, BarEffectData, SpinnerEffectData>
	{
		public GaldarixTrackingEffect ()
		{
		}
		
		protected override IEnumerator OnUpdateScanning()
		{
			transform.parent = null;
			transform.MakeLocalIdentity();
			
			// create the visuals
			InstantiateScanningEffect();
			
			if ( scanningEffect != null )
			{
				scanningEffect.Activate();
			}
			
			yield return null;
		}
		
		protected override IEnumerator OnUpdateTransitionToTracking()
		{
			// deactivate the scanning visual while in the tracking state.
			if ( scanningEffect != null )
			{
				scanningEffect.DeActivate();
			}
			
			// go straight to download
			state = TrackingEffectBase.State.DownloadStart;
			
			yield return null;
		}
		
		protected override IEnumerator OnUpdateDownloadStart()
		{
			if ( InstantiateLoadingEffect() )
			{
				loadingEffect.Activate();
			}

			yield return null;
		}
		
		protected override IEnumerator OnUpdateDecompressStart()
		{
			DisplayChapterChangeEffect();

			yield return null;
		}
	}
}
