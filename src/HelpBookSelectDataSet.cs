/*
 * A book button in the fail-safe help flow. If this book is already selected, it opens the help
 * page-select menu with the organizer preset to Pages. Otherwise it records the book as selected,
 * activates its dataset and returns to the AR menu.
 */
using UnityEngine;

/// <summary>
/// FailSafe: Select a book (dataset), automatically swap to it.
/// </summary>
public class HelpBookSelectDataSet : MonoBehaviour, IHasOnClick
{
    #region Fields

    public Texture2D bookIcon;
    public EvmevanDataSet selectedDataset;
    public string bookID;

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
            // For example, a GameObject named "Book1" reports "Failsafe_Book1".
            return "Failsafe_" + this.name;
        }
    }

    #endregion

    void OnClick()
    {
        // Clicks during a menu transition are dropped, so a state change is never requested
        // mid-transition.
        if (UIManager.Transitioning)
        {
            return;
        }

        if (EvmevanManager.Instance.bookIDSelected == bookID)
            GoToHelpSelectPage();
        else
            SwapSelectedBook();
    }

    void GoToHelpSelectPage()
    {
        EvmevanManager.Instance.preSetOrganizerState = OrganizerState.Pages;
        UIManager.ChangeMenuState("HelpSelectPage");
    }

    void SwapSelectedBook()
    {
        EvmevanManager.Instance.bookIDSelected = bookID;
        EvmevanManager.Instance.ActivateDataset(selectedDataset);
        UIManager.ChangeMenuState("AR");
    }
}
