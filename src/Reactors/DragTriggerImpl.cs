using System.Collections.Generic;
using UnityEngine;

// Drives its control reactors with a drag anywhere on the screen: once the finger has moved
// movementTolerance pixels from where it went down, every move sends its pixels along direction (the
// larger of the two for Both), clamped to controlMin..controlMax, to each enabled reactor's Control.
public abstract class DragTriggerImpl : MonoBehaviour
{
	public enum DirectionName { Both, Horizontal, Vertical }

	public List<ControlReactorBase> controls = new List<ControlReactorBase>();
	public float controlMin = -10f;
	public float controlMax = 10f;
	public int numFingers = 1;
	// Pixels the finger must move from where it went down before moves are sent.
	public float movementTolerance = 0f;
	public DirectionName direction = DirectionName.Both;

	private DragRecognizer recognizer;
	private bool dragging;
	private bool moving;
	private Vector2 startPosition;

	void Start()
	{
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

		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			dragging = TriggerTouch.FingerCount(gesture) == numFingers;
			moving = false;
			startPosition = gesture.Position;
			return;
		}

		if (!dragging)
			return;

		if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			dragging = false;
			return;
		}

		if (!moving && Vector2.Distance(gesture.Position, startPosition) < movementTolerance)
			return;
		moving = true;

		Vector2 move = gesture.DeltaMove;
		float value;
		switch (direction)
		{
		case DirectionName.Horizontal:
			value = move.x;
			break;
		case DirectionName.Vertical:
			value = move.y;
			break;
		default:
			value = Mathf.Abs(move.x) >= Mathf.Abs(move.y) ? move.x : move.y;
			break;
		}
		value = Mathf.Clamp(value, controlMin, controlMax);

		foreach (ControlReactorBase control in controls.ToArray())
		{
			if (control != null && control.enabled)
				control.Control(value);
		}
	}
}
