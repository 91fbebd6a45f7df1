/*
 * Drives the AR subsystem's lifecycle on top of ConfigurationBase. Init is called once after the
 * component is added: it subscribes to the application manager's static quit and pause events,
 * builds one scanner per ScannerData into a static list shared by all instances, registers for
 * application state changes and stops any running trackers. State changes then route to Activate
 * (AR), Destroy (ReInit) or Deactivate (other states), and each Status change is pushed to
 * ChangedARState listeners. A static queue holds Vuforia setup work until
 * BeginVuforiaInitialization has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;
using System;
using Utilities;
using Targets;
using Galdarix.App.AR;


public class ARManager : ConfigurationBase
{
    public delegate void ARStateChanged(ObjectStatus currentState);    
    public delegate void ARStateChangedRegister( ARStateChanged callback );
    private event ARStateChanged ChangedARState;
    /// <summary>
    /// Static, so it is shared by every instance; Init appends to it and DoDestroy empties it.
    /// </summary>
    private static List<ScannerBase> scanners = new List<ScannerBase>();
    public static List<ScannerBase> Scanners { get { return scanners; } }
    private TargetManager targetManager;
    /// <summary>
    /// Removing before adding keeps a callback at most once in the invocation list, so registering
    /// it twice still gives one call per change.
    /// </summary>
    public void RegisterARStateChange( ARStateChanged callback )
    {
        if(ChangedARState != null)
        {
            ChangedARState -= callback;
        }
        ChangedARState += callback;
    }

    public void UnregisterARStateChange( ARStateChanged callback )
    {
        if( ChangedARState != null )
        {
            ChangedARState -= callback;
        }
    }

    public override ObjectStatus Status
    {
        get { return base.Status; }
        // Every assignment fires ChangedARState with the value read back from the base property,
        // including the Init and Inactive steps inside Init.
        protected set 
        {
            base.Status = value;
            if(ChangedARState != null)
            {
                ChangedARState( base.Status );
            }
        }
    }

    /// <summary>
    /// Static: each Init overwrites it, so with several managers the last one initialized sets the
    /// shared value.
    /// </summary>
    public static string ContentBase;

    public void AddTarget(ScannerTargetData target)
    {
        // Only enqueues the data; the target manager is refreshed each frame from Update.
        targetManager.EnqueueTargetData(target);
    }
    #region Vuforia Single Thread Init

    /// <summary>
    /// Set once by BeginVuforiaInitialization and never reset, so later calls return at once.
    /// </summary>
    private static bool inited = false;
    private static Queue<Action> initActions = new Queue<Action>();
    private static object initLock = new object();
    public static void BeginVuforiaInitialization()
    {
        // In case there are several AR project using this plugin in the same app multiple initialization are ignored.
        if( inited ) {
            return;
        }

        inited = true;

        WaitVuforiaInitialized( delegate()
        {
            TrackerManagerTools.TrackerManager.ReInit( true );
            TrackerManagerTools.TrackerManager.SetPersistentMode( false );
        } );
    }

    /// <summary>
    /// Before BeginVuforiaInitialization, actions only pile up in the queue. Afterwards each call
    /// enqueues its action and then drains the whole queue, so the earliest deferred actions run
    /// first and a new action runs immediately. The lock keeps the queue consistent across threads,
    /// and the actions run while it is held.
    /// </summary>
    public static void WaitVuforiaInitialized( Action initAction )
    {
         lock( initLock )
        {
            initActions.Enqueue( initAction );
            if( inited )
            {
                while( initActions.Count > 0 )
                {
                    Action action = initActions.Dequeue();
                    action();
                }
            }
        }
    }
    #endregion Vuforia Single Thread Init


    public void Init( ScannerData[] childTypes, 
                      ApplicationManager.ChangedApplicationStateRegister register,
                      IAnalyticsApp analyticsApp,
                      IAnalyticsTarget analyticsTarget,
                      IAnalyticsExperience analyticsExperience,
                      IAnalyticsVideo analyticsVideo,
                      IAnalyticsAudio analyticsAudio,
                      string contentBaseIn, 
                      TargetManager targetManager = null)
    {
        // These static events outlive the component, which is why DoDestroy removes the same three
        // handlers.
        ApplicationManager.DoOnApplicationQuit += this.IfActiveDeactivate;
        ApplicationManager.DoOnApplicationWillPause += this.IfActiveDeactivate;
        ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
        Status = ObjectStatus.Init;
        ARManager.ContentBase = contentBaseIn;
        this.targetManager = targetManager == null ? new TargetManager() : targetManager;

        // Create all childTypes
        foreach ( ScannerData childType in childTypes )
        {
            // Each scanner is created with this manager passed in and appended to the static list.
            ScannerBase childObject = childType.Create( this );
            scanners.Add( childObject );
        }

        // Register ARManager to ApplicationManager events
        register( HandleApplicationManagerChangedApplicationState );

        // Init Targets
        this.targetManager.Init( register, analyticsApp, analyticsTarget, analyticsExperience, analyticsVideo, analyticsAudio );

        // Make sure the trackers are stopped at this state//
        var trackerManager = TrackerManagerTools.TrackerManager;
        // Each tracker is stopped only when it is both available and active; a missing tracker
        // manager skips the step entirely.
        if( trackerManager != null ) {
            if( trackerManager.IsCloudRecognitionAvailable &&
                trackerManager.IsCloudRecognitionActive ) {
                trackerManager.StopCloudRecognition();
            }

            if( trackerManager.IsImageTrackerAvailable &&
               trackerManager.IsImageTrackerActive ) {
                trackerManager.StopImageTracking();
            }
        }
        Status = ObjectStatus.Inactive;
    }

    void DoOnApplicationPause( bool pause )
    {
        // When Vision wakes up it also sends OnApplicationPause with "false" argument.
        // In that case we only check the Activation of the ARManager.
        if( pause == false &&
           ApplicationManager.Instance != null
           && ApplicationManager.Instance.State != ApplicationManager.ApplicationState.Vision4D 
           )
        {
            CheckIfShouldActivate();
        }
    }

    /// <summary>
    /// Resuming reactivates the manager only when the application is in the AR state; other states
    /// leave it as it is.
    /// </summary>
    void CheckIfShouldActivate()
    {
        ApplicationManager appManager = ApplicationManager.Instance;
        if( appManager != null &&
            appManager.State == ApplicationManager.ApplicationState.AR )
        {
            Activate();
        }
    }

    void IfActiveDeactivate()
    {
        if( Status == ObjectStatus.Active )
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Unity calls this every frame; the null check covers the time before Init assigns
    /// targetManager.
    /// </summary>
    void Update()
    {
        if( targetManager != null )
        {
            // Refresh targetManager changes
            targetManager.UpdateTargets();
        }
    }

    void HandleApplicationManagerChangedApplicationState( ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState currentState )
    {
        // AR activates the manager, ReInit destroys it, and any other state deactivates it only
        // when it is currently active.
        switch ( currentState )
        {
            case ApplicationManager.ApplicationState.AR:
                Activate();
                break;
            case ApplicationManager.ApplicationState.ReInit:
                Destroy();
                break;
            default:
                if ( Status == ObjectStatus.Active ) 
                {
                    Deactivate();
                }
                break;
        }
    }

    protected override bool DoActivate()
    {
        // Without an object camera, activation fails and nothing is changed.
        if ( ApplicationManager.ObjectCamera == null )
            return false;
        ApplicationManager.ObjectCamera.enabled = true;
        ApplicationManager.ObjectCamera.gameObject.SetActive(true);
        ApplicationManager.CameraFeedOn = true;
        Log.ReportEvent("ARManagerActivate");

        return true;
    }

    protected override bool DoDeactivate()
    {
        // Deactivation only turns the camera feed off; the camera component and its GameObject
        // stay enabled.
        if ( ApplicationManager.ObjectCamera )
        {
            ApplicationManager.CameraFeedOn = false;
            return true;
        }
        return false;
    }

    protected override bool DoDestroy()
    {
        ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        ApplicationManager.DoOnApplicationWillPause -= this.IfActiveDeactivate;
        ApplicationManager.DoOnApplicationQuit -= this.IfActiveDeactivate;
        // Deactivate runs first, so an active manager passes through deactivation before Status is
        // set to Destroying.
        if ( Status == ObjectStatus.Active )
        {
            Deactivate();
        }
        Status = ObjectStatus.Destroying;
        // The scanners destroy themselves on Destroying; a later Init lists its own.
        scanners.Clear();
        return true;
    }
}
