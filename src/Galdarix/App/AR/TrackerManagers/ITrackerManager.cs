/*
 * Controls Vuforia tracking through one interface. Flags report whether the tracker manager, the
 * state manager, image tracking and cloud recognition are available or active. Calls start and
 * stop image tracking and cloud recognition, manage data sets, and start or stop extended tracking
 * per trackable, and most return a bool for success.
 */
using System.Collections.Generic;
using Vuforia;

namespace Galdarix.App.AR.TrackerManagers
{
    public interface ITrackerManager
    {
        bool IsTrackerManagerAvailable { get; }

        bool IsStateManagerAvailable { get; }

        bool IsImageTrackerAvailable { get; }

        bool IsImageTrackerActive { get; }

        bool IsCloudRecognitionAvailable { get; }

        bool IsCloudRecognitionActive { get; }

        StateManager GetStateManager { get; }

        bool ReInit( bool initAndStartTrackers );

        bool StartImageTracking();

        bool StopImageTracking();

        bool StartCloudRecognition();

        bool StopCloudRecognition();

        bool StopAndClearTrackables( bool restartCloudRecognition );

        bool ResetExtendedTracking();

        /// <summary>
        /// Turns a cloud recognition search result into a tracked ImageTargetBehaviour.
        /// </summary>
        ImageTargetBehaviour EnableTracking( TargetFinder.TargetSearchResult result );

        IEnumerable<DataSet> GetDataSets();

        bool ActivateDataSet( DataSet dataSet );

        DataSet CreateDataSet();

        bool IsDataSetActive( DataSet dataSet );

        bool StartExtendedTracking( ExtendedTrackable trackable );

        bool StopExtendedTracking( ExtendedTrackable trackable );

        bool SetPersistentMode( bool on );
    }
}
