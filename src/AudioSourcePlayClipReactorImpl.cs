/*
 * Plays, stops or pauses the inspector clip on this GameObject's AudioSource, with stop taking
 * priority over pause.
 */
using UnityEngine;

public abstract class AudioSourcePlayClipReactorImpl : FireReactorBase {
	public AudioClip clip;
	public bool stop;
	public bool pause;

	private AudioSource source;

	void Awake() {
		Register();
		source = GetComponent<AudioSource>();
	}

	public override void Fire() {
		if (source != null) {
			if (stop) {
				source.Stop();
			} else if (pause) {
				source.Pause();
			} else {
				if(source.isPlaying){
					source.Stop();
				}

				// Clips are compared by name, so a clip with the current clip's name is not
				// reassigned.
				if(source.clip == null || source.clip.name != clip.name){
					source.clip = clip;
				}
				source.Play();
			}
		} else {
			Debug.LogError("No audio source on " + gameObject.name);
		}
	}
}
