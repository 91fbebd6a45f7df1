using System.Collections.Generic;
using UnityEngine;

// Drives its control reactors with a two-finger pinch anywhere on the screen: once the gap between the
// fingers has changed by minDistance pixels in all, every change sends its pixels (positive when the
// fingers spread), clamped to controlMin..controlMax, to each enabled reactor's Control.
public class PinchTrigger : MonoBehaviour
{
	public List<ControlReactorBase> controls = new List<ControlReactorBase>();
	public float controlMin = -10f;
	public float controlMax = 10f;
	// The most the directions of the two fingers' moves may agree (their dot product) for a pinch; the
	// recognizer's pinches move the fingers straight apart or together (-1).
	public float minDOT = -0.7f;
	// Pixels the gap must change before changes are sent.
	public float minDistance = 0f;

	private const float PinchDOT = -1f;

	private PinchRecognizer recognizer;
	private bool pinching;
	private float travelled;

	void Start()
	{
		recognizer = TriggerTouch.Recognizer<PinchRecognizer>(gameObject);
		recognizer.OnGesture += OnPinchGesture;
	}

	void OnDestroy()
	{
		if (recognizer != null)
			recognizer.OnGesture -= OnPinchGesture;
	}

	private void OnPinchGesture(PinchGesture gesture)
	{
		if (!isActiveAndEnabled)
			return;

		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			pinching = TriggerTouch.FingerCount(gesture) == 2 && PinchDOT <= minDOT;
			travelled = 0f;
			break;

		case ContinuousGesturePhase.Updated:
			if (!pinching)
				return;
			travelled += Mathf.Abs(gesture.Delta);
			if (travelled < minDistance)
				return;
			float value = Mathf.Clamp(gesture.Delta, controlMin, controlMax);
			foreach (ControlReactorBase control in controls.ToArray())
			{
				if (control != null && control.enabled)
					control.Control(value);
			}
			break;

		case ContinuousGesturePhase.Ended:
			pinching = false;
			break;
		}
	}
}
