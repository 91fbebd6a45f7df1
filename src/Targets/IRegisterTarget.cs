/*
 * A target registers with analytics by receiving app, target, experience, video and audio
 * analytics objects.
 */
namespace Targets
{
    public interface IRegisterTarget
    {
        void RegisterWithAnalytics( IAnalyticsApp analyticsApp, IAnalyticsTarget analytics, IAnalyticsExperience analyticsExperience, IAnalyticsVideo analyticsVideo, IAnalyticsAudio analyticsAudio );
    }
}
