using System;
using UnityEngine;

namespace Targets.Chapters.Transitions
{
    /// <summary>
    /// A separate enum from AnimationOrTween.Direction; the namespace in scope decides which one a
    /// file refers to.
    /// </summary>
    public enum Direction { In, Out };

    /// <summary>
    /// PrepareTransition reports through its bool whether preparation worked, and Play reports
    /// completion only through its callback.
    /// </summary>
    public interface ITransition
    {
        /// <summary>
        /// Prepares the input transition.
        /// </summary>
        /// <returns><c>true</c>, if input transition was prepared, <c>false</c> otherwise.</returns>
        /// <param name="transitionGameObject">Transition game object.</param>
        /// <param name="behaviorGameObject">Behavior game object.</param>
        /// <param name="direction">Direction of the transition.</param>
        bool PrepareTransition(GameObject transitionGameObject, GameObject behaviorGameObject, Direction direction);

        /// <summary>
        /// Play the specified transition on the given objects.
        /// The transition should NOT have a waitFor for a delay as this starts all animations and are playing simultaneously.
        /// </summary>
        /// <param name="transitionCompleteCallback">Transition complete callback.</param>
        void Play(Action transitionCompleteCallback);
    }
}
