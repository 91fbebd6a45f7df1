/*
 * Returns toward the menu on click. From "Intro" it goes to the splash menu, from "AR",
 * "ARMenuCard" or "OpenMenuButton" it switches the application to Menu, and from anything else it
 * goes to "StandardMenu". Clicks during a transition or through a disabled UICamera are ignored.
 * On enable it finds the UICamera for its layer and shows either itself or alternateButton
 * according to MenuBehavior.ShouldShow.
 */
using UI.AppMenu.StandardMenu;
using UnityEngine;

namespace UI.AppMenu
{
public class HomeMenuButton : MonoBehaviour, IHasOnClick
{
    [SerializeField]
    private OpenSplashButton alternateButton = null;

    UICamera uiCamera;
    public string AnalyticsNameOfInputType { get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; } }
    public string AnalyticsNameOfInput { get { return name; } }

    public void OnClick()
    {
        // If multiple cameras are acting on this UI element, ignore this call
        if (uiCamera != null && !uiCamera.enabled) return;

        if (UIManager.Transitioning)
        {
            return;
        }

        if (UIManager.CurrentState == "Intro")
        {
            UIManager.ChangeMenuState("Splash");
        }
        else if (UIManager.CurrentState == "AR" || UIManager.CurrentState == "ARMenuCard" || UIManager.CurrentState == "OpenMenuButton")
        {
            UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
        }
        else
        {
            UIManager.ChangeMenuState("StandardMenu");
        }
    }

    void OnEnable()
    {
        Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
        if (cam != null)
        {
            uiCamera = cam.GetComponent<UICamera>();
        }

        // Disable this button unless the menu should show; set the other button to the opposite state
        gameObject.SetActive(MenuBehavior.ShouldShow);
        // When ShouldShow is false this object has just deactivated itself, yet the alternate
        // button is still switched on here.
        if(alternateButton != null)
        {
            alternateButton.gameObject.SetActive(!MenuBehavior.ShouldShow);
        }
    }
}
}
