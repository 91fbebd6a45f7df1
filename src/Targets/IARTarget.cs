using System;
using Targets.Chapters;
using Targets.Chapters.Data;
using TrackingEffects;
using UnityEngine;


namespace Targets
{
    /// <summary>
    /// Used to give a low-level definition of required variables needed 
    /// for all targets.
    /// </summary>
    public interface IARTarget : IRegisterTarget
    {
        /// <summary>
        /// DateTime is a value type, so this is never null, even before tracking has been lost.
        /// </summary>
        DateTime LastTrackingLost { get; }

        Type OriginType { get; }

        TrackingStatus CurrentTrackingStatus { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has tracking enabled.
        /// Do not use TrackingStatus.State as this is not correctly updated at times when we may need to know.
        /// </summary>
        /// <value><c>true</c> if this instance has tracking enabled; otherwise, <c>false</c>.</value>
        bool ExtendedTracking { get; }

        /// <summary>
        /// The callbacks passed here carry the chapter download and decompress notifications.
        /// </summary>
        void Activate( TrackingEffects.ITrackingEffectsCallbacks effectsCallbacks );

        void Deactivate();

        void ExtendedTracked();

        void Dispose();
    }

}
