/*
 * Base for media experiences that hold a media URL, a target region and start, touch and end
 * options. It keeps the MediaPlayer found on the created game object and plays it on activation
 * when the start option is AutoPlay. Play and reached-end handlers, which callers register, switch
 * Redirect between the touch redirect and the end redirect. An end option of Redirect triggers
 * Handler.Redirect.
 */
using System;
using UnityEngine;

public abstract class MediaExperience : AExperience
{
  public string videoURL;
  public string audioURL;
  public Vector4 region; // x, y, w, h
  public StartOptions startOptions;
  public TouchOptions touchOptions;
  public EndOptions endOptions;

  /// <summary>
  /// Set only when the created object is non-null; DoActivate uses it for autoplay.
  /// </summary>
  private MediaPlayer player;

  public struct StartOptions
  {
    public enum Option { Paused, AutoPlay };

    public Option option;
    public string keyframeURL;
    public float fadeInSeconds;

    public StartOptions(Option option, string keyframeURL, float fadeInSeconds)
    {
      this.option = option;
      this.keyframeURL = keyframeURL;
      this.fadeInSeconds = fadeInSeconds;
    }
  }

  public struct TouchOptions
  {
    public enum Option { None, Redirect, PlayPause };

    public Option option;
    public string redirect;
    public bool closeButton;

    public TouchOptions(Option option, string redirect, bool closeButton)
    {
      this.option = option;
      this.redirect = redirect;
      this.closeButton = closeButton;
    }
  }

  public struct EndOptions
  {
    public enum Option { Redirect, Menu, Replay, None };

    /// <summary>
    /// Flag values are powers of two so menu entries combine; example: Exit | Redirect is 5.
    /// </summary>
    [Flags]
    public enum MenuOptions { Exit = 1, Replay = 2, Redirect = 4 };

    public Option option;
    public MenuOptions menuOptions;
    public string redirect;
    public float fadeOutSeconds;

    public EndOptions(Option option, MenuOptions menuOptions, string redirect, float fadeOutSeconds)
    {
      this.option = option;
      this.menuOptions = menuOptions;
      this.redirect = redirect;
      this.fadeOutSeconds = fadeOutSeconds;
    }
  }

  public MediaExperience()
  {
    // This is here only for serialization sake.
  }

  public MediaExperience(string mediaURL, Vector4 region, StartOptions startOptions, TouchOptions touchOptions, EndOptions endOptions)
  {
    // The single URL fills both videoURL and audioURL, so each subclass reads the one that fits
    // it.
    this.videoURL = mediaURL;
    this.audioURL = mediaURL;
    this.region = region;
    this.startOptions = startOptions;
    this.touchOptions = touchOptions;
    this.endOptions = endOptions;
  }

  /// <summary>
  /// True selects the touch redirect and false the end redirect; play sets it and reaching the end
  /// clears it.
  /// </summary>
  private bool doTouchRedirect = true;

  /// <summary>
  /// The caller supplies its own subscribe method, which receives OnPlay.
  /// </summary>
  public void RegisterForPlayEvent(Action<Action> registerMethod)
  {
    registerMethod(this.OnPlay);
  }

  private void OnPlay()
  {
    this.doTouchRedirect = true;
  }

  public void RegisterForReachedEndEvent(Action<Action<MediaPlayer>> registerMethod)
  {
    registerMethod(this.OnReachedEnd);
  }

  private void OnReachedEnd(MediaPlayer mediaPlayer)
  {
    this.doTouchRedirect = false;
    // Only the Redirect end option acts here; Menu, Replay and None do nothing.
    switch(this.endOptions.option)
    {
      case EndOptions.Option.Redirect:
        Handler.Redirect();
        break;
    }
  }

  #region OVERRIDES
  public override string Redirect
  {
    get
    {
      return doTouchRedirect ? this.touchOptions.redirect : this.endOptions.redirect;
    }
  }

  public override string[] Downloads
  {
    get
    {
      return string.IsNullOrEmpty(this.startOptions.keyframeURL) ? new string[] { } : new string[] { this.startOptions.keyframeURL };
    }
  }

  protected override void DoActivate()
  {
    base.DoActivate();
    
    // Runs after the base activation, using the player captured in DoHandleExperienceCreated.
    if(this.startOptions.option == MediaExperience.StartOptions.Option.AutoPlay)
    {
      this.player.Play(true);  
    }
  }
  
  protected override void DoHandleExperienceCreated(GameObject gameObject)
  {
    if(gameObject != null)
    {
      player = gameObject.GetComponent<MediaPlayer>();
    }
    else
    {
      // A null object leaves player unset and is only logged.
      Utilities.Log.Error(string.Format("MediaExperience: DoHandleExperienceCreated: GameObject parameter passed was null on MediaExperience \"{0}\".", this.name), null);
    }
  }
  #endregion
}
