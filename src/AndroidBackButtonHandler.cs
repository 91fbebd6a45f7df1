using UnityEngine;

/// <summary>
/// Class for handling the Android back button.
/// </summary>
class AndroidBackButtonHandler : MonoBehaviour
{
	/// <summary>
	/// Requires exactly one instance. A second one throws in Awake.
	/// </summary>
	private bool backButtonLock;
	static AndroidBackButtonHandler _instance;

	private void Awake()
	{
		if (_instance != null)
		{
			throw new System.NotSupportedException("Multiple AndroidBackButtonHandler instances detected");
		}

		_instance = this;
	}

	void Update()
	{
		// Only reacts once the intro has been completed, and not during a transition, a review, a
		// screenshot, the IntroWithoutLocation screen or a dataset swap. EvmevanManager.Instance
		// is dereferenced here without a null check.
		if (!UIManager.Transitioning && Input.GetKeyUp( KeyCode.Escape )
			 && !ReviewManager.ReviewActive
			&& !UI.AppMenu.ArMenu.ScreenShotTool.TookScreenShot 
			&& UIManager.CurrentState != UIManager.MENU_STATE_INTRO2 
			&& PlayerPrefs.GetInt(UIManager.INTRO_SHOWN_KEY) == 1
			&& !UIManager.Transitioning
			&& !EvmevanManager.Instance.datasetSwapping)
		{
			// Back from the splash screen quits the app. Back from selfie mode only leaves selfie
			// mode. Back from any other screen returns to the menu with the splash screen.
			if (UIManager.CurrentState != UIManager.MENU_STATE_SPLASH)
			{
				FailSafeCharacterMode.instance.DisableFailSafeMode();
			
				if(EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
				{
					EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
				}
				
				if(UIManager.CurrentState == UIManager.MENU_STATE_SELFIE_MODE)
				{
					SelfieMode.Instance.UseFrontCam = false;
					SelfieMode.Instance.Disable(true);
					SelfieMode.Instance.PreviousState = string.Empty;
				}
				else
				{
					UIManager.ChangeApplicationState (ApplicationManager.ApplicationState.Menu);
					UIManager.ChangeMenuState (UIManager.MENU_STATE_SPLASH);
				}
			}
			else 
			{
				ApplicationManager.Instance.Quit();
			}
		}
	}
}
