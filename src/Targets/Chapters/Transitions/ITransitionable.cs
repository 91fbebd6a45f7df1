using System;
using UnityEngine;

namespace Targets.Chapters.Transitions
{
    /// <summary>
    /// Interface defining transitionable GameObject.
    /// </summary>
    public interface ITransitionable
    {
        /// <summary>
        /// Matches the name property of Unity objects, so a MonoBehaviour implementer satisfies it
        /// through the inherited property with no extra code. PrepareToActivate answers through its
        /// callback, passing the ITransitionable itself and a GameObject.
        /// </summary>
        string name { get; }

        /// <summary>
        /// The transition game object.
        /// If this is null then nothing happens.
        /// </summary>
        /// <value>The transition game object.</value>
        GameObject transitionGameObject { get; }

        /// <summary>
        /// Ensure that the ITransitionable is ready to be transitioned in.
        /// </summary>
        /// <param name="preparationCompleteCallback">Preparation complete callback.</param>
        void PrepareToActivate( Action<ITransitionable, GameObject> preparationCompleteCallback );

        /// <summary>
        /// Activate the ITransitionable using the specified location.
        /// </summary>
        /// <param name="location">Location.</param>
        void Activate( ExperienceLocation location );

        /// <summary>
        /// Deactivate the ITransitionable using the specified reason.
        /// </summary>
        /// <param name="reason">Reason.</param>
        void Deactivate( AExperience.DeactivationReason reason );
    }
}
