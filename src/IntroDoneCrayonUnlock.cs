/*
 * Button that reports the default input type and its object name to analytics. A click outside
 * transitions returns to the stored previous crayon-unlock menu state, or to "CrayonUnlockMode"
 * when none is stored.
 */
using UnityEngine;

public class IntroDoneCrayonUnlock : MonoBehaviour, IHasOnClick
{
    public string AnalyticsNameOfInputType
    {
        get
        {
            return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
        }
    }

    public string AnalyticsNameOfInput
    {
        get
        {
            return this.name;
        }
    }

	void OnClick()
	{
        if (UIManager.Transitioning)
        {
            return;
        }

        if (!string.IsNullOrEmpty(UIManager.previousCrayonUnlockMode))
        {
            UIManager.ChangeMenuState(UIManager.previousCrayonUnlockMode);
        }
        else
        {
            UIManager.ChangeMenuState("CrayonUnlockMode");
        }
	}
}
