/*
 * Builds app-level analytics events and hands each one, tagged ApplicationAnalytics, to the
 * enqueueEvent delegate held by the base class. Each method starts from the base
 * GenerateDefaultEventData dictionary and adds its own keys with Dictionary.Add, which throws
 * ArgumentException on a duplicate key. Three kinds of state pair up calls: timeStart links
 * LogSessionStarted to LogSessionEnded, the timers dictionary links LogTimedEventStarted to
 * LogTimedEventEnded by name, and the supplied shareEvents queue links TrackShareEventStarted to
 * LogShareEventEnded by id. Session end and debug identify call forceFlush right after enqueuing.
 */
using System;
using System.Collections.Generic;
using AnalyticsWrapperInternal;
using UnityEngine;
using Utilities;

public class AppAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsApp {
	/// <summary>
	/// Null while no session is open. It holds Unity's Time.time (seconds since startup) from
	/// LogSessionStarted until LogSessionEnded clears it, and a non-null value makes a second start
	/// call be rejected.
	/// </summary>
	private float? timeStart = null;
	/// <summary>
	/// Maps a timed event's start name to the Time.time at which it started. An entry exists only
	/// between a successful Started call and the matching Ended call for that name.
	/// </summary>
	private Dictionary<string, float> timers;

	/// <summary>
	/// Queue of pending share events supplied by the constructor. TrackShareEventStarted refuses to
	/// add while it is not empty, so at most one share is started through this class at a time.
	/// </summary>
	private readonly TrackedEventQueue<ShareEvent> shareEvents;
	/// <summary>
	/// Called once for each accepted session start; its returned count is not used here.
	/// </summary>
	private readonly Func<int> incrementSession;

	/// <summary>
	/// The two delegates go to the base class; the timers dictionary starts empty, so no timed
	/// event is open until LogTimedEventStarted is called.
	/// </summary>
	public AppAnalyticsReporter(System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush, TrackedEventQueue<ShareEvent> shareEvents, Func<int> incrementSession) : base(enqueueEvent, forceFlush) {
		this.shareEvents = shareEvents;
		this.incrementSession = incrementSession;
		timers = new Dictionary<string, float>();
	}

  /// <summary>
  /// Sends the device snapshot from GetAppInstalledProperties as the INSTALLED event, with no key
  /// passed to the default data.
  /// </summary>
  public void LogAppInstalled() {
	  Dictionary<string, object> eventData = GetAppInstalledProperties();
		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.INSTALLED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Collects a device snapshot from Unity's SystemInfo, Screen and Application plus carrier name
	/// and vendor id; the optional key is passed straight to GenerateDefaultEventData. Callers that
	/// add keys afterwards must use keys not already in this set, or Add throws.
	/// </summary>
	private Dictionary<string, object> GetAppInstalledProperties(string key = null) {
		Dictionary<string, object> eventData = GenerateDefaultEventData(key);
		eventData.Add(AnalyticsKeys.App.Parameters.DEVICE_MODEL, SystemInfo.deviceModel);
		// The Resolution struct is stored boxed as an object, not converted to text.
		eventData.Add(AnalyticsKeys.App.Parameters.RESOLUTION, Screen.currentResolution);
		eventData.Add(AnalyticsKeys.App.Parameters.CARRIER_NAME, Utilities.DeviceData.CarrierName);
		// The SystemLanguage enum is sent by name, e.g. SystemLanguage.English becomes "English".
		eventData.Add(AnalyticsKeys.App.Parameters.LANGUAGE, Application.systemLanguage.ToString());
		eventData.Add(AnalyticsKeys.App.Parameters.VENDOR_ID, UniqueIDs.VendorID);
		eventData.Add(AnalyticsKeys.App.Parameters.PROCESSOR_TYPE, SystemInfo.processorType);
		eventData.Add(AnalyticsKeys.App.Parameters.SYSTEM_MEMORY_SIZE, SystemInfo.systemMemorySize);
		eventData.Add(AnalyticsKeys.App.Parameters.GRAPHICS_DEVICE_NAME, SystemInfo.graphicsDeviceName);
		return eventData;
	}

	/// <summary>
	/// Reuses the install snapshot, passing UPGRADED as the key for the default data, and adds both
	/// version strings exactly as given.
	/// </summary>
	public void LogAppUpgraded(string oldVersion, string newVersion) {
		Dictionary<string, object> eventData = GetAppInstalledProperties(AnalyticsKeys.App.Log.UPGRADED);
		eventData.Add(AnalyticsKeys.App.Parameters.OLD_VERSION, oldVersion);
		eventData.Add(AnalyticsKeys.App.Parameters.NEW_VERSION, newVersion);
		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.UPGRADED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	public void LogSessionStarted() {
		// A start while a session is still open is logged and dropped: the counter is not
		// incremented and the original start time is kept, so the later end measures from the
		// first start.
		if (timeStart != null) {
			Log.Error("Analytics Wrapper: Log Session Started: We have already recorded a session has started without recording that the session ended.");
			return;
		}

		// The session counter is advanced before the default data is generated.
		incrementSession();

		Dictionary<string, object> eventData = GenerateDefaultEventData(AnalyticsKeys.App.Log.SESSION_STARTED);
		eventData.Add(AnalyticsKeys.App.Parameters.NETWORK, Utilities.Network.ActiveNetworkType);
		eventData.Add(AnalyticsKeys.App.Parameters.DEVICE_MODEL, SystemInfo.deviceModel);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SESSION_STARTED, eventData, AnalyticInterface.ApplicationAnalytics));
		// The start time is recorded only after the event is enqueued; this is the value
		// LogSessionEnded subtracts from.
		timeStart = Time.time;
	}


