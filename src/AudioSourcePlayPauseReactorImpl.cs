/*
 * Toggles this GameObject's AudioSource between pause and play on each fire, and logs an error
 * when there is none.
 */
using UnityEngine;

public abstract class AudioSourcePlayPauseReactorImpl : FireReactorBase {

	private AudioSource source;

	void Awake() {
		Register();
		source = GetComponent<AudioSource>();
	}

	public override void Fire() {
		if (source != null) {
			if (source.isPlaying) {
				source.Pause();
			} else {
				source.Play();
			}
		} else {
			Debug.LogError("No audio source on " + gameObject.name);
		}
	}
}
