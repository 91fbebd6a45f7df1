/*
 * Drives a Unity Animation component through an ordered list of clips, one clip at a time, forward
 * or backward. The constructor registers each clip under its array index as the state name and
 * selects the first one. The public play methods all pass a signed speed to ProcessAnimationState,
 * which either keeps running the current clip or moves to the neighbouring clip, wrapping around
 * when looping. The index setter keeps only the selected state enabled. The pause and enabled
 * properties freeze or save and restore its position, and pause reuses the last speed stored in
 * velocity.
 */
namespace Experience.SlideShow
{
  using System;
  using UnityEngine;
  using Utilities;

  /// <summary>
  /// Provides an AnimationController for playing animations forward and reverse.
  /// </summary>
  public class AnimationController
  {
    #region Data Members

    private readonly GameObject gameObject;
    private readonly Animation animation;
    /// <summary>
    /// Parallel to the constructor's clips array; a slot stays null when its clip was null.
    /// </summary>
    private readonly AnimationState[] states;
    /// <summary>
    /// -1 means no clip is selected yet.
    /// </summary>
    private int _index = -1;

    private readonly bool loop;
    private readonly bool redirect;
    /// <summary>
    /// Last speed applied by ProcessAnimationState; pause(false) restores it, and its sign gives
    /// playDirection.
    /// </summary>
    private float velocity = 1.0f;
    private const float QUICK_PLAY_SPEED = 4.0f;

    /// <summary>
    /// Normalized time saved when the controller is disabled; null means enabled.
    /// </summary>
    private float? _lastIndexTime;
    #endregion

    #region Properties

