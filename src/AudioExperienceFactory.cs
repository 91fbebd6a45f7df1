/*
 * Builds an audio player game object for a media experience. CreateExperience sizes the region
 * against the target and derives the position with GeneratePositionFromRegion. The constructor
 * runs after the base factory stores its settings, then creates the player, which loads from the
 * local path of the media URL. The player calls DoneLoading when ready, and that finishes creation
 * through the base factory.
 */
using System;

using UnityEngine;

public class AudioExperienceFactory : MediaExperienceFactory
{
  protected AudioExperienceFactory(Transform parent,
                                   Vector3 positionOverride,
                                   Vector2 targetSize,
                                   string mediaURL,
                                   Vector4 region,
                                   Vector3 size,
                                   MediaExperience.StartOptions startOptions,
                                   MediaExperience.TouchOptions touchOption,
                                   MediaExperience.EndOptions endOptions,
                                   float audioLengthInSeconds,
                                   System.Action<GameObject> callback)
                                   : base(parent,
                                          positionOverride,
                                          targetSize,
                                          mediaURL,
                                          region,
                                          size,
                                          startOptions,
                                          touchOption,
                                          endOptions,
                                          callback)
  {
    this.CreateAudioPlayer(audioLengthInSeconds);
  }

  public new static void CreateExperience(Transform parent,
                                          Vector2 targetSize,
                                          string audioURL,
                                          Vector4 region,
                                          MediaExperience.StartOptions startOptions,
                                          MediaExperience.TouchOptions touchOption,
                                          MediaExperience.EndOptions endOptions,
                                          float audioLengthInSeconds,
                                          System.Action<GameObject> callback)
  {
    // Region z and w scale the target's width and height; example: region (0, 0, 0.5, 0.25) on a
    // 200 by 100 target gives a size of 100 by 25.
    Vector3 size = new Vector3(region.z * targetSize.x, region.w * targetSize.y, 0);
    new AudioExperienceFactory(parent, ExperienceFactory.GeneratePositionFromRegion(targetSize, region, parent.lossyScale), targetSize, audioURL, region, size, startOptions, touchOption, endOptions, audioLengthInSeconds, callback);
  }

  private void CreateAudioPlayer(float audioLengthInSeconds)
  {

    string path = IOManager.GetLocalPath(this.mediaURL);

    // Strips the cache downloads folder prefix so the object name shows only the relative file; a
    // path outside that folder is kept whole.
    string file = path.Replace(Utilities.DeviceData.ApplicationCachePath + "/downloads/", string.Empty);

    GameObject mediaPlayerGo = this.CreateMediaPlayerGameObject(string.Format("Audio Player \"{0}\"", file));

    AudioPlayer audioPlayer = mediaPlayerGo.AddComponent<AudioPlayer>();

    // Autoplay is on only when the start option is AutoPlay; the fade times come from the start
    // and end options.
    audioPlayer.Init(
      path,
      this.startOptions.option == MediaExperience.StartOptions.Option.AutoPlay,
      this.startOptions.fadeInSeconds,
      this.endOptions.fadeOutSeconds,
      this.DoneLoading,
      null, //tracker is always null from now
      null,
      null);

    // The length is set after Init, once the player has its path and callbacks.
    audioPlayer.SetAudioLengthInSeconds(audioLengthInSeconds);
  }
}
