/*
 * Abstract Timer subclass that gives each tracked event a readonly integer id, set once through
 * its constructor.
 */
using UnityEngine;
namespace AnalyticsWrapperInternal {
    public abstract class TrackedEvent : Timer {
        public readonly int id;

        protected TrackedEvent(int id) {
            this.id = id;
        }
    }
}
