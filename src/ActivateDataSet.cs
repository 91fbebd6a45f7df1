/*
 * Stages a dataset, a book icon and a book ID on the shared EvmevanManager singleton when the
 * button is clicked. When swapDatasetsNow is set, it then runs a coroutine that shows a loading
 * prompt, activates the staged dataset, waits one second and switches the application to the AR
 * state. The prompt is cleared by whichever comes first: the next finished menu transition or an
 * application pause. ClearPrompt then detaches both handlers. OnEnable empties the selected book
 * ID, so other panels see no selection until a swap happens.
 */
using UnityEngine;
using System.Collections;

public class ActivateDataSet : MonoBehaviour, IHasOnClick {

	public Texture2D bookIcon;
    public EvmevanDataSet selectedDataset;
  	public string bookID;
	public bool swapDatasetsNow = true;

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

    void OnEnable()
    {
		EvmevanManager.Instance.bookIDSelected = string.Empty;
    }

    void OnClick()
	{	
		// The click proceeds when the chosen dataset differs from the active one, and always when
		// nothing is active (NONE).
		if(EvmevanManager.Instance.ActiveEvmevanSet != selectedDataset || EvmevanManager.Instance.ActiveEvmevanSet == EvmevanDataSet.NONE)
		{
			// Each staged value is overwritten only when this button supplies one, so a field left
			// empty here keeps whatever an earlier button staged.
			if(selectedDataset != EvmevanDataSet.NONE)
				EvmevanManager.Instance.datasetToBeSelected = selectedDataset;

			if(bookIcon != null)
				EvmevanManager.Instance.bookIconToBeSelected = bookIcon;

			if(!string.IsNullOrEmpty(bookID))
				EvmevanManager.Instance.bookIDToBeSelected = bookID;

			if(swapDatasetsNow){
				StartCoroutine("SwapDatasets");	
			}
		} else{
			Debug.LogError("Active Evmevan Dataset is already: " + selectedDataset.ToString());
		}

	}

	IEnumerator SwapDatasets()
	{
		// The datasetSwapping flag stays true until ClearPrompt runs.
		EvmevanManager.Instance.datasetSwapping = true;
        EvmevanManager.Instance.PromptManager.CreatePrompt(EvmevanManager.Instance.bookIconToBeSelected, string.Empty, Localization.Get ("loadingBookMessage"));

        ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;

        // The staged book ID becomes the selected one before activation, so anything reacting to
        // the dataset change can already read it.
        EvmevanManager.Instance.bookIDSelected = EvmevanManager.Instance.bookIDToBeSelected;
		EvmevanManager.Instance.ActivateDataset(EvmevanManager.Instance.datasetToBeSelected);
		yield return new WaitForSeconds(1f);
        UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);

        // Subscribed only after the state change is requested, so the prompt is cleared by the
        // transition this swap causes.
        UIManager.AppMenuTransitionFinished += ClearPrompt;

        yield break;
	}

    void DoOnApplicationPause(bool pause)
    {
        if (pause)
        {
            ClearPrompt(string.Empty);
        }
    }

    void ClearPrompt(string str)
    {
        if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null)
        {
            EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
        }

        // The flag is reset even when no prompt controller exists.
        EvmevanManager.Instance.datasetSwapping = false;

        // Once its prompt is cleared, later transitions and pauses leave other prompts alone.
        UIManager.AppMenuTransitionFinished -= ClearPrompt;
        ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
    }

    void OnDestroy()
    {
        // Detaching here keeps the static events from calling back into a destroyed component.
        UIManager.AppMenuTransitionFinished -= ClearPrompt;
        ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
    }
}
