using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;
using UI.Cards;
using UI.AppMenu;
using Action = System.Action;
using System.Reflection;
using ApplicationState = ApplicationManager.ApplicationState;

#pragma warning disable 0414

/// <summary>
/// Receives menu states and intro/splash settings through Init, chooses the menu state for each
/// application state, and runs one root view transition at a time on "Element Root". Much of its
/// state is static, so it is shared by the single live instance that Init records.
/// </summary>
public class UIManager : ConfigurationBase
{
	public delegate void ApplyConfiguration(string localConfigurationPath = null);
	public delegate void ChangeState(ApplicationManager.ApplicationState newState);
	
	// Menu states (these correspond to keyvalues in the global data json)
	public const string MENU_STATE_NONE = "None";
	public const string MENU_STATE_INTRO = "Intro";
    public const string MENU_STATE_STANDARDMENU = "StandardMenu";
	public const string MENU_STATE_CARD = "Card";
	public const string MENU_STATE_SPLASH = "Splash";
	public const string MENU_STATE_AR_MENU_CARD = "ARMenuCard";
	public const string MENU_STATE_FAVORITES = "Favorites";
	public const string MENU_STATE_OFFERS = "Offers";
	public const string MENU_STATE_INTRO2 = "IntroWithoutLocation";
	public const string MENU_STATE_AR = "AR";
	public const string MENU_STATE_TRACKING = "Tracking";
	public const string MENU_STATE_STREAM = "Stream";
	public const string MENU_STATE_REVIEW_PHOTO = "ReviewPhoto";
	public const string MENU_STATE_REVIEW_PRINT = "ReviewPrint";
	public const string MENU_STATE_SHOW_PHOTO = "ShowPhoto";
	public const string MENU_STATE_SHOW_PRINT = "ShowPrint";
	public const string MENU_STATE_CAROUSEL = "CarouselMenu";
	public const string MENU_STATE_CAROUSEL_CARD = "CarouselMenuCard";
	public const string MENU_STATE_WEB_VIEW = "WebView"; // AppMenuCard with a web view to browse the web
	public const string MENU_STATE_OPEN_MENU_BUTTON = "OpenMenuButton"; // Experience showing in the AR view with a ContrextMenuCard
    public const string MENU_STATE_EMPTY = "Empty"; // No UI elements

	public const string MENU_STATE_VISION_4D_PLACEMENT ="Vision4DPlacement";
	public const string MENU_STATE_VISION_4D_TRACKING = "Vision4DTracking";
	public const string MENU_STATE_COLOR_RECO_MODE = "ColorRecoMode";
	public const string MENU_STATE_TEXTURE_EXTRACTION_MODE = "TextureExtractionMode";
	public const string MENU_STATE_CRAYON_UNLOCK_MODE = "CrayonUnlockMode";
	public const string MENU_STATE_INTRO_4D = "Intro4DWithoutLocation";
	public const string MENU_STATE_INTRO_CRAYON_UNLOCK = "IntroCrayonUnlockWithoutLocation";
	public const string MENU_STATE_SELFIE_MODE = "SelfieMode";
	public const string MENU_STATE_SELFIE_MODE_WITHOUT_CAMERA_BUTTON = "SelfieModeWithoutCameraButton";
	public const string MENU_STATE_MYSTUFF = "MyStuffScreen";
	public const string MENU_STATE_MYSTUFF_SAVED_CHARACTERS = "SavedCharacters";
	public const string MENU_STATE_INTRO_CHARACTER_SELECTION_SCREEN = "CharacterSelectionScreen";
	public const string MENU_STATE_BOOK_SELECT = "BookSelect";
	public const string MENU_STATE_HELP_SELECT_BOOK = "HelpSelectBook";
	public const string MENU_STATE_HELP_SELECT_PAGE = "HelpSelectPage";
	public const string MENU_STATE_HELP_ALIGN_PICTURE = "HelpAlignPicture";
	public const string MENU_STATE_FAILSAFE_EXPERIENCE_MODE = "FailSafeExperienceMode";
	public const string MENU_STATE_GET_MORE_STUFF = "Get More Stuff";

    public const string MAIN_MENU_KEY = "Menu";
    public const string STREAM_MENU_KEY = "Stream";
    public const string FAVORITES_MENU_KEY = "Favorites";
    public const string OFFERS_MENU_KEY = "Offers";
    public const string BACKGROUND_MENU_KEY = "Panda";
	public const string INTRO_SHOWN_KEY = "showedIntro";

