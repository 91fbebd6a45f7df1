using UnityEngine;

// our sample reactor to illustrate how to control things
// with the ControlBegin, Control, ControlEnd receiver events

public abstract class VectorControlTestReactorImpl : VectorControlReactorBase {
	/// <summary>
	/// Only logs each vector received, for checking what a vector trigger sends.
	/// </summary>
	public override void Control(VectorControlTriggerBase trigger, Vector3 vector) {
		Log("Vector = " + vector);
	}
}
