/*
 * Keeps a help page-select button in step with the organizer. The button is disabled and
 * unclickable while the organizer is in Transition, and normal and enabled in every other state.
 * Awake subscribes to the organizer's state-change event. Start applies the current state once, so
 * the button is correct before the first change.
 */
using UnityEngine;

/// <summary>
/// Used to disable the 'Help: Select A Page' menu buttons while in the 
/// middle of a transition.
/// </summary>
public class HelpSelectPageButtonController : MonoBehaviour, IHasOnClick
{
    #region Fields

    public HelpSelectPageOrganizer organizer;

    public UIButton buttonComp;

    #endregion

    #region IHasOnClick properties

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
            // Unlike the book and page buttons, the analytics name has no "Failsafe_" prefix.
            return this.name;
        }
    }

    #endregion

    #region Monobehavior methods

    void Awake()
    {
        // Without an assigned organizer, no subscription is made.
        if (organizer != null)
            organizer.OnChangedStateEvent += OnOrganizerStateChanged;
    }

    void Start()
    {
        OnOrganizerStateChanged(organizer.State);
    }

    #endregion

    #region Private methods

    private void OnOrganizerStateChanged(OrganizerState inboundState)
    {
        if (inboundState == OrganizerState.Transition)
        {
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
