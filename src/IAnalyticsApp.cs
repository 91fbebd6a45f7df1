/*
 * Declares the application-level logging calls, none of which returns a value. Callers pass
 * identifiers as plain strings and free-form extras as string-keyed dictionaries. Shares are
 * tracked by a numeric id handed back through an out parameter, while named timed events are
 * paired only by name.
 */
using System.Collections.Generic;

// Application-wide events: install and upgrade, sessions, pages and media, shares, buttons,
// favourites, purchases and named timed events.
public interface IAnalyticsApp
{
	void LogAppInstalled();

	void LogAppUpgraded(string oldVersion, string newVersion);

	void LogSessionStarted();

	void LogSessionEnded();

	void LogUrlVisited(string url, string experienceId, string targetId, string appId, string projectId, string contentId);

	void LogVideoPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration, string videoService);

	void LogAudioPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration);

	/// <summary>
	/// The eventId given out here is the value LogShareEventEnded and RemoveShareEvent take to
	/// refer to this share.
	/// </summary>
	void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId, out int eventId);

	void LogShareEventEnded(int eventId, string shareService);

	void RemoveShareEvent(int eventId);

	void LogCustomEvent(string name);

	void LogMenuButtonPressed(string buttonType, string buttonName);

	void LogMenuButtonPressed(string buttonType, string buttonName, string contentId, string projectId);

	void LogMenuButtonPressed(string buttonType, string buttonName, string targetId);

	void LogMenuButtonPressed(string buttonType, string buttonName, Dictionary<string, object> customParameters);

	void LogFavorite(string card_id, string card_url, string target_id, string experience_id, string project_id, string content_id);

	void LogPurchase(string purchase_id, string app_store_region);

	void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName);

	void LogTimedEventStarted(string eventName);

	void LogTimedEventStarted(string eventName, Dictionary<string, object> customParameters);

	/// <summary>
	/// Unlike shares, no id links start and end; the pair is tied only by startEventName.
	/// </summary>
	void LogTimedEventEnded(string startEventName, string endEventName);

	void LogTimedEventEnded(string startEventName, string endEventName, Dictionary<string, object> customParameters);
}
