/*
 * Skips the intro on click unless a UI transition is running. It plays the configured
 * splashIntroView immediately under "Element Root", then goes to the splash menu when splash is
 * enabled, otherwise to the standard menu, or straight into the AR application state when the menu
 * should not show.
 */
using UnityEngine;

using UI.AppMenu.StandardMenu;

internal class IntroSkipButton : MonoBehaviour, IHasOnClick
{
    public string[] splashIntroView;

    public string AnalyticsNameOfInputType { get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; } }
    public string AnalyticsNameOfInput { get { return name; } }

    private void OnClick()
    {
        if (UIManager.Transitioning)
        {
            return;
        }

        ViewTransition.Prepare(splashIntroView, ViewTransition.Intent.Immediate, "Element Root").Play(false);

        if (UIManager.splashEnabled)
        {
            UIManager.ChangeMenuState("Splash");
            return;
        }

        if (MenuBehavior.ShouldShow)
        {
            UIManager.ChangeMenuState("StandardMenu");
        }
        else
        {
            UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
            return;
        }
    }
}
