/*
 * Button that puts a MySavedStuffOrganizer into one state and mirrors it. In Start it subscribes
 * to the organizer's change event, and it disables itself whenever the organizer is already in its
 * state or in Both. If its state would show an empty list (no page items for Pages, no saved
 * characters for Characters), it stays disabled, never subscribes, and leaves init false so clicks
 * do nothing.
 */
using System;
using UnityEngine;

public class ChangeOrganizerState : MonoBehaviour, IHasOnClick {
    public OrganizerState buttonAction;
    public MySavedStuffOrganizer organizer;
    public UIButton buttonComp;
    private bool init;

	public string AnalyticsNameOfInputType {
		get {
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}
	
	public string AnalyticsNameOfInput {
		get {
			return null;
		}
	}

    void Start()
    {
        if (this.buttonAction == OrganizerState.Pages)
        {
            if (this.organizer != null && this.organizer.pageItems.Count == 0)
            {
                this.init = false;
                this.buttonComp.isEnabled = false;
                return;
            }
        }
        else if ((this.buttonAction == OrganizerState.Characters) && (this.organizer != null) && (this.organizer.savedCharacters.Count == 0))
        {
            this.init = false;
            this.buttonComp.isEnabled = false;
            return;
        }
        if (this.organizer != null)
        {
            this.init = true;
            this.organizer.OnChangedStateEvent += this.OnOrganizerStateChanged;
        }
        // Applies the organizer's current state once, so the button is correct before the first
        // change event fires.
        if (this.init)
        {
            this.OnOrganizerStateChanged(this.organizer.State);
        }
    }

    private void OnOrganizerStateChanged(OrganizerState inboundState)
    {

		// Example: a Pages button is disabled while the organizer is in Pages or Both, and enabled
		// while it is in Characters.
		if(inboundState == buttonAction || inboundState == OrganizerState.Both)
        {
            this.buttonComp.SetState(UIButtonColor.State.Disabled, true);
            this.buttonComp.isEnabled = false;
        }
        else
        {
            this.buttonComp.SetState(UIButtonColor.State.Normal, true);
            this.buttonComp.isEnabled = true;
        }
    }

    private void OnClick()
    {

        // Clicks do nothing unless Start completed its subscription.
        if ((this.organizer != null) && this.init)
        {
            this.organizer.State = this.buttonAction;
        }
    }
}
