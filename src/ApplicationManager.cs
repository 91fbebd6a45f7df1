/*
 * Acts as the app's single scene-wide controller: it holds the current application state, switches
 * tracking and camera-permission handling to match that state, and passes pause, will-pause and
 * quit notifications to static subscribers. Start shows the preload UI and enters StartUp, whose
 * state-change handler builds the subsystem components and a ConfigurationManager. Each
 * configuration update waits for the previous managers to disappear, creates new ones, applies
 * config-driven settings, waits for every registered preloading element, and then restores either
 * the configured default state or the state held before the update. Static accessors read through
 * the instance set in Awake and cleared in OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Galdarix.PreloadingElements;
using Utilities;
using UI.Cards;

public class ApplicationManager : MonoBehaviour
{
	public enum ApplicationState
	{
		None			= 0,
		StartUp 		= 1,
		Ready 			= 2,
		Menu			= 3,
		AR				= 4,
		ReInit			= 5,
		Vision4D		= 6,
	}
	
	public delegate void ApplicationStateChanged(ApplicationState oldState, ApplicationState currentState);
	public delegate void ChangedApplicationStateRegister(ApplicationStateChanged callback);
	

	public static readonly SessionTracker Session = new SessionTracker(GlobalDataKeys.AnalyticKeys.SESSION_COUNT_KEY);
	
	/// <summary>
	/// Volatile so that reads on other threads see the value written in OnApplicationQuit;
	/// StopWaitingForElementToLoad uses it to skip its error log after quit.
	/// </summary>
	private static volatile bool hasQuit = false;
	public static bool HasQuit { get { return hasQuit; } }
	

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; while it is null, the static accessors below return
	/// null or false, or log an error.
	/// </summary>
	private static ApplicationManager instance = null;
	public static ApplicationManager Instance { get { return instance; } }
	
	private ApplicationState state;
	private ConfigurationManager configurationManager;
	private ErrorSystem errorSystem;
	private List<ConfigurationBase> managers;
	
	[SerializeField]
	private Vuforia.QCARBehaviour arCamera;
	public static Vuforia.QCARBehaviour ARCamera
	{
		get { return instance != null ? instance.arCamera : null; }
	}
	
	[SerializeField]
	private Camera objectCamera;
	public static Camera ObjectCamera
	{
		get { return instance != null ? instance.objectCamera : null; }
	}
	
	[SerializeField]
	private Camera guiCamera;
	public static Camera GUICamera
	{
		get { return instance != null ? instance.guiCamera : null; }
	}
	
	[SerializeField]
	private Light defaultLight;
	public static Light DefaultLight
	{
		get { return instance != null ? instance.defaultLight : null; }
	}

	[SerializeField]
	private string[] preloadUI;
	
	[SerializeField]
	private bool useLocalConfig;

	/// <summary>
	/// Bit mask for the background camera layer, looked up on first use and then cached; for layer
	/// index 8 it holds 1 &lt;&lt; 8 = 256.
	/// </summary>
	private static int? _backGroundCameraLayer = null;
	private static int backGroundCameraLayer
	{
		get
		{
			if(_backGroundCameraLayer == null)
				_backGroundCameraLayer = 1 << LayerMask.NameToLayer(GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER);
			return _backGroundCameraLayer.Value;
		}
	}

	public static bool CameraFeedOn
	{
		get
		{
			// True only when that layer's bit is set in the object camera's culling mask: mask 257
			// & 256 == 256 gives true, and mask 1 gives false.
			return instance != null && (instance.objectCamera.cullingMask & backGroundCameraLayer) == backGroundCameraLayer;
		}
		set
		{
			if(instance == null)
			{
				Utilities.Log.Error("ApplicationManager: CameraFeedOn_set: instance is null.");
				return;
			}

			if(instance.objectCamera == null)
			{
				Utilities.Log.Error("ApplicationManager: CameraFeedOn_set: instance.arCamera is null.");
				return;
			}
			
			// Turning the feed on ORs the bit in, so the object camera renders the background
			// layer; turning it off ANDs with the complement. Every other layer bit is left
			// untouched.
			if(value)
			{
				instance.objectCamera.cullingMask |= backGroundCameraLayer;
			}
			else
			{
				instance.objectCamera.cullingMask &= ~backGroundCameraLayer;
			}
		}
	}
	public IAnalyticsManager AnalyticsManager
	{
		get;
		private set;
	}
	
	public AnalyticsReporter AnalyticsReporter
	{
		get;
		private set;
	}
	
	public IOManager IOManager
	{
		get;
		private set;
	}
	
	public string[] ComingSoonIAP
	{
		get;
		private set;
	}
	
	public CardManager CardManager
	{
		get;
		private set;
	}
	private event ApplicationStateChanged changedApplicationState;

	/// <summary>
	/// Starts as an empty delegate, so invoking it needs no null check. The add accessor removes
	/// before adding, so subscribing the same handler twice still leaves a single copy.
	/// </summary>
	private static event Action<bool> doOnApplicationPause = delegate {};
	public static event Action<bool> DoOnApplicationPause
	{
		add
		{
			doOnApplicationPause -= value;
			doOnApplicationPause += value;
		}
		remove
		{
			doOnApplicationPause -= value;
		}
	}
	
	private static event Action doOnApplicationWillPause = delegate {};
	public static event Action DoOnApplicationWillPause
	{
		add
		{
			doOnApplicationWillPause -= value;
			doOnApplicationWillPause += value;
		}
		remove
		{
			doOnApplicationWillPause -= value;
		}
	}
	
	private static event Action doOnApplicationQuit = delegate {};
	public static event Action DoOnApplicationQuit
	{
		add
		{
			doOnApplicationQuit -= value;
			doOnApplicationQuit += value;
		}
		remove
		{
			doOnApplicationQuit -= value;
		}
	}
	
	public ApplicationState State
	{
		get { return state; }
		
		protected set
		{
			if(state != value)
			{
				// Entering AR or Vision4D requires camera permission. If permission is refused, an
				// alert is shown and the setter returns before the state changes, so no listener
				// is notified.
				if(value == ApplicationState.AR || value == ApplicationState.Vision4D)
				{
					if(!Utilities.DeviceData.GetCameraVideoPermission(true))
					{
						PluginFactory.CreateAlertView(Localization.Get("noCameraPermissionTitle"), Localization.Get("noCameraPermission"), null);
						return;
					}
				}

				ApplicationState last = state;
				state = value;
				
				// Vision4D runs with Vuforia turned off. Any other state switches Vuforia back on
				// when the tracker is in a different mode.
				if(state == ApplicationState.Vision4D)
				{
					TrackerManagerTools.ToggleVuforia(false);
				}
				else if(TrackerManagerTools.Mode != TrackerManagerTools.TrackingMode.Vuforia)
				{
					TrackerManagerTools.ToggleVuforia(true);
				}
				
				// Listeners receive the previous and new state; the StartUp transition made in
				// Start is what triggers Init through this call.
				changedApplicationState(last, state); // report change always
			}
			else
			{
				// Setting the state the manager already has only logs an error and notifies no
				// one.
				Log.Error("Application State Already Exists! " + value);
			}
		}
	}

	//
	// Public Methods
	//

	public static void RefreshServerConfig()
	{
		if(instance != null && instance.configurationManager != null)
		{
			instance.configurationManager.SetConfigurationToServer();
		}
		else
		{
			Log.Error("ApplicationManager: RefreshServerConfig: configurationManager is null.");
		}
	}

	/// <summary>
	/// Registers an object that configuration updates must wait for. The returned status is shared
	/// by every element, and its StillWaiting stays true until the last registered element is
	/// removed or the tracker is cleared.
	/// </summary>
	public static PreloadingElementsStatus WaitForElementToLoad(object preloadingElement)
	{
		if(instance == null)
		{
			Log.Error("ApplicationManager: WaitForElementToLoad: Instance is null.");
			return null;
		}
		
		if(preloadingElement == null)
		{
			Log.Error("ApplicationManager: WaitForElementToLoad: Object to wait for is null.");
			return null;
		}
		
		return instance.preloadingElements.Add(preloadingElement);
	}
	
	/// <summary>
	/// Unregisters an element; when it was the last one, the shared status flips to not waiting and
	/// a pending ContinueUpdatedConfiguration can finish. After quit, a missing instance is
	/// expected, so no error is logged then.
	/// </summary>
	public static bool StopWaitingForElementToLoad(object preloadingElement)
	{
		if(instance == null)
		{
			if(!HasQuit)
			{
				Log.Error("ApplicationManager: StopWaitingForElementToLoad: Instance is null.");
			}
			return false;
		}
		
		if(preloadingElement == null)
		{
			Log.Error("ApplicationManager: StopWaitingForElementToLoad: Object to wait for is null.");
			return false;
		}
		
		return instance.preloadingElements.Remove(preloadingElement);
	}
	
	public void ChangeState(ApplicationState newState)
	{	
		State = newState;
	}
	
	public void ReloadConfiguration()
	{
		configurationManager.ReloadConfiguration();
	}
	
	/// <summary>
	/// A null or empty path fetches the configuration from the server; any other value is passed on
	/// as a local configuration path.
	/// </summary>
	public void ApplyConfiguration(string localConfigurationPath = null)
	{	
		if(string.IsNullOrEmpty(localConfigurationPath))
		{
			configurationManager.SetConfigurationToServer();
		}
		else
		{
			configurationManager.ApplyConfiguration(localConfigurationPath);
		}
	}
	
	/// <summary>
	/// Prefs are saved and quit handlers are invoked here explicitly, because the process is killed
	/// immediately afterwards.
	/// </summary>
	public void Quit()
	{
		PlayerPrefs.Save();
		doOnApplicationQuit();
		Process.GetCurrentProcess().Kill();
	}
	
	public void RegisterChangedApplicationState(ApplicationStateChanged callback)
	{
		changedApplicationState += callback;
	}
	
	public void UnregisterChangedApplicationState(ApplicationStateChanged callback)
	{
		changedApplicationState -= callback;
	}
	
	/// <summary>
	/// Instance is assigned first so the static accessors work for code run during the rest of
	/// Awake. The Core component receives a callback that fires the will-pause event.
	/// </summary>
	private void Awake()
	{
		instance = this;
		
		DoEarlySystemInitialization();
		
		DoOnApplicationQuit += Loom.ShutDown;
		DoOnApplicationPause += CheckReachabilityOnPause;
		StartCoroutine(CheckInternetConnectionTheFirstTime());
		DoOnApplicationPause += ReInitCameraAfterPauseOnSplash;
		
		UI.AppMenu.ArMenu.TierButtonFlashlight.Init();

		Utilities.Core core = gameObject.AddComponent<Utilities.Core>();
		core.Init(() => doOnApplicationWillPause());
	}
	
	private void Start()
	{	
		AppDomain.CurrentDomain.UnhandledException += ReportException;

		View startUpView = View.FromElements(preloadUI);
		ViewTransition.Prepare(startUpView, ViewTransition.Intent.Immediate, "Element Root").Play(false);
		
		// RespondStateChanged must be subscribed before State is set to StartUp, since that
		// transition is what calls Init.
		changedApplicationState += RespondStateChanged;
		
		// Starts startup with an empty tracker and a fresh status object.
		preloadingElements.Clear();
		State = ApplicationState.StartUp;
		
		DontDestroyObjects();
	}
	
	/// <summary>
	/// On pause, will-pause handlers run before pause handlers. While a menu transition is in
	/// progress and the menu state is "Get More Stuff", the menu is switched to "Splash". Pause
	/// handlers run on both pause (true) and resume (false).
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause) {
			doOnApplicationWillPause ();

			if (UIManager.Transitioning && UIManager.CurrentState == "Get More Stuff")
			{
				UIManager.ChangeMenuState ("Splash");
			}
		}

		doOnApplicationPause(pause);
	}
	
	/// <summary>
	/// Marks the quit so that late StopWaitingForElementToLoad calls skip their error log, then
	/// unsubscribes the Loom.ShutDown handler added in Awake.
	/// </summary>
	private void OnApplicationQuit()
	{
		hasQuit = true;
		doOnApplicationQuit();
		
		DoOnApplicationQuit -= Loom.ShutDown;
	}
	private void OnDestroy()
	{
		instance = null;
	}
	
	//
	// Private Methods
	//
	
	private void RespondStateChanged(ApplicationState oldState, ApplicationState currentState)
	{
		Log.Debug("Application Manager: State Changed: To: " + currentState);
		// Only StartUp has work here: entering it builds the subsystems through Init.
		switch(currentState)
		{
		case(ApplicationState.StartUp):
			Init();
			break;
		}
	}
	
	private readonly PreloadingElementsTracker preloadingElements = new PreloadingElementsTracker();


	private void DoEarlySystemInitialization()
	{
		Core.InitMainThread();

		// A session count of -1 is treated as invalid and logged, but startup continues
		// regardless.
		if(Session.Count == -1)
		{
			Log.Error("ApplicationManager: DoEarlySystemInitialization: Session Count is invalid.");
		}
		App.Main.Configuration.CoreIdentity.Initialize();

		PluginFactory.InitDecompressor ();

		
		TrackerManagerTools.RegisterClearTrackablesForGlobal();
	}
	
	/// <summary>
	/// Adds the behaviour, IO and card components to this object and loads localization with false.
	/// It then hands ConfigurationManager three callbacks: InitAnalytics, a handler that reloads
	/// localization with true, and UpdatedConfiguration.
	/// </summary>
	private void Init()
	{
		gameObject.AddComponent<BehaviorController>();
		gameObject.AddComponent<BehaviorTreeController>();
		gameObject.AddComponent<TreeCommunicator>();
		
		IOManager = gameObject.AddComponent<IOManager>();
		
		LocalizationConfig.Data.LoadLocalization(false);

		CardManager = gameObject.AddComponent<CardManager> ();

		AnalyticsManager = new AnalyticsManager(5d);
		
		System.Action onIdentityPopulated = delegate
		{
			LocalizationConfig.Data.LoadLocalization(true);
			
		};
		
		configurationManager = new ConfigurationManager(InitAnalytics, onIdentityPopulated, UpdatedConfiguration, useLocalConfig);

	}
	
	/// <summary>
	/// Builds the reporter on the analytics manager's enqueue and flush methods, then gives it to
	/// the error system and Core.
	/// </summary>
	private void InitAnalytics()
	{
		AnalyticsReporter = new AnalyticsReporter(AnalyticsManager.EnqueueEvent,
		                                          AnalyticsManager.ForceEventFlush,
		                                          GlobalDataKeys.AnalyticKeys.OUTSIDE_EVENT_COUNT_KEY, 
		                                          GlobalDataKeys.AnalyticKeys.SHARE_EVENT_COUNT_KEY,
		                                          GlobalDataKeys.AnalyticKeys.TARGET_ACQUISITION_COUNTER_KEY,
		                                          () => LocationProvider.Coordinates,
		                                          () => Core.ipAddress);

		errorSystem = new ErrorSystem(AnalyticsReporter);
		GetComponent<Core>().Init(AnalyticsReporter);
		
		
		// determine if this is a new install or an update
		string lastRunVersion = PlayerPrefs.GetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY, string.Empty);
		
		// Stored empty and current B logs an install. Stored A and current B logs an upgrade from
		// A to B. Equal values log nothing. The stored value is updated before either log call.
		if(ConfigurationManager.CurrentIdentity.AppVersion != lastRunVersion)
		{
			PlayerPrefs.SetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY, ConfigurationManager.CurrentIdentity.AppVersion);
			
			if(lastRunVersion == string.Empty)
			{
				// new install
				AnalyticsReporter.LogAppInstalled();
			}
			else
			{
				// update
				AnalyticsReporter.LogAppUpgraded(lastRunVersion, ConfigurationManager.CurrentIdentity.AppVersion);
			}
		}
	}

	/// <summary>
	/// Ignored while a reinit is already in progress. During StartUp the state is kept; from any
	/// other state, preloading tracking is reset and ReInit is entered, which notifies listeners.
	/// </summary>
	private void UpdatedConfiguration()
	{
		if(State == ApplicationState.ReInit)
			return;
		
		ApplicationState lastState = State;
		switch(lastState)
		{
			case(ApplicationState.StartUp):
				break;
			default:
				preloadingElements.Clear ();
				State = ApplicationState.ReInit;
				break;
		}
		
		// Resets the event so it holds only RespondStateChanged; callbacks added through
		// RegisterChangedApplicationState no longer receive state changes after a configuration
		// update.
		changedApplicationState = RespondStateChanged;

		StartCoroutine(ContinueUpdatedConfiguration(lastState));
	}
	
	private IEnumerator ContinueUpdatedConfiguration(ApplicationState lastState, string localConfigurationPath = null)
	{
		// Each frame, entries that compare equal to null are dropped (for Unity objects this
		// includes destroyed components) and the rest are logged. The loop ends once the list is
		// empty, or is skipped if no list was ever set.
		while(managers != null && managers.Count > 0)
		{
			managers.RemoveAll((item) => 
			                   {
				return item == null;
			});
			
			string resultForLog = "Application Manager: Waiting on Managers to Quit: ";
			for(int i = 0, count = managers.Count; i < count; i++)
			{
				if(i > 0)
				{
					resultForLog += ", ";
				}
				resultForLog += managers[i].GetType().Name;
			}
			Log.Debug(resultForLog);
			
			yield return null;
		}
		
		// The old managers are gone at this point, so the new set can be created without overlap.
		managers = configurationManager.GetManagers(this);

		// Log the initial session started event when we get the config setup and have location services already initialized. 
		LogInitialSession();

		// The first-run key defaults to 1, so a missing key counts as a first run; it is then
		// stored as 0.
		bool firstRun = PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.FIRST_RUN_KEY, 1) != 0;
		if(firstRun)
		{
			Log.Debug ("ApplicationManager::ContinueUpdatedConfiguration First Run");
			PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.FIRST_RUN_KEY, 0);
		}
		global::IOManager.EvaluateInitialCacheRequests();

		// The flag makes the update prompt appear once per available update. Either button sets it
		// to 1, and it returns to 0 once no update is reported, so a later update prompts again.
		bool updatePromptShowed = PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 0) == 1;
		if(configurationManager.GetUpdateAvailable())
		{
			// We check if the prompt has not been shown yet
			if(!updatePromptShowed)
			{
				// With an image URL, the prompt appears only when the download callback runs,
				// using the first returned path. Without a URL, it appears right away with no
				// image.
				if (!string.IsNullOrEmpty(configurationManager.GetUpdatePromptImageURL()))
				{
					
					global::IOManager.Download(configurationManager.GetUpdatePromptImageURL(),
					                 (string[] paths, string error) =>
					 {
						EvmevanManager.Instance.PromptManager.CreatePrompt(
							global::IOManager.GetLocalPath(paths[0]), 
							Localization.Get ("updateVersionTitle"), 
							Localization.Get ("updateVersion"),
							delegate() {PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 1);}, 
							Localization.Get ("ok"),
							delegate() {PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 1);});
					});
				}
				else
				{
					EvmevanManager.Instance.PromptManager.CreatePrompt(
						string.Empty, 
						Localization.Get ("updateVersionTitle"), 
						Localization.Get ("updateVersion"),
						delegate() {PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 1);}, 
						Localization.Get ("ok"),
						delegate() {PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 1);});
				}
			}

		}
		else
		{
			PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.SHOWED_UPDATE_PROMPT, 0);
		}
		
		// When the configuration asks for the system sleep timeout, that timeout is used;
		// otherwise the screen never sleeps while the app runs.
		if(configurationManager.UseSystemSleepTimeout())
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		// ComingSoonIAP keeps its previous value when the configuration returns null.
		if(configurationManager.GetComingSoonIAP() != null)
		{
			ComingSoonIAP = configurationManager.GetComingSoonIAP();
		}
		
		// Waits until every registered preloading element has been removed, then one more end of
		// frame before the state is set.
		while(preloadingElements.IsStillWaiting)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		// In the configuration setting we have an option to set the default state of the app
		// When restarting, we need to get the default state rather than using the last state
		// that the app was before being recompiled or updated.
		if(lastState == ApplicationState.StartUp)
			State = configurationManager.GetDefaultState();
		else
			State = lastState;
	}
	
	/// <summary>
	/// Only on resume (pause false), and only when IOManager reports no network, a hard
	/// no-connectivity error is raised with the reachability value in its message.
	/// </summary>
	private void CheckReachabilityOnPause(bool pause)
	{
		if(!pause && IOManager.IsDisconnectedFromNetwork)
		{
			string logResult = string.Format("Application Manager: CheckReachabilityOnPause: {0}",Application.internetReachability.ToString());
			ErrorSystem.RaiseHardError(new System.Net.WebException(logResult), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
		}
	}
	
	private void ReInitCameraAfterPauseOnSplash(bool pause)
	{
	}
	
	private IEnumerator InitCameraAfterPause()
	{
		yield return new WaitForSeconds(0.5f);
		TrackerManagerTools.TrackerManager.ReInit(false);
	}
	
	/// <summary>
	/// Keeps this object and the named scene roots alive across scene loads; any name not found in
	/// the scene is skipped.
	/// </summary>
	private void DontDestroyObjects()
	{
		DontDestroyOnLoad(gameObject);
		
		string[] sceneRoots = new string[]{"BackgroundCamera", "View Manager", "Directional light"};
		foreach(var item in sceneRoots)
		{
			GameObject go = GameObject.Find(item);
			if(go != null)
			{
				DontDestroyOnLoad(go);
			}
		}
	}

	// Delegation method for logging the initial session start. Checks what the last state was. 
	private void LogInitialSession()
	{
		// A session start is logged only when the UI is in none of the Splash, StandardMenu or AR
		// states.
		if (UIManager.CurrentState != "Splash" 		&&
			UIManager.CurrentState != "StandardMenu" 	&&
			UIManager.CurrentState != "AR")
			AnalyticsReporter.LogSessionStarted();
	}

	/// <summary>
	/// Runs the resume reachability check once, one second after Awake starts this coroutine.
	/// </summary>
	private IEnumerator CheckInternetConnectionTheFirstTime()
	{
		yield return new WaitForSeconds(1f);
		
		CheckReachabilityOnPause(false);
	}

	

	/// <summary>
	/// Logs the exception and one level of inner exception, each with its stack trace, then reports
	/// a crash.
	/// </summary>
	private void ReportException(object sender, UnhandledExceptionEventArgs args)
	{
		Exception exception = (Exception)args.ExceptionObject;
		
		Log.Error(string.Format("Unhandled Exception ({0}): {1}", exception.GetType().ToString(), exception.Message), exception.StackTrace);
		if(exception.InnerException != null)
		{
			Log.Error( string.Format("(innerException: ({0}): {1})", exception.InnerException.GetType().ToString(), exception.InnerException.Message), exception.InnerException.StackTrace);
		}
		
		Log.ReportCrash();
	}
}
