/*
 * Button that reports the default input type and its object name to analytics; a click sends the
 * DraggableViewQueue singleton, when present, to its last view.
 */
using UnityEngine;

public class IntroLeftButton : MonoBehaviour, IHasOnClick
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

    private void OnClick()
    {
        if (DraggableViewQueue.instance != null)
        {
            DraggableViewQueue.instance.GoToLast();
        }
    }
}
