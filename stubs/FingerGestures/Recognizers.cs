// Stand-in for FingerGestures (the touch library): the gesture recognizers. When the host's touches make
// their gesture (see TouchStandIn), each one raises its OnGesture event and sends its message (OnTap,
// OnDrag, OnSwipe, OnPinch) to its own object and to the object its ScreenRaycaster selects.
// Written from the callers in src/; see README.
using System;
using UnityEngine;

public abstract class GestureRecognizer<T> : MonoBehaviour where T : Gesture
{
	public event Action<T> OnGesture;

	protected abstract string MessageName { get; }

	internal void Raise(T gesture)
	{
		if (!isActiveAndEnabled)
			return;
		if (OnGesture != null)
			OnGesture(gesture);
		gameObject.SendMessage(MessageName, gesture, SendMessageOptions.DontRequireReceiver);
		if (gesture.Selection != null && gesture.Selection != gameObject)
			gesture.Selection.SendMessage(MessageName, gesture, SendMessageOptions.DontRequireReceiver);
	}

	internal GameObject Select(Vector2 screenPosition)
	{
		ScreenRaycaster raycaster = GetComponent<ScreenRaycaster>();
		return raycaster != null ? raycaster.Raycast(screenPosition) : null;
	}
}

public class TapRecognizer : GestureRecognizer<TapGesture>
{
	protected override string MessageName { get { return "OnTap"; } }
}

public class DragRecognizer : GestureRecognizer<DragGesture>
{
	protected override string MessageName { get { return "OnDrag"; } }
}

public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
	protected override string MessageName { get { return "OnSwipe"; } }
}

public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
	protected override string MessageName { get { return "OnPinch"; } }
}
