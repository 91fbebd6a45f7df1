using UnityEngine;

namespace Targets
{
    /// <summary>
    /// We separate the target GameObject for serialization reasons
    /// in this regard we want to temporarily declare a component that
    /// can be ripped out when it's time to actually serialize this.
    /// </summary>
    public interface ITargetTransform
    {
        UnityEngine.Transform Transform { get; }

        /// <summary>
        /// A Vector2 whose units the interface does not fix.
        /// </summary>
        Vector2 Size { get; }
    }
}
