// Stand-in for NGUI (UIButtonColor, UIButton, EventDelegate): a button's state colours its widget; a
// disabled button takes no clicks; a click runs the button's onClick list. Written from the callers in
// src/; see README.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	// The object whose widget takes the colours; this object when unset.
	public GameObject tweenTarget;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public Color disabledColor = Color.grey;

	State mState = State.Normal;
	Color mDefaultColor;
	bool mInitDone;

	// Until set, the widget's own colour.
	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	public void SetState(State state, bool instant)
	{
		mState = state;
		UpdateColor(instant);
	}

	// Colours are applied at once whether or not instant is asked: nothing tweens here.
	public void UpdateColor(bool instant)
	{
		UIWidget widget = TargetWidget();
		if (widget != null)
			widget.color = ColorOf(mState);
	}

	Color ColorOf(State state)
	{
		switch (state)
		{
		case State.Hover:
			return hover;
		case State.Pressed:
			return pressed;
		case State.Disabled:
			return disabledColor;
		default:
			return defaultColor;
		}
	}

	UIWidget TargetWidget()
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		return target.GetComponent<UIWidget>();
	}

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		UIWidget widget = TargetWidget();
		mDefaultColor = widget != null ? widget.color : Color.white;
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Enabled means clickable: the collider when there is one, else this component.
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider c = collider;
			return c == null || c.enabled;
		}
		set
		{
			Collider c = collider;
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

// One callback that a view wires to an event: a method without parameters on a behaviour.
[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate()
	{
	}

	public void Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName);
			return;
		}
		try
		{
			method.Invoke(target, null);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null)
				d.Execute();
	}
}
