/*
 * Pushes parameter values into this GameObject's Animator when fired. Three serializable lists
 * pair parameter names with logic objects whose values are read at fire time, so each fire sends
 * the current values. Fire writes bools, then ints, then floats, and finally sets the Animator
 * speed to 0 when pause is set or to speed otherwise. The Add methods append entries to these
 * lists at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AnimatorReactorImpl : FireReactorBase {
	
	/// <summary>
	/// Serializable so the name/value pairs show in the inspector and are saved; the float and bool
	/// classes repeat the same shape.
	/// </summary>
	[System.Serializable]
	public class IntParameter {
		[SerializeField]
		public string name;
		[SerializeField]
		public IntLogicBase value;
		
		public IntParameter(string name, IntLogicBase value){
			this.name = name;
			this.value = value;
		}
	}

	[System.Serializable]
	public class FloatParameter {
		[SerializeField]
		public string name;
		[SerializeField]
		public FloatLogicBase value;
		
		public FloatParameter(string name, FloatLogicBase value){
			this.name = name;
			this.value = value;
		}
	}

	[System.Serializable]
	public class BoolParameter {
		[SerializeField]
		public string name;
		[SerializeField]
		public BoolLogicBase value;
		
		public BoolParameter(string name, BoolLogicBase value){
			this.name = name;
			this.value = value;
		}
	}
	
	public float speed;
	public bool pause;
	[SerializeField]
	public List<IntParameter> IntParametersList;
	[SerializeField]
	public List<FloatParameter> FloatParametersList;
	[SerializeField]
	public List<BoolParameter> BoolParametersList;

	private Animator animComponent;

	void Awake() {
		Register();
		animComponent = GetComponent<Animator>();
	}

	public void AddFloat(string name, FloatLogicBase floatLogic) {
		FloatParametersList.Add(new FloatParameter(name, floatLogic));
	}

	public void AddBool(string name, BoolLogicBase boolLogic) {
		BoolParametersList.Add(new BoolParameter(name, boolLogic));
	}

	public void AddInt(string name, IntLogicBase intLogic) {
		IntParametersList.Add(new IntParameter(name, intLogic));
	}

	/// <summary>
	/// Entries are applied in list order, so when a name repeats within a list the last entry's
	/// value stays.
	/// </summary>
	public override void Fire() {
		if(animComponent != null){
			foreach ( BoolParameter parameter in BoolParametersList){
				animComponent.SetBool(parameter.name, parameter.value.GetBoolValue());
			}
			
			foreach ( IntParameter parameter in IntParametersList){
				animComponent.SetInteger(parameter.name, parameter.value.GetIntValue());
			}
			
			foreach ( FloatParameter parameter in FloatParametersList){
				animComponent.SetFloat(parameter.name, parameter.value.GetFloatValue());
			}
			
			if(pause){
				// Speed is written only when it differs from the current value, in both the paused
				// and unpaused branch.
				if(animComponent.speed != 0.0f){
					animComponent.speed = 0.0f;
				}
			}else{
				if(animComponent.speed != speed){
					animComponent.speed = speed;
				}
			}
		}else{
			Debug.LogError("No animation component on " + gameObject.name);
		}
	}
}
