/*
 * Plays the ParticleSystem on the same GameObject when activated. After startFadingTime it stops
 * emission and fades the material's "_Alpha" from 1 to 0 over fadeLength, then clears the
 * particles and destroys the GameObject. Deactivating stops that coroutine and clears the
 * particles at once. The emitter is fetched in Awake, so size and activation rely on that
 * component being present.
 */
using UnityEngine;
using System.Collections;

namespace TrackingEffects.EffectBehaviors
{
	public class ParticleEffect : EffectBehavior<TrackingEffects.Data.EffectBehaviorData>
	{
		private ParticleSystem emmiter;
		[SerializeField] private float startFadingTime = 1;
		[SerializeField] private float fadeLength = 1;

		/// <summary>
		/// Gets or sets the size of the particles.
		/// </summary>
		/// <value>The size of the particles.</value>
		public float size
		{
			get { return emmiter.startSize; }
			set
			{
				// Setting startSize alone only affects newly emitted particles, so the live ones
				// are read out, resized and written back; an equal value skips that copy.
				if(emmiter.startSize != value)
				{
					emmiter.startSize = value;

					ParticleSystem.Particle[] particalArray = new ParticleSystem.Particle[emmiter.particleCount];
					int particalCount = emmiter.GetParticles(particalArray);

					for(int i = 0; i < particalArray.Length; i++)
						particalArray[i].size = value;

					emmiter.SetParticles(particalArray, particalCount);
				}
			}
		}

		protected override bool DoActivate()
		{
			StartCoroutine("UpdateParticle");
			emmiter.Play();

			return true;
		}

		protected override void DoDeActivate()
		{
			StopAllCoroutines();
			emmiter.Clear();
		}

		/// <summary>
		/// Updates the particle.
		/// </summary>
		protected virtual IEnumerator UpdateParticle()
		{
			Material particalMat = emmiter.renderer.material;

			yield return new WaitForSeconds(startFadingTime);
			emmiter.Stop();

			TimedDelay fadeTime = new TimedDelay(fadeLength);

			while(!fadeTime.finished)
			{
				fadeTime.Update();

				float percentage = fadeTime.delta;

				particalMat.SetFloat("_Alpha", 1-percentage);

				yield return new WaitForEndOfFrame();
			}

			emmiter.Clear();

			Destroy(gameObject);
		}

		private void Awake()
		{
			emmiter = GetComponent<ParticleSystem>();
		}
	}
}
