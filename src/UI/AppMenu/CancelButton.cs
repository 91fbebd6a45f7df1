/*
 * Keeps a static stack of cancel actions shared by every CancelButton. Subscribers are pushed in
 * order, and a click or InvokeActiveButton pops and runs only the most recent one. Calls are
 * ignored while the UI is transitioning or when the stack is empty.
 */
using System.Collections.Generic;
using UI.AppMenu;
using UnityEngine;
using Utilities;

namespace UI.AppMenu
{
public class CancelButton : MonoBehaviour, IHasOnClick
{
	private static readonly List<KeyValuePair<CancelButtonSubscriber, System.Action>> subscribers = new List<KeyValuePair<CancelButtonSubscriber, System.Action>>();

    public string AnalyticsNameOfInputType
    {
        get
        {
            return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
        }
    }

    public string AnalyticsNameOfInput
    {
        get
        {
            return name;
        }
    }
	
	public static void InvokeActiveButton()
	{
		if(!UIManager.Transitioning && subscribers.Count > 0)
		{
			// The entry is removed before its action runs, so the action can add a new subscriber
			// or remove others without touching this one.
			int index = subscribers.Count - 1;
			KeyValuePair<CancelButtonSubscriber, System.Action> subscriber = subscribers[index];
			subscribers.RemoveAt(index);
			subscriber.Value();
		}
	}

	public static bool HasActiveButton()
	{
		return(subscribers.Count > 0);
	}
	
	public static void AddCancelSubscriber(CancelButtonSubscriber cancelSubscriber, System.Action action)
	{
		subscribers.Add(new KeyValuePair<CancelButtonSubscriber, System.Action>(cancelSubscriber, action));
	}
	
	public static bool RemoveCancelSubscriber(CancelButtonSubscriber cancelSubscriber)
	{
		// Only the first matching entry is removed; a subscriber added twice keeps its later
		// entry.
		int index = subscribers.FindIndex(delegate(KeyValuePair<CancelButtonSubscriber, System.Action> subscriber) {
			return(cancelSubscriber == subscriber.Key);
		});
		
		if(index != -1)
		{
			subscribers.RemoveAt(index);
			return(true);
		}
		
		Log.Warning("CancelButton::RemoveCancelSubscriber -- Could not locate cancelSubscriber to remove.");
		
		return(false);
	}
	
	private void OnClick ()
	{
		InvokeActiveButton();
	}
}
}
