/*
 * Builds experience analytics events, tagged ExperienceAnalytics. Each starts from
 * GenerateDefaultExperienceEventData, which adds the experience and target identifiers to the base
 * default data. Start and end are paired through the supplied EventTimer, keyed by the parameters'
 * hashKey: LogExperienceStarted starts timing and LogExperienceEnded stops it. The end event is
 * dropped if no duration comes back. Chapter indices are sent one-based.
 */
using System;
using System.Collections.Generic;
using AnalyticsWrapperInternal;
using UnityEngine;

public class ExperienceAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsExperience {
	/// <summary>
	/// Timer supplied by the constructor and keyed by each experience's hashKey.
	/// </summary>
	private EventTimer eventTimer;

	public ExperienceAnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush, EventTimer eventTimer) : base(enqueueEvent, forceFlush) {
		this.eventTimer = eventTimer;
	}

	public void LogExperienceInstantiationFinished(AnalyticsDefaultExperienceParameters defaultExperienceParameters, string bundleName, float duration) {
		Dictionary<string, object> eventData = GenerateDefaultExperienceEventData(defaultExperienceParameters);
		eventData.Add(AnalyticsKeys.Experience.Parameters.BUNDLE_NAME, bundleName);
		// The duration is sent as text with four decimals, e.g. 1.23456 becomes "1.2346".
		eventData.Add(AnalyticsKeys.Experience.Parameters.DURATION, string.Format("{0:F4}", duration));

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Experience.Log.INSTANTIATION, eventData, AnalyticInterface.ExperienceAnalytics));
	}

	public void LogExperienceStarted(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int initiatingChapter) {
		// Timing starts before the event is built; LogExperienceEnded must be called with the same
		// hashKey to read the duration.
		eventTimer.StartEvent(defaultExperienceParameters.hashKey);

		Dictionary<string, object> eventData = GenerateDefaultExperienceEventData(defaultExperienceParameters);
		// The zero-based chapter is shifted to one-based and sent as a string, e.g. 0 becomes "1".
		eventData.Add(AnalyticsKeys.Experience.Parameters.INITIATING_CHAPTER, (initiatingChapter + 1).ToString());

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Experience.Log.STARTED, eventData, AnalyticInterface.ExperienceAnalytics));
	}

	public void LogExperienceEnded(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int destinationChapter, string reasonEnded) {
		var duration = eventTimer.StopEvent(defaultExperienceParameters.hashKey);
		// When StopEvent returns null, no ended event is sent.
		if (duration == null) {
			return;
		}

		Dictionary<string, object> eventData = GenerateDefaultExperienceEventData(defaultExperienceParameters);
		// Shifted to one-based like the starting chapter, but stored as an int rather than a
		// string.
		eventData.Add(AnalyticsKeys.Experience.Parameters.DESTINATION_CHAPTER, (destinationChapter + 1));
		eventData.Add(AnalyticsKeys.Experience.Parameters.REASON_ENDED, reasonEnded);
		eventData.Add(AnalyticsKeys.Experience.Parameters.DURATION, FloatDurationToInt(duration.Value));

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Experience.Log.ENDED, eventData, AnalyticInterface.ExperienceAnalytics));
	}

	public void LogExperienceCustomEvent(string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters) {
		Dictionary<string, object> eventData = GenerateDefaultExperienceEventData(defaultExperienceParameters);

		AnalyticEvent analyticEvent = new AnalyticEvent(eventName, eventData, AnalyticInterface.ExperienceAnalytics);
		// Custom parameters are attached through AnalyticEvent.AddData after the default data is
		// in place.
		analyticEvent.AddData(customParameters);

		enqueueEvent(analyticEvent);
	}

	/// <summary>
	/// Shared field set for every experience event; it also carries the target acquisition counter
	/// under the Target key group.
	/// </summary>
	private Dictionary<string, object> GenerateDefaultExperienceEventData(AnalyticsDefaultExperienceParameters defaultExperienceParameters) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.Experience.Parameters.COUNTER, defaultExperienceParameters.experienceCount);
		eventData.Add(AnalyticsKeys.Experience.Parameters.ID, defaultExperienceParameters.experienceId);
		eventData.Add(AnalyticsKeys.Experience.Parameters.TYPE, defaultExperienceParameters.experienceType);
		eventData.Add(AnalyticsKeys.Experience.Parameters.NAME, defaultExperienceParameters.experienceName);
		eventData.Add(AnalyticsKeys.Experience.Parameters.SHARE_TITLE, defaultExperienceParameters.shareTitle);
		eventData.Add(AnalyticsKeys.Experience.Parameters.URL, defaultExperienceParameters.experienceUrl);
		eventData.Add(AnalyticsKeys.Target.Parameters.ACQUISITION_COUNTER, defaultExperienceParameters.targetCount);
		eventData.Add(AnalyticsKeys.Experience.Parameters.TARGET_ID, defaultExperienceParameters.targetId);
		eventData.Add(AnalyticsKeys.Experience.Parameters.PROJECT_ID, defaultExperienceParameters.projectId);
		eventData.Add(AnalyticsKeys.Experience.Parameters.CONTENT_ID, defaultExperienceParameters.contentId);
		return eventData;
	}
}
