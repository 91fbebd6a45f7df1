/*
 * On fire, finds a scene object by referenceName and replaces its Animator's runtime controller
 * with refController. The lookup runs again on every fire. An empty name, a missing controller,
 * object or Animator each logs an error and changes nothing.
 */
using UnityEngine;

public abstract class AnimatorControllerSetterReactorImpl : FireReactorBase {

	public string referenceName;
	public RuntimeAnimatorController refController;
	
	private GameObject animatorObject;
	private Animator animatorComponent;

	public override void Fire ()
	{
		if(string.IsNullOrEmpty(referenceName) || refController == null){
			Debug.LogError("The reference name and/or the refController is null.");
			return; 
		}
			
		animatorObject = GameObject.Find(referenceName);

		if(animatorObject != null){			
			animatorComponent = animatorObject.GetComponent<Animator>();			

			if(animatorComponent != null){
				animatorComponent.runtimeAnimatorController = refController;	
			}else{
				Debug.LogError("The game object: "+ referenceName+ " does not have an animator component.");	
			}	
		}else{
			Debug.LogError("No game object with " + referenceName + " name in the scene.");	
		}
	}
}
