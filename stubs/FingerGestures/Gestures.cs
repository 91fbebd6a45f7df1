// Stand-in for FingerGestures (the touch library): the gestures its recognizers raise (tap, drag, swipe,
// pinch). Written from the callers in src/; see README.
using UnityEngine;

public class Gesture
{
	// The screen point the gesture is at; its start picks the Selection.
	public Vector2 Position;

	// The object the ScreenRaycaster found under the gesture's start, or null.
	public GameObject Selection;

	public FingerGestures.Finger[] Fingers;
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
	public ContinuousGesturePhase Phase;

	// The move since the last update, in pixels.
	public Vector2 DeltaMove;
}

public class SwipeGesture : Gesture
{
	public FingerGestures.SwipeDirection Direction;
}

public class PinchGesture : Gesture
{
	public ContinuousGesturePhase Phase;

	// The change of the gap between the two fingers since the last update, in pixels.
	public float Delta;
}
