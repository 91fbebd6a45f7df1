/*
 * Moves the UI from the active view of an element root to a target view by comparing elements.
 * Ones the old view already holds are carried over, new ones are loaded and played in, and the old
 * view's leftovers are played out. Begin blocks input and starts both sets, and Play animates them
 * and ends after the longest. End records the new active view, runs on_finished once and reopens
 * input. Control sets their progress directly from a fraction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A view transition facilitates the transition from one view to the next.
/// A transition controls the playback of intro and outro animations for the elements on view.
/// </summary>
public class ViewTransition
{
	/// <summary>
	/// The intent of the transition.
	/// </summary>
	public enum Intent
	{
		Immediate,
		Forward,
		Back
	}
	
	public const string default_element_root_name = "Element Root";
	public const string experience_element_root_name = "Experience UI Root";
	
	private bool did_begin = false;
	private readonly View from_view;
	private readonly View to_view;
    private readonly List<ViewElement> to_intro = new List<ViewElement>();
    private readonly List<ViewElement> to_outro = new List<ViewElement>();
	/// <summary>
	/// Set by End; after that, Begin, Play and End do nothing.
	/// </summary>
	private bool destroyed = false;
	public readonly Intent intent;
	/// <summary>
	/// Set by Play; when true, End records from_view as the active view instead of to_view.
	/// </summary>
	public bool anim_backwards = false;
	
	private string element_root_name = "Element Root";
	
	public static ViewTransition Prepare(View to_view, Intent intent = Intent.Forward, string element_root_name = default_element_root_name)
	{
		View from_view = null;
		// With no active view for the root, from_view stays null and nothing plays out.
		if (View.activeViews.ContainsKey(element_root_name))
		{
			from_view = View.activeViews[element_root_name];
		}
		return new ViewTransition(from_view, to_view, intent, element_root_name);
	}
	
	public System.Action on_finished = null;
	
	private ViewTransition(View from_view, View to_view, Intent intent, string element_root_name)
	{
		this.from_view = from_view;
		this.to_view = to_view;
		this.intent = intent;
		this.element_root_name = element_root_name;
		
		if (to_view != null)
		{
			if (to_view.gameobjects != null)
			{
				// Prefab objects and element names are paired by index, so elements needs at least
				// as many entries as gameobjects.
				for (int i = 0; i < to_view.gameobjects.Count; i++)
				{
					string element = to_view.elements[i];
					ViewElement elementInstance = null;
					if (from_view == null || !from_view.element_instances.TryGetValue(element, out elementInstance) || elementInstance == null)
					{
						if (!string.IsNullOrEmpty(element))
						{	
							elementInstance = ViewElement.Load(to_view.gameobjects[i], element_root_name); 
							if (elementInstance != null) 
							{
								elementInstance.gameObject.SetActive(true);
								to_intro.Add(elementInstance);
							}			
						}
					}
					// A null instance is recorded too, so its key still counts as present in the
					// outro pass.
					to_view.element_instances[element] = elementInstance;	
				}	
			}
			else
			{	
				for (int i = 0; i < to_view.elements.Count; i++)
				{
					string element = to_view.elements[i];
					// Keys this view already holds are left as they are and are not played in.
					if (!to_view.element_instances.ContainsKey(element))
					{
						ViewElement elementInstance = null;
						if (from_view == null || !from_view.element_instances.TryGetValue(element, out elementInstance) || elementInstance == null)
						{
							if (!String.IsNullOrEmpty(element))
							{
								elementInstance = ViewElement.Load(element, element_root_name);
								if (elementInstance != null) to_intro.Add(elementInstance);
							}
						}
						to_view.element_instances[element] = elementInstance;
					}
				}
			}
		}
		
		if (from_view != null)
		{
			// Walks backwards, so outros queue in reverse list order. Example: from [A, B] to [B,
			// C] carries B over, loads C for intro and plays A out.
			for (int i = from_view.elements.Count - 1; i >= 0; i--)
			{
				string elementPath = from_view.elements[i];
				if (to_view != null && to_view.element_instances.ContainsKey(elementPath))
					continue;
				ViewElement element = from_view.element_instances[elementPath];
				// An element that failed to load or was destroyed has nothing to play out.
				if (element != null) to_outro.Add(element);
			}
		}
	}
	
	public void Begin()
	{
		if (destroyed) return;
		// Paired with the Allow in End, so input stays blocked until this transition ends or the
		// InputController timeout fires.
		InputController.Disallow();
		for (int i = 0; i < to_outro.Count; i++) to_outro[i].BeginOutro(this);
		for (int i = 0; i < to_intro.Count; i++) to_intro[i].BeginIntro(this);
		did_begin = true;
	}
	
	public void End()
	{
		if (destroyed) return;
		destroyed = true;
		for (int i = 0; i < to_outro.Count; i++) to_outro[i].EndOutro();
		for (int i = 0; i < to_intro.Count; i++) to_intro[i].EndIntro();
		View.activeViews[element_root_name] = anim_backwards ? from_view : to_view;
		if (on_finished != null)
		{
			// Taken and cleared before the call, so it runs once.
			System.Action on_finished = this.on_finished;
			this.on_finished = null;
			to_outro.Clear();
			to_intro.Clear();
			on_finished();
		}
		InputController.Allow();
	}
	
	public void Control(float alpha)
	{
		for (int i = 0; i < to_outro.Count; i++) to_outro[i].ControlTransition(alpha);
		for (int i = 0; i < to_intro.Count; i++) to_intro[i].ControlTransition(alpha);
	}
	
	public void Play(bool backwards = false)
	{
		if (destroyed) return;
		if (!did_begin) Begin();
		this.anim_backwards = backwards;
		float delay = 0f;
		for (int i = 0; i < to_outro.Count; i++)
		{
			// End waits for the longest reported time: outros of 0.3 s and an intro of 0.5 s end
			// it after 0.5 s. If none is above zero, it ends at once.
			float transitionTime = to_outro[i].PlayTransition();
			if (transitionTime > delay) delay = transitionTime;
		}
		for (int i = 0; i < to_intro.Count; i++)
		{
			float transitionTime = to_intro[i].PlayTransition();
			if (transitionTime > delay) delay = transitionTime;
		}
		if (delay > 0f)
		{
			Scheduler.StartCoroutine(EndRoutine(delay));
		}
		else
		{
			End();
		}
	}
	
	private IEnumerator EndRoutine(float delay)
	{
		yield return new UnityEngine.WaitForSeconds(delay);
		// Skipped if End already ran during the wait.
		if (!destroyed) End();
	}
}
