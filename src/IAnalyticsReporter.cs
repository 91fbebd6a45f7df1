using System;

// A source of analytics events that the AnalyticsManager builds from its reporters' data. The
// manager hands it its sinks: one event, many events, and a request to send what is queued now.
public interface IAnalyticsReporter
{
	void RegisterEnqueueMethods(Action<AnalyticEvent> enqueueEvent, Action<AnalyticEvent[]> enqueueEvents, Action forceFlush);
}
