/*
 * Turns an error description into an analytics event. LogError copies the error code and name onto
 * the default event data and enqueues the result, tagged ErrorAnalytics, through the base-class
 * delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ErrorAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsError {
	public ErrorAnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush) : base(enqueueEvent, forceFlush) {

	}

	public void LogError(AnalyticsDefaultErrorParameters defaultErrorParameters) {
		Dictionary<string, object> eventData = GenerateDefaultEventData();
		eventData.Add(AnalyticsKeys.Error.Parameters.CODE, defaultErrorParameters.errorCode);
		eventData.Add(AnalyticsKeys.Error.Parameters.NAME, defaultErrorParameters.errorName);

		enqueueEvent(new AnalyticEvent(AnalyticsKeys.Error.Log.ERROR, eventData, AnalyticInterface.ErrorAnalytics));
	}

}
