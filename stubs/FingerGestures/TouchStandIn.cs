// Stand-in for FingerGestures (the touch library): the host's touches. Not FingerGestures' API: the host
// (example/, the tests) calls these for the user's fingers, and every live recognizer of the gesture's
// kind raises the gesture, its Selection picked at the gesture's start. Continuous gestures run one
// engine frame before each update and before the end. As on a device, Input.mousePosition follows the
// first finger of a tap, drag or swipe. See README.
using System;
using System.Linq;
using UnityEngine;

public static class TouchStandIn
{
	const float FrameTime = 1f / 30f;

	public static void Tap(Vector2 position)
	{
		Input.mousePosition = position;
		foreach (TapRecognizer recognizer in UnityEngine.Object.FindObjectsOfType<TapRecognizer>())
			recognizer.Raise(new TapGesture { Position = position, Selection = recognizer.Select(position), Fingers = Fingers(1) });
	}

	// One finger from one point to another: Started at from, then an update a frame over the given
	// number of frames (DeltaMove the step), then Ended at to.
	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		DragRecognizer[] recognizers = UnityEngine.Object.FindObjectsOfType<DragRecognizer>();
		DragGesture[] gestures = recognizers.Select(r => new DragGesture { Position = from, Selection = r.Select(from), Fingers = Fingers(1) }).ToArray();
		Continuous(recognizers, gestures, frames, (gesture, phase, step) =>
		{
			Vector2 position = Vector2.Lerp(from, to, (float)step / frames);
			Input.mousePosition = position;
			gesture.Phase = phase;
			gesture.DeltaMove = position - gesture.Position;
			gesture.Position = position;
		});
	}

	public static void Swipe(Vector2 from, FingerGestures.SwipeDirection direction)
	{
		Input.mousePosition = from;
		foreach (SwipeRecognizer recognizer in UnityEngine.Object.FindObjectsOfType<SwipeRecognizer>())
			recognizer.Raise(new SwipeGesture { Position = from, Selection = recognizer.Select(from), Direction = direction, Fingers = Fingers(1) });
	}

	// Two fingers about a centre: the gap between them changes by delta pixels (positive spreads them),
	// in equal steps over the given number of frames.
	public static void Pinch(Vector2 center, float delta, int frames)
	{
		PinchRecognizer[] recognizers = UnityEngine.Object.FindObjectsOfType<PinchRecognizer>();
		PinchGesture[] gestures = recognizers.Select(r => new PinchGesture { Position = center, Selection = r.Select(center), Fingers = Fingers(2) }).ToArray();
		Continuous(recognizers, gestures, frames, (gesture, phase, step) =>
		{
			gesture.Phase = phase;
			gesture.Delta = (phase == ContinuousGesturePhase.Updated) ? delta / frames : 0f;
		});
	}

	static void Continuous<T>(GestureRecognizer<T>[] recognizers, T[] gestures, int frames, Action<T, ContinuousGesturePhase, int> move) where T : Gesture
	{
		frames = Math.Max(frames, 1);
		for (int step = 0; step <= frames + 1; step++)
		{
			ContinuousGesturePhase phase = (step == 0) ? ContinuousGesturePhase.Started : (step <= frames ? ContinuousGesturePhase.Updated : ContinuousGesturePhase.Ended);
			if (step > 0)
				EngineLoop.Frame(FrameTime);
			for (int i = 0; i < recognizers.Length; i++)
			{
				move(gestures[i], phase, Math.Min(step, frames));
				recognizers[i].Raise(gestures[i]);
			}
		}
	}

	static FingerGestures.Finger[] Fingers(int count)
	{
		return Enumerable.Range(0, count).Select(FingerGestures.Finger.Get).ToArray();
	}
}
