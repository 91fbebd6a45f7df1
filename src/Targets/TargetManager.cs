using System;
using System.Collections.Generic;
using System.Linq;

namespace Targets {

	/// <summary>
	/// Target bookkeeping shared by all instances: the queues, target list and events are static,
	/// so two managers feed and fire the same state. Only the limits, analytics and menu flag
	/// belong to an instance.
	/// </summary>
	public class TargetManager {
		/// <summary>
		/// registered menus to persist even when tracking lost.
		/// </summary>
		private static readonly HashSet<string> MENUS_TO_PERSIST_EVEN_WHEN_TRACKING_LOST = new HashSet<string>() {
			"CrayonUnlockMode",
			"SelfieMode",
			"SelfieModeWithoutCameraButton",
			"ReviewPhoto",
			"ShowPhoto"
		};
        
		/// <summary>
		/// Target data found by the scanner waiting to be converted into a IARTarget.
		/// </summary>
		private static Queue<ScannerTargetData> foundTargetData = new Queue<ScannerTargetData>();
		/// <summary>
		/// Targets pending creation.
		/// </summary>
		private static HashSet<ScannerTargetData> pendingTargetData = new HashSet<ScannerTargetData>();
		/// <summary>
		/// All the targets being sent to events.
		/// </summary>
		private static List<IARTarget> targets = new List<IARTarget>();

		/// <summary>
		/// Generic tracking callback shape; the events below use Action&lt;IARTarget&gt; and do not
		/// refer to it.
		/// </summary>
		public delegate void TrackingUpdate<TargetInterface>(TargetInterface target) where TargetInterface : IARTarget;
		/// <summary>
		/// The event that triggers for target found.
		/// </summary>
		private static event Action<IARTarget> _trackingFoundEvent = (r) => { };
		/// <summary>
		/// Signal to listeners when a target is found.
		/// </summary>
		public static event Action<IARTarget> TrackingFoundEvent {
			// Removing before adding keeps each handler subscribed at most once, so subscribing
			// the same delegate twice never makes it fire twice.
			add {
				_trackingFoundEvent -= value;
				_trackingFoundEvent += value;
			}
			remove {
				_trackingFoundEvent -= value;
			}
		}
		/// <summary>
		/// The event that triggers for target lost.
		/// </summary>
		private static event Action<IARTarget> _trackingLostEvent = (r) => { };
		/// <summary>
		/// Signal to listeners when a target is lost.
		/// </summary>
		public static event Action<IARTarget> TrackingLostEvent {
			// Same remove-then-add rule as TrackingFoundEvent: a handler is held at most once.
			add {
				_trackingLostEvent -= value;
				_trackingLostEvent += value;
			}
			remove {
				_trackingLostEvent -= value;
			}
		}
		/// <summary>
		/// The event that triggers for target extended.
		/// </summary>
		private static event Action<IARTarget> _trackingExtendedEvent = (r) => { };
		/// <summary>
		/// Signal to listeners when a target is extended.
		/// </summary>
		public static event Action<IARTarget> TrackingExtendedEvent {
			// Same remove-then-add rule: a handler is held at most once.
			add {
				_trackingExtendedEvent -= value;
				_trackingExtendedEvent += value;
			}
			remove {
				_trackingExtendedEvent -= value;
			}
		}

		/// <summary>
		/// Analytics app.
		/// </summary>
		private IAnalyticsApp analyticsApp;
		/// <summary>
		/// Analytics target.
		/// </summary>
		private IAnalyticsTarget analyticsTarget;
		/// <summary>
		/// Analytics experience.
		/// </summary>
		private IAnalyticsExperience analyticsExperience;
		/// <summary>
		/// Analytics video.
		/// </summary>
		private IAnalyticsVideo analyticsVideo;
		/// <summary>
		/// Analytics audio.
		/// </summary>
		private IAnalyticsAudio analyticsAudio;

