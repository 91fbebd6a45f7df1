/*
 * Removes intro pages before the queue runs, then enables the queue. Each bit set in
 * UIManager.introPageFilter hides the page at that index, e.g. a filter of 5, bits 0 and 2, drops
 * the first and third views.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace UI.AppMenu.Intro {
  /// <summary>The parent node that owner all of our Intro pages.</summary>
  /// <seealso cref="UI.AppMenu.SwipeView.ViewQueue"/>
  [RequireComponent(typeof(DraggableViewQueue))]
  public class IntroPageFilter : MonoBehaviour {
    #region MonoBehaviour
    private void OnEnable() {
      DraggableViewQueue queue = GetComponent<DraggableViewQueue>();
      if(queue == null) {
        Utilities.Log.Error("IntroPageFilter: OnEnable: Could not find the component DraggableViewQueue.");
        return;
      }
      if (UIManager.introPageFilter != 0) {
        List<ViewQueueEntry> filteredViews = new List<ViewQueueEntry>();
        for (int i = 0, iLength = queue.views.Length; i < iLength; ++i) {
          int mask = 1 << i;
          // Indexes are relative to the array as it is now, so a further OnEnable filters the
          // already shortened array again.
          if ((mask & UIManager.introPageFilter) == 0) {
            filteredViews.Add(queue.views[i]);
          }
        }
        queue.views = filteredViews.ToArray();
      }
      queue.enabled = true;
    }
    #endregion
  }
}
