using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Targets;
using Targets.Chapters.Transitions;
using UnityEngine;

/// <summary>
/// Base of every experience a target's chapters hold. The experiences are read from the target JSON
/// by type name; the target then sets its values (size, game object, analytics, itself as reactor)
/// and the chapter controller prepares, activates and deactivates them as transitionables.
/// </summary>
public abstract class AExperience : ITransitionable
{
  public enum DeactivationReason
  {
    TargetTrackingLost,
    EndChapter,
    Error
  }

  public string id;

  [JsonProperty]
  public string name { get; set; }

  [JsonProperty]
  private string shareTitle;

  /// <summary>
  /// The target's object, the parent of what the experience creates.
  /// </summary>
  [JsonIgnore]
  public GameObject targetGameObject;

  /// <summary>
  /// What Create made; null until creation finished, or when it failed.
  /// </summary>
  [JsonIgnore]
  public GameObject gameObject;

  [JsonIgnore]
  protected IAnalyticsExperience analyticsExperience;

  [JsonIgnore]
  protected AnalyticsDefaultExperienceParameters analyticsDefaultParams;

  [JsonIgnore]
  internal IExperienceReactor reactor;

  [JsonIgnore]
  internal IAnalyticsAudio analyticsAudio;

  [JsonIgnore]
  private ExperienceHandler handler;

  [JsonIgnore]
  private Vector2 targetSize;

  [JsonIgnore]
  private bool targetValuesHaveBeenSet;

  // Callers of PrepareToActivate waiting for Create to finish.
  [JsonIgnore]
  private readonly List<Action<ITransitionable, GameObject>> preparations = new List<Action<ITransitionable, GameObject>>();

  protected AExperience()
  {
    // This is here only for serialization sake.
  }

  #region Abstract
  [JsonIgnore]
  public abstract string[] Downloads { get; }

  [JsonIgnore]
  public abstract string Redirect { get; }

  /// <summary>
  /// Builds the experience's object under targetGameObject and reports it, or null, through
  /// HandleExperienceCreated.
  /// </summary>
  protected abstract void Create();
  #endregion

  #region Properties
  // Worked out, not data: left out of the JSON, like the runtime fields above.
  [JsonIgnore]
  public Vector2 TargetSize
  {
    get { return targetSize; }
  }

  [JsonIgnore]
  public bool TargetValuesHaveBeenSet
  {
    get { return targetValuesHaveBeenSet; }
  }

  [JsonIgnore]
  public string ExperienceName
  {
    get { return name; }
  }

  [JsonIgnore]
  public string ShareTitle
  {
    get { return shareTitle; }
  }

  [JsonIgnore]
  public string TargetID
  {
    get { return analyticsDefaultParams.targetId; }
  }

  [JsonIgnore]
  public string ProjectID
  {
    get { return analyticsDefaultParams.projectId; }
  }

  [JsonIgnore]
  public string ContentID
  {
    get { return analyticsDefaultParams.contentId; }
  }

  [JsonIgnore]
  public ExperienceHandler Handler
  {
    get
    {
      if (handler == null)
      {
        handler = new ExperienceHandler(this);
      }
      return handler;
    }
  }

  [JsonIgnore]
  public GameObject transitionGameObject
  {
    get { return gameObject; }
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Called once by the target when it is found (Target.InitExperienceAnalytics). The video analytics
  /// and the chapter controller are taken for the shape of the call: no experience here plays video,
  /// and chapter changes go through the target.
  /// </summary>
  public void SetTargetValues(Vector2 size,
                              GameObject targetGameObject,
                              AnalyticsDefaultExperienceParameters analyticsDefaultParams,
                              IExperienceReactor reactor,
                              IAnalyticsExperience analyticsExperience,
                              IAnalyticsVideo analyticsVideo,
                              IAnalyticsAudio analyticsAudio,
                              ChapterController chapterController)
  {
    this.targetSize = size;
    this.targetGameObject = targetGameObject;
    this.analyticsDefaultParams = analyticsDefaultParams;
    this.reactor = reactor;
    this.analyticsExperience = analyticsExperience;
    this.analyticsAudio = analyticsAudio;
    this.targetValuesHaveBeenSet = true;
  }

  /// <summary>
  /// Answers at once when the experience already exists, otherwise creates it and answers when the
  /// factory reports back (with null when creation failed).
  /// </summary>
  public void PrepareToActivate(Action<ITransitionable, GameObject> preparationCompleteCallback)
  {
    if (this.gameObject != null)
    {
      preparationCompleteCallback(this, this.gameObject);
      return;
    }

    if (this.targetGameObject == null)
    {
      Utilities.Log.Error(string.Format("AExperience: PrepareToActivate: Experience \"{0}\" has no target game object.", this.name), null);
      preparationCompleteCallback(this, null);
      return;
    }

    this.preparations.Add(preparationCompleteCallback);

    // Only the first waiting caller starts a creation; the others wait for the same one.
    if (this.preparations.Count == 1)
    {
      this.Create();
    }
  }

  /// <summary>
  /// Shows the created object, on the target or in the experience UI root at the centre of the
  /// screen, then lets the experience do its own activation. An experience whose creation failed has
  /// nothing to activate.
  /// </summary>
  public void Activate(ExperienceLocation location)
  {
    if (this.gameObject == null)
    {
      Utilities.Log.Warning(string.Format("AExperience: Activate: Experience \"{0}\" has no game object to activate.", this.name));
      return;
    }

    Transform parent = this.targetGameObject != null ? this.targetGameObject.transform : null;
    if (location == ExperienceLocation.CenterScreen)
    {
      GameObject root = ExperienceUI.GetExperienceRoot();
      if (root != null)
      {
        parent = root.transform;
      }
    }

    if (parent != null && this.gameObject.transform.parent != parent)
    {
      this.gameObject.transform.SetParent(parent, false);
    }

    this.gameObject.SetActive(true);
    this.DoActivate();
  }

  /// <summary>
  /// Tells the experience's subscribers why it stops, then hides its object.
  /// </summary>
  public void Deactivate(DeactivationReason reason)
  {
    this.Handler.RaiseDeactivate(reason);

    if (this.gameObject != null)
    {
      this.gameObject.SetActive(false);
    }
  }

  public void Destroy()
  {
    this.DoDestory();
    this.gameObject = null;
    this.preparations.Clear();
  }
  #endregion

  #region Non-Public Methods
  protected virtual void DoActivate()
  {
  }

  protected virtual void DoDestory()
  {
    if (this.gameObject != null)
    {
      UnityEngine.Object.Destroy(this.gameObject);
    }
  }

  protected virtual void DoHandleExperienceCreated(GameObject gameObject)
  {
  }

  /// <summary>
  /// The factories' callback: keeps the object, hands the experience handler to every subscriber in
  /// it (inactive ones too), then answers the callers waiting in PrepareToActivate.
  /// </summary>
  protected void HandleExperienceCreated(GameObject gameObject)
  {
    this.gameObject = gameObject;

    if (gameObject != null)
    {
      foreach (iExperienceHandlerSubscriber subscriber in gameObject.GetComponentsInChildren<iExperienceHandlerSubscriber>(true))
      {
        subscriber.SetExperienceHandler(this.Handler);
      }
    }

    this.DoHandleExperienceCreated(gameObject);

    Action<ITransitionable, GameObject>[] waiting = this.preparations.ToArray();
    this.preparations.Clear();
    foreach (Action<ITransitionable, GameObject> callback in waiting)
    {
      callback(this, gameObject);
    }
  }
  #endregion
}
