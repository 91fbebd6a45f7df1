/*
 * Shows the logo of the current book when enabled and, when clicked, clears the selected book and
 * returns to the book-select menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrentBookButton : MonoBehaviour, IHasOnClick {

    public List<Texture2D> bookLogos;
    public UITexture currentBookButtonTexture;

    public string AnalyticsNameOfInput
    {
        get { return name; }
    }

    public string AnalyticsNameOfInputType
    {
        get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
    }

    void OnEnable()
    {
        // The active set wins, and the previous set is used only when the active one is NONE. The
        // enum's integer value indexes bookLogos, so a value of 2 needs at least three entries; an
        // out-of-range or null logo leaves the texture unchanged.
        if (EvmevanManager.Instance.ActiveEvmevanSet != EvmevanDataSet.NONE)
        {
            int index = (int)EvmevanManager.Instance.ActiveEvmevanSet;
            if (bookLogos.Count > index && bookLogos[index] != null)
            {
                currentBookButtonTexture.mainTexture = bookLogos[index];
            }
        }
        else if (EvmevanManager.Instance.PreviousEvmevanSet != EvmevanDataSet.NONE)
        {
            int index = (int)EvmevanManager.Instance.PreviousEvmevanSet;
            if (bookLogos.Count > index && bookLogos[index] != null)
            {
                currentBookButtonTexture.mainTexture = bookLogos[index];
            }
        }
    }
    void OnClick()
    {
        if (UIManager.Transitioning)
        {
            return;
        }
        // Clears the selected book before requesting the Menu state with a BookSelect override.
        EvmevanManager.Instance.bookIDSelected = string.Empty;
        UIManager.OverrideMenuState = "BookSelect";
        UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
    }
}
