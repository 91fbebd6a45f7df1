/*
 * Reports an analytics input type and its GameObject's name for click logging, and on click
 * advances the DraggableViewQueue singleton to its next view, doing nothing when no live instance
 * exists.
 */
using UnityEngine;

public class IntroRightButton : MonoBehaviour, IHasOnClick
{
    #region IAnalyticsOnClickSourceMethods
    /// <summary>
    /// Name of the input type (probably always "Button")
    /// </summary>
    public string AnalyticsNameOfInputType
    {
        get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
    }

    /// <summary>
    /// The name of the input
    /// </summary>
    /// <returns>The GameObject name</returns>
    public string AnalyticsNameOfInput
    {
        get { return gameObject.name; }
    }
    #endregion

    private void OnClick()
    {
        if (DraggableViewQueue.instance)
        {
            DraggableViewQueue.instance.GoToNext();
        }
    }
}
