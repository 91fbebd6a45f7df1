using UnityEngine;

// A logic node that gives an int to the nodes that read it (AnimatorReactorImpl's parameters). This
// base gives its value as set; a node that works its value out overrides GetIntValue.
public class IntLogicBase : MonoBehaviour
{
	public int value;

	public virtual int GetIntValue()
	{
		return value;
	}
}
