// The fields of an experience's events. targetCount is the target acquisition during which the
// experience was set up; hashKey times the experience from started to ended.
public struct AnalyticsDefaultExperienceParameters
{
	public string experienceId;
	public string experienceType;
	public string experienceName;
	public string experienceUrl;
	public string shareTitle;
	public string targetId;
	public string projectId;
	public string contentId;
	public int experienceCount;
	public int targetCount;

	public AnalyticsDefaultExperienceParameters(string experienceId, string experienceType, string experienceName, string experienceUrl, string shareTitle, string targetId, string projectId, string contentId)
	{
		this.experienceId = experienceId;
		this.experienceType = experienceType;
		this.experienceName = experienceName;
		this.experienceUrl = experienceUrl;
		this.shareTitle = shareTitle;
		this.targetId = targetId;
		this.projectId = projectId;
		this.contentId = contentId;
		experienceCount = 0;
		targetCount = AnalyticsDefaultTargetParameters.targetCounter != null ? AnalyticsDefaultTargetParameters.targetCounter.Count : 0;
	}

	// Differs from every target's key, as both time their events on one EventTimer.
	public string hashKey
	{
		get { return string.Format("experience/{0}/{1}/{2}/{3}", experienceId, targetId, projectId, contentId); }
	}
}
