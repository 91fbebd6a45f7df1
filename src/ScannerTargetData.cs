/*
 * Abstract scanner target description. Create receives the four tracking callbacks, plus one
 * callback taking the created target with its data and one taking the data on failure.
 */
using Targets;

public abstract class ScannerTargetData
{
    public abstract void Create(TargetManager.TrackingUpdate<IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<IInitializableTarget> trackingLost,
        TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed,
        System.Action<IInitializableTarget, ScannerTargetData> addTarget, System.Action<ScannerTargetData> targetCreationFailed);
}
