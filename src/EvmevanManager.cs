/*
 * Singleton that holds the content manifest, the content and prompt managers, and the Vuforia
 * datasets that are active as the UI moves between menus. Initialize must run after Awake has set
 * Instance: it builds the managers, loads or merges the saved manifest, and hooks saving on pause
 * and quit. Each finished UI transition reaches OnUIStateChange, which sets State, raising the
 * static StateChanged event, and switches datasets through SetupDataSet coroutines that poll
 * scanners and the tracker. Crayon buttons report through CrayonChangedState, which keeps a
 * bounded queue of active crayons and broadcasts on CrayonAction.
 */
using UnityEngine;
using Vuforia;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class EvmevanManager : ConfigurationBase
{
	public delegate void ChangeState(ApplicationManager.ApplicationState newState);

	public static EvmevanManager Instance= null;
	/// <summary>
	/// Adding removes the handler first, so subscribing the same handler twice still invokes it
	/// once; the crayon and particle events follow the same rule.
	/// </summary>
	public static event Action<EvmevanManagerState> ChangedStateEvent{
		add{
			StateChanged-=value;
			StateChanged+=value;
		}
		remove{
			StateChanged-=value;
		}
	}
	[SerializeField] EvmevanManagerState state = EvmevanManagerState.Unitialized;
	public EvmevanManagerState State
	{
		get {return state;}
		// StateChanged is raised and logged only on a real change, so assigning the current state
		// again does nothing.
		protected set 
		{
			if(state!=value)
			{
				state = value;
				if(StateChanged != null)
					StateChanged(state);
				Debug.LogWarning("Evmevan Manager State: "+state.ToString());
			}
		}
	}

	public static event Action<CrayonButton> OnCrayonAction
	{
		add{
			CrayonAction-=value;
			CrayonAction+=value;
		}
		remove{
			CrayonAction-=value;
		}
	}

	public static event Action<bool> OnToggleParticles
	{
		add{
			ToggleParticles-=value;
			ToggleParticles+=value;
		}
		remove{
			ToggleParticles-=value;
		}
	}

	[SerializeField] private Target currentTarget;
	public Target CurrentTarget
	{
		get{return currentTarget;}
		protected set{currentTarget = value;}
	} 

	[SerializeField] private ContentManager contentManager;
	public ContentManager ContentManager
	{
		get{return contentManager;}
		protected set{contentManager = value;}
	}
	[SerializeField] private EvmevanManifest manifest = new EvmevanManifest();
	public EvmevanManifest Manifest
	{
		get{return manifest;}
		protected set{manifest = value;}
	}
	[SerializeField] private ExtractionSettings extractionSettings;
	public ExtractionSettings ExtractionSettings
	{
		get {return extractionSettings;}
		protected set {extractionSettings = value;}
	}
	[SerializeField] private PromptManager promptMan;
	public PromptManager PromptManager
	{
		get{return promptMan;}
		protected set{promptMan = value;}
	}
	
	[SerializeField] private EvmevanDataSet activeEvmevanSet;
	public EvmevanDataSet ActiveEvmevanSet
	{get{return activeEvmevanSet;}}

	[SerializeField] private EvmevanDataSet previousEvmevanSet;
	public EvmevanDataSet PreviousEvmevanSet
	{get{return previousEvmevanSet;}}

	[SerializeField] List<CrayonButton> crayonButtons = new List<CrayonButton>();

	[SerializeField]UnityEngine.Camera arCamera;
	public UnityEngine.Camera ARCamera
	{
		// When no camera is assigned, every read logs an error and falls back to Camera.main.
		get
		{
			if(arCamera != null)
				return arCamera;
			else{
				Debug.LogError("AR Camera Not Set!!");
				return UnityEngine.Camera.main;
			}
		}
	}

	/// <summary>
	/// Created in Initialize with the configured capacity and null before that, so
	/// CrayonChangedState needs Initialize to have run.
	/// </summary>
	Queue<CrayonButton> activeCrayons;
	public Queue<CrayonButton> ActiveCrayons
	{
		get{return activeCrayons;}
	}
	public List<CrayonButton> CrayonButtons
	{
		get{return crayonButtons;}
	}

	/// <summary>
	/// Public fields that other classes set directly; PrintableThumbnails sets preIndexGetMore when
	/// a locked page's OK button opens the Get More Stuff menu.
	/// </summary>
	public bool preIndexGetMore, datasetSwapping;
	public OrganizerState preSetOrganizerState;
	public string bookIDSelected,bookIDToBeSelected;
	public Texture2D bookIconToBeSelected;
	public EvmevanDataSet datasetToBeSelected;

	ChangeState stateChange;

	ApplicationManager.ApplicationState currentState;

	/// <summary>
	/// Each static event starts with an empty handler, so raising it works with no subscribers.
	/// </summary>
	private static event Action<EvmevanManagerState> StateChanged = delegate{};

	private static event Action<CrayonButton> CrayonAction = delegate{};
	
	private static event Action<bool> ToggleParticles = delegate{};

	protected EvmevanManager()
	{}

	void Awake()
	{
		EvmevanManager.Instance = this;
	}

	public void SetApplicationChangeDelegate(ChangeState stateChange)
	{
		this.stateChange = stateChange;
	}

	/// <summary>
	/// Does nothing without an Instance; otherwise forwards to the delegate given to
	/// SetApplicationChangeDelegate, which must have been set.
	/// </summary>
	public static void ChangeApplicationState(ApplicationManager.ApplicationState newState)
	{
		if(Instance!=null){
			Instance.stateChange(newState);
		}
	}

	public void HandleChangedApplicationState(ApplicationManager.ApplicationState oldState,ApplicationManager.ApplicationState currentState)
	{
		this.currentState = currentState;
		UpdateView(oldState,this.currentState);
	}
	
	private void UpdateView(ApplicationManager.ApplicationState newState)
	{
		UpdateView(ApplicationManager.ApplicationState.None,newState);
	}

	/// <summary>
	/// Only ReInit acts, destroying the Instance component; every other state, and oldState, is
	/// ignored.
	/// </summary>
	private void UpdateView(ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState newState)
	{
		switch (newState)
		{
			case ApplicationManager.ApplicationState.ReInit:
					
			Destroy(Instance);
			break;
			
			default:

			break;
				
		}
	}

	/// <summary>
	/// When the saved manifest's version matches, LoadManifest swaps it in synchronously, so the
	/// colour overrides below land on it; when versions differ, the merge waits, and the overrides
	/// land on the bundled crayons it later copies.
	/// </summary>
	public void Initialize(ExtractionSettings _extractionSettings,ContentManagerSettings _saveSettings,EvmevanManifest _stockManifest)
	{
		if(_stockManifest != null)
			Manifest = _stockManifest;
		ContentManager = new ContentManager(_saveSettings);
		PromptManager = new PromptManager();
		ExtractionSettings = _extractionSettings;
		activeCrayons = new Queue<CrayonButton>(_saveSettings.maxActiveCrayons);
		ReInit();
		LoadManifest();
		// loadColors is keyed by crayon ItemID; keys with no matching crayon are skipped.
		foreach (var item in _extractionSettings.loadColors) 
		{
			if (manifest.MagicCrayons.Exists(c => c.ItemID == item.Key)) 
			{
				MagicCrayonColor mag =	manifest.MagicCrayons.Find(c => c.ItemID == item.Key);
				if(mag!=null)
				mag.colorRecoColors = item.Value;	
			}
		}
		contentManager.SaveManifest(manifest);
		State = EvmevanManagerState.Inactive;
		ApplicationManager.DoOnApplicationQuit+=DoOnApplicationQuit;
		ApplicationManager.DoOnApplicationPause+=DoOnApplicationPause;
	}

	void ReInit()
	{
		UIManager.AppMenuTransitionFinished += OnUIStateChange;
	}

	void DeInit()
	{
		UIManager.AppMenuTransitionFinished -= OnUIStateChange;
	}

	/// <summary>
	/// Assigns only when the target differs; RemoveCurrentTarget clears only when given the current
	/// target, so losing an older target leaves a newer one set.
	/// </summary>
	public void SetCurrentTarget(Target data)
	{
		if(currentTarget != data)
			CurrentTarget = data;
	}

	public void RemoveCurrentTarget(Target data)
	{
		if(currentTarget == data)
			currentTarget = null;
	} 

	/// <summary>
	/// Pause saves the manifest and stops listening for UI transitions; resume subscribes again,
	/// keeping one subscription per pause and resume pair.
	/// </summary>
	void DoOnApplicationPause(bool pause)
	{
		if(pause)
		{
			ContentManager.SaveManifest(manifest);
			DeInit();
		}
		else ReInit();
	}

	/// <summary>
	/// Saves once more, drops every subscription Initialize made, then calls Destroy.
	/// </summary>
	void DoOnApplicationQuit()
	{
		ContentManager.SaveManifest(manifest);
		DeInit();
		ApplicationManager.DoOnApplicationQuit-=DoOnApplicationQuit;
		ApplicationManager.DoOnApplicationPause-=DoOnApplicationPause;
		this.Destroy();
	}

	/// <summary>
	/// An activated crayon joins the queue; when it already holds MaxActiveCrayons, the oldest is
	/// dequeued and set Inactive first. With a limit of 2 and A, B active, activating C deactivates
	/// A and leaves B, C. A deactivated crayon is broadcast, then every queued entry with its
	/// crayonID is dropped by rebuilding the queue, since Queue has no removal. Other button states
	/// are ignored.
	/// </summary>
	public void CrayonChangedState(CrayonButton crayon)
	{
		if(CrayonAction!=null)
		{
			if(crayon.state == ButtonState.Active)
			{
				if (activeCrayons.Count <contentManager.MaxActiveCrayons) 
				{
					activeCrayons.Enqueue(crayon);
					CrayonAction (crayon);
				} 
				else 
				{
					activeCrayons.Dequeue().ChangeState(ButtonState.Inactive);
					activeCrayons.Enqueue(crayon);
					CrayonAction (crayon);
				}
			}
			else if(crayon.state == ButtonState.Inactive)
			{
				CrayonAction (crayon);
				if(activeCrayons.Contains(crayon))
				{
					activeCrayons = new Queue<CrayonButton>(activeCrayons.Where(p => p.crayonID != crayon.crayonID));
				}
			}
		}
	}

	public void ClearCrayonButtons()
	{
		if(crayonButtons.Count > 0)
		{
			crayonButtons = new List<CrayonButton>();
			Debug.Log("Cleared Crayon Buttons...");
		}
	}

	/// <summary>
	/// Duplicates are ignored, so each button is listed once.
	/// </summary>
	public void RegisterCrayonButton(CrayonButton button)
	{
		if(!crayonButtons.Contains(button))
		{
			crayonButtons.Add(button);
		}
	}
	
	public void ToggleParticlesEffects(bool activate)
	{
		if(ToggleParticles!=null)
		ToggleParticles (activate);
	}

	void OnUIStateChange(String state)
	{
		switch(state)
		{
			case "AR":
				State = EvmevanManagerState.Scanning;
				// Returning to AR restores the dataset recorded when the default branch disabled
				// everything, but only if no dataset is active now.
				if(ActiveEvmevanSet == EvmevanDataSet.NONE && PreviousEvmevanSet !=EvmevanDataSet.NONE)
				ActivateDataset(PreviousEvmevanSet);
			break;
			
			case "ColorRecoMode":
				State = EvmevanManagerState.ColorRecoMode;
			break;
			
			case "TextureExtractionMode":
				State = EvmevanManagerState.TextureExtractionMode;
			break;

			case "CrayonUnlockMode":
				// Drops the active book dataset and loads only the crayon dataset before entering
				// unlock mode.
				ToggleCrayonsOnly(true);
				State = EvmevanManagerState.MagicCrayonUnlockMode;
				
			break;
			
			case "Tracking":
				State = EvmevanManagerState.Tracking;
			break;

			// The AR menu's card opens over the page in view, which goes on being tracked.
			case "ARMenuCard":
			break;

			// Any other menu name, a misspelt one included, makes the manager Inactive and
			// disables its datasets.
			default:
			   State = EvmevanManagerState.Inactive;
				DisableAllDataSets();

				Debug.LogWarning("Check that Your UIstate is inline with EvmevanManager Otherwise EvmevanManager Becomes Inactive.... ");
			break;
		}
	}

	/// <summary>
	/// NONE disables all datasets, and a dataset that is already active is ignored. The replaced
	/// dataset is recorded for later restoring, and while any magic crayon is still locked,
	/// ColorAlive is set up as well.
	/// </summary>
	public void ActivateDataset(EvmevanDataSet desiredEvmevanSet)
	{
		if(desiredEvmevanSet != EvmevanDataSet.NONE && desiredEvmevanSet != ActiveEvmevanSet)
		{
			StartCoroutine(SetupDataSet(desiredEvmevanSet.ToString()));
			previousEvmevanSet = activeEvmevanSet;
			activeEvmevanSet = desiredEvmevanSet;

			if(CrayonsLocked())
			{
				StartCoroutine(SetupDataSet("ColorAlive"));
			}
		}
		else if (desiredEvmevanSet == EvmevanDataSet.NONE)
		{
			DisableAllDataSets();
		}
	}

	/// <summary>
	/// Unlike the overload above, this one shows a loading prompt with the image, switches the app
	/// to AR, and re-runs setup even for the dataset already active; NONE or a null image disables
	/// all datasets.
	/// </summary>
	public void ActivateDataset(EvmevanDataSet desiredEvmevanSet, Texture2D image)
	{
		if(desiredEvmevanSet != EvmevanDataSet.NONE && image != null)
		{
			PromptManager.CreatePrompt(image, string.Empty, Localization.Get("loadingBookMessage"));
			UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
			StartCoroutine(SetupDataSet(desiredEvmevanSet.ToString()));
			previousEvmevanSet = activeEvmevanSet;
			activeEvmevanSet = desiredEvmevanSet;

			if(CrayonsLocked())
			{
				StartCoroutine(SetupDataSet("ColorAlive"));
			}
		}
		else
		{
			DisableAllDataSets();
		}
	}

	/// <summary>
	/// Waits frame by frame for unused assets to unload, giving up the wait if play mode ends, then
	/// forces a garbage collection.
	/// </summary>
	IEnumerator CleanUp()
	{
		var op = Resources.UnloadUnusedAssets();
		while(!op.isDone && Application.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.LogWarning("Finished Cleaning up targets.");
		System.GC.Collect();
	}

	/// <summary>
	/// Matches by substring, so one name sets up every scanner and activates every tracker dataset
	/// whose path contains it. Each is handled in turn, polling every half second until ready, so
	/// the loading prompt clears only after all are ready.
	/// </summary>
	IEnumerator SetupDataSet(string name)
	{
		foreach (var scanner in FindScanners(name)) 
		{
			if(!scanner.Initialized)
			{
				Debug.LogWarning("Setting up: "+scanner.XMLPath);
				scanner.Setup();
			}
			while (!scanner.Initialized) 
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		DataSet [] activeDataSets = TrackerManagerTools.TrackerManager.GetDataSets().Where(d => d.Path.Contains(name)).ToArray();
		foreach (var set in activeDataSets) 
		{
			TrackerManagerTools.TrackerManager.ActivateDataSet(set);
			while (!TrackerManagerTools.TrackerManager.IsDataSetActive(set)) 
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		if(PromptManager.CurrentController!=null)
		{
			PromptManager.CurrentController.ClearPrompt();
		}
	}

	QCARScanner[] FindScanners(string xmlSearchPath)
	{
		// Keeps only objects whose exact type is QCARScanner, so subclasses are excluded.
		QCARScanner[] scanners = ARManager.Scanners.Where(p => p.GetType() == typeof(QCARScanner)).Select(p => p as QCARScanner).ToArray();
		return scanners.Where(s => s.XMLPath.Contains(xmlSearchPath)||s.XMLPath==xmlSearchPath).ToArray();
	}

	void DisableAllDataSets()
	{
		// Does nothing when no dataset is active, so PreviousEvmevanSet is never overwritten with
		// NONE here.
		if(activeEvmevanSet != EvmevanDataSet.NONE)
		{
			DestroyCurrentTargets();
			previousEvmevanSet = activeEvmevanSet;
			activeEvmevanSet = EvmevanDataSet.NONE;
		}
	}

    void DestroyCurrentTargets()
    {
        foreach(var scanner in FindScanners(activeEvmevanSet.ToString()))
		{
			// Only initialized scanners other than the crayon dataset lose their targets; any
			// other match is logged as uninitialized.
			if(scanner.Initialized && scanner.XMLPath!=EvmevanUtilities.COLORALIVE_CRAYONS_DATASET)
			{
				scanner.DestroyTargets();
			}
			else{
				Debug.LogError("Scanner: "+scanner.XMLPath+" is not initialized");
			}
		}
		StartCoroutine(CleanUp());
    }

	/// <summary>
	/// True when any crayon is locked; an empty crayon list counts as unlocked.
	/// </summary>
	bool CrayonsLocked()
	{
		foreach (var character in manifest.MagicCrayons) 
		{
			if(!character.IsUnlocked) 
			{
				return true;
			}
		}
		return false;
	}

	public void ToggleCrayonsOnly(bool onlyCrayons)
	{
		if(onlyCrayons)
		{
			DisableAllDataSets();
			StartCoroutine(SetupDataSet("ColorAlive"));
		}
	}

	/// <summary>
	/// With a saved manifest the merge runs as a coroutine; without one, the current manifest is
	/// written so it exists next time.
	/// </summary>
	void LoadManifest()
	{
		if (EvmevanUtilities.FileExist (contentManager.ManifestLocation))
		{
			Debug.LogWarning("Loading Saved Manifest");
			EvmevanManifest onDevice = ContentManager.RetrieveManifest();
			StartCoroutine (UpdateManifest (onDevice));
		} 
		else 
		{
		contentManager.SaveManifest(manifest);
		}
	}

	/// <summary>
	/// When version codes differ, the bundled crayons, books, purchasables and preloaded characters
	/// are merged into the user's manifest one coroutine after another, then the bundled code is
	/// stamped and the result saved. Matching codes adopt the user's manifest without saving.
	/// </summary>
	public IEnumerator UpdateManifest(EvmevanManifest userManifest)
	{
		if (userManifest.ManifestVersionCode != manifest.ManifestVersionCode) 
		{
			// The merge starts a frame later, once Initialize has applied the configuration's colour
			// overrides to the bundled crayons whose colours it copies.
			yield return new WaitForEndOfFrame ();
			yield return StartCoroutine(userManifest.UpdateMagicEffects (manifest.MagicCrayons));
			yield return StartCoroutine(userManifest.UpdateBookDataList (manifest.BookDataList));
			yield return StartCoroutine(userManifest.UpdatePurchablesDataList (manifest.PurchasableDataList));
			yield return StartCoroutine(userManifest.UpdatePreloadCharacters(manifest.SavedCharacters));
			yield return new WaitForEndOfFrame ();
			userManifest.UpdateVersionCode (manifest.ManifestVersionCode);
			manifest = userManifest;
			ContentManager.SaveManifest (manifest);
			Debug.LogWarning ("Finished Updating Manifest...");
		} 
		else 
		{
			manifest = userManifest;
			Debug.LogWarning ("Manifest update not required.");
		}
	}
}
