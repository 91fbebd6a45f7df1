/*
 * Collects several analytics interfaces into one object. Each interface call is forwarded to a
 * per-area reporter, and every event those reporters hand to EnqueueEvent passes through a
 * background completion step. Events go into a locked queue. One worker thread waits until an IP
 * result is acquired and location is acquired, failed or disabled, then adds latitude, longitude
 * and IP to each queued event and passes it to the enqueue delegate given at construction. Flush
 * requests made while that worker runs are held until it has drained the queue. The class also
 * attaches input loggers to view elements and hooks application pause and quit events to log
 * session start and end.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Utilities;
using UnityEngine;


public class AnalyticsReporter : IAnalyticsApp, IAnalyticsAudio, IAnalyticsError, IAnalyticsExperience,
IAnalyticsTarget, IAnalyticsVideo
{
	/// <summary>
	/// Per-area reporters built by the second constructor; each public interface method forwards to
	/// exactly one of them.
	/// </summary>
	private IAnalyticsTarget targetAnalytics;
	private IAnalyticsExperience experienceAnalytics;
	private IAnalyticsVideo videoAnalytics;
	private IAnalyticsAudio audioAnalytics;
	private IAnalyticsError errorAnalytics;
	private IAnalyticsApp appAnalytics;
	
	/// <summary>
	/// Set at quit or in the finalizer. Once true, AddToQueue joins the worker and CompleteEvents
	/// stops waiting for IP and location.
	/// </summary>
	private bool quitting = false;

	
	/// <summary>
	/// Receives each completed event; the flush delegate beside it is the raw flush that ForceFlush
	/// may defer.
	/// </summary>
	private readonly System.Action<AnalyticEvent> enqueueEvent;
	private readonly System.Action forceFlush;
	/// <summary>
	/// Polled by the worker thread, first once and then every 100 ms while it waits.
	/// </summary>
	private readonly System.Func<CoordinateResult> coordinatesGetter;
	private readonly System.Func<IPResult> ipAddressGetter;
	private readonly System.Func<Identity> getIdentity;
	
	/// <summary>
	/// Guards the event queue, the clearing of queueThread at the end of a drain, and the
	/// flushAfterDrain check in ForceFlush.
	/// </summary>
	private readonly object incompleteEventsLock = new object();
	private readonly Queue<AnalyticEvent> incompleteEvents = new Queue<AnalyticEvent>();
	/// <summary>
	/// Non-null while a worker is waiting or draining; the worker clears it under the lock as its
	/// last step.
	/// </summary>
	private Thread queueThread;	
	/// <summary>
	/// Set by ForceFlush while a worker runs. It also ends that worker's wait early, so a flush
	/// request never waits on IP or location.
	/// </summary>
	private bool flushAfterDrain = false;
	
	/// <summary>
	/// Sets up no reporters, delegates or event hooks; only the other constructor does.
	/// </summary>
	public AnalyticsReporter()
	{}
	
	/// <summary>
	/// The sub-reporters get this instance's EnqueueEvent and ForceFlush rather than the raw
	/// delegates, so their events are completed and their flushes are ordered behind pending
	/// events.
	/// </summary>
	public AnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush,
		string outsideEventCountKey, string shareEventCountKey, string targetAcquisitionCounterKey,
		System.Func<CoordinateResult> coordinatesGetter, System.Func<IPResult> ipAddressGetter)
	{
		this.ipAddressGetter = ipAddressGetter;
		this.coordinatesGetter = coordinatesGetter;
		
		this.enqueueEvent = enqueueEvent;
		this.forceFlush = forceFlush;
		
		// One timer instance is shared by the target and experience reporters.
		AnalyticsWrapperInternal.EventTimer timers = new AnalyticsWrapperInternal.EventTimer();
		AnalyticsWrapperInternal.TrackedEventQueue<AnalyticsWrapperInternal.ShareEvent> shareEvents = new AnalyticsWrapperInternal.TrackedEventQueue<AnalyticsWrapperInternal.ShareEvent>(shareEventCountKey);
		// Assigns a static field, so the tracker is shared by all AnalyticsDefaultTargetParameters
		// uses.
		AnalyticsDefaultTargetParameters.targetCounter = new SessionTracker(targetAcquisitionCounterKey);
		
		appAnalytics = new AppAnalyticsReporter(this.EnqueueEvent, this.ForceFlush, shareEvents,
			ApplicationManager.Session.IncrementCount);
		targetAnalytics = new TargetAnalyticsReporter(this.EnqueueEvent, this.ForceFlush, timers);
		experienceAnalytics = new ExperienceAnalyticsReporter(this.EnqueueEvent, this.ForceFlush, timers);
		videoAnalytics = new VideoAnalyticsReporter(this.EnqueueEvent, this.ForceFlush);
		audioAnalytics = new AudioAnalyticsReporter(this.EnqueueEvent, this.ForceFlush);
		errorAnalytics = new ErrorAnalyticsReporter(this.EnqueueEvent, this.ForceFlush);
		
		// Existing elements are scanned first and later ones are caught by the load event, so
		// elements present now and loaded afterwards both get loggers.
		AddAnalyticLoggingOnAllPresentViewElements();
		
		ViewElement.OnElementLoaded += ElementLoaded;
		
		// Will-pause logs the session end, resume logs a new start through DoOnApplicationPause,
		// and quit marks quitting before logging the end.
		ApplicationManager.DoOnApplicationWillPause += LogSessionEnded;
		ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
		ApplicationManager.DoOnApplicationQuit += this.LogSessionEndedAtQuit;
	}
	
	/// <summary>
	/// From quit on, events are passed on without waiting for IP and location, before the call
	/// that logs them returns (AddToQueue).
	/// </summary>
	private void LogSessionEndedAtQuit()
	{
		// Must come before LogSessionEnded; otherwise the session-end event would wait on IP and
		// location instead of being joined at once.
		quitting = true;
		LogSessionEnded();
	}
	
	/// <summary>
	/// Sets quitting and removes the three application handlers added by the constructor.
	/// </summary>
	~AnalyticsReporter()
	{
		quitting = true;
		
		ApplicationManager.DoOnApplicationQuit -= this.LogSessionEndedAtQuit;
		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		ApplicationManager.DoOnApplicationWillPause -= LogSessionEnded;
	}
	
	#region IAnalyticsApp Methods
	
	/// <summary>
	/// Every method in this region forwards its arguments unchanged to appAnalytics.
	/// </summary>
	public void LogAppInstalled()
	{
		appAnalytics.LogAppInstalled();
	}
	
	public void LogAppUpgraded(string oldVersion, string newVersion)
	{
		appAnalytics.LogAppUpgraded(oldVersion, newVersion);
	}
	
	public void LogSessionStarted()
	{
		appAnalytics.LogSessionStarted();
	}
	
	public void LogSessionEnded()
	{
		appAnalytics.LogSessionEnded();
	}
	
	public void LogUrlVisited(string url, string experienceId, string targetId, string appId,
		string projectId, string contentId)
	{
		appAnalytics.LogUrlVisited(url, experienceId, targetId, appId, projectId, contentId);
	}
	
	/// <summary>
	/// This URL-based overload goes to appAnalytics, while the overload taking
	/// AnalyticsDefaultVideoParameters goes to videoAnalytics.
	/// </summary>
	public void LogVideoPlayed(string url, string experienceId, string targetId, string appId,
		string projectId, string contentId, bool fullscreen, int duration, string videoService)
	{
		appAnalytics.LogVideoPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen, duration,
			videoService);
	}
	
	/// <summary>
	/// This URL-based overload goes to appAnalytics, while the overload taking
	/// AnalyticsDefaultAudioParameters goes to audioAnalytics.
	/// </summary>
	public void LogAudioPlayed(string url, string experienceId, string targetId, string appId,
		string projectId, string contentId, bool fullscreen, int duration)
	{
		appAnalytics.LogAudioPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen,
			duration);
	}
	
	/// <summary>
	/// The eventId returned here is the key later passed to LogShareEventEnded or RemoveShareEvent.
	/// </summary>
	public void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId,
		string targetId, string contentId, string projectId, out int eventId)
	{
		appAnalytics.TrackShareEventStarted(shareType, cardId, cardUrl, experienceId, targetId, contentId, projectId, out eventId);
	}
	
	public void LogShareEventEnded(int eventId, string shareService)
	{
		appAnalytics.LogShareEventEnded(eventId, shareService);
	}
	
	public void RemoveShareEvent(int eventId)
	{
		appAnalytics.RemoveShareEvent(eventId);
	}
	
	public void LogCustomEvent(string name)
	{
		appAnalytics.LogCustomEvent(name);
	}
	
	public void LogMenuButtonPressed(string buttonType, string buttonName)
	{
		appAnalytics.LogMenuButtonPressed(buttonType, buttonName);
	}
	
	public void LogMenuButtonPressed(string buttonType, string buttonName, string contentId, string projectId)
	{
		appAnalytics.LogMenuButtonPressed(buttonType, buttonName, contentId, projectId);
	}
	
	public void LogMenuButtonPressed(string buttonType, string buttonName, string targetId)
	{
		appAnalytics.LogMenuButtonPressed(buttonType, buttonName, targetId);
	}
	
	public void LogMenuButtonPressed(string buttonType, string buttonName, Dictionary<string, object> customParameters)
	{
		appAnalytics.LogMenuButtonPressed(buttonType, buttonName, customParameters);
	}
	
	public void LogFavorite(string card_id, string card_url, string target_id, string experience_id,
		string project_id, string content_id)
	{
		appAnalytics.LogFavorite(card_id, card_url, target_id, experience_id, project_id, content_id);
	}
	
	public void LogPurchase(string purchase_id, string app_store_region)
	{
		appAnalytics.LogPurchase(purchase_id, app_store_region);
	}
	
	public void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName)
	{
		appAnalytics.LogDebugIdentify(deviceName, department, deviceCategory, specialEventName);
	}
	
	public void LogTimedEventStarted(string eventName)
	{
		appAnalytics.LogTimedEventStarted(eventName);
	}
	
	public void LogTimedEventStarted(string eventName, Dictionary<string, object> customParameters)
	{
		appAnalytics.LogTimedEventStarted(eventName, customParameters);
	}
	
	public void LogTimedEventEnded(string startEventName, string endEventName)
	{
		appAnalytics.LogTimedEventEnded(startEventName, endEventName);
	}
	
	public void LogTimedEventEnded(string startEventName, string endEventname, Dictionary<string, object> customParameters)
	{
		appAnalytics.LogTimedEventEnded(startEventName, endEventname, customParameters);
	}
	
	#endregion
	
	#region IAnalyticsTargetMethods
	
	/// <summary>
	/// Forwarded to targetAnalytics.
	/// </summary>
	public void LogTargetAcquired(AnalyticsDefaultTargetParameters defaultTargetParameters)
	{
		targetAnalytics.LogTargetAcquired(defaultTargetParameters);
	}
	
	public void LogTargetLost(AnalyticsDefaultTargetParameters defaultTargetParameters)
	{
		targetAnalytics.LogTargetLost(defaultTargetParameters);
	}
	
	public void LogTargetChapterChange(AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter)
	{
		targetAnalytics.LogTargetChapterChange(defaultTargetParameters, originChapter, destinationChapter);
	}
	
	#endregion
	
	#region IAnalyticsExperience Methods
	
	/// <summary>
	/// The methods in this region forward to experienceAnalytics.
	/// </summary>
	public void LogExperienceInstantiationFinished(AnalyticsDefaultExperienceParameters defaultExperienceParameters,
		string bundleName, float duration)
	{
		experienceAnalytics.LogExperienceInstantiationFinished(defaultExperienceParameters, bundleName, duration);
	}
	
	public void LogExperienceStarted(AnalyticsDefaultExperienceParameters defaultExperienceParameters,
		int initiatingChapter)
	{
		experienceAnalytics.LogExperienceStarted(defaultExperienceParameters, initiatingChapter);
	}
	
	public void LogExperienceEnded(AnalyticsDefaultExperienceParameters defaultExperienceParameters,
		int destinationChapter, string reasonEnded)
	{
		experienceAnalytics.LogExperienceEnded(defaultExperienceParameters, destinationChapter,
			reasonEnded);
	}
	
	public void LogExperienceCustomEvent(string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters)
	{
		experienceAnalytics.LogExperienceCustomEvent(eventName, defaultExperienceParameters, customParameters);
	}
	#endregion

	#region IAnalyticsVideo Methods
	/// <summary>
	/// Forwarded to videoAnalytics.
	/// </summary>
	public void LogVideoPlayed(AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped,
		int pauseCount, int targetLossCount, float percentPlayed, float duration)
	{
		videoAnalytics.LogVideoPlayed(defaultVideoParameters, reasonStopped, pauseCount, targetLossCount,
			percentPlayed, duration);
	}
	#endregion
	
	#region IAnalyticsAudio Methods
	/// <summary>
	/// Forwarded to audioAnalytics.
	/// </summary>
	public void LogAudioPlayed(AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped,
		int pauseCount, int targetLossCount, float percentPlayed, float duration)
	{
		audioAnalytics.LogAudioPlayed(defaultAudioParameters, reasonStopped, pauseCount, targetLossCount,
			percentPlayed, duration);
	}
	#endregion
	
	#region IAnalyticsError Methods
	/// <summary>
	/// Forwarded to errorAnalytics.
	/// </summary>
	public void LogError(AnalyticsDefaultErrorParameters defaultErrorParameters)
	{
		errorAnalytics.LogError(defaultErrorParameters);
	}
	#endregion
	
	
	
	/// <summary>
	/// Handed to every sub-reporter. It never sets force, so flushes happen only through
	/// ForceFlush.
	/// </summary>
	protected void EnqueueEvent(AnalyticEvent newEvent)
	{
		AddToQueue(newEvent);
	}
	
	/// <summary>
	/// Each event is added separately, so the first one may start the worker and the rest join its
	/// queue.
	/// </summary>
	protected void EnqueueEvents(AnalyticEvent[] newEvents)
	{
		foreach(var newEvent in newEvents)
		{
			AddToQueue(newEvent);
		}
	}
	
	/// <summary>
	/// While a worker is completing events, the flush waits until it has passed them on, so the
	/// events queued before the request are flushed with it.
	/// </summary>
	protected void ForceFlush()
	{
		lock (incompleteEventsLock)
		{
			if (queueThread != null)
			{
				flushAfterDrain = true;
				return;
			}
		}
		// With no worker running, the flush happens at once on the calling thread.
		forceFlush.Invoke();
	}


	
	/// <summary>
	/// The worker takes the force value of the call that starts it; a force passed while a worker
	/// already runs does not reach that worker.
	/// </summary>
	protected void AddToQueue(AnalyticEvent newEvent, bool force = false)
	{
		lock (incompleteEventsLock)
		{
			incompleteEvents.Enqueue(newEvent);
		}
		
		// A worker drains everything queued when it takes the lock, so an event added while it
		// waits is sent by that same worker.
		if (queueThread == null)
		{
			queueThread = new Thread(() =>
			{
				CompleteEvents(force);
			});
			
			queueThread.Start();
		}
		
		// At quit the caller waits for the worker, so that the event, and the flush that follows
		// it, are passed on before the app ends.
		Thread worker = queueThread;
		if (quitting && worker != null)
		{
			worker.Join();
		}
	}
	
	/// <summary>
	/// Runs on a worker thread. Waits until an IP is acquired and, when location is enabled, until
	/// coordinates are acquired or have failed; a disabled or failed location never blocks. The
	/// wait ends early if force is set, a flush is forced or quitting becomes true.
	/// </summary>
	private void CompleteEvents(bool force = false)
	{
		// Fetched once before the loop, so results that are already ready skip the sleep entirely.
		IPResult ipResult = ipAddressGetter.Invoke();
		CoordinateResult coordinateResult = coordinatesGetter.Invoke();
		
		
		// Polls every 100 ms with fresh results, so a getter that never reports an acquired IP
		// keeps this thread looping until a flush is forced or quitting is set.
		while (force == false && flushAfterDrain == false && 
			(ipResult.acquired == false || 
			 (coordinateResult.enabled == true && coordinateResult.failed == false && coordinateResult.acquired == false))
			&& quitting == false)
		{
			// Example: IP acquired and location enabled but neither acquired nor failed keeps
			// waiting; with location disabled, an acquired IP alone ends the wait.
			Thread.Sleep(100);
			ipResult = ipAddressGetter.Invoke();
			coordinateResult = coordinatesGetter.Invoke();
		}
		
		// Draining and flushing under the lock keeps ForceFlush deferring until the events and any
		// owed flush are passed on.
		lock (incompleteEventsLock)
		{
			
			while (incompleteEvents.Count > 0)
			{
				AnalyticEvent newEvent = incompleteEvents.Dequeue();
				
				// Coordinates are attached only when acquired and not exactly (0, 0).
				if (coordinateResult.acquired == true && coordinateResult.coordinates != Vector2.zero)
				{
					// x is stored as latitude and y as longitude, formatted with the thread's
					// current culture.
					newEvent.data.Add(AnalyticsKeys.Core.LATITUDE, coordinateResult.coordinates.x.ToString());
					newEvent.data.Add(AnalyticsKeys.Core.LONGITUDE, coordinateResult.coordinates.y.ToString());
				}
				
				// The IP is added only when acquired and non-empty, independently of the
				// coordinates.
				if (ipResult.acquired == true && string.IsNullOrEmpty(ipResult.ip) == false)
				{
					newEvent.data.Add(AnalyticsKeys.Core.IP_ADDRESS, ipResult.ip);
				}
				
				// Events are passed on in the order they were queued.
				enqueueEvent.Invoke(newEvent);
			}
			
			// One flush after the whole batch. The flag is cleared first, so a later ForceFlush
			// request counts as a new one.
			if (force == true || flushAfterDrain == true)
			{
				flushAfterDrain = false;
				forceFlush.Invoke();
			}
			
			// Clearing this lets AddToQueue start a new worker and lets ForceFlush flush directly
			// again.
			queueThread = null;
		}
	}
	
	#region Input Logging Methods
	/// <summary>
	/// Called for each element loaded after construction; null elements or game objects are logged
	/// and skipped.
	/// </summary>
	private void ElementLoaded(ViewElement element)
	{
		if (element == null)
		{
			Log.Error("AnalyticsReporter: Element Loaded: Element was null.");
			return;
		}
		
		if (element.gameObject == null)
		{
			Log.Error("AnalyticsReporter: Element Loaded: Element's gameobject was null.");
			return;
		}
		
		AddInputLoggers(element.gameObject);
	}
	
	/// <summary>
	/// Runs once at construction. Unity's FindObjectsOfType returns only active objects, so
	/// inactive elements are covered only through a later load event.
	/// </summary>
	private void AddAnalyticLoggingOnAllPresentViewElements()
	{
		ViewElement[] objs = GameObject.FindObjectsOfType<ViewElement>();
		
        for(int i = 0; i < objs.Length; ++i)
        {
            GameObject go = objs[i].gameObject;
			
			if (go == null)
			{
				continue;
			}
			
			AddInputLoggers(go);
		}	
	}
	
	
	/// <summary>
	/// Two passes: NGUI color buttons get the default input type and their object name, then
	/// IHasOnClick implementers give their own names. On an object matched by both passes, the
	/// second pass sets the values unless override components exist.
	/// </summary>
	private void AddInputLoggers(GameObject go)
	{
		// Passing true includes inactive children.
		var buttons = go.GetComponentsInChildren<UIButtonColor>(true);
		
		foreach(var button in buttons)
		{
			if (button != null)
			{
				AddInputLogger(button.gameObject, AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, button.name);
			}
		}
		
		IHasOnClick[] interfaceInChildren = go.GetInterfacesInChildren<IHasOnClick>(true);
		foreach (var child in interfaceInChildren)
		{
			if (child != null)
			{
				
				// Only a MonoBehaviour has a GameObject to hold the logger component.
				MonoBehaviour mono = child as MonoBehaviour;
				
				if (mono != null)
				{
					GameObject tmpGO = mono.gameObject;
					
					if (tmpGO != null)
					{
						AddInputLogger(tmpGO, child.AnalyticsNameOfInputType, child.AnalyticsNameOfInput);	
					}
				}
				else
				{
					Log.Error(string.Format("AnalyticsReporter: AddInputLoggers: The implementation of the type {0} is not a MonoBehaviour and can not be used to add a Input logger.", child.GetType()));
				}
			}
		}
	}
	
	/// <summary>
	/// An AnalyticsTypeOverride on the logger's object takes precedence over the default type name.
	/// </summary>
	private static void SetAnalyticsTypeName(AnalyticsMenuInputLogger logger, string defaultTypeName)
	{
		if (logger == null)
		{
			Log.Error("AnalyticsReporter: SetAnalyticsTypeName: The supplied AnalyticsMenuInputLogger was null.");
			return;
		}
		
		AnalyticsTypeOverride typeOverride = logger.GetComponent<AnalyticsTypeOverride>();
		if (typeOverride != null)
		{
			typeOverride.SetValues(logger);
		}
		else
		{
			logger.inputType = defaultTypeName;
		}
	}
	
	/// <summary>
	/// An AnalyticsNameOverride on the logger's object takes precedence over the default name.
	/// </summary>
	private static void SetAnalyticsName(AnalyticsMenuInputLogger logger, string defaultName)
	{
		if (logger == null)
		{
			Log.Error("AnalyticsReporter: SetAnalyticsName: The supplied AnalyticsMenuInputLogger was null.");
			return;
		}
		
		AnalyticsNameOverride nameOverride = logger.GetComponent<AnalyticsNameOverride>();
		if (nameOverride != null)
		{
			nameOverride.SetValues(logger);
		}
		else
		{
			logger.inputName = defaultName;
		}
	}
	
	private void AddInputLogger(GameObject go, string defaultTypeName, string defaultName)
	{
		SetInputLoggerValues(this, go, defaultTypeName, defaultName);
	}

	/// <summary>
	/// Public and static, so any IAnalyticsApp can be wired to a GameObject's logger, not only this
	/// reporter.
	/// </summary>
	public static void SetInputLoggerValues(IAnalyticsApp analyticsApp, GameObject go, string defaultTypeName, string defaultName)
	{
		if (analyticsApp == null)
		{
			Log.Error("AnalyticsReporter: AddInputLogger: The supplied IAnalyticsApp was null.");
			return;
		}

		if (go == null)
		{
			Log.Error("AnalyticsReporter: AddInputLogger: The supplied GameObject was null.");
			return;
		}

		// Reuses an existing logger on the object, so repeated calls for the same element do not
		// add more loggers.
		AnalyticsMenuInputLogger logger = NGUITools.AddMissingComponent<AnalyticsMenuInputLogger>(go);

		logger.analytics = analyticsApp;
		
		SetAnalyticsName(logger, defaultName);
		
		// we do not want a default analytics type logger to be applied,
		// so if the name is empty, then it isn't used.
		if (string.IsNullOrEmpty(logger.inputName) == true)
		{
			return;	
		}
		
		// Reached only when a name was set; with an empty name, the logger's input type is left as
		// it was.
		SetAnalyticsTypeName(logger, defaultTypeName);
	}
	#endregion
	
	
	#region Application Methods
	
	
	/// <summary>
	/// Only resuming logs a session start; the end is logged by the will-pause handler.
	/// </summary>
	private void DoOnApplicationPause(bool pause)
	{ 
		if (pause == false)
		{
			LogSessionStarted();
		}
	}
	#endregion
}
