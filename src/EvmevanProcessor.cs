/*
 * Abstract base component for an effect attached to a Target. Initialize stores the target and
 * hooks the extractor's OnTargetExtracted. PrepareSubProcesses then readies each subprocess in
 * turn and either asks for a new extraction or, in the UI states listed in nonExtractionStates,
 * fires the effect at once with the target's already extracted texture. Extracted textures reach
 * subprocesses through ActivateEffect, which they join via OnEffectActivated, and Deinitialize
 * drops those subscribers and tears the subprocesses down over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Targets;

public abstract class EvmevanProcessor : MonoBehaviour
{
	
    /// <summary>
    /// UIManager.CurrentState names, matched exactly, in which PrepareSubProcesses reuses the
    /// existing texture instead of extracting.
    /// </summary>
    public HashSet<string> nonExtractionStates = new HashSet<string>()
    {
        "SavedCharacters",
        "Vision4DPlacement",
        "Vision4DTracking",
        "SelfieMode",
        "SelfieModeWithoutCameraButton",
        "CharacterSelectionScreen",
        "FailSafeExperienceMode",
        "HelpAlignPicture"
    };
    [SerializeField]
    List<EvmevanSubProcess> subProcessors = new List<EvmevanSubProcess>();

    protected virtual event Action<Texture2D> ActivateEffect = delegate { };

    public virtual event Action<Texture2D> OnEffectActivated
    {
        add
        {
            // Removing first means a handler added twice is still called only once per effect.
            ActivateEffect -= value;
            ActivateEffect += value;
        }
        remove
        {
            ActivateEffect -= value;
        }
    }
    Target target;
    [SerializeField]
    protected bool ready;
    public TargetExtractor Extractor
    {
        get
        {
            // Returns null in instant-on and selfie modes; otherwise reading the property adds a
            // TargetExtractor to this GameObject if none exists.
            if (EvmevanManager.Instance.State == EvmevanManagerState.InstantOnMode || EvmevanManager.Instance.State == EvmevanManagerState.SelfieMode)
            {
                Debug.LogWarning("Cant Access extractor durring instant on or selfie mode..");
                return null;
            }
            if (gameObject.GetComponent<TargetExtractor>() != null)
            {
                return gameObject.GetComponent<TargetExtractor>();
            }
            else
            {
                gameObject.AddComponent<TargetExtractor>();
                return gameObject.GetComponent<TargetExtractor>();
            }
        }
    }
    public Target Target
    {
        get
        {
            return target;
        }
    }
    public List<EvmevanSubProcess> SubProcessors
    {
        get
        {
            return subProcessors;
        }
    }
    public bool Ready
    {
        get
        {
            return ready;
        }
    }

    public virtual void Initialize(Target parentTarget)
    {
        target = parentTarget;
        if (Extractor != null)
        {
            Extractor.OnTargetExtracted += OnTextureAcquired;
        }
        // Replaces the list, so any subprocesses added before this call, including serialized
        // ones, are dropped.
        subProcessors = new List<EvmevanSubProcess>();
        Debug.Log("Initializing====> " + GetType().ToString());

    }
    public virtual void Activate()
    {

        // Extraction runs only when every subprocess is Ready; an empty list counts as all ready.
        if (!subProcessors.Exists(p => !p.Ready))
        {
            if (Extractor != null)
            {
                Extractor.ExtractTarget();
                Debug.LogWarning("Activated Effect!!!");
            }
        }
        else
        {

            Debug.LogError("Fail....");
        }

    }
    protected virtual IEnumerator PrepareSubProcesses()
    {

        foreach (EvmevanSubProcess curSubProcess in subProcessors)
        {
            curSubProcess.Initialize(this);
            // Subprocesses are readied one at a time; one that never becomes Ready holds this
            // coroutine forever.
            while (!curSubProcess.Ready)
            {
                yield return new WaitForEndOfFrame();
            }

        }
        if (!nonExtractionStates.Contains(UIManager.CurrentState))
        {
            Activate();
        }
        else
        {
            ActivateEffect(target.ExtractedTexture);
        }

    }
    public virtual void Deinitialize()
    {
        if (ready)
        {
            // Setting the event to null drops all subscribers, which is why OnTextureAcquired
            // checks it for null.
            ActivateEffect = null;
            // Teardown runs only for a ready processor, and the coroutine needs an active
            // GameObject to start; ready is cleared either way.
            if (subProcessors.Count > 0 && gameObject.activeSelf)
            {
                StartCoroutine(ClearSubProcessors());
                Debug.LogWarning("Deinitialized: " + GetType().ToString() + " : on " + gameObject.name);
            }
        }
        ready = false;
    }
    IEnumerator ClearSubProcessors()
    {

        for (int i = 0; i < subProcessors.Count; ++i)
        {
            EvmevanSubProcess process = subProcessors[i];
            process.Deinitialize();
            Destroy(process);
            // Destroy takes effect at the end of the frame, so the reference is still non-null
            // here; the loop waits only while the subprocess stays Ready after Deinitialize.
            while (process != null && process.Ready)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        subProcessors.Clear();
        subProcessors.TrimExcess();


    }

    void OnTextureAcquired(Texture2D t)
    {

        if (ActivateEffect != null)
        {

            ActivateEffect(t);
        }

    }

}
