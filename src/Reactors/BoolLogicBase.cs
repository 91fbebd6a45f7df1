using UnityEngine;

// A logic node that gives a bool to the nodes that read it (AnimatorReactorImpl's parameters). This
// base gives its value as set; a node that works its value out overrides GetBoolValue.
public class BoolLogicBase : MonoBehaviour
{
	public bool value;

	public virtual bool GetBoolValue()
	{
		return value;
	}
}
