/*
 * Describes an audio experience and asks AudioExperienceFactory to build its player under the
 * target object. Downloads lists the audio URL, followed by the start keyframe URL when one is
 * set. Create reports null through HandleExperienceCreated when there is no audio URL.
 */
using UnityEngine;

public class AudioExperience : MediaExperience
{
  /// <summary>
  /// Handed to the player as its length; float.MaxValue applies when no length is set.
  /// </summary>
  public float audioLengthInSeconds = float.MaxValue;

  public AudioExperience()
  {
    // This is here only for serialization sake.
  }

  public AudioExperience(string audioURL, Vector4 region, StartOptions startOptions, TouchOptions touchOptions, EndOptions endOptions)
    : base(audioURL, region, startOptions, touchOptions, endOptions)
  {
  }

  public AudioExperience(AudioExperienceFactory data)
  {
    // Data over ride object
  }


  #region OVERRIDES
  public override string[] Downloads
  {
    get
    {
      return string.IsNullOrEmpty(this.startOptions.keyframeURL) ? new string[] { this.audioURL } : new string[] { this.audioURL, this.startOptions.keyframeURL };
    }
  }

  protected override void Create()
  {
    if (!string.IsNullOrEmpty(this.audioURL))
    {
      AudioExperienceFactory.CreateExperience(this.targetGameObject.transform,
                                              this.TargetSize,
                                              this.audioURL,
                                              this.region,
                                              this.startOptions,
                                              this.touchOptions,
                                              this.endOptions,
                                              this.audioLengthInSeconds,
                                              this.HandleExperienceCreated);
    }
    else
    {
      this.HandleExperienceCreated(null);
    }
  }
  #endregion
}
