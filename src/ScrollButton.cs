/*
 * Keeps a left or right scroll button enabled only while the organizer's focused grid can still
 * move that way. It re-checks after each scroll finishes or the organizer changes state, and
 * clicking asks the organizer to scroll.
 */
using UnityEngine;

public class ScrollButton : MonoBehaviour {

	public MySavedStuffOrganizer organizer;
	public UIButton buttonComp;
	
	public bool moveRight = true;
	
	void Awake()
	{
		// The organizer must already be assigned when Awake runs, or this subscription throws.
		organizer.OnScrollViewMovementFinished += OnMovementFinished;
		organizer.OnChangedStateEvent += HandleOnChangedStateEvent;
		
	}

    void HandleOnChangedStateEvent (OrganizerState obj)
    {
		OnMovementFinished();

    }

	void OnMovementFinished()
	{
		if(organizer.scrollViewComp != null &&
		  organizer.scrollViewComp.transform.childCount > 0)
		{
			
			if(moveRight)
			{
				
				// For example, with 3 child grids, focus index 2 disables the right button.
				if(organizer.FocusedGrid >= organizer.scrollViewComp.transform.childCount - 1)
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
				if(organizer.FocusedGrid == 0)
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
	
	void OnClick()
	{
		organizer.MoveScrollPanel(moveRight);
	}
}
