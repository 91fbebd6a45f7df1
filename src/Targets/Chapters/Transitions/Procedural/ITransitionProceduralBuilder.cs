/*
 * Builds a procedural transition for the transition, behavior and target objects in one direction.
 * Play calls back when the transition is done, and both calls return a bool.
 */
using System;
using UnityEngine;

namespace Targets.Chapters.Transitions.Procedural
{
    public interface ITransitionProceduralBuilder
    {
        bool Build( UnityEngine.GameObject transitionGameObject, UnityEngine.GameObject behaviorGameObject, GameObject targetGameObject, Direction direction );

        bool Play( Action doneCallback );
    }
}
