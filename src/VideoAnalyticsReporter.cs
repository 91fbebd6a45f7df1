/*
 * Builds a video-played event from the core default fields plus the experience id and auto-play
 * flag, adds the playback statistics, and hands it to the enqueueEvent sink inherited from the
 * base class.
 */
using System;

public class VideoAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsVideo
{
	public VideoAnalyticsReporter (Action<AnalyticEvent> enqueueEvent, Action forceFlush) : base(enqueueEvent, forceFlush)
	{
	}
		
	public void LogVideoPlayed (AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration)
	{
		var eventData = GenerateDefaultVideoEventData (defaultVideoParameters);
		eventData.Add (AnalyticsKeys.Video.Parameters.REASON_STOPPED, reasonStopped);
		eventData.Add (AnalyticsKeys.Video.Parameters.PAUSE_COUNT, pauseCount);
		eventData.Add (AnalyticsKeys.Video.Parameters.TARGET_LOSS_COUNT, targetLossCount);
		eventData.Add (AnalyticsKeys.Video.Parameters.PERCENT_PLAYED, percentPlayed);
		// Duration is sent as an integer rounded half up, so 0.4 is sent as 1 and 12.6 as 13.
		eventData.Add (AnalyticsKeys.Video.Parameters.DURATION, FloatDurationToInt (duration));

		enqueueEvent (new AnalyticEvent (AnalyticsKeys.Video.Log.PLAYED, eventData, AnalyticInterface.VideoAnalytics));
	}
		
	private System.Collections.Generic.Dictionary<string, object> GenerateDefaultVideoEventData (AnalyticsDefaultVideoParameters defaultVideoParameters, string eventName = null)
	{
		// LogVideoPlayed passes no name, so no name key is added here; Add throws if a key is
		// already present.
		var eventData = GenerateDefaultEventData (eventName);

		eventData.Add (AnalyticsKeys.Experience.Parameters.ID, defaultVideoParameters.experienceId);
		eventData.Add (AnalyticsKeys.Video.Parameters.AUTO_PLAY, defaultVideoParameters.autoPlay);

		return eventData;
	}
}
