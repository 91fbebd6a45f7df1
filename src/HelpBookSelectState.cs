/*
 * A book button that compares bookID with the dataset remembered when it woke, not with the
 * current selection. A match opens the help page-select menu with Pages preset; any other book
 * goes to the menu named by menuState.
 */
using UnityEngine;

/// <summary>
/// Help Sequence: Select a Book / Coloring Page
/// </summary>
public class HelpBookSelectState : MonoBehaviour, IHasOnClick
{
    #region Fields

    public string menuState;
    public string bookID;
    private string previousDataSet;
    public string thisBook;

    #endregion

    #region IHasOnClick interface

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
            return "Failsafe_" + this.name;
        }
    }

    #endregion

    void Awake()
    {
        // Read once in Awake, so later changes to PreviousEvmevanSet are not seen; bookID must
        // match this ToString form exactly.
        previousDataSet = EvmevanManager.Instance.PreviousEvmevanSet.ToString();
    }

    void OnClick()
    {
        if (UIManager.Transitioning)
        {
            return;
        }

        if (previousDataSet == bookID)
        {
            EvmevanManager.Instance.preSetOrganizerState = OrganizerState.Pages;
            UIManager.ChangeMenuState("HelpSelectPage");
        }
        else
        {
            UIManager.ChangeMenuState(menuState);
        }
    }
}
