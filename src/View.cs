using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// An ordered list of element names, plus the GameObjects when the view is built from objects.
/// </summary>
public class View {
	
	public List<string> elements;
	public List<GameObject> gameobjects;
	public Dictionary<string, ViewElement> element_instances;
	
	// These tags are used by local animations. Since all view elements now refer to one
	// global animation player's singleton (VIEW_ANIM_PLAYER) that means we can
	// name animations the same way and effect different objects by giving an active 
	// view tag and dispatching the event to the view animation player, not the special 
	// element. 
	public readonly HashSet<string> tags = new HashSet<string>();
	
	public static Dictionary<string, View> activeViews = new Dictionary<string, View>();
	
	public string Dump() {
		StringBuilder sb = new StringBuilder();
		
		sb.Append("View: [");
		sb.Append(string.Join(", ", elements.ToArray()));
		sb.Append("]");
		
		return sb.ToString();
	}
	
	/// <summary>
	/// The element_instances capacity is only a hint; the dictionary starts empty.
	/// </summary>
	public static View FromElements(params string[] elements) {
		View view = new View() 
		{
			elements = new List<string>(elements),
			element_instances = new Dictionary<string, ViewElement>(elements.Length),
		};
		
		return view;
	}

	/// <summary>
	/// Keeps the other view's elements first and appends the new ones. Tags and gameobjects are not
	/// copied.
	/// </summary>
	public static View FromViewElements(View other_view, params string[] elements) 
	{
		if (other_view == null)
		{
			return View.FromElements(elements);
		}

		View view = new View() 
		{
			elements = new List<string>(other_view.elements.Count + elements.Length),
			element_instances = new Dictionary<string, ViewElement>(elements.Length),
		};
		
		view.elements.AddRange(other_view.elements);
		view.elements.AddRange(elements);

		return view;
	}

	public static View FromObjects(params GameObject[] objects) {
		View view = new View() {
			elements = new List<string>(),
			element_instances = new Dictionary<string, ViewElement>(),
		};
		
		// A null array becomes an empty view. Null entries inside the array throw when their name
		// is read.
		if (objects == null) {
			objects = new GameObject[0];
		}
		
		foreach (var o in objects) {
			view.elements.Add(o.name);
		}
		view.gameobjects = new List<GameObject>(objects);
		
		return view;
	}
	
	public static implicit operator View(string[] elements) {
		return FromElements(elements);
	}

	public static implicit operator View(GameObject[] objects) {
		return FromObjects(objects);
	}
}
