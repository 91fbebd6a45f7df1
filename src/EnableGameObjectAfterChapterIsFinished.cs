using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is meant to enable game objects once the current chapter matches the chapter property,
/// or as soon as the current chapter finishes.
/// </summary>
public class EnableGameObjectAfterChapterIsFinished : MonoBehaviour {

	public List<GameObject> enableObjects = new List<GameObject>();

	// This chapter is not a chapter, this chapter is a flag that tells this class
	// to enable a given game object
	public int enableGameObjectOnChapter = -1;

	void OnEnable() 
	{
		// Is the current chapter, this one
		if(EvmevanManager.Instance.CurrentTarget.CurrentChapter == enableGameObjectOnChapter)
		{
			HandleOnChangeChaptersFinished();
		}
		// Is not the current chapter, wait for it to finish
		else
		{
			// Subscribe only when the chapters differ. The handler unsubscribes itself, so the
			// objects are enabled once per subscription.
			EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished += HandleOnChangeChaptersFinished;
		}
	}

	void OnDisable()
	{
		// A component disabled or destroyed before the chapter finishes enables nothing later.
		if(EvmevanManager.Instance != null && EvmevanManager.Instance.CurrentTarget != null)
			EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished -= HandleOnChangeChaptersFinished;
	}

	void OnApplicationPause(bool pause)
	{
		// Pausing drops the subscription. Resuming does not call OnEnable, so the objects then
		// appear only if this component is enabled again.
		if(pause)
			EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished -= HandleOnChangeChaptersFinished;
	}

	void HandleOnChangeChaptersFinished()
	{
		foreach(GameObject item in enableObjects)
			item.SetActive(true);

		// Removing a handler that was never added is harmless for C# events. This covers the
		// direct call from OnEnable.
		EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished -= HandleOnChangeChaptersFinished;
	}

}
