using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// My Stuff: the saved characters (SetCharacter tiles) and the printable pages (PrintableThumbnails)
/// of the selected book, four to a grid in a paged scroll view; the counterpart of
/// HelpSelectPageOrganizer. While the grids are rebuilt, listeners get Inactive, which locks the My
/// Stuff buttons; once they are built, the state shown. With nothing to show it stays Inactive.
/// </summary>
public class MySavedStuffOrganizer : MonoBehaviour
{
	[SerializeField]
	private OrganizerState state;

	public List<CharacterSaveData> savedCharacters = new List<CharacterSaveData>();
	public List<EvmevanPageItem> pageItems = new List<EvmevanPageItem>();

	public UnityEngine.Object characterTemplate;
	public UnityEngine.Object pageTemplate;
	public UnityEngine.Object gridTemplate;
	public UnityEngine.Object scrollViewTemplate;

	public Transform container;
	public UIScrollView scrollViewComp;

	[SerializeField]
	private int focusedGrid;

	public event Action<OrganizerState> OnChangedStateEvent
	{
		add
		{
			StateChanged -= value;
			StateChanged += value;
		}
		remove
		{
			StateChanged -= value;
		}
	}

	public event Action OnScrollViewMovementFinished
	{
		add
		{
			ScrollViewMovementFinished -= value;
			ScrollViewMovementFinished += value;
		}
		remove
		{
			ScrollViewMovementFinished -= value;
		}
	}

	private event Action<OrganizerState> StateChanged = delegate { };

	private event Action ScrollViewMovementFinished = delegate { };

	public OrganizerState State
	{
		get
		{
			return state;
		}
		set
		{
			if (state != value)
			{
				state = value;
				ChangeState(state);
			}
			else
			{
				Debug.LogWarning("Already in that state.");
			}
		}
	}

	public int FocusedGrid
	{
		get
		{
			return focusedGrid;
		}
	}

	/// <summary>
	/// Moves one grid forward or back; nothing happens at either end or when there are no grids.
	/// </summary>
	public void MoveScrollPanel(bool forward)
	{
		if (scrollViewComp == null || scrollViewComp.transform.childCount == 0)
		{
			return;
		}

		int grid = forward ? focusedGrid + 1 : focusedGrid - 1;
		if (grid >= 0 && grid < scrollViewComp.transform.childCount)
		{
			scrollViewComp.centerOnChild.CenterOn(scrollViewComp.transform.GetChild(grid));
			focusedGrid = grid;
		}
	}

	/// <summary>
	/// Reads the selected book's characters and pages from the manifest. A preset state (the book
	/// button presets Pages for a book without characters) is used once and reset to Transitioning,
	/// which marks "no preset"; otherwise the characters show, or the pages when there are none.
	/// </summary>
	void Awake()
	{
		EvmevanManager manager = EvmevanManager.Instance;
		string bookID = manager.bookIDSelected;

		savedCharacters = manager.Manifest.SavedCharacters.Where(c => c.BookID == bookID).ToList();

		BookData book = manager.Manifest.BookDataList.FirstOrDefault(b => b.bookID == bookID);
		pageItems = book != null ? book.evmevanItemIDs : new List<EvmevanPageItem>();

		OrganizerState preSet = manager.preSetOrganizerState;
		manager.preSetOrganizerState = OrganizerState.Transitioning;

		if (preSet == OrganizerState.Characters || preSet == OrganizerState.Pages)
		{
			State = preSet;
		}
		else if (savedCharacters.Count > 0)
		{
			State = OrganizerState.Characters;
		}
		else if (pageItems.Count > 0)
		{
			State = OrganizerState.Pages;
		}
		else
		{
			State = OrganizerState.Inactive;
		}
	}

