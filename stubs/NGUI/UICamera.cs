// Stand-in for NGUI (UICamera): the host's taps on UI objects. Click sends OnPress(true), OnPress(false) and
// OnClick to an object that can take it (active, its button enabled, its collider on, the UI camera for its
// layer enabled); Drag sends OnPress(true), OnDragStart, OnDrag and OnDragEnd, OnPress(false), then a click
// as the touch's clickNotification allows. Written from the callers
// in src/; see README.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		Always,
		BasedOnDelta
	}

	public class MouseOrTouch
	{
		public Vector2 totalDelta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	// A drag shorter than this, in pixels, still clicks under BasedOnDelta.
	public static float clickDragThreshold = 10f;

	// The touch being handled; null between touches.
	public static MouseOrTouch currentTouch;

	// Host entry: a tap on target. True when it was delivered.
	public static bool Click(GameObject target)
	{
		if (!Accepts(target))
			return false;
		currentTouch = new MouseOrTouch();
		try
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			currentTouch = null;
		}
		return true;
	}

	// Host entry: a touch that starts on target, moves by delta and lifts. True when it was delivered.
	public static bool Drag(GameObject target, Vector2 delta)
	{
		if (!Accepts(target))
			return false;
		MouseOrTouch touch = new MouseOrTouch();
		currentTouch = touch;
		try
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			touch.totalDelta += delta;
			target.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			bool click = touch.clickNotification == ClickNotification.Always ||
				(touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude < clickDragThreshold);
			if (click && Accepts(target))
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			currentTouch = null;
		}
		return true;
	}

	static bool Accepts(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
			return false;
		UIButton button = target.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
			return false;
		Collider collider = target.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
			return false;
		// With UI cameras for the layer, one of them must be enabled (InputController turns them off to
		// block input); a scene without one takes the tap.
		bool anyCamera = false;
		foreach (Camera cam in Camera.allCameras)
		{
			UICamera uiCamera = cam.GetComponent<UICamera>();
			if (uiCamera == null || (cam.cullingMask & (1 << target.layer)) == 0)
				continue;
			if (uiCamera.enabled)
				return true;
			anyCamera = true;
		}
		return !anyCamera;
	}
}
