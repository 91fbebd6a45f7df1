// The fields of a sound's played event.
public struct AnalyticsDefaultAudioParameters
{
	public string experienceId;
	public bool autoPlay;

	public AnalyticsDefaultAudioParameters(string experienceId, bool autoPlay)
	{
		this.experienceId = experienceId;
		this.autoPlay = autoPlay;
	}
}
