/*
 * After its ViewElement ends a transition, publishes in a static field the texture of the first
 * UITexture on it or its children.
 */
using UnityEngine;

public class TargetImage : MonoBehaviour
{
	private ViewElement _element;
	public static Texture2D target;

	void OnEnable()
	{
		_element = GetComponent<ViewElement>();

		if (_element)
		{
			_element.on_end_transition += SetTarget;
		}
	}

	void OnDisable()
	{
		if (_element)
		{
			_element.on_end_transition -= SetTarget;
		}
	}

	private void SetTarget()
	{
		target = gameObject.GetComponentInChildren<UITexture>().mainTexture as Texture2D;
	}
}
