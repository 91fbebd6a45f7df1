/*
 * Two choices, Disable and Persist, for what happens when tracking is lost.
 */
namespace Targets
{
    public enum TrackingLossAction { Disable, Persist }
}
