// Stand-in for NGUI (UIPanel, UIScrollView, UIDragScrollView, UICenterOnChild): a panel holds its alpha
// and widgets; a scroll view moves its transform; centring moves the scroll view so that a child
// sits at its origin and reports when done on the next frame. Written from the callers in src/; see README.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public readonly List<UIWidget> widgets = new List<UIWidget>();

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public void SetAnchor(Transform target)
	{
	}

	public void AddWidget(UIWidget widget)
	{
		if (widget != null && !widgets.Contains(widget))
			widgets.Add(widget);
	}
}

public class UIScrollView : MonoBehaviour
{
	// Set by the UICenterOnChild under this scroll view when it is enabled.
	public UICenterOnChild centerOnChild;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	// Back to the start: the content's origin at the panel's.
	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
	}

	// Scroll bars would follow the position here; there are none.
	public void UpdatePosition()
	{
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
	}
}

// Lets a drag on this object move the scroll view; on release the view centres on the nearest child.
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag(Vector2 delta)
	{
		UIScrollView view = ScrollView();
		if (view != null)
			view.MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}

	void OnDragEnd()
	{
		UIScrollView view = ScrollView();
		if (view != null && view.centerOnChild != null)
			view.centerOnChild.Recenter();
	}

	UIScrollView ScrollView()
	{
		if (scrollView == null)
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return scrollView;
	}
}

// Centres the scroll view above it on one of this object's children.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback();

	public OnCenterCallback onFinished;

	public GameObject centeredObject { get; private set; }

	bool moving;

	UIScrollView scrollView
	{
		get { return NGUITools.FindInParents<UIScrollView>(gameObject); }
	}

	void OnEnable()
	{
		UIScrollView view = scrollView;
		if (view != null)
			view.centerOnChild = this;
	}

	// Centres on the active child nearest to the scroll view's origin; nothing when there is none.
	public void Recenter()
	{
		UIScrollView view = scrollView;
		Transform viewTransform = view != null ? view.transform : transform;
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			Vector3 position = viewTransform.localPosition + OffsetIn(viewTransform, child);
			float distance = new Vector2(position.x, position.y).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearest = child;
				nearestDistance = distance;
			}
		}
		if (nearest != null)
			CenterOn(nearest);
	}

	// The scroll view jumps to the target at once; onFinished is called on the next frame, as after a
	// short movement.
	public void CenterOn(Transform target)
	{
		if (target == null)
			return;
		centeredObject = target.gameObject;
		UIScrollView view = scrollView;
		if (view != null)
		{
			Transform viewTransform = view.transform;
			Vector3 offset = OffsetIn(viewTransform, target);
			viewTransform.localPosition = new Vector3(-offset.x, -offset.y, viewTransform.localPosition.z);
		}
		moving = true;
	}

	void Update()
	{
		if (!moving)
			return;
		moving = false;
		if (onFinished != null)
			onFinished();
	}

	// Where the target sits from the scroll view's origin, in the scroll view's parent's units.
	static Vector3 OffsetIn(Transform viewTransform, Transform target)
	{
		return Vector3.Scale(viewTransform.InverseTransformPoint(target.position), viewTransform.localScale);
	}
}
