/*
 * Builds the help page picker for the book chosen in EvmevanManager. Awake gathers that book's
 * saved characters and its page list from the fail-safe manifest, then picks a starting state.
 * Setting State to a new value announces Transitioning, destroys the old scroll view and starts a
 * coroutine. That coroutine waits for the old view to go, creates a fresh one and, for pages,
 * fills it with a row of grids holding up to four thumbnails each before announcing Pages.
 * MoveScrollPanel and the centering callback both keep focusedGrid equal to the index of the grid
 * currently centered.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;

public class HelpSelectPageOrganizer : MonoBehaviour
{
    /// <summary>
    /// Serialized backing value. If it already equals the state Awake asks for, the setter only
    /// warns and no grids get built.
    /// </summary>
    [SerializeField]
    private OrganizerState state;

    public List<UnityEngine.Object> bookLogos = new List<UnityEngine.Object>();

    public string currentBook;
    public List<CharacterSaveData> savedCharacters = new List<CharacterSaveData>();
    public List<PageHelperItem> pageItems = new List<PageHelperItem>();

    public UnityEngine.Object characterTemplate;
    public UnityEngine.Object pageTemplate;
    public UnityEngine.Object gridTemplate;
    public UnityEngine.Object scrollViewTemplate;

    public Transform container;
    public UIWidget logoHolder;
    public UIScrollView scrollViewComp;

    /// <summary>
    /// Number of four-slot grids for the current list. It is set once the new scroll view exists
    /// and keeps the previous build's value until then.
    /// </summary>
    private int gridsNeeded;

    [SerializeField]
    private int focusedGrid;

    public event Action<OrganizerState> OnChangedStateEvent
    {
        // Removing before adding means a handler subscribed twice through this accessor is still
        // called once per event.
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

    /// <summary>
    /// Both private events start with an empty delegate, so invoking them never hits null;
    /// OnMovementFinished relies on this because it invokes without a check.
    /// </summary>
    private event Action<OrganizerState> StateChanged = delegate { };

    private event Action ScrollViewMovementFinished = delegate { };

    public OrganizerState State
    {
        get
        {
            return this.state;
        }
        set
        {
            // Only a real change rebuilds; assigning the current value is a logged no-op.
            if (this.state != value)
            {
                this.state = value;
                this.ChangeState(this.state);
            }
            else
            {
                Debug.LogWarning("Already in that state.");
            }
        }
    }

    public int CurrentGridCount
    {
        get
        {
            return this.gridsNeeded;
        }
    }

    public int FocusedGrid
    {
        get
        {
            return this.focusedGrid;
        }
    }

    public void StopProcesses()
    {
        this.StopAllCoroutines();
    }

    public void MoveScrollPanel(bool forward)
    {
        if ((scrollViewComp != null) && (scrollViewComp.transform.childCount > 0))
        {
            if (forward)
            {
                // The scroll view's children are the grids, so the last valid index is childCount
                // - 1. With 3 grids and focus 2, a forward move does nothing.
                if ((this.focusedGrid + 1) <= (scrollViewComp.transform.childCount - 1))
                {
                    this.scrollViewComp.centerOnChild.CenterOn(scrollViewComp.transform.GetChild(this.focusedGrid + 1));
                    this.focusedGrid += 1;
                }
            }
            else
            {
                if ((this.focusedGrid - 1) >= 0)
                {
                    this.scrollViewComp.centerOnChild.CenterOn(scrollViewComp.transform.GetChild(this.focusedGrid - 1));
                    this.focusedGrid -= 1;
                }
            }
        }
    }

    void Awake()
    {
        currentBook = EvmevanManager.Instance.bookIDSelected;
        savedCharacters = EvmevanManager.Instance.Manifest.SavedCharacters.Where(c => c.BookID == this.currentBook).ToList<CharacterSaveData>();

        BookHelperData failSafeBookData = FailSafeManifest.failSafeData.bookHelperList.FirstOrDefault<BookHelperData>(b => b.bookName == currentBook);

        if (failSafeBookData != null)
        {
            pageItems = failSafeBookData.pageHelperList;
        }

        // Transitioning doubles as "no preset". Writing it back consumes the preset, so the next
        // load falls back to Pages.
        if (EvmevanManager.Instance.preSetOrganizerState != OrganizerState.Transitioning)
        {
            State = EvmevanManager.Instance.preSetOrganizerState;
            EvmevanManager.Instance.preSetOrganizerState = OrganizerState.Transitioning;
        }
        else
        {
            this.State = OrganizerState.Pages;
        }
    }

    private void ChangeState(OrganizerState inboundState)
    {
        if (this.StateChanged != null)
        {
            // Listeners hear Transitioning before the old content goes away; the closing Pages
            // event comes only from GeneratePageButtons.
            this.StateChanged(OrganizerState.Transitioning);
        }

        // ClearGrids stops every coroutine on this component, so it must run before the new build
        // coroutine starts. Any state other than Characters or Pages only clears.
        this.ClearGrids();

        if (inboundState == OrganizerState.Characters)
        {
            this.StartCoroutine(this.CreateCharacterButtons());
        }
        else if (inboundState == OrganizerState.Pages)
        {
            this.StartCoroutine(this.CreatePrintableButtons());
        }
    }

    private IEnumerator CreateCharacterButtons()
    {
        if (savedCharacters != null)
        {
            yield return StartCoroutine(this.CreateScrollView());
            // Ceiling division by four slots: 9 characters give 2 + 1 = 3 grids, while 8 give
            // exactly 2.
            this.gridsNeeded = (savedCharacters.Count / 4) + ((savedCharacters.Count % 4) == 0 ? 0 : 1);
        }
    }

    private IEnumerator CreatePrintableButtons()
    {
        if (pageItems != null)
        {
            yield return StartCoroutine(this.CreateScrollView());
            // Same count for pages. With 0 pages no grid is made, but Pages is still announced at
            // the end.
            this.gridsNeeded = (pageItems.Count / 4) + ((pageItems.Count % 4) == 0 ? 0 : 1);

            yield return StartCoroutine(GeneratePageButtons(gridsNeeded));
        }
    }

    private IEnumerator GeneratePageButtons(int gridsRequired)
    {
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < gridsRequired; i++)
        {
            // Each grid is parented to the scroll view, so its sibling index matches i and the
            // focus index.
            GameObject gridObject = Instantiate(gridTemplate) as GameObject;
            gridObject.name = "GridTemplate: " + i;
            gridObject.transform.parent = scrollViewComp.transform;

            UIGrid gridComp = gridObject.GetComponentInChildren<UIGrid>(true);
            UIDragScrollView dragView = gridObject.GetComponentInChildren<UIDragScrollView>();
            dragView.scrollView = scrollViewComp;

            yield return new WaitForEndOfFrame();

            // Grid i sits i container widths to the right. With a 1024-wide container, grid 2
            // starts at x = 2048.
            gridObject.transform.localPosition = new Vector3(i * container.GetComponent<UIWidget>().localSize.x, 0, 0);

            for (int j = 0; j < 4; j++)
            {
                // Slots fill in order, so grid 2 slot 1 holds page 9. With 9 pages, grid 2 gets
                // only page 8 and skips its other three slots.
                int pageIndex = (i * 4) + j;

                if (pageIndex >= pageItems.Count)
                {
                    continue;
                }

                GameObject curButton = Instantiate(pageTemplate, gridObject.transform.localPosition, Quaternion.identity) as GameObject;

                PageHelperItem pageItem = pageItems[pageIndex];

                HelpPageThumbnails pageSelectThumbnails = curButton.GetComponentInChildren<HelpPageThumbnails>(true);
                curButton.name = pageItem.name;

                // Only buttons carrying a HelpPageThumbnails are initialized and added to the
                // grid.
                if (pageSelectThumbnails != null)
                {
                    pageSelectThumbnails.Initialize(pageItem, scrollViewComp, true);

                    gridComp.AddChild(pageSelectThumbnails.transform);
                }

                yield return new WaitForEndOfFrame();
            }

            // Lays out the grid once all of its children have been added.
            gridComp.Reposition();
            gridComp.repositionNow = true;
        }

        Debug.Log("Page Buttons Finished....");

        if (this.StateChanged != null)
        {
            this.StateChanged(OrganizerState.Pages);
        }
    }

    private IEnumerator CreateScrollView()
    {
        // Destroy from ClearGrids takes effect at the end of the frame, so this waits until the
        // old scroll view is really gone before creating its replacement.
        while (container.childCount != 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (container.childCount == 0)
        {
            Debug.LogWarning("Creating new ScrollView");

            GameObject _scrollView = Instantiate(this.scrollViewTemplate) as GameObject;
            _scrollView.transform.parent = container.transform;
            _scrollView.transform.localPosition = Vector3.zero;

            scrollViewComp = _scrollView.GetComponent<UIScrollView>();

            // Anchors the panel to the same container whose width sets the grid spacing.
            scrollViewComp.panel.SetAnchor(container);

            scrollViewComp.ResetPosition();
            scrollViewComp.UpdatePosition();

            // The centering component may not be there yet, so this polls each frame before
            // hooking its finished callback.
            while (scrollViewComp.centerOnChild == null)
            {
                Debug.LogWarning("Waiting....");
                yield return new WaitForEndOfFrame();
            }

            scrollViewComp.centerOnChild.onFinished += this.OnMovementFinished;
        }

        yield return new WaitForEndOfFrame();
    }

    private void ClearGrids()
    {
        this.StopProcesses();
        this.focusedGrid = 0;

        if (this.container.childCount > 0)
        {
            // Only the first child is destroyed because the container holds just the scroll view
            // made by CreateScrollView, which owns the grids and buttons.
            Destroy(container.GetChild(0).gameObject);
            Debug.LogWarning("Finished Clearing Grids...");
        }
    }

    private void OnMovementFinished()
    {
        // A centered object outside the scroll view is ignored. Otherwise its sibling index
        // becomes the focused grid and listeners are told the movement ended.
        if (this.scrollViewComp.centerOnChild.centeredObject != null && this.scrollViewComp.centerOnChild.centeredObject.transform.IsChildOf(this.scrollViewComp.transform))
        {
            this.focusedGrid = this.scrollViewComp.centerOnChild.centeredObject.transform.GetSiblingIndex();
            this.ScrollViewMovementFinished();
        }
    }
}
