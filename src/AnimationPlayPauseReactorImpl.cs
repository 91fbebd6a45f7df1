/*
 * Toggles the inspector clip on this GameObject's Animation component. The first fire plays it,
 * and later fires alternate between pausing it by setting its speed to 0 and resuming it at the
 * speed stored in playSpeed.
 */
using UnityEngine;

public abstract class AnimationPlayPauseReactorImpl : FireReactorBase {
	public AnimationClip clip;

	private Animation animComponent;
	private float playSpeed;

	void Awake() {
		Register();
		animComponent = GetComponent<Animation>();
	}

	public override void Fire() {
		if (animComponent != null) {
			if (clip != null) {
				//Workaround for Legacy Unity bug - solution found here: http://answers.unity3d.com/questions/290938/error-when-playing-animation-that-is-outside-the-c.html
				animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
				animComponent.cullingType = AnimationCullingType.AlwaysAnimate;

				if (!animComponent.IsPlaying(clip.name)) {
					animComponent.Play(clip.name);
					// Remembers the clip's starting speed so a later resume restores it.
					playSpeed = animComponent[clip.name].speed;
				} else {
					if (animComponent[clip.name].speed != 0.0f) {
						playSpeed = animComponent[clip.name].speed;
						animComponent[clip.name].speed = 0.0f;
					} else {
						animComponent[clip.name].speed = playSpeed;
					}
				}
			}
		} else {
			Debug.LogError("No animation component on " + gameObject.name);
		}
	}
}
