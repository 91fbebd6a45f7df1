using System.Collections.Generic;
using UnityEngine;

// The base of the triggers that drive vector reactors: a subclass calls ControlBegin, Control and
// ControlEnd, which reach every enabled reactor in controls. ActivateBehavior runs once before the
// first frame and UpdateBehavior every frame.
public abstract class VectorControlTriggerBase : MonoBehaviour
{
	public List<VectorControlReactorBase> controls = new List<VectorControlReactorBase>();

	protected void ControlBegin()
	{
		foreach (VectorControlReactorBase control in controls.ToArray())
		{
			if (control != null && control.enabled)
				control.ControlBegin(this);
		}
	}

	protected void Control(Vector3 vector)
	{
		foreach (VectorControlReactorBase control in controls.ToArray())
		{
			if (control != null && control.enabled)
				control.Control(this, vector);
		}
	}

	protected void ControlEnd()
	{
		foreach (VectorControlReactorBase control in controls.ToArray())
		{
			if (control != null && control.enabled)
				control.ControlEnd(this);
		}
	}

	protected virtual void ActivateBehavior()
	{
	}

	protected virtual void UpdateBehavior()
	{
	}

	void Start()
	{
		ActivateBehavior();
	}

	void Update()
	{
		UpdateBehavior();
	}
}
