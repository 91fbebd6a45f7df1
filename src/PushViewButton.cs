/*
 * On click, pushes a view of its elements, layered onto the top view when additive.
 */
using UnityEngine;

class PushViewButton : MonoBehaviour
{
	public bool additive = false;
	
	public string[] elements;
	
	private void OnClick()
	{
		var view = !additive ? View.FromElements(elements) : View.FromViewElements(ViewStack.Peek(), elements);
		ViewStack.Push(view);
	}
}
