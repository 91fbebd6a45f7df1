using System;
using System.Collections;

using UnityEngine;

using Utilities;

/// <summary>
/// Plays a downloaded audio file through the native media player, fading in at the start and out
/// before the end, and reports one audio analytics event per viewing.
/// </summary>
public class AudioPlayer : MediaPlayer
{
  /// <summary>
  /// float.MaxValue stands for no known length: the end is then only what the native player reports.
  /// </summary>
  private float audioLengthInSeconds = float.MaxValue;

  // Seconds into the audio, kept by this player from the frames played.
  private float playTime;

  public void SetAudioLengthInSeconds(float audioLengthInSeconds)
  {
    this.audioLengthInSeconds = audioLengthInSeconds;
  }

  /// <summary>
  /// args are {fullScreen, reset}. Loads the media if it is not loaded (again), waits for the native
  /// player, then plays.
  /// </summary>
  protected override IEnumerator WaitForMediaToLoad(object[] args)
  {
    bool fullScreen = (bool)args[0];
    bool reset = (bool)args[1];

    if (cachedMedia == null)
    {
      ErrorSystem.RaiseSoftError(new Exception("Audio Player: WaitForMediaToLoad: No media registered."));
      yield break;
    }

    if (!cachedMedia.initialized && !cachedMedia.Init())
    {
      yield break;
    }

    while (!cachedMedia.FinishInit())
    {
      yield return null;
    }

    if (!cachedMedia.loaded)
    {
      ErrorSystem.RaiseSoftError(new Exception("Audio Player: WaitForMediaToLoad: The media failed to load."));
      yield break;
    }

    doMedia = true;
    playTime = reset ? 0f : cachedMedia.position;
    cachedMedia.volume = Volume();

    if (Play(fullScreen, reset))
    {
      sendAnalytics = true;
      OnPlayEvent();
    }
  }

  /// <summary>
  /// Runs while playing on a texture: counts the time played, sets the fades, and ends the viewing
  /// when the native player reaches the end or the given length has played.
  /// </summary>
  protected override IEnumerator UpdateMedia()
  {
    while (true)
    {
      yield return null;

      if (stateCurrent == AVideoPlayerHelper.MediaState.PLAYING)
      {
        playTime += Time.deltaTime;
        cachedMedia.volume = Volume();
      }

      if (stateCurrent == AVideoPlayerHelper.MediaState.REACHED_END || playTime >= audioLengthInSeconds)
      {
        if (stateCurrent != AVideoPlayerHelper.MediaState.REACHED_END)
        {
          cachedMedia.Stop();
        }

        if (sendAnalytics)
        {
          SendAnalyticReport(StoppedReason.ReachedEnd, AVideoPlayerHelper.MediaState.REACHED_END);
        }

        OnReachedEndEvent();
        yield break;
      }

      if (stateCurrent == AVideoPlayerHelper.MediaState.PAUSED || stateCurrent == AVideoPlayerHelper.MediaState.STOPPED)
      {
        // Paused or stopped: the next Play starts this again.
        yield break;
      }
    }
  }

  /// <summary>
  /// Full volume, less while fading in from the start or out before a known end; for example with a
  /// 2 s fade in, 0.5 s into the audio gives 0.25.
  /// </summary>
  private float Volume()
  {
    float volume = 1f;

    if (fadeInSeconds > 0f)
    {
      volume = Mathf.Min(volume, playTime / fadeInSeconds);
    }

    if (fadeOutSeconds > 0f && audioLengthInSeconds != float.MaxValue)
    {
      volume = Mathf.Min(volume, (audioLengthInSeconds - playTime) / fadeOutSeconds);
    }

    return Mathf.Clamp01(volume);
  }

  protected override void LogAnalyticReport(string haltReason, int pauseCnt, int targetLostCnt, float percent, float length)
  {
    if (handler == null || handler.AnalyticsAudio == null)
    {
      Log.Debug("Audio Player: LogAnalyticReport: No audio analytics to report to.");
      return;
    }

    AnalyticsDefaultAudioParameters parameters = new AnalyticsDefaultAudioParameters(handler.Experience.id, autoStart);
    handler.AnalyticsAudio.LogAudioPlayed(parameters, haltReason, pauseCnt, targetLostCnt, percent, length);
  }
}
