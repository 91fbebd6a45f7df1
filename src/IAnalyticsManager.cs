// Keeps analytics events and sends them to the backend. Every member may be called from any thread.
public interface IAnalyticsManager
{
	void EnqueueEvent(AnalyticEvent newEvent);

	void EnqueueEvents(AnalyticEvent[] newEvents);

	// Sends what is queued now rather than at the next flush interval.
	void ForceEventFlush();
}
