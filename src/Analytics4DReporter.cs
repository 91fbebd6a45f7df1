/*
 * Runs one 4D collection session at a time for an AR target's project. Begin4DCollection starts
 * every registered comparer with Report as its callback, starts the Report4D coroutine that calls
 * Compare on each comparer every few frames, and sends a start event. End4DCollection stops the
 * coroutine and sends a stop event. Report stamps session-wide fields on each property dictionary
 * and passes an AnalyticEvent to the enqueue callback, so RegisterEnqueueMethods and
 * RegisterComparers must run before collection begins.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;
using GlobalDataKeys;
using Utilities;
using Analytics4D;

public class Analytics4DReporter : MonoBehaviour, IAnalytics4D, IAnalyticsReporter
{
	private Action<AnalyticEvent> enqueueEvent;

	private Analytics4D.IComparer[] sensorComparers;

	/// <summary>
	/// Non-null while a session runs; its string becomes data_set_id on every event of that
	/// session.
	/// </summary>
	private Guid? currentGUID = null;
	private DateTime? startTime = null;

	/// <summary>
	/// Report4D waits framesPerSample + 1 frame ends per round, so the default of 1 compares every
	/// second frame.
	/// </summary>
	public uint framesPerSample = 1;

	/// <summary>
	/// A null or empty list lets every project through; otherwise Begin and End silently ignore
	/// other projects.
	/// </summary>
	public List<string> projectIDFilters;

	private int? _appID = null;

	public void RegisterEnqueueMethods(Action<AnalyticEvent> enqueueEvent, Action<AnalyticEvent[]> enqueueEvents, Action forceFlush)
	{
		this.enqueueEvent = enqueueEvent;
	}

	public void RegisterComparers(Analytics4D.IComparer[] sensorComparers)
	{
		this.sensorComparers = sensorComparers;
	}

	public void Begin4DCollection(string projectID, string contentID)
	{
		if (projectIDFilters != null && projectIDFilters.Count > 0 && !projectIDFilters.Contains(projectID))
		{
			return;
		}

		if (currentGUID == null && sensorComparers.Length > 0)
		{
			// Set before the comparers register, since registering can report at once through
			// Report, which reads both fields.
			startTime = DateTime.UtcNow;
			currentGUID = Guid.NewGuid();

			for (int i = 0; i < sensorComparers.Length; i++)
			{
				sensorComparers[i].RegisterAndBeginReporting(Report);
			}

			StartCoroutine("Report4D");

			var data = GetDefaultProperties(projectID, contentID);
			Report(data, DateTime.UtcNow, "4d_collection_start");
		}
		else if (currentGUID != null)
		{
			Log.Error("Analytics 4D Reporter: Begin 4D Collection Called When Already Collecting!");
		}
		else
		{
			Log.Error("Analytics 4D Reporter: Begin 4D Collection Called When No Comparers Present!");
		}
	}

	public void End4DCollection(string projectID, string contentID)
	{
		if (projectIDFilters != null && projectIDFilters.Count > 0 && !projectIDFilters.Contains(projectID))
		{
			return;
		}

		if (currentGUID != null)
		{
			StopCoroutine("Report4D");

			var data = GetDefaultProperties(projectID, contentID);
			Report(data, DateTime.UtcNow, "4d_collection_stop");

			// Cleared only after the stop event, so that event still carries the session id and
			// relative time.
			currentGUID = null;
			startTime = null;
		}
		else
		{
			Log.Error("Analytics 4D Reporter: End 4D Collection Called When Not Collecting!");
		}
	}

	private Dictionary<string, object> GetDefaultProperties(string projectID, string contentID)
	{
		var comparerNames = new List<string>();

		for (int i = 0; i < sensorComparers.Length; i++)
		{
			comparerNames.Add(sensorComparers[i].model);
		}

		var properties = new Dictionary<string, object>{
			{AnalyticsKeys.Core.SESSION_ID, ApplicationManager.Session.SessionId},
			{AnalyticsKeys.Target.Parameters.CONTENT_ID, contentID},
			{AnalyticsKeys.Target.Parameters.PROJECT_ID, projectID},
			{AnalyticsKeys.App.Parameters.DEVICE_MODEL, SystemInfo.deviceModel},
			{"comparer_names", comparerNames}
		};

		return properties;
	}

	private int AppID
	{
		get
		{
			return (
				(_appID != null)
				? (int)_appID
				: (int)(_appID = ConfigurationManager.CurrentIdentity.AppID)
				);
		}
	}

	/// <summary>
	/// Adds five keys to the caller's dictionary with Dictionary.Add, which throws if a key is
	/// already there, so each dictionary can pass through here only once.
	/// </summary>
	private void Report(Dictionary<string, object> data, DateTime comparisonTime, string eventName = "4d_collection_sample")
	{
		data.Add(AnalyticsKeys.Core.EVENT_TIME, comparisonTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ff"));
		data.Add("data_set_id", currentGUID != null ? currentGUID.ToString() : "no_id");
		data.Add(AnalyticsKeys.Core.GALDARIX_APP_ID, AppID);
		data.Add(AnalyticsKeys.Core.DISTINCT_ID, Utilities.UniqueIDs.VendorID);

		// Elapsed time since startTime, for example 1.5 s as "00:00:01.5000000"; outside a session
		// the text of TimeSpan.MinValue marks it.
		data.Add("relative_time", startTime != null ? (comparisonTime.ToUniversalTime() - (DateTime)startTime).ToString() : TimeSpan.MinValue.ToString());

		enqueueEvent(new AnalyticEvent(eventName, data, AnalyticInterface.Analytics4D));
	}

	private IEnumerator Report4D()
	{
		while (currentGUID != null)
		{
			for (int i = 0; i < sensorComparers.Length; i++)
			{
				sensorComparers[i].Compare(Time.deltaTime);
			}

			for (int i = 0; i <= framesPerSample; i++)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
