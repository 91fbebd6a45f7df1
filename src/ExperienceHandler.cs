using System;

using UI.Cards;
using UI.Cards.Columns;

/// <summary>
/// What the scripts inside an experience's object (media players, reactors, buttons) may ask of the
/// experience and its target. The experience hands it to each iExperienceHandlerSubscriber in its
/// object once created.
/// </summary>
public class ExperienceHandler
{
  private readonly AExperience experience;

  private event Action<AExperience.DeactivationReason> DeactivateEvent = reason => { };

  public ExperienceHandler(AExperience experience)
  {
    this.experience = experience;
  }

  public AExperience Experience
  {
    get { return experience; }
  }

  public IAnalyticsAudio AnalyticsAudio
  {
    get { return experience.analyticsAudio; }
  }

  /// <summary>
  /// The id of the card in the experience column that holds this experience, or -1 when none does.
  /// </summary>
  public int GetCardID()
  {
    ColumnDataHashTable column = CardManager.experiences;
    if (column != null && column.cards != null)
    {
      foreach (CardBase card in column.cards)
      {
        if (card != null && card.Experience != null && card.Experience.id == experience.id)
        {
          return card.ID;
        }
      }
    }
    return -1;
  }

  public void ChangeChapter(int index)
  {
    if (experience.reactor == null)
    {
      Utilities.Log.Error(string.Format("ExperienceHandler: ChangeChapter: Experience \"{0}\" has no target.", experience.name), null);
      return;
    }
    experience.reactor.ChangeChapterIndex(index);
  }

  public bool CanGoBack()
  {
    return experience.reactor != null && experience.reactor.CanGoBack();
  }

  public void Back()
  {
    if (experience.reactor != null)
    {
      experience.reactor.Back();
    }
  }

  /// <summary>
  /// Hands the experience's current redirect to the target, which goes to a chapter, back, or opens
  /// the URL. An experience with no redirect has nowhere to go.
  /// </summary>
  public void Redirect()
  {
    string redirect = experience.Redirect;
    if (string.IsNullOrEmpty(redirect))
    {
      Utilities.Log.Debug(string.Format("ExperienceHandler: Redirect: Experience \"{0}\" has no redirect.", experience.name));
      return;
    }

    if (experience.reactor == null)
    {
      Utilities.Log.Error(string.Format("ExperienceHandler: Redirect: Experience \"{0}\" has no target.", experience.name), null);
      return;
    }
    experience.reactor.Redirect(redirect, experience.id);
  }

  /// <summary>
  /// A media player passes its own register method; a media experience registers its play handler
  /// with it. Other experiences do not follow their player.
  /// </summary>
  public void RegisterForPlayEvent(Action<Action> registerMethod)
  {
    MediaExperience media = experience as MediaExperience;
    if (media != null)
    {
      media.RegisterForPlayEvent(registerMethod);
    }
  }

  public void RegisterForReachedEndEvent(Action<Action<MediaPlayer>> registerMethod)
  {
    MediaExperience media = experience as MediaExperience;
    if (media != null)
    {
      media.RegisterForReachedEndEvent(registerMethod);
    }
  }

  public void RegisterForEventDeactivate(Action<AExperience.DeactivationReason> onDeactivate)
  {
    DeactivateEvent += onDeactivate;
  }

  public void UnregisterForEventDeactivate(Action<AExperience.DeactivationReason> onDeactivate)
  {
    DeactivateEvent -= onDeactivate;
  }

  internal void RaiseDeactivate(AExperience.DeactivationReason reason)
  {
    DeactivateEvent(reason);
  }
}
