/*
 * Builds an audio-played event from the core default fields plus the experience id and auto-play
 * flag, adds the playback statistics, and hands it to the enqueueEvent sink inherited from the
 * base class.
 */
using System;

public class AudioAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsAudio
{
	public AudioAnalyticsReporter (Action<AnalyticEvent> enqueueEvent, Action forceFlush) : base(enqueueEvent, forceFlush)
	{
	}

	public void LogAudioPlayed (AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration)
	{
		var eventData = GenerateDefaultAudioEventData (defaultAudioParameters);
		eventData.Add (AnalyticsKeys.Audio.Parameters.REASON_STOPPED, reasonStopped);
		eventData.Add (AnalyticsKeys.Audio.Parameters.PAUSE_COUNT, pauseCount);
		eventData.Add (AnalyticsKeys.Audio.Parameters.TARGET_LOSS_COUNT, targetLossCount);
		eventData.Add (AnalyticsKeys.Audio.Parameters.PERCENT_PLAYED, percentPlayed);
		// Duration is sent as an integer rounded half up, so 0.4 is sent as 1 and 12.6 as 13.
		eventData.Add (AnalyticsKeys.Audio.Parameters.DURATION, FloatDurationToInt (duration));

		enqueueEvent (new AnalyticEvent (AnalyticsKeys.Audio.Log.PLAYED, eventData, AnalyticInterface.AudioAnalytics));
	}

	private System.Collections.Generic.Dictionary<string, object> GenerateDefaultAudioEventData (AnalyticsDefaultAudioParameters defaultAudioParameters, string eventName = null)
	{
		// LogAudioPlayed passes no name, so no name key is added here; Add throws if a key is
		// already present.
		var eventData = GenerateDefaultEventData (eventName);

		eventData.Add (AnalyticsKeys.Experience.Parameters.ID, defaultAudioParameters.experienceId);
		eventData.Add (AnalyticsKeys.Audio.Parameters.AUTO_PLAY, defaultAudioParameters.autoPlay);

		return eventData;
	}
}
