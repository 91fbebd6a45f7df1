using UnityEngine;

namespace VideoPlayerInternal
{
  /// <summary>
  /// The controls of a media player, built on its object when it has loaded: touching the player
  /// redirects or plays/pauses as the touch options say, a close button stops and hides it, and at
  /// the end the player replays or shows the end menu (exit, replay, redirect) as the end options say.
  /// The controls lie in the player's x-y plane, over a region of the given size.
  /// </summary>
  public class Menu
  {
    private readonly MediaPlayer player;
    private readonly MediaExperience.TouchOptions touchOptions;
    private readonly MediaExperience.EndOptions endOptions;
    private readonly GameObject endMenu;

    public Menu(MediaPlayer player, Vector3 size, MediaExperience.TouchOptions touchOptions, MediaExperience.EndOptions endOptions)
    {
      this.player = player;
      this.touchOptions = touchOptions;
      this.endOptions = endOptions;

      Vector2 area = new Vector2(size.x, size.y);
      Vector2 buttonSize = area * 0.2f;

      if (touchOptions.option != MediaExperience.TouchOptions.Option.None)
      {
        ExperienceButton touch = player.gameObject.AddComponent<ExperienceButton>();
        touch.AddCollider(area);
        touch.onClick = this.OnTouch;
      }

      if (touchOptions.closeButton)
      {
        ExperienceButton.Create("Close", player.transform, new Vector3(area.x - buttonSize.x, area.y - buttonSize.y, 0f) * 0.5f, buttonSize, handler => this.Close());
      }

      if (endOptions.option == MediaExperience.EndOptions.Option.Menu)
      {
        this.endMenu = new GameObject("End Menu");
        this.endMenu.transform.SetParent(player.transform, false);

        // The chosen buttons in a row across the middle: exit, replay, redirect.
        int count = 0;
        if ((endOptions.menuOptions & MediaExperience.EndOptions.MenuOptions.Exit) != 0)
        {
          ExperienceButton.Create("Exit", this.endMenu.transform, ButtonPosition(count++, buttonSize), buttonSize, handler => this.Close());
        }
        if ((endOptions.menuOptions & MediaExperience.EndOptions.MenuOptions.Replay) != 0)
        {
          ExperienceButton.Create("Replay", this.endMenu.transform, ButtonPosition(count++, buttonSize), buttonSize, handler => this.player.Play(true));
        }
        if ((endOptions.menuOptions & MediaExperience.EndOptions.MenuOptions.Redirect) != 0)
        {
          ExperienceButton.Create("Redirect", this.endMenu.transform, ButtonPosition(count++, buttonSize), buttonSize, Redirect);
        }

        this.endMenu.SetActive(false);
      }

      player.RegisterForPlayEvent(this.OnPlay);
      player.RegisterForReachedEndEvent(this.OnReachedEnd);
    }

    private static Vector3 ButtonPosition(int index, Vector2 buttonSize)
    {
      return new Vector3((index - 1) * buttonSize.x * 1.5f, 0f, 0f);
    }

    private static void Redirect(ExperienceHandler handler)
    {
      if (handler != null)
      {
        handler.Redirect();
      }
    }

    private void OnTouch(ExperienceHandler handler)
    {
      switch (this.touchOptions.option)
      {
        case MediaExperience.TouchOptions.Option.Redirect:
          Redirect(handler);
          break;
        case MediaExperience.TouchOptions.Option.PlayPause:
          // A paused player goes on; a stopped or finished one starts again.
          AVideoPlayerHelper.MediaState state = this.player.GetState();
          if (state == AVideoPlayerHelper.MediaState.PLAYING)
          {
            this.player.Pause();
          }
          else
          {
            this.player.Play(state != AVideoPlayerHelper.MediaState.PAUSED);
          }
          break;
      }
    }

    /// <summary>
    /// Stops the player and hides it until its experience is activated again.
    /// </summary>
    private void Close()
    {
      this.player.Stop();
      this.player.gameObject.SetActive(false);
    }

    private void OnPlay()
    {
      if (this.endMenu != null)
      {
        this.endMenu.SetActive(false);
      }
    }

    private void OnReachedEnd(MediaPlayer mediaPlayer)
    {
      switch (this.endOptions.option)
      {
        case MediaExperience.EndOptions.Option.Menu:
          this.endMenu.SetActive(true);
          break;
        case MediaExperience.EndOptions.Option.Replay:
          this.player.Play(true);
          break;
      }
    }
  }
}