	/// <summary>
	/// Returns silently when no session is open, so an end without a start sends nothing.
	/// </summary>
	public void LogSessionEnded() {
		if (this == null || timeStart == null) {
			return;
		}

		Dictionary<string, object> eventData = GenerateDefaultEventData();
		// Duration is the elapsed Time.time converted by FloatDurationToInt, e.g. a start at 12.5
		// and an end at 75.0 pass 62.5 seconds to it.
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(Time.time - (float)timeStart));
		// Cleared before enqueuing so the next LogSessionStarted is accepted.
		timeStart = null;

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SESSION_ENDED, eventData, AnalyticInterface.ApplicationAnalytics));
		// The flush delegate runs right after the end event is queued, so that event is included
		// in the flush.
		forceFlush();
	}

	public void LogUrlVisited(string url, string experienceId, string targetId, string appId, string projectId, string contentId) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		// A null or empty experienceId marks the visit as TYPE_APP; any other value marks it as
		// TYPE_EXPERIENCE.
		string type = (string.IsNullOrEmpty(experienceId)) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
		eventData.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
		eventData.Add(AnalyticsKeys.App.Parameters.URL, url);
		eventData.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
		eventData.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
		eventData.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
		eventData.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.URL_VISITED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Uses the same app/experience type rule as LogUrlVisited. The fullscreen flag picks
	/// VIDEO_FULLSCREEN when true and VIDEO_4D when false; duration and video_service are stored as
	/// passed.
	/// </summary>
	public void LogVideoPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration, string video_service) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		string type = (string.IsNullOrEmpty(experienceId)) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
		eventData.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
		eventData.Add(AnalyticsKeys.App.Parameters.URL, url);
		eventData.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
		eventData.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
		eventData.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);
		eventData.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
		eventData.Add(AnalyticsKeys.App.Parameters.VIDEO_TYPE, fullscreen ? AnalyticsKeys.App.Parameters.VIDEO_FULLSCREEN : AnalyticsKeys.App.Parameters.VIDEO_4D);
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, duration);
		eventData.Add(AnalyticsKeys.App.Parameters.VIDEO_SERVICE, video_service);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.VIDEO_PLAYED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Same fields and type rules as LogVideoPlayed without the service. The fullscreen choice is
	/// stored under the VIDEO_TYPE key too.
	/// </summary>
	public void LogAudioPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		string type = (string.IsNullOrEmpty(experienceId)) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
		eventData.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
		eventData.Add(AnalyticsKeys.App.Parameters.URL, url);
		eventData.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
		eventData.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
		eventData.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);
		eventData.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
		eventData.Add(AnalyticsKeys.App.Parameters.VIDEO_TYPE, fullscreen ? AnalyticsKeys.App.Parameters.VIDEO_FULLSCREEN : AnalyticsKeys.App.Parameters.VIDEO_4D);
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, duration);
		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.AUDIO_PLAYED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Opens one tracked share. If any share is still queued, eventId is set to -1 and an error
	/// naming the head of the queue is logged. Otherwise a ShareEvent is built with the queue's
	/// IncrementId, and the id returned by Add is handed back for the later LogShareEventEnded
	/// call.
	/// </summary>
	public void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId, out int eventId) {
		if(!shareEvents.IsEmpty) {
			eventId = -1;
			Log.Error("Analytics Wrapper: Track Share Event Started: There is already an active event we are waiting to handle. Make sure we responded to it: " + shareEvents.Peek.ToString());
			return;
		}

		eventId = shareEvents.Add(new ShareEvent(shareEvents.IncrementId, shareType, cardId, cardUrl, experienceId, targetId, contentId, projectId));
	}

	/// <summary>
	/// Looks up the share started by TrackShareEventStarted; an unknown id is logged with the queue
	/// contents and nothing is sent. The event combines the stored share fields with the service
	/// chosen now. The share's id is sent as SHARE_COUNTER, and its Duration is converted by
	/// FloatDurationToInt.
	/// </summary>
	public void LogShareEventEnded(int eventId, string shareService) {
		ShareEvent sharedEvent = shareEvents.GetTrackedEvent(eventId);
		if (sharedEvent == null) {
			Log.Error(string.Format("Analytics Wrapper: Log Share Event Ended: Could not locate the event with the id \"{0}\". Tracked events: {1}", eventId, shareEvents.ToString()));
			return;
		}
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.SHARE_COUNTER, sharedEvent.id);
		eventData.Add(AnalyticsKeys.App.Parameters.SHARE_TYPE, sharedEvent.shareType);
		eventData.Add(AnalyticsKeys.App.Parameters.SHARE_SERVICE, shareService);
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_ID, sharedEvent.cardId);
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_URL, sharedEvent.cardUrl);
		// Card type follows the same rule as elsewhere: an empty or null stored experienceId gives
		// TYPE_APP.
		string type = (string.IsNullOrEmpty(sharedEvent.experienceId)) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_TYPE, type);
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(sharedEvent.Duration));
		eventData.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, sharedEvent.experienceId);
		eventData.Add(AnalyticsKeys.App.Parameters.TARGET_ID, sharedEvent.targetId);
		eventData.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, sharedEvent.contentId);
		eventData.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, sharedEvent.projectId);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SHARE_EVENT, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	public void RemoveShareEvent(int eventId) {
		ShareEvent sharedEvent = shareEvents.GetTrackedEvent(eventId);
		if (sharedEvent == null) {
			Log.Error(string.Format("Analytics Wrapper: Log Share Event Ended: Could not locate the event with the id \"{0}\". Tracked events: {1}", eventId, shareEvents.ToString()));
			return;
		}
	}

	/// <summary>
	/// The given name is sent as the value of CUSTOM_DATA; the event name itself is always
	/// CUSTOM_EVENT.
	/// </summary>
	public void LogCustomEvent(string name) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.CUSTOM_DATA, name);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.CUSTOM_EVENT, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// All four overloads send MENU_BUTTON_PRESSED with button type and name; they differ only in
	/// the extra keys they attach.
	/// </summary>
	public void LogMenuButtonPressed(string buttonType, string buttonName) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_TYPE, buttonType);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_NAME, buttonName);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.MENU_BUTTON_PRESSED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Content and project ids go under BUTTON_-prefixed keys, separate from the CONTENT_ID and
	/// PROJECT_ID keys used by other events.
	/// </summary>
	public void LogMenuButtonPressed(string buttonType, string buttonName, string contentId, string projectId) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_TYPE, buttonType);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_NAME, buttonName);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_CONTENT_ID, contentId);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_PROJECT_ID, projectId);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.MENU_BUTTON_PRESSED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	public void LogMenuButtonPressed(string buttonType, string buttonName, string targetId) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_TYPE, buttonType);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_NAME, buttonName);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_TARGET_ID, targetId);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.MENU_BUTTON_PRESSED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Custom parameters are merged after the default data and button fields, and a colliding key
	/// is skipped, so those fields win, e.g. a custom BUTTON_NAME entry is ignored.
	/// customParameters must not be null, as foreach over null throws NullReferenceException.
	/// </summary>
	public void LogMenuButtonPressed(string buttonType, string buttonName, Dictionary<string, object> customParameters) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_TYPE, buttonType);
		eventData.Add(AnalyticsKeys.App.Parameters.BUTTON_NAME, buttonName);
		foreach (KeyValuePair<string, object> keyAndValue in customParameters) {
			if (!eventData.ContainsKey(keyAndValue.Key)) {
				eventData.Add(keyAndValue.Key, keyAndValue.Value);
			}
		}

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.MENU_BUTTON_PRESSED, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	public void LogFavorite(string card_id, string card_url, string target_id, string experience_id, string project_id, string content_id) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_ID, card_id);
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_URL, card_url);
		// An empty or null experience_id classifies the card as TYPE_APP; any other value
		// classifies it as TYPE_EXPERIENCE.
		string type = (string.IsNullOrEmpty(experience_id)) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
		eventData.Add(AnalyticsKeys.App.Parameters.CARD_TYPE, type);
		eventData.Add(AnalyticsKeys.App.Parameters.TARGET_ID, target_id);
		eventData.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experience_id);
		eventData.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, content_id);
		eventData.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, project_id);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.FAVORITE, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	public void LogPurchase(string purchase_id, string app_store_region) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.App.Parameters.PURCHASE_ID, purchase_id);
		eventData.Add(AnalyticsKeys.App.Parameters.APP_STORE_REGION, app_store_region);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.IAP_PURCHASE, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Extends the install snapshot with the debug labels and the active network type, then flushes
	/// right after enqueuing.
	/// </summary>
	public void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName) {
		Dictionary<string, object> eventData = GetAppInstalledProperties();
		eventData.Add(AnalyticsKeys.Debug.Parameters.DEVICE_NAME, deviceName);
		eventData.Add(AnalyticsKeys.Debug.Parameters.DEVICE_DEPT, department);
		eventData.Add(AnalyticsKeys.Debug.Parameters.DEVICE_CATEGORY, deviceCategory);
		eventData.Add(AnalyticsKeys.Debug.Parameters.SPECIAL_EVENT_NAME, specialEventName);
		eventData.Add(AnalyticsKeys.App.Parameters.NETWORK, Utilities.Network.ActiveNetworkType);
		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Debug.Log.DEBUG_IDENTIFY, eventData, AnalyticInterface.ApplicationAnalytics));
		forceFlush();
	}

	/// <summary>
	/// Allows one open timer per name: a repeat start is logged and sends nothing, and it keeps the
	/// original start time. The given name is also the name of the event that is enqueued.
	/// </summary>
	public void LogTimedEventStarted(string eventName) {
		if (timers.ContainsKey(eventName)) {
			Log.Error("Analytics Wrapper: Log Timed Event Started: We have already recorded a timer event that with key == " + eventName);
			return;
		}
		var eventData = GenerateDefaultEventData();
		enqueueEvent(new AnalyticEvent(eventName, eventData, AnalyticInterface.ApplicationAnalytics));
		// The start time is stored after enqueuing; LogTimedEventEnded reads it under this same
		// name.
		timers.Add(eventName, Time.time);
	}

	/// <summary>
	/// Same as the overload above, but merges custom parameters and skips any key the default data
	/// already holds. customParameters must not be null.
	/// </summary>
	public void LogTimedEventStarted(string eventName, Dictionary<string, object> customParameters) {
		if (timers.ContainsKey(eventName)) {
			Log.Error("Analytics Wrapper: Log Timed Event Started: We have already recorded a timer event that with key == " + eventName);
			return;
		}
		var eventData = GenerateDefaultEventData();
		foreach (KeyValuePair<string, object> keyAndValue in customParameters) {
			if (!eventData.ContainsKey(keyAndValue.Key)) {
				eventData.Add(keyAndValue.Key, keyAndValue.Value);
			}
		}
		enqueueEvent(new AnalyticEvent(eventName, eventData, AnalyticInterface.ApplicationAnalytics));
		timers.Add(eventName, Time.time);
	}

	/// <summary>
	/// Reads the start time stored under startEventName and sends the event under endEventName. An
	/// unknown name is logged and nothing is sent.
	/// </summary>
	public void LogTimedEventEnded(string startEventName, string endEventName) {
		if (this == null) {
			Debug.LogError("AppAnalyticsReporter: LogTimedEvenEnded: AppAnalyticsReporter is NULL");
			return;
		}

		if (!timers.ContainsKey(startEventName)) {
			Debug.LogError("AppAnalyticsReporter: LogTimedEvenEnded: timers doesn't contain: " + startEventName);
			return;
		}

		var eventData = GenerateDefaultEventData();
		// Unlike the session duration, this value is sent as a string, e.g. an int of 8 becomes
		// "8".
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(Time.time - timers[startEventName]).ToString());
		// Removing the entry lets the same name be started again.
		timers.Remove(startEventName);

		enqueueEvent(new AnalyticEvent(endEventName, eventData, AnalyticInterface.ApplicationAnalytics));
	}

	/// <summary>
	/// Custom parameters are merged before DURATION is added, so customParameters must not contain
	/// the DURATION key, or Add throws. It must also be non-null.
	/// </summary>
	public void LogTimedEventEnded(string startEventName, string endEventName, Dictionary<string, object> customParameters) {
		if (this == null) {
			Debug.LogError("AppAnalyticsReporter: LogTimedEvenEnded: AppAnalyticsReporter is NULL");
			return;
		}

		if(!timers.ContainsKey(startEventName)) {
			Debug.LogError("AppAnalyticsReporter: LogTimedEvenEnded: timers doesn't contain: " + startEventName);
			return;
		}

		var eventData = GenerateDefaultEventData();
		foreach (KeyValuePair<string, object> keyAndValue in customParameters) {
			if (!eventData.ContainsKey(keyAndValue.Key)) {
				eventData.Add(keyAndValue.Key, keyAndValue.Value);
			}
		}
		eventData.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(Time.time - timers[startEventName]).ToString());
		timers.Remove(startEventName);

		enqueueEvent(new AnalyticEvent(endEventName, eventData, AnalyticInterface.ApplicationAnalytics));
	}

}
