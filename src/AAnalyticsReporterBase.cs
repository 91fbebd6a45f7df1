/*
 * Base for reporters that turn playback figures into analytics events: subclasses take a fresh
 * dictionary of session, app and device fields from GenerateDefaultEventData, add their own keys
 * and pass the event to the enqueueEvent sink.
 */
using System;
using System.Collections.Generic;


public abstract class AAnalyticsReporterBase : IAnalyticsReporter 
{
	protected Action<AnalyticEvent> enqueueEvent;
	protected Action forceFlush;

	protected AAnalyticsReporterBase (Action<AnalyticEvent> enqueueEvent, Action forceFlush)
	{
		this.enqueueEvent = enqueueEvent;
		this.forceFlush = forceFlush;
	}

	/// <summary>
	/// Replaces only the single-event sink; the batch sink and flush action passed here are not
	/// stored.
	/// </summary>
	public void RegisterEnqueueMethods(Action<AnalyticEvent> enqueueEvent, Action<AnalyticEvent[]> enqueueEvents, Action forceFlush)
	{
		this.enqueueEvent = enqueueEvent;
	}

	/// <summary>
	/// Values strictly between 0 and 1 become 1, then adding 0.5 and truncating rounds half up: 0.3
	/// gives 1, 2.4 gives 2, 2.5 gives 3, and 0 stays 0.
	/// </summary>
	protected int FloatDurationToInt (float duration)
	{
		if (duration < 1f && duration > 0f)
		{
			duration = 1f;
		}

		return (int)(duration + 0.5f);
	}

	protected Dictionary<string, object> GenerateDefaultEventData (string eventName = null)
	{
		var identity = ConfigurationManager.CurrentIdentity;
		// Only the host of BaseRequestURL is sent, as the environment; a URL that is not a valid
		// absolute URI throws here.
		var uri = new Uri (identity.BaseRequestURL);

		var eventData = new Dictionary<string, object> {
			{ AnalyticsKeys.Core.EVENT_TIME, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ff") },
			{ AnalyticsKeys.Core.TIME_ZONE, System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? System.TimeZone.CurrentTimeZone.DaylightName : System.TimeZone.CurrentTimeZone.StandardName },
			{ AnalyticsKeys.Core.ENVIRONMENT, uri.Host },
			{ AnalyticsKeys.Core.GALDARIX_APP_ID, identity.AppID },
			{ AnalyticsKeys.Core.GALDARIX_APP_BRAND, identity.AppBrand },
			{ AnalyticsKeys.Core.GALDARIX_CORE_VERSION, App.Main.Configuration.CoreIdentity.CORE_VERSION.ToString() },
			{ AnalyticsKeys.Core.GALDARIX_APP_VERSION, identity.AppVersion },
			{ AnalyticsKeys.Core.ANALYTICS_VERSION, App.Main.Configuration.CoreIdentity.ANALYTICS_VERSION.ToString() },
			{ AnalyticsKeys.Core.DISTINCT_ID, Utilities.UniqueIDs.VendorID },
			{ AnalyticsKeys.Core.SESSION_COUNTER, ApplicationManager.Session.Count },
			{ AnalyticsKeys.Core.SESSION_ID, ApplicationManager.Session.SessionId },
			{ AnalyticsKeys.Core.DEVICE_TYPE, App.Main.Configuration.CoreIdentity.DeviceType },
			{ AnalyticsKeys.Core.DEVICE_OS_VERSION, App.Main.Configuration.CoreIdentity.OSVersion }
		};

		// The name key is added only for a non-empty name.
		if (!string.IsNullOrEmpty (eventName))
		{
			eventData.Add (AnalyticsKeys.EVENT_NAME, eventName);
		}

		return eventData;
	}
}
