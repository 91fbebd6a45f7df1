/*
 * Abstract step run by an EvmevanProcessor: Initialize subscribes Process to the processor's
 * OnEffectActivated, so it receives each extracted texture, and Deinitialize clears Ready and
 * unsubscribes.
 */
using UnityEngine;
using Targets;

public abstract class EvmevanSubProcess : MonoBehaviour
{

    [SerializeField]
    private bool ready;

    protected EvmevanProcessor processorManager;

    public string crayonID;
    public bool Ready
    {
        get
        {
            return ready;
        }
        // Only subclasses set it; the processor's PrepareSubProcesses waits for it to become true.
        protected set
        {
            ready = value;
        }
    }

    public virtual void Initialize(EvmevanProcessor processor)
    {
        processorManager = processor;
        processorManager.OnEffectActivated += Process;
        Debug.LogWarning("Initializing:" + GetType().ToString());

    }
    public virtual void Process(Texture2D texture)
    {


    }

    public virtual void Deinitialize()
    {
        Ready = false;
        processorManager.OnEffectActivated -= Process;
    }
}
