using UnityEngine;

// A logic node that gives a float to the nodes that read it (AnimatorReactorImpl's parameters). This
// base gives its value as set; a node that works its value out overrides GetFloatValue.
public class FloatLogicBase : MonoBehaviour
{
	public float value;

	public virtual float GetFloatValue()
	{
		return value;
	}
}
