// Stand-in for NGUI (NGUITools, NGUIMath): finding components and cameras, adding components and sprites,
// a frame-rate independent ease and the bounds of widgets. Written from the callers in src/; see README.
using UnityEngine;

public static class NGUITools
{
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
			component = go.AddComponent<T>();
		return component;
	}

	// This object or the nearest parent with a T.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	// The camera that shows the layer, a UI camera first.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera any = null;
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & mask) == 0)
				continue;
			if (cam.GetComponent<UICamera>() != null)
				return cam;
			if (any == null)
				any = cam;
		}
		return any;
	}

	// A new child of parent, on its layer, holding a sprite of the atlas.
	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
	{
		GameObject go = new GameObject("Sprite");
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}
}

public static class NGUIMath
{
	// Moves from toward to by the share that an exponential approach of this strength covers in
	// deltaTime, so the result does not depend on the frame rate.
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}

	// The bounds of the active widgets at and under root, in root's local space; widgets are centred on
	// their positions.
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 rootScale = root.lossyScale;
		Bounds bounds = new Bounds();
		bool first = true;
		foreach (UIWidget widget in widgets)
		{
			Vector3 center = root.InverseTransformPoint(widget.transform.position);
			Vector3 scale = widget.transform.lossyScale;
			Vector3 size = new Vector3(widget.width * scale.x / rootScale.x, widget.height * scale.y / rootScale.y, 0f);
			Bounds b = new Bounds(center, size);
			if (first)
				bounds = b;
			else
				bounds.Encapsulate(b);
			first = false;
		}
		return bounds;
	}
}
