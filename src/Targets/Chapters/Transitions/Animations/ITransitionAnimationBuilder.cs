using UnityEngine;

namespace Targets.Chapters.Transitions.Animations
{
    /// <summary>
    /// Direction here is the transitions enum, In or Out. PrePlayEvent and PostPlayEvent take no
    /// arguments, so any object they act on has to be held by the builder itself.
    /// </summary>
    public interface ITransitionAnimationBuilder
    {
        /// <summary>
        /// Creates an animation for the specified transition GO on the specified target.
        /// </summary>
        /// <returns>The animation.</returns>
        /// <param name="transitionGameObject">Transition game object.</param>
        /// <param name="behaviorGameObject">Behavior game object.</param>
        /// <param name="targetGameObject">Target game object.</param>
        /// <param name="direction">Direction of the transition.</param>
        AnimationClip BuildAnimation( UnityEngine.GameObject transitionGameObject, UnityEngine.GameObject behaviorGameObject, GameObject targetGameObject, Direction direction );

        /// <summary>
        /// This allows someone to pass an object just before it animates.
        /// An example of this would be a Text Mesh YOu need a color appied to the parent but the material
        /// to the TextMesh itself.
        /// </summary>
        void PrePlayEvent();

        /// <summary>
        /// This allows someone to pass an object just after it animates.
        /// </summary>
        void PostPlayEvent();

        /// <summary>
        /// Reset the specified GameObject passed.
        /// </summary>
        /// <param name="go">Go.</param>
        void Reset( GameObject go );
    }
}
