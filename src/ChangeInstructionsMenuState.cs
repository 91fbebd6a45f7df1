/*
 * On click, stores the configured menu state as an override and switches the application to the
 * Menu state, presumably so the menu opens on that screen. The click is ignored while the UI is
 * transitioning or when no state is set.
 */
using UnityEngine;

public class ChangeInstructionsMenuState : MonoBehaviour, IHasOnClick {
	public string state;

	public string AnalyticsNameOfInputType {
		get {
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}
	
	public string AnalyticsNameOfInput {
		get {
			return name;
		}
	}

	public void OnClick()
	{
		if(UIManager.Transitioning || string.IsNullOrEmpty(state)) {
			return;
		}
		
		UIManager.OverrideMenuState = state;
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
	}
}
