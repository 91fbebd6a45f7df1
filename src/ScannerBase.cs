/*
 * Base for scanners that get a target-reporting callback through Init. An AR state is mapped to a
 * lifecycle call: Active activates, Destroying destroys, and any other state deactivates.
 */
using System;

public abstract class ScannerBase : ConfigurationBase
{
    protected Action<ScannerTargetData> addTarget;

    public void Init(Action<ScannerTargetData> addTarget)
    {
        this.addTarget = addTarget;
    }

    protected void RegisterARStateChanged(ARManager.ARStateChangedRegister register)
    {
        // Subclasses pass their registration delegate here to subscribe the state handler.
        register(HandleChangedARState);
    }

    private void HandleChangedARState(ObjectStatus currentState)
    {
        switch (currentState)
        {
            case ObjectStatus.Active:
                Activate();
                break;
            case ObjectStatus.Destroying:
                Destroy();
                break;
            default:
                Deactivate();
                break;
        }
    }
}
