/*
 * A static stack of views: Push transitions forward to the new view, and Pop transitions back to
 * the one beneath.
 */
using System.Collections.Generic;

class ViewStack
{
	private static readonly Stack<View> view_stack = new Stack<View>();

	public static View Peek()
	{
        return view_stack.Count > 0 ? view_stack.Peek() : null;
	}

	public static void Push(View view)
	{
		view_stack.Push(view);
		var transition = ViewTransition.Prepare(view);
		transition.Begin();
		transition.Play();
	}

	public static void Pop()
	{
		if (view_stack.Count > 0) view_stack.Pop();
		// Once the stack is empty the target is null, so the current elements only play out.
		var view = Peek();
		var transition = ViewTransition.Prepare(view, ViewTransition.Intent.Back);
		transition.Begin();
		transition.Play();
	}
}
