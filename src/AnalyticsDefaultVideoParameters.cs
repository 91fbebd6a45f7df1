// The fields of a video's played event.
public struct AnalyticsDefaultVideoParameters
{
	public string experienceId;
	public bool autoPlay;

	public AnalyticsDefaultVideoParameters(string experienceId, bool autoPlay)
	{
		this.experienceId = experienceId;
		this.autoPlay = autoPlay;
	}
}
