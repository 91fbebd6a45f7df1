using System.Collections.Generic;

// Events of an experience: its content loaded, started, ended, and its own named events.
public interface IAnalyticsExperience
{
	void LogExperienceInstantiationFinished(AnalyticsDefaultExperienceParameters defaultExperienceParameters, string bundleName, float duration);

	void LogExperienceStarted(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int initiatingChapter);

	void LogExperienceEnded(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int destinationChapter, string reasonEnded);

	void LogExperienceCustomEvent(string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters);
}