	// Keys for opening and navigating the menu in the tutorial
	public const string AR_MENU_KEY = "4D";
	public const string INTRO_MENU_KEY = "Intro 1";
	public const string INTRO_CONTROLLER_MENU_KEY = "Intro Sequence Controller";

	private Dictionary<string, List<string>> menuStates;
	
	private ApplicationManager.ApplicationState currentState; 
	
	// UI EVENT DELEGATES
    private static event Action<string> appMenuTransitionFinished = null;

	/// <summary>
	/// Sends out the appropriate event when a root view finishes transition
	/// </summary>
	public static event Action<string> AppMenuTransitionFinished {
		// Removing the handler before adding it means each handler is registered at most once.
		// ChangeMenuState relies on this, because it can subscribe the same handler several times
		// while a transition runs.
		add {
			if (value != null) {
				appMenuTransitionFinished -= value;
				appMenuTransitionFinished += value;
			}
		}
		remove {
			appMenuTransitionFinished -= value;
		}
	}
	
	
	private static UIManager instance = null;
	
	// The current transition from one root view to another.
	private static ViewTransition activeUIRootTransition = null;

	private static GameObject experienceRoot = null;
	private static GameObject elementRoot = null;
	private static bool hasShownSplash = false;
	private static bool appRunning = true;
	private static bool introEnabled = false;
	private static bool forceIntro = false;
	private static string introState = MENU_STATE_INTRO;
	private static string splashState = MENU_STATE_SPLASH;
	private static string mainmenuState = MENU_STATE_STANDARDMENU;
	private static string menuState = MENU_STATE_NONE;

	private static readonly HashSet<string> menusWithVuforiaBackgroundCameraFeed = new HashSet<string>()
	{
		MENU_STATE_AR,
		MENU_STATE_AR_MENU_CARD,
		MENU_STATE_REVIEW_PHOTO,
		MENU_STATE_SHOW_PHOTO,
		MENU_STATE_REVIEW_PRINT,
		MENU_STATE_SHOW_PRINT,
		MENU_STATE_EMPTY,
		MENU_STATE_OPEN_MENU_BUTTON,
		MENU_STATE_COLOR_RECO_MODE,
		MENU_STATE_TEXTURE_EXTRACTION_MODE,
		MENU_STATE_CRAYON_UNLOCK_MODE,
		MENU_STATE_SELFIE_MODE,
		MENU_STATE_SELFIE_MODE_WITHOUT_CAMERA_BUTTON,
		MENU_STATE_TRACKING,
		MENU_STATE_HELP_SELECT_BOOK,
		MENU_STATE_HELP_SELECT_PAGE,
		MENU_STATE_HELP_ALIGN_PICTURE,
		MENU_STATE_FAILSAFE_EXPERIENCE_MODE
	};

	public static bool splashEnabled { get; private set; }
	public static int introPageFilter { get; private set; }
	private string changeToStateAfterTransition;
	public static string privacyPolicy { get; private set; }

	
	/// <summary>
	/// True from the moment UpdateView starts a root transition until ViewChangeFinished clears it.
	/// </summary>
	public static bool Transitioning
	{
		get
		{
			return !(activeUIRootTransition == null);
		}
	}
	
	// This is a hack to override MenuState at a time when UIManager has not yet been created 
	public static string OverrideMenuState;
	
	// APPLICATION DELEGATES //////////////////////////////////////////////////
	private static ChangeState stateChange = null;
	
	/// <summary>
	/// Needed for tutorial steps.
	/// </summary>
	public static string previousCrayonUnlockMode { get; set; }
	public static bool hasStarted4D { get; set; }
	
	/// <summary>
	/// Used to check target status (for example, for execting FeatureDetectionVFX for the appropriate time only)
	/// </summary>
	public static bool isTargetInView { get; set; }

	/// <summary>
	/// Returns null once the app is quitting, so callers do nothing during shutdown. The found
	/// object is cached and looked up again only after it has been destroyed.
	/// </summary>
	public static GameObject ExperienceRoot
	{
		get
		{
			if (!appRunning)
			{
				return null;
			}
			
			if (experienceRoot == null)
			{
				experienceRoot = GameObject.Find("Experience UI Root");
			}
			
			return experienceRoot;
		}
		set
		{
			experienceRoot = value;
		}
	}

