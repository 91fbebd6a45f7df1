/// <summary>
/// Click handler that, unless UIManager is mid-transition, sets the menu override to "BookSelect"
/// and then switches the application to Menu state; analytics see the GameObject's name.
/// </summary>
public class CrayonUnlockDoneButton : UnityEngine.MonoBehaviour, IHasOnClick
{
    public string AnalyticsNameOfInputType
    {
        get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
    }

    public string AnalyticsNameOfInput
    {
        get { return name; }
    }

    void OnClick()
    {
        if (UIManager.Transitioning)
        {
            UnityEngine.Debug.LogWarning("UI TRansitioning");
            return;
        }
        UIManager.OverrideMenuState = "BookSelect";

        ApplicationManager.Instance.ChangeState(ApplicationManager.ApplicationState.Menu);
    }
}
