/*
 * Abstract base for MonoBehaviour media players controlled by an ExperienceHandler. Init registers
 * a MediaCache through MediaPlayerManager (in the editor a subclass hook runs instead) and then
 * calls the done-loading callback. Play starts the subclass coroutine WaitForMediaToLoad, and the
 * protected Play(fullScreen, reset) hands playback to the cache and starts the UpdateMedia
 * coroutine, while Update mirrors the cache state every frame. MediaCache wraps a
 * VideoPlayerHelper and tracks initialisation, loading, seek position and volume. A shared static
 * manager caps how many caches stay loaded, unloading the least recently played first. Pause and
 * target-lost counts build up while sendAnalytics is set and are sent in one report when a chapter
 * ends, on error, or on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Utilities;

public abstract class MediaPlayer : MonoBehaviour, IDisposable, iExperienceHandlerSubscriber
{
  #region Event Classes

  /// <summary>
  /// Receives this player once InitMediaPlayerHelper has registered its cache or run the editor
  /// hook.
  /// </summary>
  public delegate void MediaPlayerDoneLoading
    (MediaPlayer player);

  #endregion

  #region Enumerated Types

  public enum StoppedReason
  {
    ReachedEnd,
    ChapterChange,
    Destroyed,
    Error
  }

  #endregion

  #region Non-Public Data Members

  protected bool autoStart;
  /// <summary>
  /// Set when a deactivation finds media PLAYING; OnEnable then resumes without resetting the
  /// position.
  /// </summary>
  protected bool mediaInterrupted;
  protected float fadeInSeconds;
  protected float fadeOutSeconds;

  protected MediaCache cachedMedia;
  protected ExperienceHandler handler;
  /// <summary>
  /// Gates counting and reporting; SendAnalyticReport clears it, so one report goes out per armed
  /// session.
  /// </summary>
  protected bool sendAnalytics;
  protected int pauseCount;
  protected int targetLostCount;
  /// <summary>
  /// When true, Update polls the cache's UpdatePlay each frame instead of just reading its state.
  /// </summary>
  protected bool doMedia;

  /// <summary>
  /// Update moves the current state here before refreshing it, so the pair shows one frame's
  /// transition.
  /// </summary>
  protected AVideoPlayerHelper.MediaState statePrevious =
    AVideoPlayerHelper.MediaState.NOT_READY;

  protected AVideoPlayerHelper.MediaState stateCurrent =
    AVideoPlayerHelper.MediaState.NOT_READY;

  protected bool mediaPoll = true;

  #endregion

  #region Events

  /// <summary>
  /// Seeded with empty handlers so raising them needs no null check.
  /// </summary>
  protected event Action PlayEvent = () => { };
  protected event Action PauseEvent = () => { };
  protected event Action<MediaPlayer> ReachedEndEvent = (MediaPlayer v) => { };

  #endregion

  #region IDisposable

  public void Dispose()
  {
    // Dispose runs the same teardown as Unity's OnDestroy.
    OnDestroy();
  }

  #endregion

  #region Properties

  public bool MediaLoaded
  {
    get
    {
      // True whenever a cache exists, whether or not that cache has finished loading.
      return cachedMedia != null;
    }
  }

  public float SeekPosition
  {
    get { return cachedMedia != null ? cachedMedia.position : 0f; }
  }

  public float Length
  {
    get { return cachedMedia != null ? cachedMedia.length : 0f; }
  }

  #endregion

  #region Public Methods

  public AVideoPlayerHelper.MediaState GetState()
  {
    // Reports ERROR when no cache was registered, for example in the editor.
    return cachedMedia != null ?
      cachedMedia.state :
      AVideoPlayerHelper.MediaState.ERROR;
  }

  public void RegisterForPauseEvent
    (Action onPause)
  {
    PauseEvent += onPause;
  }

  public void RegisterForPlayEvent
    (Action onPlay)
  {
    PlayEvent += onPlay;
  }

  public void RegisterForReachedEndEvent
    (Action<MediaPlayer> onReachedEnd)
  {
    ReachedEndEvent += onReachedEnd;
  }

  public virtual void Play(bool reset)
  {
    // Restarting by name keeps only one load wait running; args are { fullScreen, reset }.
    StopCoroutine("WaitForMediaToLoad");
    StartCoroutine("WaitForMediaToLoad", new object[2] { false, reset });

  }

  public void PlayFullScreen()
  {
    StopCoroutine("WaitForMediaToLoad");
    // Fullscreen playback always resets.
    StartCoroutine("WaitForMediaToLoad", new object[2] { true, true });
  }

  public virtual bool Stop()
  {
    if (cachedMedia == null)
    {
      return false;
    }

    // Cancels a pending load wait so it cannot start playback after the stop.
    StopCoroutine("WaitForMediaToLoad");

    return cachedMedia.Stop();
  }

  public virtual bool Pause()
  {
    if (cachedMedia == null)
    {
      return false;
    }

    if (sendAnalytics)
    {
      ++pauseCount;
    }

    return cachedMedia.Pause();
  }

  public virtual void Init
  (string mediaPath, bool autoStart, float fadeInSeconds, float fadeOutSeconds,
   MediaPlayerDoneLoading doneLoadingMethod, Material materialVideo = null,
   Material materialKeyFrame = null, Material materialBorder = null)
  {
    this.autoStart = autoStart;
    this.fadeOutSeconds = fadeOutSeconds;
    this.fadeInSeconds = fadeInSeconds;

    InitMediaPlayerHelper(mediaPath, doneLoadingMethod);
  }

  #endregion

  #region VA Methods

  public bool CanGoBack()
  {
    return handler.CanGoBack();
  }

  public void Back()
  {
    handler.Back();
  }

  public virtual void SetExperienceHandler(object obj)
  {
    // The handler receives this player's own Register methods, so it can attach its listeners to
    // this player's events.
    handler = obj as ExperienceHandler;
    handler.RegisterForPlayEvent(RegisterForPlayEvent);
    handler.RegisterForReachedEndEvent(RegisterForReachedEndEvent);
    handler.RegisterForEventDeactivate(OnDeactivateEvent);
  }

  #endregion

  #region Non-Public Methods

  protected void OnPlayEvent()
  {
    PlayEvent();
  }

  protected void OnPauseEvent()
  {
    PauseEvent();
  }

  protected void OnReachedEndEvent()
  {
    ReachedEndEvent(this);
  }

  /// <summary>
  /// TargetTrackingLost only counts a loss and sends no report; EndChapter and Error send the final
  /// report while one is pending, which also stops further counting.
  /// </summary>
  protected void OnDeactivateEvent(AExperience.DeactivationReason reason)
  {
    // One state snapshot feeds the report, the interruption flag and the pause.
    AVideoPlayerHelper.MediaState state = GetState();

    switch (reason)
    {
      case AExperience.DeactivationReason.TargetTrackingLost:
        if (state == AVideoPlayerHelper.MediaState.PLAYING && sendAnalytics)
        {
          ++targetLostCount;
        }
        break;

      case AExperience.DeactivationReason.EndChapter:
        if (sendAnalytics)
        {
          SendAnalyticReport(StoppedReason.ReachedEnd, state);
        }
        break;

      case AExperience.DeactivationReason.Error:
        if (sendAnalytics)
        {
          SendAnalyticReport(StoppedReason.Error, state);
        }
        break;
    }

    mediaInterrupted = state == AVideoPlayerHelper.MediaState.PLAYING;

    if (mediaInterrupted && cachedMedia != null)
    {
      cachedMedia.Pause();
    }

    // Cancels both the load wait and the UpdateMedia loop.
    StopAllCoroutines();
  }

  private void OnDisableEvent(AExperience.DeactivationReason reason)
  {
    if (GetState() == AVideoPlayerHelper.MediaState.PLAYING)
    {
      if (cachedMedia != null)
      {
        cachedMedia.Pause();
      }

      mediaInterrupted = true;

      if (sendAnalytics && reason == AExperience.DeactivationReason.TargetTrackingLost)
      {
        ++targetLostCount;
      }
    }
    else
    {
      mediaInterrupted = false;
    }

    StopAllCoroutines();
  }

  protected virtual void DeInit(bool unRegister)
  {
    if (cachedMedia != null)
    {
      cachedMedia.DeInit(unRegister);
    }
  }

  protected virtual void OnEnable()
  {
    if (cachedMedia == null)
    {
      return;
    }

    if (!MediaLoaded)
    {
      return;
    }

    // A cache unloaded by eviction or by an application pause is loaded again here before
    // resuming.
    if (!cachedMedia.initialized)
    {
      ReInitPlayer();
    }

    if (mediaInterrupted)
    {
      Play(false);
    }
    else if (autoStart)
    {
      Play(true);
    }
  }

  protected void InitMediaPlayerHelper
    (string fileName, MediaPlayerDoneLoading doneLoadingMethod)
  {
    if (!Application.isEditor)
    {
      // A cache is registered only once per player; on failure the done-loading callback is
      // skipped.
      if (cachedMedia == null &&
          !MediaPlayerManager.RegisterForMediaPlayer(fileName, out cachedMedia))
      {
        ErrorSystem.RaiseSoftError
          (new Exception
           ("Video Player: Init: Failed calling RegisterForVideoPlayer on the CachedVideo"));
        return;
      }
    }
    else
    {
      EditorInitMediaPlayerHelper();
    }

    if (doneLoadingMethod != null)
    {
      doneLoadingMethod(this);
    }
  }

  protected virtual void EditorInitMediaPlayerHelper()
  {
  }

  protected void OnApplicationPause(bool pause)
  {
    if (pause)
    {
      StopAllCoroutines();
      // Hides the renderer while the app is paused; cachedMedia.OnPause resets the position and
      // unloads but keeps the cache registered.
      if (renderer != null)
      {
        renderer.enabled = false;
      }

      if (cachedMedia != null)
      {
        cachedMedia.OnPause();
      }
    }
  }

  protected void ReInitPlayer()
  {
    // Already-loaded media needs no reload; cachedMedia.Init also returns early when already
    // initialised.
    if (cachedMedia.loaded)
    {
      return;
    }

    cachedMedia.Init();
  }

  protected bool Play(bool fullScreen, bool reset)
  {
    if (cachedMedia == null)
    {
      ErrorSystem.RaiseSoftError
        (new FormatException
         ("Media Player: Play: cachedMedia is invalid."));
      return false;
    }

    bool ok = cachedMedia.Play(fullScreen, reset);

    // UpdateMedia is restarted only for non-fullscreen playback.
    if (ok && !fullScreen)
    {
      StopCoroutine("UpdateMedia");
      StartCoroutine("UpdateMedia");
    }

    if (!ok)
    {
      ErrorSystem.RaiseSoftError
        (new Exception
         ("Media Player: Play: Unspecified Play Error"));
    }

    return ok;
  }

  private void Update()
  {
    statePrevious = stateCurrent;

    if (doMedia)
    {
      // doMedia assumes a cache exists, unlike the branch below.
      stateCurrent = cachedMedia.UpdatePlay();
      mediaPoll = stateCurrent == AVideoPlayerHelper.MediaState.PLAYING;
    }
    else if (cachedMedia != null)
    {
      stateCurrent = cachedMedia.state;
    }
  }

  /// <summary>
  /// Example: length 120 and position 30 give 25 percent. REACHED_END counts as 100, and a zero
  /// length reports 0. Counters and the analytics flag are then reset.
  /// </summary>
  protected void SendAnalyticReport
    (StoppedReason haltReason, AVideoPlayerHelper.MediaState endState)
  {
    float length = Length;
    float position = 0f;

    if (endState == AVideoPlayerHelper.MediaState.REACHED_END)
    {
      position = length;
    }

    // Otherwise the position is where the cache last stopped.
    else if (cachedMedia != null)
    {
      position = cachedMedia.position;
    }

    float fraction = length != 0f ? position / length : 0f;
    float percent = fraction * 100f;

    LogAnalyticReport(haltReason.ToString(), pauseCount, targetLostCount, percent, length);

    pauseCount = 0;
    targetLostCount = 0;
    sendAnalytics = false;
  }

  protected abstract IEnumerator WaitForMediaToLoad(object[] args);
  protected abstract IEnumerator UpdateMedia();

  protected abstract void LogAnalyticReport
    (string haltReason, int pauseCnt, int targetLostCnt, float percent, float length);

  protected void OnDestroy()
  {
    // Drops play and pause listeners; reached-end listeners are kept.
    PlayEvent = () => { };
    PauseEvent = () => { };

    if (handler != null)
    {
      handler.UnregisterForEventDeactivate(OnDeactivateEvent);
    }

    if (sendAnalytics)
    {
      SendAnalyticReport(StoppedReason.Destroyed, GetState());
    }

    // true also removes the cache from the manager's shared list.
    DeInit(true);
  }

  #endregion

  protected class MediaCache
  {
    public MediaCache
    (string fileName, out bool success)
    {
      // Stays false in the editor and for an empty name. The manager adds the cache to its list
      // either way.
      success = false;
      this.fileName = fileName;
      videoPlayerHelper = new VideoPlayerHelper();

      if (Application.isEditor)
      {
        return;
      }

      if (String.IsNullOrEmpty(fileName))
      {
        ErrorSystem.RaiseSoftError
          (new System.IO.FileLoadException
           ("Media Player: MediaCache: InitPlayer: Invalid Path: " +
            fileName));

        return;
      }

      videoPlayerHelper.SetFilename(this.fileName);
      currentState = videoPlayerHelper.GetStatus();

      success = true;
    }

    public bool initialized
    {
      get
      {
        return isInitialized;
      }
    }

    public bool loaded
    {
      get
      {
        return isLoaded;
      }
    }

    public float length
    {
      get
      {
        return videoLength;
      }
    }

    public float position
    {
      get
      {
        return seekPosition;
      }

      set
      {
        seekPosition = value;

        // A seek at or past the end is only stored and applied by the next Play.
        if (isLoaded && seekPosition < videoLength)
        {
          videoPlayerHelper.SeekTo(seekPosition);
        }
      }
    }

    public AVideoPlayerHelper.MediaState state
    {
      get
      {
        return currentState;
      }
    }

    public Texture2D texture
    {
      get
      {
        return videoTexture;
      }
    }

    public float volume
    {
      get
      {
        return videoVolume;
      }

      set
      {
        videoVolume = value;

        // Before loading, the volume is only stored; Play applies it.
        if (isLoaded)
        {
          videoPlayerHelper.SetVolume(videoVolume);
        }
      }
    }

    public float lastPlayTime
    {
      get
      {
        return videoLastPlayedTime;
      }
    }

    public bool Init()
    {
      if (isInitialized)
      {
        return true;
      }

      if (isLoaded)
      {
        return true;
      }

      // Frees a load slot before this media loads.
      MediaPlayerManager.CheckLoadedMedia();

      if (!videoPlayerHelper.Init())
      {
        ErrorSystem.RaiseSoftError
          (new Exception
           ("Media Player: MediaCache: InitPlayer: Failed calling Init() " +
            "on the MediaPlayerHelper"));

        return false;
      }

      // Set before Load, so a failed load still leaves the helper initialised and DeInit can tear
      // it down.
      isInitialized = true;

      if
        (!videoPlayerHelper.Load
         (fileName, AVideoPlayerHelper.MediaType.ON_TEXTURE, false, 0))
      {
        ErrorSystem.RaiseSoftError
          (new System.IO.FileLoadException
           ("Media Player: MediaCache: InitPlayer: Media Load Failed: " +
            fileName));

        return false;
      }

      return true;
    }

    public bool FinishInit()
    {
      currentState = videoPlayerHelper.GetStatus();

      // Still loading; callers poll again later.
      if (currentState == AVideoPlayerHelper.MediaState.NOT_READY)
      {
        return false;
      }

      // Any state ordered before ERROR counts as a usable load.
      if (currentState < AVideoPlayerHelper.MediaState.ERROR)
      {
        isPlayableOnTexture = videoPlayerHelper.IsPlayableOnTexture();
        videoLength = videoPlayerHelper.GetLength();

        if (isPlayableOnTexture)
        {
          // A 0×0 texture whose native id is given to the helper, which renders video frames into
          // it.
          videoTexture = new Texture2D
            (0, 0, TextureFormat.RGB565, false);
          videoTexture.filterMode = FilterMode.Bilinear;
          videoTexture.wrapMode = TextureWrapMode.Clamp;

          int nativeTexId = videoTexture.GetNativeTextureID();
          videoPlayerHelper.SetVideoTextureID(nativeTexId);
        }

        isLoaded = true;
      }

      return true;
    }

    public void DeInit(bool unRegister)
    {
      if (!isInitialized)
      {
        return;
      }

      // -1 detaches the native texture before the helper is torn down.
      videoPlayerHelper.SetVideoTextureID(-1);
      videoPlayerHelper.Deinit();

      isInitialized = false;
      isLoaded = false;
      currentState = AVideoPlayerHelper.MediaState.ERROR;

      if (unRegister)
      {
        MediaPlayerManager.UnRegister(this);
      }
    }

    public bool Play(bool fullScreen, bool reset)
    {
      if (!isLoaded)
      {
        return false;
      }

      // Only raises an error; playback is still attempted.
      if (!isPlayableOnTexture && !fullScreen)
      {
        ErrorSystem.RaiseSoftError
          (new FormatException
           ("Video Player: Play: Not playable on texture."));
      }

      if (!fullScreen && reset)
      {
        seekPosition = 0f;
      }

      // Seek and volume are reapplied on every play because the helper may have been reloaded
      // since they were set.
      videoPlayerHelper.SeekTo(seekPosition);
      videoPlayerHelper.SetVolume(videoVolume);

      bool ok = videoPlayerHelper.Play(fullScreen, seekPosition);

      AVideoPlayerHelper.MediaState mediaState =
        videoPlayerHelper.GetStatus();

      // Counts as started if the helper returned true or reports a playing status; the timestamp
      // feeds eviction order.
      if (ok
          || (mediaState == AVideoPlayerHelper.MediaState.PLAYING)
          || (mediaState ==
              AVideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
      )
      {
        videoLastPlayedTime = Time.time;
      }

      return ok
             || (mediaState == AVideoPlayerHelper.MediaState.PLAYING)
             || (mediaState ==
                 AVideoPlayerHelper.MediaState.PLAYING_FULLSCREEN);
    }

    public AVideoPlayerHelper.MediaState UpdatePlay()
    {
      if (!isLoaded)
      {
        return AVideoPlayerHelper.MediaState.NOT_READY;
      }

      currentState = videoPlayerHelper.UpdateVideoData();

      bool isPlaying =
        currentState == AVideoPlayerHelper.MediaState.PLAYING;

      if (isPlaying)
      {
        // Refreshing while playing keeps this cache at the back of the eviction order.
        videoLastPlayedTime = Time.time;
      }

      return currentState;
    }

    public bool Stop()
    {
      seekPosition = 0f;
      return HaltVideo(true);
    }

    public bool Pause()
    {
      // Saves the position so a later Play(false) resumes there.
      seekPosition = videoPlayerHelper.GetCurrentPosition();
      return HaltVideo(false);
    }

    public void OnPause()
    {
      seekPosition = 0f;
      videoPlayerHelper.OnPause();
      currentState = videoPlayerHelper.GetStatus();
      // false keeps the cache registered so Init can load it again.
      DeInit(false);
    }

    private bool HaltVideo
      (bool stop)
    {
      bool ok = videoPlayerHelper.Pause();
      currentState = videoPlayerHelper.GetStatus();

      // The helper only pauses, so a stop is relabelled STOPPED here.
      if ((currentState == AVideoPlayerHelper.MediaState.PAUSED) && stop)
      {
        currentState = AVideoPlayerHelper.MediaState.STOPPED;
      }

      return ok;
    }

    #region Non-Public Data Members

    private readonly string fileName;
    private readonly VideoPlayerHelper videoPlayerHelper;

    private bool isInitialized;
    private bool isLoaded;
    private float videoLength;
    private float seekPosition;
    private bool isPlayableOnTexture;
    private Texture2D videoTexture;
    private float videoVolume;

    private AVideoPlayerHelper.MediaState currentState =
      AVideoPlayerHelper.MediaState.ERROR;

    /// <summary>
    /// -1 sorts never-played caches first, so they are unloaded first.
    /// </summary>
    private float videoLastPlayedTime = -1f;

    #endregion
  }

  public static class Utils
  {
    #region Public Methods

    public static void PauseAllPlayingMedia()
    {
      MediaPlayer[] mediaPlayers = Resources.FindObjectsOfTypeAll(typeof(MediaPlayer)) as MediaPlayer[];
      foreach (MediaPlayer player in mediaPlayers)
      {
        if (player.GetState() == AVideoPlayerHelper.MediaState.PLAYING)
        {
          // Only players that were PLAYING are recorded, so resuming leaves paused ones alone.
          previouslyPlayingMedia.Add(player);
          player.Pause();
        }
      }
    }

    public static void ResumeAllPreviouslyPlayingMedia()
    {
      foreach (MediaPlayer media in previouslyPlayingMedia)
      {
        // Play(false) resumes each player from its saved position.
        media.Play(false);
      }
      previouslyPlayingMedia.Clear();
    }
    #endregion

    #region Non-Public Data Members
    private static List<MediaPlayer> previouslyPlayingMedia = new List<MediaPlayer>();
    #endregion
  }

  protected static class MediaPlayerManager
  {
    public static bool RegisterForMediaPlayer
    (string fileName, out MediaCache cachedMedia)
    {
      bool ok;
      // Every player gets its own cache, even for the same file name.
      cachedMedia = new MediaCache(fileName, out ok);
      mediaCache.Add(cachedMedia);

      return ok;
    }

    /// <summary>
    /// Called before a media loads: at the limit, the least recently played non-playing caches are
    /// unloaded first; with a limit of 1 and one loaded, it is unloaded unless it is playing.
    /// </summary>
    public static void CheckLoadedMedia()
    {
      List<MediaCache> loadedMedia = mediaCache.FindAll(vc => vc.loaded);
      int LoadedMediaCount = loadedMedia.Count;

      //Only a limited amount of media can be loaded, so make sure we are in the limit.
      if (LoadedMediaCount >= countAllowedToBeLoaded)
      {
        // Example: limit 1, caches A (played at 5s) and B (at 10s), neither playing: A is unloaded
        // (count 1), then B (count 0), leaving room for the incoming load.
        loadedMedia.Sort(SortByLastPlayedTime);

        for (int mediaFound = 0; mediaFound < loadedMedia.Count && LoadedMediaCount >= countAllowedToBeLoaded; mediaFound++)
        {
          if (loadedMedia[mediaFound].state != AVideoPlayerHelper.MediaState.PLAYING)
          {
            loadedMedia[mediaFound].DeInit(false);
            LoadedMediaCount--;
          }
        }

        if (LoadedMediaCount >= countAllowedToBeLoaded)
        {
          Log.Debug("MediaPlayer: MediaPlayerManager: RegisterForMediaPlayer: Failed to find " +
                    "a media to DeInit");
        }
      }
    }

    public static void UnRegister(MediaCache cachedMedia)
    {
      mediaCache.Remove(cachedMedia);
    }

    public static int SortByLastPlayedTime(MediaCache a, MediaCache b)
    {
      // Ascending order puts the least recently played first.
      if (a.lastPlayTime < b.lastPlayTime)
      {
        return -1;
      }
      else if (b.lastPlayTime < a.lastPlayTime)
      {
        return 1;
      }

      return 0;
    }
    #region Non-Public Data Members
    private static int countAllowedToBeLoaded = 1;
    /// <summary>
    /// Shared by every player in the process.
    /// </summary>
    private static readonly List<MediaCache> mediaCache = new List<MediaCache>();

    #endregion
  }
}
