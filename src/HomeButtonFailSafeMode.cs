/*
 * On click, unless the UI is mid-transition, leaves fail-safe character mode and returns to the
 * Splash menu.
 */
using UnityEngine;

public class HomeButtonFailSafeMode : MonoBehaviour {
	
	void OnClick()
	{
        if (UIManager.Transitioning)
        {
            return;
        }

		FailSafeCharacterMode.instance.DisableFailSafeMode ();
		
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
		UIManager.ChangeMenuState("Splash");
	  }
}