	public static GameObject ElementRoot
	{
		get
		{
			// The lookup is repeated when the cached root is inactive as well as when it is
			// destroyed. GameObject.Find only returns active objects, so this can bring back null.
			if (elementRoot == null || !elementRoot.activeSelf)
			{
				elementRoot = GameObject.Find("Element Root");
			}
			
			return elementRoot;
		}
	}

	public void SetApplicationChangeDelegate( ChangeState stateChange )
	{
		UIManager.stateChange = stateChange;
	}
	
	// Directly manipulating menu states should not be done; always use ChangeMenuState().
	public static void ChangeApplicationState( ApplicationState newState )
	{
		// Request changes through project object. Project needs to update its State before it reports HandleChangedState action.
		if (stateChange != null)
		{
			stateChange.Invoke(newState);
		}
	}
	
	/// <summary>
	/// Gets the current application state as handled by the UI Manager.
	/// </summary>
	public static string CurrentState {
		// Returns an empty string before Init, so a comparison with any menu constant is false.
		get { 
			if( instance == null ) 
			{
				return string.Empty;
			}
		
			return instance.State; 
		}
	}
	
	// Use the HandleChangedState on the global Project object and supply it with a notify delegate on Menu.
	public void HandleChangedApplicationState( ApplicationState oldState, ApplicationState currentState )
	{
		this.currentState = currentState;
		UpdateApplicationView( oldState, this.currentState );
	}
	
	
	
	// END APPLICATION DELEGATES //////////////////////////////////////////////
	
	// Useful for setting things per state through the inspector
	// Or getting a list of state elements on disabling or enabling something
	public static string[] GetMenuStateElements(string key)
	{
		if (instance != null) 
		{
			// Throws KeyNotFoundException when the key is missing from the configured states.
			return instance.menuStates[key].ToArray();
		}
		return new string[0];
	}
	
	public static string GetMenuState()
	{
		return menuState;
	}
	
	/// <summary>
	/// Does nothing before Init or when the state is unchanged. While a transition runs, only the
	/// latest request is kept: each call overwrites changeToStateAfterTransition, and it is applied
	/// once the transition finishes.
	/// </summary>
	public static void ChangeMenuState(string newState)
	{
		// We may not actually change state if a transition is running
		if (instance != null && newState != instance.State)
		{		
			// If there is a transition and a call to change the state is made
			// do not change the state but rather wait until the transition ends
			// and then change it.
			if (Transitioning)
			{
				instance.changeToStateAfterTransition = newState;
	            AppMenuTransitionFinished += ChangeStateAfterTransitionFinished;
			}
			else
			{
				instance.State = newState;
			}
		}
	}
	
	public static void ChangeStateAfterTransitionFinished(string menuJustChangedTo)
	{
        // The handler unsubscribes itself first, so it runs only once per queued request.
        AppMenuTransitionFinished -= ChangeStateAfterTransitionFinished;

		if (instance != null 
			&& instance.changeToStateAfterTransition != null 
			&& instance.changeToStateAfterTransition != instance.State)
		{
			instance.State = instance.changeToStateAfterTransition;
			instance.changeToStateAfterTransition = null;
		}
	}
    
    public static void SetExperienceUIEnabled( bool enable ) 
    {
		if (!appRunning)
		{
			return;
		}
		
        if (ExperienceRoot != null) 
        {
            ExperienceRoot.SetActive(enable);
        }
    }
	
	public static void ClearExperienceUI()
	{
		if (!appRunning)
		{
			return;
		}
		
		if (ExperienceRoot != null)
		{
			SetExperienceView(new GameObject[0]);
		}
	}

    /// <summary>
    /// Calls are ignored outside the AR and Tracking states.
    /// </summary>
    public static void SetExperienceView(GameObject[] objects) 
    {
        if (instance != null) 
        {
        	// Hack: The only time we should able to do this is in AR states. Change this when we
			// remove colorreco, texture extraction, and profiling hacks.
			if (instance.State != MENU_STATE_AR && instance.State != MENU_STATE_TRACKING) 
			{
				return;
			}

			instance.UpdateExperienceView(objects);
		}	
    }
    
    /// <summary>
	/// Turns camera feed off and on depending on state 
	/// </summary>
	/// <param name="menuState">Menu state.</param>
	private void SetCameraFeed (string menuState)
	{
		if (ApplicationManager.ARCamera == null) 
		{
			return;
		}
		
		// The splash screen shows the camera feed too, even though it is not in the set of
		// camera-feed menus.
		ApplicationManager.CameraFeedOn = menuState == MENU_STATE_SPLASH || menusWithVuforiaBackgroundCameraFeed.Contains(menuState);
	}