	private void ChangeState(OrganizerState inboundState)
	{
		StateChanged(OrganizerState.Inactive);

		// Stops a build still running for the previous state.
		ClearGrids();

		if (inboundState == OrganizerState.Characters)
		{
			StartCoroutine(CreateButtons(savedCharacters, characterTemplate, (button, character) =>
			{
				SetCharacter tile = button.GetComponentInChildren<SetCharacter>(true);
				if (tile != null)
				{
					tile.Initialize(character, scrollViewComp);
				}
				return tile;
			}, inboundState));
		}
		else if (inboundState == OrganizerState.Pages)
		{
			StartCoroutine(CreateButtons(pageItems, pageTemplate, (button, page) =>
			{
				PrintableThumbnails thumbnail = button.GetComponentInChildren<PrintableThumbnails>(true);
				if (thumbnail != null)
				{
					thumbnail.Initialize(page, scrollViewComp);
				}
				return thumbnail;
			}, inboundState));
		}
	}

	/// <summary>
	/// One grid per four items, side by side one container width apart; item i goes to grid i / 4.
	/// </summary>
	private IEnumerator CreateButtons<T>(List<T> items, UnityEngine.Object template, Func<GameObject, T, Component> initialize, OrganizerState builtState)
	{
		yield return StartCoroutine(CreateScrollView());

		int gridsNeeded = (items.Count + 3) / 4;
		float gridWidth = container.GetComponent<UIWidget>().localSize.x;

		for (int i = 0; i < gridsNeeded; i++)
		{
			GameObject gridObject = Instantiate(gridTemplate) as GameObject;
			gridObject.name = "GridTemplate: " + i;
			gridObject.transform.parent = scrollViewComp.transform;
			gridObject.transform.localPosition = new Vector3(i * gridWidth, 0, 0);

			UIGrid gridComp = gridObject.GetComponentInChildren<UIGrid>(true);
			UIDragScrollView dragView = gridObject.GetComponentInChildren<UIDragScrollView>(true);
			if (dragView != null)
			{
				dragView.scrollView = scrollViewComp;
			}

			for (int j = i * 4; j < Math.Min(items.Count, (i + 1) * 4); j++)
			{
				GameObject button = Instantiate(template) as GameObject;
				Component item = initialize(button, items[j]);
				if (item != null)
				{
					gridComp.AddChild(item.transform);
				}
				else
				{
					Utilities.Log.Error("MySavedStuffOrganizer: CreateButtons: the template has no " + typeof(T).Name + " view.");
					Destroy(button);
				}
			}

			gridComp.Reposition();
			yield return new WaitForEndOfFrame();
		}

		StateChanged(builtState);
	}

	private IEnumerator CreateScrollView()
	{
		// The old scroll view goes at the end of the frame.
		while (container.childCount != 0)
		{
			yield return new WaitForEndOfFrame();
		}

		GameObject scrollView = Instantiate(scrollViewTemplate) as GameObject;
		scrollView.transform.parent = container;
		scrollView.transform.localPosition = Vector3.zero;

		scrollViewComp = scrollView.GetComponent<UIScrollView>();
		scrollViewComp.panel.SetAnchor(container);
		scrollViewComp.ResetPosition();
		scrollViewComp.UpdatePosition();

		while (scrollViewComp.centerOnChild == null)
		{
			yield return new WaitForEndOfFrame();
		}

		scrollViewComp.centerOnChild.onFinished += OnMovementFinished;
	}

	private void ClearGrids()
	{
		StopAllCoroutines();
		focusedGrid = 0;

		if (container.childCount > 0)
		{
			Destroy(container.GetChild(0).gameObject);
		}
	}

	private void OnMovementFinished()
	{
		if (scrollViewComp.centerOnChild.centeredObject != null && scrollViewComp.centerOnChild.centeredObject.transform.IsChildOf(scrollViewComp.transform))
		{
			focusedGrid = scrollViewComp.centerOnChild.centeredObject.transform.GetSiblingIndex();
			ScrollViewMovementFinished();
		}
	}
}
