// The result of playing a video of an experience.
public interface IAnalyticsVideo
{
	void LogVideoPlayed(AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration);
}
