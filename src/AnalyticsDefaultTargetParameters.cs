// The fields of a target's events. targetCount is the acquisition's number, taken from targetCounter
// (kept across runs) each time the target is acquired; hashKey times the target from acquired to lost.
public struct AnalyticsDefaultTargetParameters
{
	// Set by the AnalyticsReporter; while it is null no target event is logged.
	public static SessionTracker targetCounter;

	public string targetId;
	public string appId;
	public string projectId;
	public string contentId;
	public int targetCount;

	public AnalyticsDefaultTargetParameters(string targetId, string appId, string projectId, string contentId)
	{
		this.targetId = targetId;
		this.appId = appId;
		this.projectId = projectId;
		this.contentId = contentId;
		targetCount = 0;
	}

	// Differs from every experience's key, as both time their events on one EventTimer.
	public string hashKey
	{
		get { return string.Format("target/{0}/{1}/{2}", targetId, projectId, contentId); }
	}
}
