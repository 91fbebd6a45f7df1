/*
 * Mirrors an organizer's state on a button: disabled while the organizer is Inactive, enabled
 * otherwise. Awake subscribes to its changes and Start applies the current state once.
 */
using UnityEngine;

public class MyStuffButtonController : MonoBehaviour, IHasOnClick {

	#region Inspector Parameters
	public MySavedStuffOrganizer organizer;

	public UIButton buttonComp;
	#endregion
	
	#region IHasOnClick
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
	#endregion

	
	#region Unity Lifecycle
	void Awake ()
	{
		if (organizer != null)
		{
			organizer.OnChangedStateEvent += OnOrganizerStateChanged;
		}
	}

	void Start ()
	{
		OnOrganizerStateChanged(organizer.State);
	}
	#endregion

	#region Local Methods
	void OnOrganizerStateChanged (OrganizerState inboundState)
	{
		if (inboundState == OrganizerState.Inactive)
		{
			// Both the visual state and isEnabled are set so the button's look and its input
			// agree.
			buttonComp.SetState(UIButtonColor.State.Disabled, true);
			buttonComp.isEnabled = false;
		}
		else
		{
			buttonComp.SetState(UIButtonColor.State.Normal, true);
			buttonComp.isEnabled = true;
		}
	}
	#endregion
}
