/*
 * Pages through a fixed list of views, each built from shared menu-state elements plus one page's
 * own. Start opens page 0, swipes and GoToNext/GoToLast move one page at a time, and the static
 * Show opens page 0 of a queue found on a prefab. A move only starts while allow_start_transition
 * is set and transition is null. FinishTransition runs from each transition's on_finished; it
 * reopens that gate, stores the page and updates the indicator and listeners.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Elements of one page, which GetView combines with the shared menu-state elements.
/// </summary>
[Serializable]
class ViewQueueEntry
{
	public string[] elements;
}

class DraggableViewQueue : MonoBehaviour
{
	public static DraggableViewQueue instance = null;
	public String persistentMenuStateKey;
	public ViewQueueEntry[] views;
	/// <summary>
	/// Index into views of the page shown; FinishTransition sets it when a move completes.
	/// </summary>
	public int current_view = 0;
	public System.Action on_view_changed;

	private int next_view = 0;

	private ViewElement element;
	private PageIndicator indicator;

	private bool allow_start_transition = true;
	private bool can_allow_start_transition = true;
	private bool forward = true;
	private ViewTransition transition = null;
	private float alpha = 0f;
	private Vector3 start_position = Vector3.zero;
	private Vector3 last_position = Vector3.zero;

	private SwipeRecognizer swipe_recognizer;
	private DragRecognizer drag_recognizer;

	private void OnEnable()
	{
		instance = this;

		element = GetComponent<ViewElement>();

		if (element)
		{
			element.on_begin_transition += OnElementBeginTransition;
			element.on_end_transition += OnElementEndTransition;
		}

		indicator = GetComponentInChildren<PageIndicator>();

		if (indicator)
		{
			// The indicator gets one entry per page, with page 0 highlighted.
			indicator.Prepare(0, views.Length);
		}

		swipe_recognizer = GetComponentInChildren<SwipeRecognizer>();
		// Removing before adding keeps a re-enabled object from subscribing the handler twice.
		swipe_recognizer.OnGesture -= OnSwipeGesture;
		swipe_recognizer.OnGesture += OnSwipeGesture;

		drag_recognizer = GetComponentInChildren<DragRecognizer>();
		drag_recognizer.OnGesture -= OnDragGesture;
		drag_recognizer.OnGesture += OnDragGesture;
	}

	/// <summary>
	/// Waits for UIManager transitions to end, then opens page 0; moves stay blocked until its
	/// FinishTransition runs.
	/// </summary>
	private IEnumerator Start()
	{
		while(UIManager.Transitioning)
		{
			yield return new WaitForEndOfFrame();
		}
		next_view = 0;
		allow_start_transition = false;
		transition = ViewTransition.Prepare(GetView(next_view));
		transition.on_finished = () => FinishTransition(next_view);
		transition.Play();
	}

	private void OnDisable()
	{
		if (swipe_recognizer != null)
			swipe_recognizer.OnGesture -= OnSwipeGesture;

		if (drag_recognizer != null)
			drag_recognizer.OnGesture -= OnDragGesture;

		if (element)
		{
			element.on_begin_transition -= OnElementBeginTransition;
			element.on_end_transition -= OnElementEndTransition;
		}
	}

	/// <summary>
	/// While this object's own element transitions, moves are blocked; the earlier flag is saved
	/// here and restored when that transition ends.
	/// </summary>
	private void OnElementBeginTransition()
	{
		can_allow_start_transition = allow_start_transition;
		allow_start_transition = false;
	}

	private void OnElementEndTransition()
	{
		allow_start_transition = can_allow_start_transition;
	}

	/// <summary>
	/// Left-leaning swipes go to the next page and right-leaning ones to the previous. For example,
	/// a right swipe on page 0 gives -1 and is dropped.
	/// </summary>
	private void OnSwipeGesture(SwipeGesture gesture)
	{
		if(!allow_start_transition || transition != null)
			return;

		// This local shadows the field, so the callback gets the page chosen for this swipe.
		int next_view = -1;
		ViewTransition.Intent intent = ViewTransition.Intent.Forward;

		switch (gesture.Direction)
		{
		case FingerGestures.SwipeDirection.Left:
		case FingerGestures.SwipeDirection.UpperLeftDiagonal:
		case FingerGestures.SwipeDirection.LowerLeftDiagonal:
			intent = ViewTransition.Intent.Forward;
			next_view = current_view + 1;
			break;

		case FingerGestures.SwipeDirection.Right:
		case FingerGestures.SwipeDirection.UpperRightDiagonal:
		case FingerGestures.SwipeDirection.LowerRightDiagonal:
			intent = ViewTransition.Intent.Back;
			next_view = current_view - 1;
			break;
		}

		// Other directions leave next_view at -1, out of range like the pages past either end, and are ignored.
		if(next_view < 0 || next_view >= views.Length)
			return;

		// Closing the gate before Play keeps another swipe from starting a second transition
		// meanwhile.
		allow_start_transition = false;
		transition = ViewTransition.Prepare( GetView(next_view), intent);
		transition.on_finished = () => FinishTransition(next_view);
		transition.Play();
	}

	private void OnDragGesture(DragGesture gesture)
	{
	}

	private void UpdateGesture()
	{
		if(allow_start_transition && transition == null)
		{
			if(Input.GetMouseButtonDown(0))
			{
				alpha = 0;
				start_position = Input.mousePosition;
			}
			else if(Input.GetMouseButton(0))
			{
				Vector3 delta = Input.mousePosition - start_position;
				if(Mathf.Abs(delta.x) > 10f)
				{
					forward = delta.x < 0;
					next_view = (forward) ? current_view + 1 : current_view - 1;

					if(next_view < 0 || next_view >= views.Length)
						return;

					allow_start_transition = false;
					ViewTransition.Intent intent = forward ? ViewTransition.Intent.Forward : ViewTransition.Intent.Back;
					View to_view = GetView(next_view);
					transition = ViewTransition.Prepare(to_view, intent);
					transition.on_finished = () => FinishTransition(next_view);
					transition.Begin();
				}
			}
		}
		else if(transition != null)
		{
			if(Input.GetMouseButtonUp(0))
			{
				if(alpha < 0.25f)
				{
					var tmp = current_view;
					current_view = next_view;
					next_view = tmp;
					transition.Play(true);
				}
				else
				{
					transition.Play();
				}
				transition = null;
			}
			else
			{
				Vector3 delta = (Input.mousePosition - last_position);
				if(forward)
					delta = -delta;
				alpha = Mathf.Clamp01( alpha + delta.x / Screen.width );
				transition.Control(alpha);
			}
		}
		last_position = Input.mousePosition;
	}

	/// <summary>
	/// The shared elements are read from UIManager's menu state under persistentMenuStateKey on
	/// every call.
	/// </summary>
	private View GetView(int index)
	{
		View common_view = View.FromElements(UIManager.GetMenuStateElements(persistentMenuStateKey));
		View view = View.FromViewElements( common_view, views[index].elements );
		return view;
	}

	private void FinishTransition(int view)
	{
		current_view = view;
		allow_start_transition = true;
		transition = null;
		if (indicator)
			indicator.SetPage(view);
		if (on_view_changed != null)
			on_view_changed();
	}

	/// <summary>
	/// Loads the prefab at "Elements/" plus the argument, e.g. "Menu" gives "Elements/Menu", and
	/// transitions to page 0 of its queue. The component is read from the prefab asset and no
	/// on_finished is set, so no queue's page or gate changes.
	/// </summary>
	public static void Show (string view_queue_element)
	{
		string path = "Elements/" + view_queue_element;
		var obj = (GameObject)Resources.Load(path, typeof(GameObject));

		var existingQueues = obj.GetComponents<DraggableViewQueue>();
		// Zero or several queues on the prefab are logged and nothing is shown.
		if (existingQueues.Length != 1)
		{
			Debug.LogError("One instance of DraggableViewQueue must be attached to " + view_queue_element + ". "
						   + existingQueues.Length + " found.");
			return;
		}

		var viewQueue = existingQueues[0];

		var transition = ViewTransition.Prepare(viewQueue.GetView(0));
		transition.Play();
	}

	/// <summary>
	/// Moves forward one page; on the final page, or while moves are blocked, it does nothing.
	/// </summary>
	public void GoToNext()
	{
		if(!allow_start_transition || transition != null)
			return;

		int next_view = 0;
		ViewTransition.Intent intent = ViewTransition.Intent.Forward;
		next_view = current_view + 1;

		if(next_view >= views.Length)
			return;

		allow_start_transition = false;
		transition = ViewTransition.Prepare( GetView(next_view), intent);
		transition.on_finished = () => FinishTransition(next_view);
		transition.Play();
	}

	/// <summary>
	/// Moves back one page; on page 0, or while moves are blocked, it does nothing.
	/// </summary>
	public void GoToLast()
	{
		if(!allow_start_transition || transition != null)
			return;

		int next_view = 0;
		ViewTransition.Intent intent = ViewTransition.Intent.Back;
		next_view = current_view - 1;

		if(next_view < 0)
			return;

		allow_start_transition = false;
		transition = ViewTransition.Prepare( GetView(next_view), intent);
		transition.on_finished = () => FinishTransition(next_view);
		transition.Play();
	}
}
