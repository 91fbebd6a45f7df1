/*
 * Transitions to a view of its elements, with the set intent, time seconds after Start.
 */
using UnityEngine;

class TransitionViewTimed : MonoBehaviour
{
	public string[] elements;

	public float time = 1f;

	public ViewTransition.Intent intent = ViewTransition.Intent.Forward;

	private void Start()
	{
		// Invoke looks the method up by name.
		Invoke("OnTimerExpired", time);
	}
	
	private void OnTimerExpired()
	{
		View to_view = View.FromElements(elements);
		var transition = ViewTransition.Prepare(to_view, intent);
		transition.Play();
	}
}
