using UnityEngine;

// What the touch triggers share: the FingerGestures recognizer on the trigger's object (added when
// missing) and the test whether a touch lands on the trigger object.
internal static class TriggerTouch
{
	internal static T Recognizer<T>(GameObject owner) where T : Component
	{
		T recognizer = owner.GetComponent<T>();
		if (recognizer == null)
			recognizer = owner.AddComponent<T>();
		return recognizer;
	}

	// True when the ray from the main camera through the screen point first hits, on the masked layers,
	// the trigger object or one of its children.
	internal static bool Hits(Vector2 screenPosition, GameObject triggerObject, int layerMask)
	{
		Camera cam = Camera.main;
		if (cam == null || triggerObject == null)
			return false;

		RaycastHit hit;
		if (!Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, layerMask))
			return false;
		return hit.transform.IsChildOf(triggerObject.transform);
	}

	internal static int FingerCount(Gesture gesture)
	{
		return gesture.Fingers != null ? gesture.Fingers.Length : 1;
	}
}