		/// <summary>
		/// Maximum number of targets that can be active at once.
		/// </summary>
		private int maximumTargets = -1;
		/// <summary>
		/// Maximum number of target scanners
		/// </summary>
		private int maximumTrackingScanners = -1;
		/// <summary>
		/// Target cache.
		/// </summary>
		private int targetCache = -1;
		/// <summary>
		/// Track of when the app menu is transitioning, but wanting to open.
		/// </summary>
		private bool willOpenTracking = false;
		/// <summary>
		/// Tracking effects manager for removing duplicates.
		/// </summary>
		private TrackingEffects.TrackingEffectsManager trackingEffectsManager;

		public TargetManager() { }

		/// <summary>
		/// A value of -1 for any limit means unlimited; the parameterless constructor leaves all
		/// three at -1.
		/// </summary>
		public TargetManager(int maximumTargets, int maximumTrackingScanners, int targetCache) {
			this.maximumTargets = maximumTargets;
			this.maximumTrackingScanners = maximumTrackingScanners;
			this.targetCache = targetCache;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public void Init(ApplicationManager.ChangedApplicationStateRegister appStateRegister,
			IAnalyticsApp analyticsApp, IAnalyticsTarget analyticsTarget,
			IAnalyticsExperience analyticsExperience, IAnalyticsVideo analyticsVideo,
			IAnalyticsAudio analyticsAudio) {
			this.analyticsApp = analyticsApp;
			this.analyticsTarget = analyticsTarget;
			this.analyticsExperience = analyticsExperience;
			this.analyticsVideo = analyticsVideo;
			this.analyticsAudio = analyticsAudio;
			ApplicationManager.ApplicationStateChanged finishedEvent;
			Action<IARTarget> removeDuplicatesEvent;
			// The duplicate remover is only wired up when the configuration gives a tracking
			// effects manager (with its effect data) and its Init succeeds.
			if(trackingEffectsManager != null && trackingEffectsManager.Init(AreAnyTargetsTracked, out finishedEvent, out removeDuplicatesEvent)) {
				TrackingFoundEvent += removeDuplicatesEvent;
				appStateRegister(finishedEvent);
			}
			// Leaving the AR state deactivates every target still tracking, so none stays live
			// behind another menu.
			appStateRegister((oldState, newState) => {
				if(newState != ApplicationManager.ApplicationState.AR) {
					foreach(IARTarget target in targets) {
						if(target != null && target.CurrentTrackingStatus == TrackingStatus.Tracking) {
							target.Deactivate();
						}
					}
				}
			});
		}

		/// <summary>
		/// Enqueues the target data.
		/// </summary>
		/// <param name="target">Target.</param>
		public void EnqueueTargetData(ScannerTargetData target) {
			foundTargetData.Enqueue(target);
		}

		/// <summary>
		/// Needs to be called once per frame to create and update the targets.
		/// </summary>
		public void UpdateTargets() {
			// Drains the whole queue each frame. Data that fails the room or type check is
			// dropped, not kept for a later frame.
			while(0 < foundTargetData.Count) {
				ScannerTargetData target = foundTargetData.Dequeue();
				if(RoomForTarget() && TypeAcceptable(target.GetType())) {
					Utilities.Log.Debug("Target Manager: IARTarget Found: Creating");
					target.Create(
						TrackingFound, TrackingLost, TrackingExtended, TrackingDestroyed,
						AddTarget, TargetCreationFailed
					);
					// Held here until AddTarget or TargetCreationFailed removes it, so creation
					// still in progress stays referenced.
					pendingTargetData.Add(target);
				} else {
					Utilities.Log.Debug("Target Manager: IARTarget Found: Ignoring");
				}
			}
		}

		/// <summary>
		/// Equality uses only the three limits; GetHashCode is not overridden to match, so hashed
		/// collections will not treat equal managers as one key.
		/// </summary>
		public override bool Equals(object obj) {
			TargetManager target = (obj as TargetManager);
			if(target == null) {
				return false;
			}
			return maximumTargets == target.maximumTargets &&
				maximumTrackingScanners == target.maximumTrackingScanners &&
				targetCache == target.targetCache;
		}

		/// <summary>
		/// All target transforms found.
		/// <para/>Useful if one target needs to reference another target.
		/// </summary>
		/// <returns>The target transforms.</returns>
		public static UnityEngine.Transform[] AllTargetTransforms() {
			return targets.Where((target) => (target is ITargetTransform)).
				Select((target) => ((ITargetTransform)target).Transform).ToArray();
		}

		/// <summary>
		/// All the active targets found by transform.
		/// <para />Necessary for changing targets based on targetID, even with CRS.
		/// </summary>
		/// <returns><see cref="Dictionary{String,UnityEngine.Transform}"/>.</returns>
		public static Dictionary<string, UnityEngine.Transform> AllActiveTargetTransforms() {
			// ToDictionary throws if two tracked targets share a TargetID.
			return targets.Where(
				(target) => target.CurrentTrackingStatus == TrackingStatus.Tracking && target is Target
			).Select((target) => (Target)target).ToDictionary((x) => x.TargetID, (x) => x.Transform);
		}

		/// <summary>
		/// Check if any targets are tracked.
		/// </summary>
		/// <returns>The targets tracked.</returns>
		private bool AreAnyTargetsTracked() {
			IARTarget target = targets.Find((t) => t.CurrentTrackingStatus == TrackingStatus.Tracking);
			return target != null;
		}

		/// <summary>
		/// An Target is found.
		/// </summary>
		/// <param name="target">Target.</param>
		private void TrackingFound(IARTarget target) {
			ApplicationManager appManager = ApplicationManager.Instance;
			if(appManager == null) {
				Utilities.Log.Error("TrackerManager: TrackingFound: ApplicationManager.Instance is null.");
				return;
			}
			List<IARTarget> extendedTargets = GetTargetsByStatus(TrackingStatus.ExtendedTracking);
			// A target coming back from extended tracking is reactivated straight away, skipping
			// the AR-state, room and cache checks and the menu change.
			bool targetWasExtendedTracked = extendedTargets.Contains(target);
			if(targetWasExtendedTracked) {
				target.Activate(trackingEffectsManager);
				_trackingFoundEvent(target);
				return;
			}
			if(appManager.State != ApplicationManager.ApplicationState.AR) {
				return;
			}
			// RoomForTarget may dispose the oldest extended targets to make space before it
			// answers.
			if(!RoomForTarget()) {
				return;
			}
			ClearInactiveTargetsToLimit(target);
			if(target.CurrentTrackingStatus == TrackingStatus.Untracked) {
				ExperienceUI.ClearExperienceUI();
			}
			ProfileReport.Report(ProfileReport.ProfileType.TargetToInstatiate, ProfileReport.ProfileFlag.Begin, target.ToString());
			target.Activate(trackingEffectsManager);
			_trackingFoundEvent(target);
			// The casts to Target assume every found target is that type; any other
			// IARTarget throws here.
			EvmevanManager.Instance.SetCurrentTarget((Target)target);
			if(((Target)target).Transform.tag != EvmevanUtilities.CRAYON_UNLOCK) {
				TargetFoundProcessUI();
			}
			// Cloud recognition is only stopped when the target came from cloud data or when the
			// tracked count has reached maximumTargets, which it never has with -1 (unlimited).
			bool usingLocalTarget = target.OriginType != typeof(VWSTargetData);
			bool targetCountBelowMax = maximumTargets == -1 || GetTargetsByStatus(TrackingStatus.Tracking).Count() < maximumTargets;
			if(usingLocalTarget && targetCountBelowMax) {
				return;
			}
			Galdarix.App.AR.TrackerManagers.ITrackerManager trackerManger = TrackerManagerTools.TrackerManager;
			if(trackerManger == null) {
				Utilities.Log.Error("TrackerManager: TrackingFound: TrackerManagerTools.TrackerManager is null.");
				return;
			}
			if(!trackerManger.IsCloudRecognitionAvailable) {
				return;
			}
			if(trackerManger.IsCloudRecognitionActive) {
				trackerManger.StopCloudRecognition();
			}
		}

		/// <summary>
		/// An target was lost.
		/// </summary>
		/// <param name="target">Target.</param>
		private void TrackingLost(IARTarget target) {
			// Lost events for targets that are neither tracking nor extended tracking are ignored,
			// so the UI and listeners see each loss once.
			if(target.CurrentTrackingStatus != TrackingStatus.Tracking && target.CurrentTrackingStatus != TrackingStatus.ExtendedTracking) {
				return;
			}
			// Order matters: listeners are told before Deactivate, while the target still reports
			// its tracked status.
			TargetLostProcessUI();
			_trackingLostEvent(target);
			target.Deactivate();
			EvmevanManager.Instance.RemoveCurrentTarget((Target)target);
			ApplicationManager appManager = ApplicationManager.Instance;
			if(appManager == null) {
				Utilities.Log.Error("TrackerManager: TrackingLost: ApplicationManager.Instance is null.");
				return;
			}
			if(appManager.State != ApplicationManager.ApplicationState.AR) {
				return;
			}
			// Local targets with the tracked count at or above the limit leave cloud recognition
			// as it is. Otherwise it is restarted so a new target can be found.
			bool usingLocalTarget = target.OriginType != typeof(VWSTargetData);
			bool targetCountAtMax = maximumTargets != -1 && GetTargetsByStatus(TrackingStatus.Tracking).Count() >= maximumTargets;
			if(usingLocalTarget && targetCountAtMax) {
				return;
			}
			Galdarix.App.AR.TrackerManagers.ITrackerManager trackerManger = TrackerManagerTools.TrackerManager;
			if(trackerManger == null) {
				Utilities.Log.Error("TrackerManager: TrackingLost: TrackerManagerTools.TrackerManager is null.");
				return;
			}
			if(!trackerManger.IsCloudRecognitionAvailable) {
				return;
			}
			if(!trackerManger.IsCloudRecognitionActive) {
				TrackerManagerTools.TrackerManager.StartCloudRecognition();
			}
		}

		/// <summary>
		/// An target is extended.
		/// </summary>
		/// <param name="target">Target.</param>
		private void TrackingExtended(IARTarget target) {
			// Unlike TrackingFound, listeners here are told before the target switches to extended
			// tracking.
			_trackingExtendedEvent(target);
			target.ExtendedTracked();
			ApplicationManager appManager = ApplicationManager.Instance;
			if(appManager == null) {
				Utilities.Log.Error("TrackerManager: TrackingExtended: ApplicationManager.Instance is null.");
				return;
			}
			if(appManager.State != ApplicationManager.ApplicationState.AR) {
				return;
			}
			bool usingLocalTarget = target.OriginType != typeof(VWSTargetData);
			bool targetCountAtMax = maximumTargets != -1 && GetTargetsByStatus(TrackingStatus.Tracking).Count() >= maximumTargets;
			if(usingLocalTarget && targetCountAtMax) {
				return;
			}
			Galdarix.App.AR.TrackerManagers.ITrackerManager trackerManger = TrackerManagerTools.TrackerManager;
			if(trackerManger == null) {
				Utilities.Log.Error("TrackerManager: TrackingExtended: TrackerManagerTools.TrackerManager is null.");
				return;
			}
			if(!trackerManger.IsCloudRecognitionAvailable) {
				return;
			}
			if(!trackerManger.IsCloudRecognitionActive) {
				TrackerManagerTools.TrackerManager.StartCloudRecognition();
			}
		}

		/// <summary>
		/// An target is destroyed.
		/// </summary>
		/// <param name="target">Target.</param>
		private void TrackingDestroyed(IARTarget target) {
			// Removed from the list before the count below, so a destroyed target never counts
			// toward the limit.
			targets.Remove(target);
			ApplicationManager appManager = ApplicationManager.Instance;
			if(appManager == null) {
				return;
			}
			if(appManager.State != ApplicationManager.ApplicationState.AR) {
				return;
			}
			bool usingLocalTarget = target.OriginType != typeof(VWSTargetData);
			bool targetCountAtMax = maximumTargets != -1 && GetTargetsByStatus(TrackingStatus.Tracking).Count() >= maximumTargets;
			if(usingLocalTarget && targetCountAtMax) {
				return;
			}
			Galdarix.App.AR.TrackerManagers.ITrackerManager trackerManger = TrackerManagerTools.TrackerManager;
			if(trackerManger == null) {
				Utilities.Log.Error("TrackerManager: TrackingDestroyed: TrackerManagerTools.TrackerManager is null.");
				return;
			}
			if(!trackerManger.IsCloudRecognitionAvailable) {
				return;
			}
			if(!trackerManger.IsCloudRecognitionActive) {
				TrackerManagerTools.TrackerManager.StartCloudRecognition();
			}
		}

		/// <summary>
		/// Checks if the app menu is in a state supported by the ui menu.
		/// </summary>
		/// <returns>True if it is supported.</returns>
		private static bool ApplicationModeSupportsUIMenu() {
			ApplicationManager appInstance = ApplicationManager.Instance;
			if(appInstance != null) {
				return (appInstance.State == ApplicationManager.ApplicationState.AR);
			} else {
				Utilities.Log.Error("TrackerManager: ApplicationModeSupportsUIMenu: ApplicationManager.Instance is null.");
				return false;
			}
		}

		/// <summary>
		/// Returns whether the current menu is registered to stay the current menu 
		/// even when tracking is lost (instead of transitioning to the tracking state),
		/// 
		/// </summary>
		/// <returns><c>true</c>, if current menu is registered to stay in the current menu 
		/// even when tracking is lost (instead of transitioning to the tracking state),
		/// <c>false</c> otherwise.</returns>
		private static bool ShouldStayInCurrentMenuOnTrackingChange() {
			// Outside AR, or in one of the persisting menus, tracking changes never switch the
			// menu.
			return !ApplicationModeSupportsUIMenu() ||
			MENUS_TO_PERSIST_EVEN_WHEN_TRACKING_LOST.Contains(UIManager.CurrentState);
		}
        
		/// <summary>
		/// Processes the tracking found UI.
		/// </summary>
		private void TargetFoundProcessUI() {
			if(!ShouldStayInCurrentMenuOnTrackingChange()) {
				// if transitioning, start tracking ui once finished.
				if(UIManager.Transitioning) {
					// The menu cannot change mid-transition, so the switch to Tracking is deferred
					// until the transition finishes. willOpenTracking records that the deferral is
					// pending.
					UIManager.AppMenuTransitionFinished += StartTracking;
					willOpenTracking = true;
				} else {
					UIManager.ChangeMenuState("Tracking");
				}
			}
		}

		/// <summary>
		/// Processes the tracking lost UI.
		/// </summary>
		private void TargetLostProcessUI() {
			// A loss cancels a pending deferred switch to Tracking, so the menu does not open
			// Tracking after the target has already gone.
			if(willOpenTracking) {
				willOpenTracking = false;
				UIManager.AppMenuTransitionFinished -= StartTracking;
			}

			if(!ShouldStayInCurrentMenuOnTrackingChange()) {
				if(UIManager.Transitioning) {
					// The deferred StopTracking has no pending flag, so the next TrackingFound
					// does not cancel it.
					UIManager.AppMenuTransitionFinished += StopTracking;
				} else {
					UIManager.ChangeMenuState("AR");
				}
			}
		}

		/// <summary>
		/// Starts tracking ui.
		/// </summary>
		/// <param name="menuJustChangedTo">Menu just changed to.</param>
		private void StartTracking(string menuJustChangedTo) {
			willOpenTracking = false;
			// Unsubscribes itself so it runs once per deferral.
			UIManager.AppMenuTransitionFinished -= StartTracking;
			UIManager.ChangeMenuState("Tracking");
		}

		/// <summary>
		/// Stops tracking ui.
		/// </summary>
		/// <param name="menuJustChangedTo">Menu just changed to.</param>
		private void StopTracking(string menuJustChangedTo) {
			UIManager.AppMenuTransitionFinished -= StopTracking;
			UIManager.ChangeMenuState("AR");
		}

		/// <summary>
		/// Adds the target.
		/// </summary>
		/// <param name="target">Target.</param>
		private void AddTarget(IARTarget target, ScannerTargetData targetData) {
			// A null result still clears the pending entry, so a failed creation never stays
			// pending.
			if(target != null) {
				target.RegisterWithAnalytics(
					analyticsApp, analyticsTarget, analyticsExperience, analyticsVideo, analyticsAudio
				);
				targets.Add(target);
			}
			pendingTargetData.Remove(targetData);
		}

		/// <summary>
		/// Handles target creation failure.
		/// </summary>
		/// <param name="targetData">Target data.</param>
		private void TargetCreationFailed(ScannerTargetData targetData) {
			pendingTargetData.Remove(targetData);
		}


		/// <summary>
		/// Check if there is room for targets.
		/// </summary>
		/// <returns>True if there is room.</returns>
		private bool RoomForTarget() {
			List<IARTarget> activeTargets = GetTargetsByStatus(TrackingStatus.Tracking);
			List<IARTarget> extendedTargets = GetTargetsByStatus(TrackingStatus.ExtendedTracking);
			Func<int> getActiveAndExtendedCount = () => activeTargets.Count + extendedTargets.Count;
			// With a limit of 2, one tracked and one extended target gives 2, which is not below
			// 2, so eviction starts.
			if(getActiveAndExtendedCount() < maximumTargets || maximumTargets == -1) {
				return true;
			}
			// Number of extended targets to drop so that one slot is free. Example: limit 2 with 1
			// tracked and 2 extended gives 3 - 2 + 1 = 2 to dispose. These are the oldest first,
			// by LastTrackingLost.
			Func<int> extendedToRemove = () => getActiveAndExtendedCount() - maximumTargets + 1;
			while(extendedToRemove() > 0 && extendedTargets.Any()) {
				IARTarget target = extendedTargets[0];
				extendedTargets.RemoveAt(0);
				// Dispose removes the target only from this local list. It leaves the target in
				// the shared list until TrackingDestroyed removes it.
				target.Dispose();
			}
			// Tracked targets are never evicted, so this is still false when tracked targets alone
			// fill the limit.
			return (activeTargets.Count + extendedTargets.Count < maximumTargets || maximumTargets == -1);
		}

		/// <summary>
		/// Gets target of a certain status sorted by time.
		/// </summary>
		/// <returns>The targets by status.</returns>
		/// <param name="status">Status.</param>
		private List<IARTarget> GetTargetsByStatus(TrackingStatus status) {
			// Sorted by LastTrackingLost ascending, so index 0 is the target lost longest ago;
			// eviction relies on this order.
			return targets.OrderBy(target => target.LastTrackingLost).Where(target => target.CurrentTrackingStatus == status).ToList();
		}

		/// <summary>
		/// Removes oldest inactive targets to keep the amount of targets to a certain limit.
		/// </summary>
		/// <param name="incomingTarget">Target about to be tracked.</param>
		private void ClearInactiveTargetsToLimit(IARTarget incomingTarget = null) {
			// targetCache of -1 disables cache trimming.
			if(targetCache == -1) {
				return;
			}
			List<IARTarget> inactiveTargets = GetTargetsByStatus(TrackingStatus.Untracked);
			List<IARTarget> activeTargets = GetTargetsByStatus(TrackingStatus.Tracking);
			// The incoming target is counted as active even before activation, so the trim leaves
			// room for it.
			if(incomingTarget != null) {
				if(inactiveTargets.Contains(incomingTarget)) {
					inactiveTargets.Remove(incomingTarget);
				}
				if(!activeTargets.Contains(incomingTarget)) {
					activeTargets.Add(incomingTarget);
				}
			}
			// Untracked targets beyond the cache size. Example: cache 3 with 2 inactive and 2
			// active gives 4 - 3 = 1 to dispose. Only untracked targets are ever disposed here.
			Func<int> inactiveToRemove = () => inactiveTargets.Count + activeTargets.Count - targetCache;
			while(inactiveToRemove() > 0 && inactiveTargets.Count > 0) {
				IARTarget target = inactiveTargets[0];
				inactiveTargets.RemoveAt(0);
				target.Dispose();
			}
		}

		/// <summary>
		/// Check if there is room for another type of tracking.
		///  ITargetTransform's are what count towards this.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <returns>True if there is room.</returns>
		private bool TypeAcceptable(Type type) {
			List<Type> foundTypes = targets.Where(
				(target) => target.CurrentTrackingStatus == TrackingStatus.Tracking
			).Select(target => target.OriginType).Distinct().ToList();
			// A negative limit allows every type, and a type already tracking is always allowed.
			// Otherwise a new type needs the distinct tracked types to be below the limit.
			return (maximumTrackingScanners < 0 || foundTypes.Count() < maximumTrackingScanners || foundTypes.Contains(type));
		}
	}
}
