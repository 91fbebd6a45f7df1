// Stand-in for FingerGestures (the touch library): ScreenRaycaster, which picks the object under a touch
// with a physics ray through each of its cameras. Written from the callers in src/; see README.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
	// The cameras to cast through, in order; none means the main camera.
	public Camera[] Cameras;

	internal GameObject Raycast(Vector2 screenPosition)
	{
		Camera[] cameras = (Cameras != null && Cameras.Length > 0) ? Cameras : new Camera[] { Camera.main };
		foreach (Camera cam in cameras)
		{
			if (cam == null || !cam.isActiveAndEnabled)
				continue;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, cam.cullingMask & Physics.DefaultRaycastLayers))
				return hit.collider.gameObject;
		}
		return null;
	}
}
