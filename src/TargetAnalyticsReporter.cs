/*
 * Builds target analytics events, tagged TargetAnalytics, on top of a shared set of target
 * identifiers. Acquisition starts the supplied EventTimer under the target's hashKey. Loss stops
 * that timer, sends the duration and flushes; if no duration comes back, nothing is sent. Chapter
 * changes time themselves with one fixed timer key shared by all targets.
 */
using System;
using System.Collections.Generic;
using AnalyticsWrapperInternal;
using UnityEngine;

public class TargetAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsTarget {
	private EventTimer eventTimer;

	public TargetAnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush, EventTimer eventTimer) : base(enqueueEvent, forceFlush) {
		this.eventTimer = eventTimer;
	}

	public void LogTargetAcquired(AnalyticsDefaultTargetParameters defaultTargetParameters) {
		// Timing starts before the event is sent; LogTargetLost must use the same hashKey to read
		// it.
		eventTimer.StartEvent(defaultTargetParameters.hashKey);

		Dictionary<string, object> eventData = GenerateDefaultTargetEventData(defaultTargetParameters);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Target.Log.ACQUIRED, eventData, AnalyticInterface.TargetAnalytics));
	}

	public void LogTargetLost(AnalyticsDefaultTargetParameters defaultTargetParameters) {
		var duration = eventTimer.StopEvent(defaultTargetParameters.hashKey);
		// A null duration from StopEvent means nothing is sent and no flush happens.
		if (duration == null) {
			return;
		}

		var eventData = GenerateDefaultTargetEventData(defaultTargetParameters);
		eventData.Add(AnalyticsKeys.Target.Parameters.DURATION, FloatDurationToInt(duration.Value));

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Target.Log.LOST, eventData, AnalyticInterface.TargetAnalytics));
		// The flush runs right after the lost event is queued, so that event is included.
		forceFlush();
	}

	public void LogTargetChapterChange(AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter) {
		// The shared "new_chapter" timer is stopped and then restarted, so each change measures
		// the time since the previous restart. When StopEvent returns null, the DURATION key is
		// left out.
		var duration = eventTimer.StopEvent("new_chapter");
		eventTimer.StartEvent("new_chapter");

		var eventData = GenerateDefaultTargetEventData(defaultTargetParameters);
		// Chapter numbers are sent exactly as passed, with no one-based shift.
		eventData.Add("origin_chapter", originChapter);
		eventData.Add("destination_chapter", destinationChapter);
		if (duration != null) {
			eventData.Add(AnalyticsKeys.Target.Parameters.DURATION, FloatDurationToInt(duration.Value));
		}

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Target.Log.NEW_CHAPTER, eventData, AnalyticInterface.TargetAnalytics));
	}

	private Dictionary<string, object> GenerateDefaultTargetEventData(AnalyticsDefaultTargetParameters defaultTargetParameters) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.Target.Parameters.ACQUISITION_COUNTER, defaultTargetParameters.targetCount);
		eventData.Add(AnalyticsKeys.Target.Parameters.ID, defaultTargetParameters.targetId);
		eventData.Add(AnalyticsKeys.Target.Parameters.PROJECT_ID, defaultTargetParameters.projectId);
		eventData.Add(AnalyticsKeys.Target.Parameters.CONTENT_ID, defaultTargetParameters.contentId);
		return eventData;
	}

}
