using UnityEngine;

// The base of the reactors a trigger drives with one float per move (DragTrigger, PinchTrigger). The
// value is already clamped to the trigger's controlMin..controlMax.
public abstract class ControlReactorBase : MonoBehaviour
{
	public abstract void Control(float val);
}
