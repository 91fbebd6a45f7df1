using UnityEngine;


//Animation component needs to be set up manually in the inspector (with .wrap mode etc).
//As of now 9/2013: Animator (now "mecanim") is not supported by this reactor.
public abstract class AnimationReactorImpl : FireReactorBase {
	public AnimationClip clip;
	public float speed;
	public bool stop;
	public bool pause;

	//Hardcoded playmode, since this is the only playmode relevant for interactive animations.
	//This means, that other animations that already plays, will be stopped when "Fire" is activated.
	private Animation animComponent;
	private float playSpeed;

	void Awake() {
		Register();
		animComponent = GetComponent<Animation>();
	}

	public override void Fire() {
		if(animComponent != null){
			// Stop works without a clip; play and pause need one.
			if(clip != null || stop){
				//Workaround for Legacy Unity bug - solution found here: http://answers.unity3d.com/questions/290938/error-when-playing-animation-that-is-outside-the-c.html
				animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
				animComponent.cullingType = AnimationCullingType.AlwaysAnimate;
				
				if(stop){
					animComponent.Stop();
				}else if(pause){
					if(animComponent[clip.name].speed != 0.0f){
						animComponent[clip.name].speed = 0.0f;
					}
				}else{
					if(!animComponent.IsPlaying(clip.name)){
						// Play uses the default play mode, which stops other animations on the
						// same layer.
						animComponent.Play(clip.name);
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
