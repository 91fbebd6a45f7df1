using UnityEngine;

namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// Stands in for the home button when there is no standard menu: it opens the splash. From the AR
	/// states the application goes back to Menu with the splash as its menu state.
	/// </summary>
	public class OpenSplashButton : MonoBehaviour, IHasOnClick
	{
		public string AnalyticsNameOfInputType { get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; } }
		public string AnalyticsNameOfInput { get { return name; } }

		public void OnClick()
		{
			if (UIManager.Transitioning)
			{
				return;
			}

			string state = UIManager.CurrentState;
			if (state == UIManager.MENU_STATE_AR || state == UIManager.MENU_STATE_AR_MENU_CARD || state == UIManager.MENU_STATE_OPEN_MENU_BUTTON)
			{
				UIManager.OverrideMenuState = UIManager.MENU_STATE_SPLASH;
				UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
			}
			else
			{
				UIManager.ChangeMenuState(UIManager.MENU_STATE_SPLASH);
			}
		}
	}
}
