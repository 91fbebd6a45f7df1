// The result of playing a sound of an experience.
public interface IAnalyticsAudio
{
	void LogAudioPlayed(AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration);
}
