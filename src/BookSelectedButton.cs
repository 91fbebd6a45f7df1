/*
 * Button for one book. On Awake it collects the manifest's saved characters and book data that
 * match bookID, and disables itself when neither exists. Clicking records the book as selected and
 * opens the SavedCharacters menu. It first asks the organizer to open on Pages when the book has
 * page items but no saved characters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BookSelectedButton : MonoBehaviour, IHasOnClick {
	public string bookID;
	public UIButton buttonComp;

    [SerializeField]
    private bool startOnPages;

	[SerializeField]
	private List<CharacterSaveData> savedCharacters;

	[SerializeField]
	private BookData selectedBook;

	public string AnalyticsNameOfInputType {
		get {
			return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
		}
	}
	
	public string AnalyticsNameOfInput {
		get {
			return name;
		}
	}

	void Awake()
	{
        if(buttonComp == null)
			buttonComp = gameObject.AddMissingComponent<UIButton>();

		savedCharacters = EvmevanManager.Instance.Manifest.SavedCharacters.Where(
			c => c.BookID == bookID).ToList();

		selectedBook = EvmevanManager.Instance.Manifest.BookDataList.FirstOrDefault(b => b.bookID == bookID);

		// The button stays usable if either characters or book data exist.
		if(savedCharacters.Count == 0 && selectedBook == null) {
			buttonComp.isEnabled = false;
		}

		// Example: a book with 3 page items and 0 saved characters sets startOnPages; the same
		// book with 1 saved character does not.
		if(selectedBook != null && selectedBook.evmevanItemIDs.Count > 0 && savedCharacters.Count == 0) {
			Debug.LogWarning ("Starting on Books");
			startOnPages = true;
		}
	}

	void OnClick()
	{
		EvmevanManager.Instance.bookIDSelected = bookID;

        if(startOnPages)
        {
            EvmevanManager.Instance.preSetOrganizerState = OrganizerState.Pages;
        }

        UIManager.ChangeMenuState("SavedCharacters");
	}
}
