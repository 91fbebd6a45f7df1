// Tracking events of a target: acquired, lost (with the time it was tracked) and chapter changes.
public interface IAnalyticsTarget
{
	void LogTargetAcquired(AnalyticsDefaultTargetParameters defaultTargetParameters);

	void LogTargetLost(AnalyticsDefaultTargetParameters defaultTargetParameters);

	void LogTargetChapterChange(AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter);
}
