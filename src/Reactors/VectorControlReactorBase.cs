using UnityEngine;

// The base of the reactors a vector trigger (DragObjectTrigger) drives: ControlBegin when a drag
// starts, Control with the finger's screen point while it moves, ControlEnd when it lifts.
// ActivateBehavior runs once before the first frame and UpdateBehavior every frame.
public abstract class VectorControlReactorBase : MonoBehaviour
{
	public virtual void ControlBegin(VectorControlTriggerBase trigger)
	{
	}

	public abstract void Control(VectorControlTriggerBase trigger, Vector3 vector);

	public virtual void ControlEnd(VectorControlTriggerBase trigger)
	{
	}

	protected virtual void ActivateBehavior()
	{
	}

	public virtual void UpdateBehavior()
	{
	}

	protected void Log(string message)
	{
		Debug.Log(message);
	}

	protected void LogWarning(string message)
	{
		Debug.LogWarning(message);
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
