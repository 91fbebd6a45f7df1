using UnityEngine;

// Drives its vector reactors with a drag that starts on the trigger object: the object gets
// ObjectEngaged and the reactors ControlBegin and Control with the start point; once the finger has moved
// movementTolerance pixels, every move sends Control with the finger's screen point (held to one axis by
// direction); lifting sends ControlEnd and ObjectDisengaged.
public abstract class DragObjectTriggerImpl : VectorControlTriggerBase
{
	public enum DirectionName { Both, Horizontal, Vertical }

	public DirectionName direction = DirectionName.Both;
	public int numFingers = 1;
	// Pixels the finger must move from where it went down before moves are sent.
	public float movementTolerance = 0f;
	// The layers the touch ray tests, as a mask (bit n for layer n).
	public LayerMask rayCastLayerMask = Physics.DefaultRaycastLayers;
	// The object a drag must start on; this object when not set.
	public GameObject triggerObject;

	private DragRecognizer recognizer;
	private bool engaged;
	private bool moving;
	private Vector2 startPosition;

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		if (triggerObject == null)
			triggerObject = gameObject;
		recognizer = TriggerTouch.Recognizer<DragRecognizer>(gameObject);
		recognizer.OnGesture += OnDragGesture;
	}

	void OnDestroy()
	{
		if (recognizer != null)
			recognizer.OnGesture -= OnDragGesture;
	}

	private void OnDragGesture(DragGesture gesture)
	{
		if (!isActiveAndEnabled)
			return;

		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			engaged = TriggerTouch.FingerCount(gesture) == numFingers && TriggerTouch.Hits(gesture.Position, triggerObject, rayCastLayerMask);
			if (engaged)
			{
				moving = false;
				startPosition = gesture.Position;
				triggerObject.SendMessage("ObjectEngaged", SendMessageOptions.DontRequireReceiver);
				ControlBegin();
				Control(startPosition);
			}
			break;

		case ContinuousGesturePhase.Updated:
			if (!engaged)
				return;
			if (!moving && Vector2.Distance(gesture.Position, startPosition) < movementTolerance)
				return;
			moving = true;
			Control(Directed(gesture.Position));
			break;

		case ContinuousGesturePhase.Ended:
			if (!engaged)
				return;
			engaged = false;
			ControlEnd();
			if (triggerObject != null)
				triggerObject.SendMessage("ObjectDisengaged", SendMessageOptions.DontRequireReceiver);
			break;
		}
	}

	private Vector3 Directed(Vector2 position)
	{
		switch (direction)
		{
		case DirectionName.Horizontal:
			return new Vector3(position.x, startPosition.y, 0f);
		case DirectionName.Vertical:
			return new Vector3(startPosition.x, position.y, 0f);
		default:
			return new Vector3(position.x, position.y, 0f);
		}
	}
}
