using System.Collections.Generic;

namespace Galdarix.App.AR.TrackerManagers {
	public class TrackerManagerEmpty : ITrackerManager {
		public bool IsTrackerManagerAvailable {
			get {
				return false;
			}
		}

		public bool IsTrackerManagerInitialized {
			get {
				return false;
			}
		}

		public bool IsStateManagerAvailable {
			get {
				return false;
			}
		}

		public bool IsImageTrackerAvailable {
			get {
				return false;
			}
		}

		public bool IsImageTrackerActive {
			get {
				return false;
			}
		}

		public bool IsCloudRecognitionAvailable {
			get {
				return false;
			}
			// The assigned value is discarded, so the getter keeps returning false after any set.
			set {
			}
		}

		public bool IsCloudRecognitionActive {
			get {
				return false;
			}
		}

		/// <summary>
		/// Null here pairs with IsStateManagerAvailable being false; ToggleVuforia checks that flag
		/// before touching the tracker.
		/// </summary>
		public Vuforia.StateManager GetStateManager {
			get {
				return null;
			}
		}

		public bool ReInit(bool initAndStartTrackers) {
			return false;
		}

		public bool StartImageTracking() {
			return false;
		}

		public bool StopImageTracking() {
			return false;
		}

		public bool StartCloudRecognition() {
			return false;
		}

		public bool StopCloudRecognition() {
			return false;
		}

		public bool StopAndClearTrackables(bool restartCloudRecognition) {
			return false;
		}

		public bool ResetExtendedTracking() {
			return false;
		}

		public Vuforia.ImageTargetBehaviour EnableTracking(Vuforia.TargetFinder.TargetSearchResult result) {
			return null;
		}

		/// <summary>
		/// Returns null rather than an empty sequence, so callers must check for null before
		/// enumerating.
		/// </summary>
		public IEnumerable<Vuforia.DataSet> GetDataSets() {
			return null;
		}

		public bool IsDataSetActive(Vuforia.DataSet dataSet) {
			return false;
		}

		public bool ActivateDataSet(Vuforia.DataSet dataSet) {
			return false;
		}

		public bool DeActivateDataSet(Vuforia.DataSet dataSet) {
			return false;
		}

		public Vuforia.DataSet CreateDataSet() {
			return null;
		}

		public bool StartExtendedTracking(Vuforia.ExtendedTrackable trackable) {
			return false;
		}

		public bool StopExtendedTracking(Vuforia.ExtendedTrackable trackable) {
			return false;
		}

		public bool SetPersistentMode(bool on) {
			return false;
		}
	}
}
