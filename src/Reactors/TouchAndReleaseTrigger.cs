using System.Collections.Generic;
using UnityEngine;

// Fires its reactors when a finger touches the trigger object and its releaseReactors when that finger
// lifts: a drag that starts on the object fires at its start and releases at its end; a tap on it fires
// and releases at once.
public class TouchAndReleaseTrigger : MonoBehaviour
{
	public List<FireReactorBase> fires = new List<FireReactorBase>();
	public List<FireReactorBase> releaseReactors = new List<FireReactorBase>();
	// The object a touch must land on; this object when not set.
	public GameObject triggerObject;

	private DragRecognizer dragRecognizer;
	private TapRecognizer tapRecognizer;
	private bool touched;

	void Start()
	{
		if (triggerObject == null)
			triggerObject = gameObject;
		dragRecognizer = TriggerTouch.Recognizer<DragRecognizer>(gameObject);
		dragRecognizer.OnGesture += OnDragGesture;
		tapRecognizer = TriggerTouch.Recognizer<TapRecognizer>(gameObject);
		tapRecognizer.OnGesture += OnTapGesture;
	}

	void OnDestroy()
	{
		if (dragRecognizer != null)
			dragRecognizer.OnGesture -= OnDragGesture;
		if (tapRecognizer != null)
			tapRecognizer.OnGesture -= OnTapGesture;
	}

	private void OnDragGesture(DragGesture gesture)
	{
		if (!isActiveAndEnabled)
			return;

		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			touched = TriggerTouch.Hits(gesture.Position, triggerObject, Physics.DefaultRaycastLayers);
			if (touched)
				Fire(fires);
		}
		else if (gesture.Phase == ContinuousGesturePhase.Ended && touched)
		{
			touched = false;
			Fire(releaseReactors);
		}
	}

	private void OnTapGesture(TapGesture gesture)
	{
		if (!isActiveAndEnabled || !TriggerTouch.Hits(gesture.Position, triggerObject, Physics.DefaultRaycastLayers))
			return;
		Fire(fires);
		Fire(releaseReactors);
	}

	private static void Fire(List<FireReactorBase> reactors)
	{
		foreach (FireReactorBase reactor in reactors.ToArray())
		{
			if (reactor != null && reactor.enabled)
				reactor.Fire();
		}
	}
}
