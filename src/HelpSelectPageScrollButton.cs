/// <summary>
/// Enables or disables a left or right page-scroll button according to which grid the organizer has
/// focused, and passes clicks on to the organizer's scroll call. The button refreshes whenever the
/// organizer finishes a scroll movement or changes state. The right button disables at the last
/// child of the scroll view and the left at index zero; both disable when there is no scroll view
/// or it has no children.
/// </summary>
public class HelpSelectPageScrollButton : UnityEngine.MonoBehaviour
{
    public HelpSelectPageOrganizer organizer;
    public UIButton buttonComp;
    public bool moveRight = true;

    void Awake()
    {
        // organizer must be assigned before Awake runs, since both events are subscribed here.
        organizer.OnScrollViewMovementFinished += OnMovementFinished;
        organizer.OnChangedStateEvent += HandleOnChangedStateEvent;
    }

    /// <summary>
    /// The new state is ignored; any state change just reruns the same enable check.
    /// </summary>
    void HandleOnChangedStateEvent(OrganizerState obj)
    {
        OnMovementFinished();
    }
    void OnMovementFinished()
    {
        if (organizer.scrollViewComp != null && organizer.scrollViewComp.transform.childCount > 0)
        {
            if (moveRight)
            {
                // With three child grids, the right button disables once FocusedGrid reaches 2 or
                // more.
                if (organizer.FocusedGrid >= organizer.scrollViewComp.transform.childCount - 1)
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
            else
            {
                if (organizer.FocusedGrid == 0)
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
        }
        else
        {
            buttonComp.SetState(UIButtonColor.State.Disabled, true);
            buttonComp.isEnabled = false;
        }
    }


    /// <summary>
    /// The button state is not refreshed here; that waits for the organizer's movement-finished
    /// event.
    /// </summary>
    void OnClick()
    {
        organizer.MoveScrollPanel(moveRight);
        
    }
}
