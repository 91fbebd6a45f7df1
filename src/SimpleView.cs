/*
 * On start, destroys its own object and pushes a view built from its elements.
 */
using UnityEngine;

class SimpleView : MonoBehaviour
{
	public string[] elements;

	private void Start()
	{
		name = string.Empty;
		Destroy(gameObject);
		ViewStack.Push(this);
	}

	public static implicit operator View(SimpleView view)
	{
		return View.FromElements(view.elements);
	}
}
