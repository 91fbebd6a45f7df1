/*
 * Models one AR target loaded from JSON, where only the fields marked [JsonProperty] carry its
 * IDs, selfie settings, chapter list and experience map. Init later binds it to a scene
 * GameObject, builds its ChapterController and wires the chapter-change and manager-state
 * handlers, so most other members depend on Init having run. Tracking callbacks move it through
 * Activate, ExtendedTracked and Deactivate, which update trackingStatus and fire the analytics
 * events set up by RegisterWithAnalytics. Chapter switches from manager state changes, redirects
 * or ChangeChapterIndex go through the ChapterController, and its finished event starts or stops
 * the extraction and colour-recognition processors for chapters 1 and 2. Dispose unhooks the
 * manager handler, destroys experiences and releases the processors.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Targets;
using Targets.Chapters;
using Targets.Chapters.Data;
using TrackingEffects;
using UnityEngine;
using Utilities;
using Vuforia;
#endregion

/// <summary>
/// 
/// Broadly: 
///     Defines an AR object type
/// 
/// Etymology:
///         An AR/Computer Vision 'target'
/// </summary>
[JsonObject(MemberSerialization.OptIn)]


#region Declaration
public class Target : IARTarget, IAnalyticsDataTarget, IChapterData, IInitializableTarget, IRegisterTarget, ITargetTransform, IExperienceReactor
{
    #region Types & Reactor Pattern
    public delegate void ChapterReady(bool ready);
    
    /// <summary>
    /// The add accessor removes the handler before adding it, so subscribing the same delegate
    /// twice leaves one copy and it runs once per finished chapter change.
    /// </summary>
    public event Action OnCurrentChapterFinished
    {
        add
        {
            _OnCurrentChapterFinishedActionDelegate -= value;
            // Removing null has no effect, and a null value is never added.
            if (value != null)
            {
                _OnCurrentChapterFinishedActionDelegate += value;
            }
        }
        remove { _OnCurrentChapterFinishedActionDelegate -= value; }        
    }
    private event Action _OnCurrentChapterFinishedActionDelegate;

    #endregion


    #region Members
    #region Const

    /// <summary>
    /// Marks "no chapter". The handler built in Init never stores it as the most recently viewed
    /// chapter.
    /// </summary>
    public const int NULL_CHAPTER = -1;

    public const float SCALE_FACTOR = 100.0f;
    /// <summary>
    /// The multiplicative inverse of SCALE_FACTOR: 1 / 100 = 0.01.
    /// </summary>
    public const float REVERSE_SCALE_FACTOR = 1 / SCALE_FACTOR;

    #endregion
    /// <summary>
    /// Built in Init from the IDs held at that moment. It is passed to the activate and deactivate
    /// events and to the chapter-change logger.
    /// </summary>
    private AnalyticsDefaultTargetParameters defaultAnalyticParameters;
    private IAnalyticsApp analyticsApp;
    private IAnalyticsExperience analyticsExperience;
    private IAnalyticsVideo analyticsVideo;
    private IAnalyticsAudio analyticsAudio;
    /// <summary>
    /// Empty delegates let Activate and Deactivate raise these events without a null check, even
    /// before RegisterWithAnalytics has added listeners.
    /// </summary>
    private event Action<AnalyticsDefaultTargetParameters> activateEvent = delegate { };
    private event Action<AnalyticsDefaultTargetParameters> deActivateEvent = delegate { };

    /// <summary>
    /// Stays null until RegisterWithAnalytics is called with a non-null analytics object, and the
    /// chapter-change handler in Init checks for that.
    /// </summary>
    private Action<AnalyticsDefaultTargetParameters, int, int> logChapterChangeAnalytic;

    /// <summary>
    /// MemberSerialization.OptIn means only fields carrying [JsonProperty] are read from or written
    /// to JSON.
    /// </summary>
    [JsonProperty] private bool extendedTracking;
    [JsonProperty] private bool selfieExtractCharacter = false;

    [JsonProperty] private string projectID = string.Empty;
    [JsonProperty] private string targetID = string.Empty;
    [JsonProperty] private string contentID = string.Empty;

    /// <summary>
    /// Activate sets this to Tracking and ExtendedTracked moves Tracking to ExtendedTracking.
    /// Deactivate sets Untracked and Dispose sets Unloaded.
    /// </summary>
    private TrackingStatus trackingStatus;

    /// <summary>
    /// Last real chapter reached, used as the origin value in chapter-change analytics.
    /// </summary>
    private int mostRecentlyViewedChapter = NULL_CHAPTER;

    private GameObject gameObject;
    private ChapterController chapterController;
    [JsonProperty] private String selfieGameObject = string.Empty;
    [JsonProperty] private Int32 selfieScale = 1;
    [JsonProperty] private Int32 selfieScaleOffset = 1;
    [JsonProperty] private Vector3 selfieRotation = new Vector3(90,0,0);
    /// <summary>
    /// Defaults to an empty array, so length checks work when the JSON has no chapters.
    /// </summary>
    [JsonProperty] private ChapterData[] chapters = new ChapterData[0];
    /// <summary>
    /// Chapters refer to experiences by key through their experienceKeys. Keys missing from this
    /// map are skipped wherever they are looked up.
    /// </summary>
    [JsonProperty] private Dictionary<string, AExperience> experiences = new Dictionary<string, AExperience>();

    // ReSharper disable once RedundantDefaultFieldInitializer
    private DateTime lastTrackingLost = DateTime.MinValue;

    /// <summary>
    /// (-1, -1) until Init supplies the real size.
    /// </summary>
    private Vector2 size = Vector2.one * -1;

    /// <summary>
    /// Per-chapter cache of download lists. Once an index is stored, later calls return that array
    /// without looking at the experiences again.
    /// </summary>
    private readonly Dictionary<int, string[]> downloadsNeededPerChapter = new Dictionary<int, string[]>();
    
    // extraction members
    private TargetExtractionProcessor extractionProcessor;
    private ColorizationProcessor colorRecoProcessor;
    private Texture2D extractedTexture;
    #endregion
    /// <summary>
    /// Set in Activate after the page items are unlocked, so each Target instance unlocks them at
    /// most once.
    /// </summary>
    private bool unlockedPage = false;
    #region Accessors

    public string Name
    {
        // Null until Init has bound a GameObject.
        get { return gameObject != null ? gameObject.name : null; }
    }
    public string TargetID
    {
        get { return targetID; }
    }

    public string ProjectID
    {
        get { return projectID; }
    }
    public string ContentID
    {
        get { return contentID; }
    }

    public Transform Transform
    {
        get;
        private set;
    }

    public Vector2 Size
    {
        get { return size; }
    }
    //Selfie stuff
    public bool SelfieExtractCharacter
    {
        get { return selfieExtractCharacter; }
    }
    public String SelfieGameObject
    {
        get { return selfieGameObject; }
    }
    public int SelfieScale
    {
        get { return selfieScale; }
    }
    public int SelfieScaleOffset
    {
        get { return selfieScaleOffset; }
    }
    public Vector3 SelfieRotation
    {
        get { return selfieRotation; }
    }
    public GameObject TargetGameObject
    {
        get { return gameObject; }
    }

    public ChapterData[] Chapters
    {
        get { return chapters; }
    }

    public Dictionary<string, AExperience> Experiences
    {
        get { return experiences; }
        set { experiences = value; }
    }

    /// <summary>
    /// DateTime.MinValue until the first Deactivate, which stores UTC time. Dispose resets it to
    /// MinValue.
    /// </summary>
    public DateTime LastTrackingLost
    {
        get { return lastTrackingLost; }
    }

    public Type OriginType
    {
        get;
        private set;
    }

    public TrackingStatus CurrentTrackingStatus
    {
        get { return trackingStatus; }
    }

    public bool ExtendedTracking
    {
        get { return extendedTracking; }
    }

    /// <summary>
    /// Reads the controller's index, so it needs Init to have run first.
    /// </summary>
    public int CurrentChapter
    {
        get { return chapterController.index; }
    }

    public TargetExtractionProcessor ExtractionProcessor
    {
        get { return extractionProcessor; }
    }
    public ColorizationProcessor ColorRecoProcessor
    {
        get { return colorRecoProcessor; }
    }
    public Texture2D ExtractedTexture
    {
        get { return extractedTexture; }
    }

    #endregion

    #region Methods

    public override string ToString()
    {
        return "[Target: Name=" + Name + "]";
    }

    internal ChapterController GetChapterController()
    {
        return chapterController;
    }

    /// <summary>
    /// Initializes a basic target
    /// </summary>
    /// <param name="gameObject"> given the actual game object</param>
    /// <param name="size"> and its two dimensional size</param>
    /// <returns> which will be the basis for all other features lower in the hierarchy</returns>
    public Int32 Init(GameObject gameObject, Type originType, Vector2 size)
    {            
        // Any exception during set-up is logged and reported as -1, and success returns 1. Fields
        // assigned before the exception keep their values.
        try
        {
            //Set default analytics parameters.
            this.gameObject = gameObject;
			// If there is no current identity, the text "Identity Invalid" is used in place of an
			// app ID. A later UpdateTargetID does not change these parameters.
			defaultAnalyticParameters = new AnalyticsDefaultTargetParameters(this.targetID, ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.AppID.ToString() : "Identity Invalid", this.projectID, this.contentID);


            // The controller must exist before its events are subscribed below and before
            // CurrentChapter or Activate are used.
            this.chapterController = new ChapterController(this);

            this.Transform = this.gameObject.transform;

            // originType is the type from Data (which it came through Json from our servers), this is used to
            // determine how something will interact with aspects of Vuforia
            this.OriginType = originType;
            
            this.size = size;

            // Example: after viewing chapter 0, a move to chapter 2 logs (0, 2) and stores 2. A
            // move to NULL_CHAPTER logs (2, -1) but keeps 2, so a later return to chapter 2 is not
            // logged.
            chapterController.OnChangeChaptersStart += (originChapter, destinationChapter) =>
            {
                if (logChapterChangeAnalytic != null && this.mostRecentlyViewedChapter != destinationChapter)
                    logChapterChangeAnalytic(defaultAnalyticParameters, this.mostRecentlyViewedChapter, destinationChapter);

                if (destinationChapter != NULL_CHAPTER)
                    this.mostRecentlyViewedChapter = destinationChapter;
            };

            // Targets with a ColorUnlockExperience are only tagged. They get no state handler, no
            // chapter-finished handler and no processors, so extractionProcessor and
            // colorRecoProcessor stay null for them.
            if (experiences.Values.ToList().Exists(e => e.GetType() == typeof(ColorUnlockExperience)))
            {
                gameObject.tag = EvmevanUtilities.CRAYON_UNLOCK;
            }
            else
            {
                // Dispose removes this subscription. The chapter-finished handler drives processor
                // set-up and 4D buttons.
                EvmevanManager.ChangedStateEvent += OnEvmevanStateChanged;
                chapterController.OnChangeChaptersFinished += OnChapterChangeFinished;

                this.extractionProcessor = gameObject.AddComponent<TargetExtractionProcessor>();
                this.colorRecoProcessor = gameObject.AddComponent<ColorizationProcessor>();

                // Without an Extractor, extractedTexture changes only through
                // LoadExtractedTexture.
                if (this.extractionProcessor.Extractor != null)
                {
                    this.extractionProcessor.Extractor.OnTargetExtracted += TextureUpdated;
                }
            }

        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogWarning("Target: Init: Exception caught: " + e);
            return -1;
        }
        return 1;
    }

    public void UpdateTargetID(String newID)
    {
        // A null or empty ID is rejected and the old targetID is kept.
        if (!string.IsNullOrEmpty(newID))
        {
            this.targetID = newID;
        }
        else
        {
            UnityEngine.Debug.LogError("New Target ID is empty or null");
        }
    }
    /// <summary>
    /// Assigns go to every experience the chapter lists. It returns early with an error if Init has
    /// not run, chapters is null or the index is outside 0 to Length - 1.
    /// </summary>
    public void SetExperienceTargetGameObject(int chapterIndex, GameObject go)
    {
        if (this.chapterController == null)
        {
            Log.Error("Target: InitializeExperienceAnalytics: The Chapter controller has not been set yet.");
            return;
        }

        if (this.chapters == null)
        {
            Log.Error("Target: InitializeExperienceAnalytics: The Cchapters are not set.");
            return;
        }

        if (chapterIndex < 0 || chapterIndex >= this.chapters.Length)
        {
            Log.Error(string.Format("Target: InitializeExperienceAnalytics: The index of '{0}' is not within the available number of chapters of '{1}'.", chapterIndex.ToString(), this.chapters.Length.ToString()));
            return;
        }
        ChapterData chapter = chapters[chapterIndex];
        string[] expKeys = chapter.experienceKeys;
        for (int i = 0; i < expKeys.Length; i++)
        {
            // Keys with no matching experience are skipped rather than raising an error.
            if (!this.Experiences.ContainsKey(expKeys[i]))
                continue;
            AExperience experience = this.Experiences[expKeys[i]];
            experience.targetGameObject = go;
        }
    }
    /// <summary>
    /// This function is used to load up a texture on a new target before its extracted texture is updated via extraction. Mainly used for the 4D Character target.
    /// </summary>
    /// <param name="loadTexture"></param>
    public void LoadExtractedTexture(Texture2D loadTexture)
    {
        this.extractedTexture = loadTexture;
    }

    /// <summary>
    /// Collects the distinct, non-empty download names of every experience in a chapter and caches
    /// the result. Example: keys ["a","b"], with a downloading ["x","y"] and b downloading
    /// ["y",""], give the two entries x and y. Invalid indices and null chapters return null and
    /// are not cached.
    /// </summary>
    public string[] GetDownloadsNeededForChapter(int chapterIndex)
    {
        // return strong cached result, if it exists
        if (this.downloadsNeededPerChapter.ContainsKey(chapterIndex))
            return this.downloadsNeededPerChapter[chapterIndex];

        if (chapters == null)
        {
            Log.Error("Target: GetDownloadsNeededForChapter: The field for chapters is null.");
            return null;
        }
        
        // argument check
        if (chapterIndex < 0 || chapterIndex >= chapters.Length)
        {
            Log.Error(string.Format("Target: GetDownloadsNeededForChapter: The index {0} is out of the array bounds of 0 to {1}.", chapterIndex, chapters.Length));
            return null;
        }

        ChapterData chapter = chapters[chapterIndex];
        
        // argument check
        if (chapter == null)
        {
            Log.Error(string.Format("Target: GetDownloadsNeededForChapter: The chapter at index {0} is null.", chapterIndex));
            return null;
        }

        // iterator over chapter's experiences and their asset downloads
        HashSet<string> downloads = new HashSet<string>();

        string[] keys = chapters[chapterIndex].experienceKeys;
        foreach (string key in keys)
        {
            if (!experiences.ContainsKey(key))
                continue;
            
            foreach (string asset in experiences[key].Downloads)
            {
                // Empty or null names are dropped, and names shared between experiences appear
                // once.
                if (!downloads.Contains(asset) && !string.IsNullOrEmpty(asset))
                    downloads.Add(asset);
            }
        }

        string[] retDownloads = downloads.ToArray();
        
        // The ContainsKey check at the top means this Add never meets an existing key.
        this.downloadsNeededPerChapter.Add(chapterIndex, retDownloads);

        return retDownloads;
    }

    /// <summary>
    /// Sets the experiences analytics fields.
    /// 
    /// Note this should be constructed when the target has been found
    /// </summary>
    public void InitExperienceAnalytics(AExperience experience)
    {
        // Runs only once per experience, until TargetValuesHaveBeenSet becomes true. It passes the
        // analytics objects saved by RegisterWithAnalytics, so registering first matters, or nulls
        // are handed over.
        if(experience == null)
        {
            Log.Error(string.Format("Target: InitExperienceAnalytics: Passed in experience was null."));
            return;
        }

        if (!experience.TargetValuesHaveBeenSet)
        {
            StringBuilder sb = new StringBuilder(string.Empty);
            if(experience.Downloads != null)
            {
                for(int i = 0, size = experience.Downloads.Length; i < size; i++)
                {
                    // Joins the downloads with commas. The first item gets a null prefix, which
                    // AppendFormat writes as nothing, so ["a","b"] becomes "a,b".
                    sb.AppendFormat("{0}{1}", i > 0 ? "," : null, experience.Downloads[i]);
                }
            }

            // Here size is the target's size field, because the loop's local of the same name is
            // out of scope.
            experience.SetTargetValues(size, gameObject, 
                new AnalyticsDefaultExperienceParameters(experience.id, experience.GetType().ToString(), experience.ExperienceName, sb.ToString(), experience.ShareTitle, targetID, projectID, contentID), this, analyticsExperience, analyticsVideo, analyticsAudio, chapterController);
        }
    }

    public void RegisterWithAnalytics(IAnalyticsApp analyticsApp, IAnalyticsTarget analytics, IAnalyticsExperience analyticsExperience, IAnalyticsVideo analyticsVideo, IAnalyticsAudio analyticsAudio)
    {
        // A null analytics object returns before anything is stored, so the other analytics
        // objects passed in are ignored as well.
        if (analytics == null)
            return;
        
        // listen to activate/deactivate events
        this.activateEvent -= analytics.LogTargetAcquired;
        this.activateEvent += analytics.LogTargetAcquired;

        this.deActivateEvent -= analytics.LogTargetLost;
        this.deActivateEvent += analytics.LogTargetLost; 
        this.logChapterChangeAnalytic = analytics.LogTargetChapterChange;

        // save registered analytics for later
        this.analyticsApp = analyticsApp;
        this.analyticsExperience = analyticsExperience;
        this.analyticsVideo = analyticsVideo;
        this.analyticsAudio = analyticsAudio;
    }

    /// <summary>
    /// Presents the current chapter and may unlock page items. The acquired analytics event fires
    /// only when the target was not in extended tracking.
    /// </summary>
    public void Activate(ITrackingEffectsCallbacks effectsCallbacks)
    {
        UnityEngine.Debug.LogWarning("TARGET ACTIVATE: " + Name);
        if (this.chapterController == null)
        {
            Log.Error(string.Format("Target: Activate: The chapter controller is null, it may hove not been initialized or lost."));
            return;
        }
        this.chapterController.effectsCallbacks = effectsCallbacks;
        
        
        // Read before trackingStatus is overwritten. Regaining a target from ExtendedTracking
        // therefore does not count as a new acquisition or increment the counter.
        bool extended = CurrentTrackingStatus == TrackingStatus.ExtendedTracking;
        this.trackingStatus = TrackingStatus.Tracking;

        //Present Current Chapter
        this.chapterController.PresentCurrentChapter();
        // Requires the "AR" UI state and a content ID present in the page-item lookup.
        // unlockedPage limits this to one unlock.
        if(!unlockedPage && UIManager.CurrentState == "AR" && EvmevanManager.Instance.ContentManager.EvmevanPageItemLookUp.Keys.Contains(contentID))
        {
            UnityEngine.Debug.LogWarning("Unlocking: "+ EvmevanManager.Instance.ContentManager.EvmevanPageItemLookUp[contentID]);
            EvmevanManager.Instance.Manifest.UnlockEvmevanPageItems(EvmevanManager.Instance.bookIDSelected, EvmevanManager.Instance.ContentManager.EvmevanPageItemLookUp[contentID]);
            unlockedPage = true;
        }
        if (!extended)
        {
            // Without a counter, the acquisition is logged as an error and no acquired event is
            // raised.
            if (AnalyticsDefaultTargetParameters.targetCounter != null)
            {
                defaultAnalyticParameters.targetCount = AnalyticsDefaultTargetParameters.targetCounter.IncrementCount();
                this.activateEvent(defaultAnalyticParameters);
            }
            else
            {
                Log.Error("Target: Activate: AnalyticsDefaultTargetParameters.targetCounter is null.");
            }
        }
    }

    /// <summary>
    /// The lost event fires even if no analytics were registered, because of the empty default
    /// delegate. A null chapter controller is tolerated here.
    /// </summary>
    public void Deactivate()
    {
        this.trackingStatus = TrackingStatus.Untracked;

        this.lastTrackingLost = DateTime.UtcNow;
        ExperienceUI.HideExperienceUI();

        if(this.chapterController != null) {
            this.chapterController.Deactivate();
        }

        this.deActivateEvent(defaultAnalyticParameters);
    }

    /// <summary>
    /// Needs a TrackableBehaviour on the bound GameObject and only logs a warning without one.
    /// </summary>
    public void Refresh()
    {
        TrackableBehaviour trackableBehaviour = this.gameObject.GetComponent<TrackableBehaviour>();
        
        if(trackableBehaviour == null)
        {
            Log.Warning("Target: Refresh: TrackableBehaviour is null.");
            return;
        }

        // refresh the trackableBehaviour for Vuforia
        trackableBehaviour.enabled = false;
        trackableBehaviour.enabled = true;
    }

    /// <summary>
    /// Tears the target down in order: unhook the manager handler, destroy experiences, reset the
    /// controller, release both processors, then reset the tracking fields.
    /// </summary>
    public void Dispose()
    {
        EvmevanManager.ChangedStateEvent -= OnEvmevanStateChanged;

        // Null entries in the experience map are skipped.
        foreach (AExperience e in experiences.Values)
        {
            if (e != null)
            {
                e.Destroy();
            }
        }
        
        // let GC and OnClick handle references to callbacks
        if (this.chapterController != null)
        {
            this.chapterController.Reset();
        }

        if (this.extractionProcessor != null)
        {
            this.extractionProcessor.Deinitialize();
        }

        if (this.colorRecoProcessor != null)
        {
            this.colorRecoProcessor.Deinitialize();
        }

        // Returns the tracking fields to their unloaded values so a stale lost-time is not
        // reported.
        this.lastTrackingLost = DateTime.MinValue;
        this.trackingStatus = TrackingStatus.Unloaded;

        ResourceCleaner.Clean();
    }

    public void ExtendedTracked()
    {
        // Only Tracking can become ExtendedTracking. Any other status is logged as an error and
        // left unchanged.
        if (trackingStatus == TrackingStatus.Tracking)
        {
            trackingStatus = TrackingStatus.ExtendedTracking;
        }
        else
        {
            Debug.LogError(string.Format("Target: ExtendedTracked: \"{0}\" GOING FROM {1} TO EXTENDED TRACKING SHOULDN'T HAPPEN", (gameObject != null) ? gameObject.name : "NULL", trackingStatus), gameObject);
        }
    }
    public void BeginDownloading()
    {
        // Logs an error when Init has not run, instead of throwing.
        if (this.chapterController != null)
            chapterController.BeginDownloading();
        else
            Log.Error("Target: BeginDownloading: The chapter controller is null, it may hove not been initialized or lost.");
    }
    /// <summary>
    /// Neither this nor Back checks for a null controller, so both need Init to have run.
    /// </summary>
    public bool CanGoBack()
    {
        return chapterController.canGoBack;        
    }

    public void Back()
    {
        this.chapterController.Back();
    }

    /// <summary>
    /// Redirect to a chapter from an experience.
    /// Called by Redirect JavaScript calls.
    /// </summary>
    /// <param name="redirectUrl">A URL defining a redirect type and additional info.</param>
    public void Redirect(string redirectUrl, string experienceId)
    {
        string redirectType;
        string redirectInfo;
        // Splits the URL into a redirect type and its extra info.
        RedirectExperience.GetRedirectType(redirectUrl, out redirectType, out redirectInfo);

        switch (redirectType)
        {
            case "chapter":
                //redirect to a chapter within this target to a specific chapter
                int chapter = -1;
                // TryParse sets the value to 0 when parsing fails, so "chapter" with the info
                // "abc" goes to chapter 0, not -1.
                int.TryParse(redirectInfo, out chapter);
                this.chapterController.GotoChapterIndex(chapter);

                break;
            case "back":
                //redirect to the page we were at before. if they came from online, go back
                //  to the browser. if we come forward from Redirect, go back to that chapter
                this.Back();
                break;
            default:
                //general URL, so just present the webpage
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    // If neither protocol constant appears anywhere in the URL, the HTTP one is
                    // put in front before the page is shown. A null or empty URL shows nothing.
                    if (!redirectUrl.Contains(GlobalDataKeys.IO.Protocols.HTTP) && !redirectUrl.Contains(GlobalDataKeys.IO.Protocols.HTTPS))
                    {
                        redirectUrl = GlobalDataKeys.IO.Protocols.HTTP + redirectUrl;
                    }
                    Presentations.PresentWebPage(redirectUrl, string.Empty, GlobalDataKeys.ShareType.NONE, true, experienceId, targetID, projectID, contentID);
                }
                break;
        }

    }

    /// <summary>
    /// Validates a requested chapter before switching. With 3 chapters, index 3 or -1 is refused
    /// with an error.
    /// </summary>
    public void ChangeChapterIndex(int index)
    {
        if (index < 0 || index >= chapters.Length)
        {
            Log.Error(string.Format("Target: ChangeChapter: Was told to go to chapter's index {0} out of {1} chapters.", index, chapters.Length));
            return;
        }

        // Chapters with no experience keys are refused with only a debug log, and the current
        // chapter stays.
        if (chapters[index].experienceKeys.Length == 0)
        {
            Log.Debug("Experience keys are empty at index: " + index);

            return;
        }
        chapterController.GotoChapterIndex(index);
    }

    /// <summary>
    /// Called by Javascript hook (OpenWebview)
    /// </summary>
    /// <param name="url">a string from script for the url to download</param>
    public void OpenWebview(string url, string experienceId)
    {
        // The experience and target IDs go along with the page request.
        Presentations.PresentWebPage(url, string.Empty, GlobalDataKeys.ShareType.NONE, true, experienceId, targetID, projectID, contentID);
    }

    /// <summary>
    /// Called by Javascript hook.
    /// 
    /// This function passes along all data we have about experiences in case their share calls don't have 
    /// some information we have stored in management (LinkedIn doesn't need message, Twitter does).
    /// </summary>
    /// <param name="urlOrPath">the URL to the share type, a web-hosted or path to a Texture media, if usingScreenshot is false</param>
    public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, AExperience experience, bool usingScreenshot)
    {
        // Screenshot mode with a path shares that image, and screenshot mode without a path
        // captures a fresh screenshot. Otherwise the value is shared as a URL.
        if(usingScreenshot)
        {
            if(!string.IsNullOrEmpty(urlOrPath))
            {
                SharePanels.ShowSharePanelForImage(urlOrPath, message, subject, shareType, experience, -1, null);
            }
            else
            {
                SharePanels.ShowSharePanelForScreenshot(message, subject, shareType, experience);
            }
        }
        else
        {
            SharePanels.ShowSharePanelForURL(urlOrPath, message, subject, shareType, experience, -1, null);
        }        
    }

    public bool IsChapterReady(int index)
    {
        // Out-of-range indices report false rather than throwing.
        if (index >= this.Chapters.Length || index < 0)
        {
            return false;
        }
        return this.Chapters[index].hasDownloadedAllNeededFiles;
    }

    private void Inject4DButtons()
    {
		// No 4D buttons appear in these UI states or on colour-unlock targets.
		if (UIManager.CurrentState == "SavedCharacters"               ||
			UIManager.CurrentState == "Vision4DPlacement"             ||
			UIManager.CurrentState == "Vision4DTracking"              ||
			UIManager.CurrentState == "SelfieMode"                    ||            
			UIManager.CurrentState == "SelfieModeWithoutCameraButton" ||
			UIManager.CurrentState == "HelpAlignPicture"              ||
			gameObject.tag == EvmevanUtilities.CRAYON_UNLOCK)
            return;

        // The component is added once. SetAnalytics runs only when it is first created, so it
        // keeps the analyticsApp held at that moment.
        Inject4DButtons injectChapterNavigator = gameObject.GetComponent<Inject4DButtons>();
        if (injectChapterNavigator == null)
        {
            injectChapterNavigator = gameObject.AddComponent<Inject4DButtons>();
            injectChapterNavigator.SetAnalytics(this, this.analyticsApp);
        }

        // The buttons are enabled only while chapter 0 is current.
        if(CurrentChapter != 0)
            injectChapterNavigator.enabled = false;
        else
            injectChapterNavigator.enabled = true;
    }

    public bool IsMagicCrayonTarget()
    {
        // Uses the same test as Init to tell colour-unlock targets apart.
        return experiences.Values.ToList().Exists(e => e.GetType() == typeof(ColorUnlockExperience));
    }

    /// <summary>
    /// Maps manager states to chapters: Tracking to 0, TextureExtractionMode and InstantOnMode to
    /// 1, ColorRecoMode to 2. Before switching, it releases the processor of the other mode.
    /// OnChapterChangeFinished, subscribed to the controller's finish event, initialises the
    /// processor for the new chapter.
    /// </summary>
    private void OnEvmevanStateChanged(EvmevanManagerState inboundState)
    {
        // Handled only for the manager's current target. Any other target just releases a ready
        // colour-recognition processor.
        if (EvmevanManager.Instance.CurrentTarget == this)
        {
            switch (inboundState)
            {
                case EvmevanManagerState.Tracking:
                    chapterController.GotoChapterIndex(0);
                    break;
                case EvmevanManagerState.TextureExtractionMode:
                    colorRecoProcessor.Deinitialize();
                    chapterController.GotoChapterIndex(1);
                    break;
                case EvmevanManagerState.ColorRecoMode:
                    extractionProcessor.Deinitialize();
                    chapterController.GotoChapterIndex(2);
                    break;
                case EvmevanManagerState.InstantOnMode:
                    colorRecoProcessor.Deinitialize();
                    chapterController.GotoChapterIndex(1);
                    break;
            }
        }
        else
        {
            if (colorRecoProcessor != null && colorRecoProcessor.Ready)
            {
                colorRecoProcessor.Deinitialize();
            }
        }
    }


    /// <summary>
    /// Selfie states skip processor handling, button injection and the OnCurrentChapterFinished
    /// event.
    /// </summary>
    void OnChapterChangeFinished(int outBound, int inBound)
    {
        UnityEngine.Debug.LogWarning("Changed Chapter to: " + inBound + " On: " + Name);

        if (UIManager.CurrentState == "SelfieMode" || UIManager.CurrentState == "SelfieModeWithoutCameraButton")
            return;

        switch (inBound)
        {
            // Chapter 0 releases both processors, chapter 1 starts extraction and chapter 2 starts
            // colour recognition. The Ready checks keep a processor from being initialised twice,
            // and other indices leave both processors as they are.
            case 0:
                if (extractionProcessor != null)
                {
                    extractionProcessor.Deinitialize();
                }

                if (colorRecoProcessor != null)
                {
                    colorRecoProcessor.Deinitialize();
                }
                break;
            case 1:
                if (extractionProcessor != null && !extractionProcessor.Ready)
                {
                    extractionProcessor.Initialize(this);
                }
                break;
            case 2:
                if (colorRecoProcessor != null && !colorRecoProcessor.Ready)
                {
                    colorRecoProcessor.Initialize(this);
                }
                break;
        }

        // Runs after the processor switch, so the buttons reflect the chapter just entered.
        this.Inject4DButtons();

        if (_OnCurrentChapterFinishedActionDelegate != null)
            _OnCurrentChapterFinishedActionDelegate();

    }

    /// <summary>
    /// Receives each texture from the extractor, replacing any texture loaded through
    /// LoadExtractedTexture.
    /// </summary>
    private void TextureUpdated(Texture2D t)
    {
        extractedTexture = t;
    }



    /// <summary>
    /// Hands this target, the name and the thumbnail to the content manager. A missing manager or
    /// content manager is only logged.
    /// </summary>
    public void SaveCharacter(string characterName, Texture2D thumbnail)
    {

        if (EvmevanManager.Instance != null)
        {
            if (EvmevanManager.Instance.ContentManager != null)
            {
                EvmevanManager.Instance.ContentManager.ProcessTargetData(this, characterName, thumbnail);
            }
            else
            {
                Debug.LogError("EvmevanManager.Instance.ContentManager is null");    
            }   
        }
        else
        {
            Debug.LogError("EvmevanManager.Instance is null");
        }
    }
    #endregion
}
#endregion