	private void UpdateApplicationView( ApplicationState newState )
	{
		UpdateApplicationView( ApplicationState.None, newState );
	}
	
	/// <summary>
	/// A pending OverrideMenuState wins over the application state and is used only once. In that
	/// case the experience UI is left untouched, because of the early return.
	/// </summary>
	private void UpdateApplicationView( ApplicationState oldState, ApplicationState newState )
	{
		// Only one-shot menu states can override other settings
		if(!string.IsNullOrEmpty(UIManager.OverrideMenuState))
		{
			State = OverrideMenuState;
			OverrideMenuState = null;
			return;
		}
		
		switch( newState )
		{
		case ApplicationState.Menu:
			State = GetMenuApplicationState();
			break;
		case ApplicationState.ReInit:
			// The State setter is not called here, so menuState keeps its previous value.
			Destroy();
			break;
		case ApplicationState.AR:
			State = MENU_STATE_AR;
			break;
		case ApplicationState.Vision4D:
			State = MENU_STATE_VISION_4D_PLACEMENT;
			break;
		default:
			State = MENU_STATE_NONE;
			break;
		}
		
		// Hack: Clear UI unless we want it to be shown.
		// Otherwise Open Menu button would stay in screen
		if (State != MENU_STATE_AR && State != MENU_STATE_TRACKING)
		{
			// Clears the experience UI in every state except AR and Tracking.
			UpdateExperienceView(new GameObject[0]);
		}
	}
	
	// Use this for special cases in menu
	private string GetMenuApplicationState()
	{
		// This is a hack to override MenuState at a time when UIManager has not yet been created 
		if(!string.IsNullOrEmpty(UIManager.OverrideMenuState))
		{
			string state = OverrideMenuState;
			OverrideMenuState = null;
			return state;
		}
		
		if( State == MENU_STATE_NONE )
		{
			if( introEnabled )
			{
				// PlayerPrefs.GetInt returns 0 for a key that has never been set, so the intro is
				// shown on first launch.
				if (PlayerPrefs.GetInt(INTRO_SHOWN_KEY) == 0 || forceIntro) 
				{
					return introState;
				}
			}
			else
			{
				LocationProvider.AllowGPS = true;
			}
		}
		
		// Check if Splash Screen should be shown
		if( splashEnabled)
		{
			if( !hasShownSplash && menuStates.ContainsKey(splashState) )
			{
				hasShownSplash = true;
				return splashState;
			}
		}
		
		// Check if we need to present main menu instead of just starting Vuforia
		if( mainmenuState == MENU_STATE_STANDARDMENU &&
			!UI.AppMenu.StandardMenu.MenuBehavior.ShouldShow) 
		{
			if (splashEnabled) 
			{
				return splashState;
			}
			
			// The main menu is skipped and AR is requested straight away. The empty string
			// returned below leaves State unchanged.
			ChangeApplicationState( ApplicationManager.ApplicationState.AR);
			return string.Empty;
		}
		
		return mainmenuState;
	}
    
    
    private void UpdateView(string[] elements)
    {
		if (activeUIRootTransition != null)
		{
			// Reads private fields of ViewTransition by reflection only to log the pending views.
			// If those field names change, GetValue is called on null and throws.
			FieldInfo introField = activeUIRootTransition.GetType().GetField("to_intro", BindingFlags.Instance | BindingFlags.NonPublic);
			List<ViewElement> toIntro = (List<ViewElement>) introField.GetValue(activeUIRootTransition);
			string introElements = string.Empty;
			foreach (ViewElement element in toIntro)
			{
               introElements += string.Format( "\"{0}\";", element.name );
			}
			Debug.LogWarning("UIManager: UpdateView: Already transitioning to views "+introElements);
			
			FieldInfo outroField = activeUIRootTransition.GetType().GetField("to_outro", BindingFlags.Instance | BindingFlags.NonPublic);
			List<ViewElement> toOutro = (List<ViewElement>)outroField.GetValue(activeUIRootTransition);
			string outroElements = string.Empty;
			foreach (ViewElement element in toOutro)
			{
				outroElements += string.Format ("\"{0}\";", element.name);
			}
			Debug.LogWarning("UIManager: UpdateView: Already transitioning from views "+outroElements);
			// The error is soft, so execution continues and the running transition is replaced.
			// Its on_finished callback will then not be what clears activeUIRootTransition.
			ErrorSystem.RaiseSoftError(new Exception("UIManager: UpdateView: Was told to update the root view when an active root was transitioning."));
		}
		
		View viewInstructions = View.FromElements(elements);
		// Must be assigned before Play. If Play finishes synchronously, ViewChangeFinished has to
		// see this transition in order to clear it.
		activeUIRootTransition = ViewTransition.Prepare(viewInstructions, ViewTransition.Intent.Forward, "Element Root");
		activeUIRootTransition.on_finished = this.ViewChangeFinished;
		activeUIRootTransition.Play(false);
	}		
    