    private int index
    {
      get
      {
        return _index;
      }
      set
      {
        // Switching disables the old state before validating the new index, so an out-of-range
        // value leaves nothing enabled while _index keeps its old number.
        if (_index != value)
        {
          if (_index > -1 && _index < states.Length)
          {
            states[_index].enabled = false;
          }

          if (value > -1 && value < states.Length)
          {
            _index = value;
            animation.clip = states[_index].clip;
            states[_index].enabled = true;
            states[_index].layer = 1;
            states[_index].weight = 1.0f;
            // A newly selected clip is held still at its current time until a caller sets a speed.
            states[_index].normalizedSpeed = 0.0f;
          }
          else
          {
            Log.Warning(string.Format(
              "Experience.SlideShow.AnimationController: set_index: Invalid index was attempted to be set of {0} out of {1} number of states.", value, states.Length));
          }
        }
      }
    }
    public bool pause
    {
      get
      {
        return states[index].normalizedSpeed == 0.0f;
      }
      set
      {
        if (!states[index].enabled)
        {
          states[index].enabled = true;
        }

        // Unpausing uses velocity, so after QuickPlay(false) it resumes at -4, not at 1.
        states[index].normalizedSpeed = value ? 0.0f : velocity;
      }
    }
    public PlayDirection playDirection
    {
      get
      {
        return velocity > 0.0f ? PlayDirection.Forward : velocity < 0.0f ? PlayDirection.Reverse : PlayDirection.Stopped;
      }
    }
    public bool enabled
    {
      get
      {
        return !_lastIndexTime.HasValue;
      }
      set
      {
        if (index > 0 && index < states.Length)
        {
          if (value)
          {
            if (_lastIndexTime.HasValue)
            {
              states[index].enabled = true;
              states[index].normalizedTime = _lastIndexTime.Value;
              _lastIndexTime = null;

              // Samples the restored pose at once, so the object shows it without waiting for the
              // animation to advance.
              gameObject.SampleAnimation(states[index].clip, states[index].time);
            }
          }
          else
          {
            if (redirect && index + 1 == states.Length)
            {
              // With redirect on the last clip, the saved time is taken from the clip before it.
              --index;
            }

            _lastIndexTime = states[index].normalizedTime;
          }
        }
        else
        {
          _lastIndexTime = null;
        }
      }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes an AnimationController.
    /// </summary>
    /// <param name="animation">The Animation component that will be controlled.</param>
    /// <param name="clips">An array of animation clips to step through.</param>
    /// <param name="loop">Whether to loop the animations or not.</param>
    /// <param name="redirect">Whether to redirect from the last to the first(when loop is true).</param>
    public AnimationController(
      Animation animation,
      AnimationClip[] clips,
      bool loop,
      bool redirect)
    {
      this.gameObject = animation.gameObject;
      this.animation = animation;
      this.loop = loop;
      this.redirect = redirect;

      this.states = new AnimationState[clips.Length];

      for (int i = 0, ie = clips.Length; i < ie; ++i)
      {
        if (clips[i] != null)
        {
          // Clips are named "0", "1", ... so each state can be fetched back by the same index.
          this.animation.AddClip(clips[i], i.ToString());
          states[i] = this.animation[i.ToString()];
        }
        else
        {
          Log.Error(string.Format(
            "Experience.SlideShow.AnimationController: ctor: Clip index #{0} was null.", i), null);
        }
      }

      if (clips.Length > 0)
      {
        this.index = 0;
        // Samples the first clip at time 0 so the object starts in that clip's opening pose.
        this.gameObject.SampleAnimation(states[index].clip, 0.0f);
      }
      else
      {
        Log.Warning(
          "Experience.SlideShow.AnimationController: ctor: No animation states where generated.");
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Changes without animation.
    /// </summary>
    public void Change()
    {
      // Speed 0 counts as a non-reverse direction: inside a clip it just freezes; at the end it
      // moves to the next clip's start, held still.
      ProcessAnimationState(0.0f);
    }

    /// <summary>
    /// Plays animation forward or reverse.
    /// </summary>
    public void Play()
    {
      ProcessAnimationState(1.0f);
    }

    /// <summary>
    /// Quickly plays animation forward or reverse.
    /// </summary>
    public void QuickPlay(bool forward)
    {
      ProcessAnimationState(QUICK_PLAY_SPEED * (forward ? 1.0f : -1.0f));
    }

    #endregion
    #region Non-Public Methods

    private void ProcessAnimationState(float newVelocity)
    {
      PlayDirection newDirection = newVelocity > 0.0f ? PlayDirection.Forward : newVelocity < 0.0f ? PlayDirection.Reverse : PlayDirection.Stopped;

      // Keeps playing the current clip while there is room left in the requested direction;
      // otherwise steps to a neighbour.
      if ((((newDirection != PlayDirection.Reverse) && (states[index].time < states[index].length))) ||
          (((newDirection == PlayDirection.Reverse) && (states[index].time > 0.0f))))
      {
        states[index].enabled = true;
        velocity = states[index].normalizedSpeed = newVelocity;

        // Sanity Check
        if ((newDirection != PlayDirection.Reverse) && (states[index].time < 0))
        {
          states[index].time = 0;
        }
        else if ((newDirection == PlayDirection.Reverse) && (states[index].time > states[index].length))
        {
          states[index].time = states[index].length;
        }
      }
      else if (newDirection != PlayDirection.Reverse)
      {
        bool changed = index + 1 < states.Length;
        if (changed || loop)
        {
          // Example: 3 clips, index 2 at its end, Play() with loop gives index 0 at normalized
          // time 0, speed 1; without loop nothing changes.
          index = changed ? index + 1 : 0;
          velocity = newVelocity;
          states[index].normalizedTime = 0.0f;
          states[index].normalizedSpeed = velocity;
        }
      }
      else
      {
        bool changed = index - 1 > -1;
        if (changed || loop)
        {
          // Going back from index 0 with loop jumps to the last clip at its end (normalized time
          // 1), so it plays backward from there.
          index = changed ? index - 1 : states.Length - 1;
          velocity = newVelocity;
          states[index].normalizedTime = 1.0f;
          states[index].normalizedSpeed = velocity;
        }
      }


    }
    #endregion
  }
}
