/*
 * On click outside transitions, leaves fail-safe mode, reactivates the previous dataset when none
 * is active but one was recorded, and returns to the AR menu state.
 */
using UnityEngine;

public class ReloadFailSafeOnClick : MonoBehaviour {
	
	void OnClick()
	{
        if (UIManager.Transitioning)
        {
            return;
        }

		FailSafeCharacterMode.instance.DisableFailSafeMode ();

	    if (EvmevanManager.Instance.ActiveEvmevanSet == EvmevanDataSet.NONE && EvmevanManager.Instance.PreviousEvmevanSet != EvmevanDataSet.NONE)
	    {
	        EvmevanManager.Instance.ActivateDataset(EvmevanManager.Instance.PreviousEvmevanSet);
	    }

	    UIManager.ChangeMenuState("AR");
	}
}