    /// <summary>
    /// Executed when a root view transition finished. Fires up delegates and empties out transition.
    /// </summary>
	private void ViewChangeFinished()
	{
		// Transition done
		activeUIRootTransition = null;

        if (appMenuTransitionFinished != null)
        {
			// Passes the static menuState, which by this point is the state the transition just
			// showed.
			appMenuTransitionFinished(menuState);
        }
	}
	
	private void UpdateExperienceView(GameObject[] objects) 
    {
        View view = View.FromObjects(objects);

        ViewTransition transition = ViewTransition.Prepare(view, ViewTransition.Intent.Immediate, "Experience UI Root");
        transition.Play(false);
    }
    
    /// <summary>
    /// Init has to run before any State change: the State setter reads menuStates, and instance is
    /// what the static API goes through.
    /// </summary>
    public void Init (Dictionary<string, List<string>> states, string introState, bool introEnabled, string splashState, bool splashEnabled, string mainmenuState, bool forceIntro, int introPageFilter, string privacyPolicy)
    {
        instance = this;
        Status = ObjectStatus.Init;

		// Set menu states
		this.menuStates = states;
		Status = ObjectStatus.Active;
		
		UIManager.introState = introState;
		UIManager.introEnabled = introEnabled;
		UIManager.splashState = splashState;
		UIManager.splashEnabled = splashEnabled;
		UIManager.mainmenuState = mainmenuState;
		UIManager.forceIntro = forceIntro;
		UIManager.introPageFilter = introPageFilter;
        UIManager.privacyPolicy = privacyPolicy;
		
		// Ensure UIManager knows that app has been closed properly.
		ApplicationManager.DoOnApplicationQuit += DoOnApplicationQuit;
    }
    
    private void DeInit()
    {
    	ApplicationManager.DoOnApplicationQuit -= this.DoOnApplicationQuit;
    }
    
    private void DoOnApplicationQuit() 
	{
		// Stops ExperienceRoot lookups and experience UI changes during shutdown.
		appRunning = false;
		DeInit();
	}
	
	protected override bool DoDestroy ()
	{
		DeInit();
		//Do not destroy the different views, they are now separated in two different Canvases
		// One to represent the main application state, such as Menu, and another for the Experience
		// View and state control
        
        debugMenu.Destroy();
		
        return true;
	}
	
    DebugMenu debugMenu = new DebugMenu();
	
	public void SetReloadConfigurationDelegate( Action configurationReload )
	{
		debugMenu.SetReloadConfigurationDelegate( configurationReload );
	}
	
	public void SetApplyConfigurationDelegate( ApplyConfiguration configurationApply )
	{
		debugMenu.SetApplyConfigurationDelegate( configurationApply );
	}
    
    /// <summary>
    /// Raises the GUI event.
    /// </summary>
    void OnGUI()
	{
		bool showDebugMenu = false;
		// Evaluated on every OnGUI call, which can happen several times per frame.
		showDebugMenu = System.Environment.GetEnvironmentVariable("SHOW_DEBUG_MENU") == "YES" || 
						PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY) == 1;
		if(showDebugMenu && Status == ObjectStatus.Active)
		{
            debugMenu.DrawGUI();
        }
	}
	
	public string State {
		get { return menuState; } 
		protected set {
			// Ignores an empty new state, a new state equal to the current one, and any state with
			// no entry in menuStates. The check that menuState is not empty only means something
			// after an assignment to null; the initial value is "None".
			if (!string.IsNullOrEmpty (menuState) && menuState != value && menuStates.ContainsKey (value)) {
				menuState = value;
				
				if (!hasShownSplash && menuState == MENU_STATE_SPLASH) 
				{
					hasShownSplash = true;
				}
				
				SetCameraFeed(menuState);
				// Sets the camera feed before the view transition starts.
				UpdateView (menuStates [menuState].ToArray ());
			}
		}
	}
}
