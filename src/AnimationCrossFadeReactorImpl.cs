/*
 * Cross-fades the inspector clip on this GameObject's Animation component when fired, or stops or
 * pauses it instead. Fire maps stoppingType to a PlayMode and then applies one action, with stop
 * taking priority over pause and pause over play. Awake caches the component that Fire uses.
 */
using UnityEngine;

public abstract class AnimationCrossFadeReactorImpl : FireReactorBase {
	public AnimationClip clip;
	public StopType stoppingType;
	public enum StopType { stopSameLayer, stopAll }
	public float fadeLength = 0.3f;	// in seconds
	public float speed;
	public bool stop;
	public bool pause;

	private Animation animComponent;
	private float playSpeed;
	private PlayMode pm;

	void Awake() {
		Register();
		animComponent = GetComponent<Animation>();
	}

	public override void Fire() {
		switch (stoppingType) {
			case StopType.stopSameLayer :	pm =PlayMode.StopSameLayer;	break;
			case StopType.stopAll :			pm =PlayMode.StopAll;		break;
		}


		if(animComponent != null){
			// A clip is needed except when stopping, since Stop halts every animation on the
			// component.
			if(clip != null || stop){
				//Workaround for Legacy Unity bug - solution found here: http://answers.unity3d.com/questions/290938/error-when-playing-animation-that-is-outside-the-c.html
				animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
				animComponent.cullingType = AnimationCullingType.AlwaysAnimate;
				
				if(stop){
					animComponent.Stop();
				}else if(pause){
					// Pausing zeroes the clip state's speed rather than stopping it, so its time
					// position is kept.
					if(animComponent[clip.name].speed != 0.0f){
						animComponent[clip.name].speed = 0.0f;
					}
				}else{
					// A clip that is already playing is not cross-faded again; only its speed is
					// updated.
					if(!animComponent.IsPlaying(clip.name)){
						animComponent.CrossFade(clip.name, fadeLength, pm);
					}
					
					if(animComponent[clip.name].speed != speed){
						animComponent[clip.name].speed = speed;
					}
				}
			}
		}else{
			Debug.LogError("No animation component on " + gameObject.name);
		}
	}
}
