/*
 * Declares a slide show's play direction, which includes a Stopped state, and two interfaces for
 * slide shows that take drags or presses.
 */
using UnityEngine;
using Experience;
using Utilities;


namespace Experience
{
    namespace SlideShow
    {
        public enum PlayDirection
        {
            Forward,
            Reverse,
            Stopped
        }

        public interface IDraggableSlideShow
        {
            void SlideDragStarted();
            void SlideDrag( float delta );
        }
        public interface ITouchableSlideShow
        {
            void SlidePressed( bool pressStarted );
        }
    }
}
