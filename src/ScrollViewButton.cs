/*
 * Pages an NGUI scroll view one direct child at a time, and disables the previous or next button
 * at either end. Awake records each child pane together with the PurchasableButtons inside it, and
 * Start waits until the scroll view's centerOnChild exists before it hooks its onFinished event
 * and recenters. If EvmevanManager's preIndexGetMore flag is set, the view then jumps once to the
 * pane holding the selected book and clears the flag. NextPage and PreviousPage find the centered
 * pane's index and center on its neighbour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ScrollViewButton : MonoBehaviour {

    /// <summary>
    /// Wrapping the list in a serializable struct lets paneItems keep one list of purchasables per
    /// pane as a serialized field.
    /// </summary>
    [System.Serializable]
    private struct PaneItem {
        public List<PurchasableButton> purchasables;
    }

    public UIScrollView scrollView;

    [SerializeField]
    private List<Transform> children = new List<Transform>();
    [SerializeField]
    private List<PaneItem> paneItems = new List<PaneItem>();

    public UIButton previousButton;
    public UIButton nextButton;

    void Awake() {
        if (scrollView == null) {
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (scrollView == null) {
                Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " object in order to work", this);
                enabled = false;
                return;
            }
        }

        // Only direct children of the scroll view count as pages, while purchasables are collected
        // from any depth under each child.
        for (int i = 0; i < scrollView.transform.childCount; i++) {
            Transform child = scrollView.transform.GetChild(i);
            children.Add(child);
            PaneItem p = new PaneItem();
            p.purchasables = child.gameObject.GetComponentsInChildren<PurchasableButton>().ToList();

            paneItems.Add(p);
        }
    }

    // Use this for initialization
    void Start() {
        StartCoroutine(FindCenter());
    }

    void ScrollViewFinished() {
        if (previousButton == null || nextButton == null) {
            return;
        }

        // IndexOf returns -1 when the centered object is not a direct child, and both buttons are
        // then enabled. With three panes, index 2 enables previous and disables next, while a
        // single pane disables both buttons.
        int index = children.IndexOf(scrollView.centerOnChild.centeredObject.transform);

        if (index == 0) {
            previousButton.isEnabled = false;
        } else {
            previousButton.isEnabled = true;
        }

        if (index == children.Count - 1) {
            nextButton.isEnabled = false;
        } else {
            nextButton.isEnabled = true;
        }

        // Whenever the first pane ends up centered, the scroll view's transform is snapped back to
        // its origin.
        if (scrollView.transform.localPosition != Vector3.zero &&
            children.IndexOf(scrollView.centerOnChild.centeredObject.transform) == 0) {
            scrollView.transform.localPosition = Vector3.zero;
        }
    }

    IEnumerator FindCenter() {
        while (scrollView.centerOnChild == null) {
            yield return new WaitForEndOfFrame();
        }

        // The handler is subscribed before Recenter, so the first centering already sets the
        // buttons.
        scrollView.centerOnChild.onFinished += ScrollViewFinished;
        yield return new WaitForEndOfFrame();
        scrollView.centerOnChild.Recenter();
        yield return new WaitForEndOfFrame();


        if (scrollView.transform.localPosition != Vector3.zero) {
            scrollView.transform.localPosition = Vector3.zero;
        }

        if (EvmevanManager.Instance.preIndexGetMore) {
            int index = GetPaneIndex(EvmevanManager.Instance.bookIDSelected);
            // Index 0 is skipped because the view was just reset to the first pane.
            if (index != 0) {
                scrollView.centerOnChild.CenterOn(children[index]);
            }

            EvmevanManager.Instance.preIndexGetMore = false;
        }

    }

    /// <summary>
    /// Every "Book" substring is removed first. For example, "Book3" becomes "3", and the earliest
    /// pane that has any purchaseID containing "3" wins. An empty ID or no match returns 0.
    /// </summary>
    int GetPaneIndex(string desiredBook) {
        if (!string.IsNullOrEmpty(desiredBook)) {
            string newDesiredBook = desiredBook.Replace("Book", string.Empty);
            for (int i = 0; i < paneItems.Count; i++) {
                PaneItem pane = paneItems[i];
                foreach (var purchasable in pane.purchasables) {
                    if (purchasable.purchaseID.Contains(newDesiredBook)) {
                        return i;
                    }
                }
            }
        }

        Debug.LogError("Desired Book was empty");
        return 0;
    }

    #region UI BUTTON HANDLERS

    public void NextPage() {
        if (scrollView != null && scrollView.panel != null) {
            // An index of -1 (centered object not a direct child) makes NextPage move to
            // children[0], while PreviousPage does nothing at 0 or -1.
            int index = children.IndexOf(scrollView.centerOnChild.centeredObject.transform);
            if (index < children.Count - 1) {
                scrollView.centerOnChild.CenterOn(children[index + 1]);
            }
        }
    }

    public void PreviousPage() {
        if (scrollView != null && scrollView.panel != null) {
            int index = children.IndexOf(scrollView.centerOnChild.centeredObject.transform);
            if (index > 0) {
                scrollView.centerOnChild.CenterOn(children[index - 1]);
            }
        }
    }
    #endregion
}
