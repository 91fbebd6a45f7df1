/*
 * During a drag, makes the current touch judge clicks by movement delta.
 */
using UnityEngine;

public class DragBasedClickNotification : MonoBehaviour
{
	private void OnDrag (Vector2 delta)
	{
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
	}
}
