// The names of the analytics events and of the fields they carry. Log.* name an event; Parameters.*
// name a field. Every field of one event has its own key, since the events are built with
// Dictionary.Add; a field with the same meaning keeps the same key across events.
public static class AnalyticsKeys
{
	/// <summary>
	/// Top-level key, outside every group; its value is one of the Log.* names below.
	/// </summary>
	public const string EVENT_NAME = "event_name";

	// The fields every event carries (GenerateDefaultEventData), and those added once the IP and
	// location are known.
	public static class Core
	{
		/// <summary>
		/// Core keys share each event's dictionary with that event's own fields, so no Parameters
		/// key below may have the same text as one of these; none does.
		/// </summary>
		public const string EVENT_TIME = "event_time";
		public const string TIME_ZONE = "time_zone";
		public const string ENVIRONMENT = "environment";
		/// <summary>
		/// The GALDARIX_ prefix is only in the constant names; the sent text is "app_id",
		/// "app_brand", "core_version" and "app_version".
		/// </summary>
		public const string GALDARIX_APP_ID = "app_id";
		public const string GALDARIX_APP_BRAND = "app_brand";
		public const string GALDARIX_CORE_VERSION = "core_version";
		public const string GALDARIX_APP_VERSION = "app_version";
		public const string ANALYTICS_VERSION = "analytics_version";
		public const string DISTINCT_ID = "distinct_id";
		public const string SESSION_COUNTER = "session_counter";
		public const string SESSION_ID = "session_id";
		public const string DEVICE_TYPE = "device_type";
		public const string DEVICE_OS_VERSION = "device_os_version";
		public const string LATITUDE = "latitude";
		public const string LONGITUDE = "longitude";
		public const string IP_ADDRESS = "ip_address";
	}

	public static class App
	{
		public static class Log
		{
			public const string INSTALLED = "app_installed";
			public const string UPGRADED = "app_upgraded";
			public const string SESSION_STARTED = "session_started";
			public const string SESSION_ENDED = "session_ended";
			public const string URL_VISITED = "url_visited";
			/// <summary>
			/// "app_video_played" differs from Video.Log.PLAYED ("video_played"), so the two are
			/// separate events; AUDIO_PLAYED and Audio.Log.PLAYED differ the same way.
			/// </summary>
			public const string VIDEO_PLAYED = "app_video_played";
			public const string AUDIO_PLAYED = "app_audio_played";
			public const string SHARE_EVENT = "share";
			public const string CUSTOM_EVENT = "custom_event";
			public const string MENU_BUTTON_PRESSED = "menu_button_pressed";
			public const string FAVORITE = "favorite";
			public const string IAP_PURCHASE = "iap_purchase";
		}

		public static class Parameters
		{
			public const string DEVICE_MODEL = "device_model";
			public const string RESOLUTION = "resolution";
			public const string CARRIER_NAME = "carrier_name";
			public const string LANGUAGE = "language";
			public const string VENDOR_ID = "vendor_id";
			public const string PROCESSOR_TYPE = "processor_type";
			public const string SYSTEM_MEMORY_SIZE = "system_memory_size";
			public const string GRAPHICS_DEVICE_NAME = "graphics_device_name";
			public const string OLD_VERSION = "old_version";
			public const string NEW_VERSION = "new_version";
			public const string NETWORK = "network";
			public const string DURATION = "duration";
			public const string EVENT_TYPE = "event_type";
			public const string TYPE_APP = "app";
			public const string TYPE_EXPERIENCE = "experience";
			public const string URL = "url";
			public const string EXPERIENCE_ID = "experience_id";
			/// <summary>
			/// TARGET_ID, PROJECT_ID and CONTENT_ID have the same text as the Target and Experience
			/// keys of the same meaning. For example, Target.Parameters.ID is also "target_id", so
			/// one event holds at most one of each.
			/// </summary>
			public const string TARGET_ID = "target_id";
			public const string PROJECT_ID = "project_id";
			public const string CONTENT_ID = "content_id";
			public const string VIDEO_TYPE = "video_type";
			public const string VIDEO_FULLSCREEN = "fullscreen";
			public const string VIDEO_4D = "4d";
			public const string VIDEO_SERVICE = "video_service";
			public const string SHARE_COUNTER = "share_counter";
			public const string SHARE_TYPE = "share_type";
			public const string SHARE_SERVICE = "share_service";
			public const string CARD_ID = "card_id";
			public const string CARD_URL = "card_url";
			public const string CARD_TYPE = "card_type";
			public const string CUSTOM_DATA = "custom_data";
			/// <summary>
			/// The BUTTON_ keys differ in text from the plain CONTENT_ID, PROJECT_ID and TARGET_ID,
			/// so a button event can carry both sets without a clash on Dictionary.Add.
			/// </summary>
			public const string BUTTON_TYPE = "button_type";
			public const string BUTTON_NAME = "button_name";
			public const string BUTTON_CONTENT_ID = "button_content_id";
			public const string BUTTON_PROJECT_ID = "button_project_id";
			public const string BUTTON_TARGET_ID = "button_target_id";
			public const string PURCHASE_ID = "purchase_id";
			public const string APP_STORE_REGION = "app_store_region";
		}
	}

	public static class Target
	{
		public static class Log
		{
			public const string ACQUIRED = "target_acquired";
			public const string LOST = "target_lost";
			public const string NEW_CHAPTER = "target_new_chapter";
		}

		public static class Parameters
		{
			public const string ACQUISITION_COUNTER = "target_acquisition_counter";
			public const string ID = "target_id";
			public const string PROJECT_ID = "project_id";
			public const string CONTENT_ID = "content_id";
			public const string DURATION = "duration";
		}
	}

	public static class Experience
	{
		public static class Log
		{
			public const string INSTANTIATION = "experience_instantiated";
			public const string STARTED = "experience_started";
			public const string ENDED = "experience_ended";
		}

		// NAME is not "name": custom experience events add their own "name" field.
		public static class Parameters
		{
			/// <summary>
			/// COUNTER and ID are prefixed with "experience_", unlike TARGET_ID, PROJECT_ID and
			/// CONTENT_ID below, which keep the shared text.
			/// </summary>
			public const string COUNTER = "experience_counter";
			public const string ID = "experience_id";
			public const string TYPE = "experience_type";
			public const string NAME = "experience_name";
			public const string SHARE_TITLE = "share_title";
			public const string URL = "experience_url";
			public const string TARGET_ID = "target_id";
			public const string PROJECT_ID = "project_id";
			public const string CONTENT_ID = "content_id";
			public const string BUNDLE_NAME = "bundle_name";
			/// <summary>
			/// DURATION is "duration" in App, Target, Experience, Video and Audio alike, so an
			/// event carries only one duration.
			/// </summary>
			public const string DURATION = "duration";
			public const string INITIATING_CHAPTER = "initiating_chapter";
			public const string DESTINATION_CHAPTER = "destination_chapter";
			public const string REASON_ENDED = "reason_ended";
		}
	}

	public static class Video
	{
		public static class Log
		{
			public const string PLAYED = "video_played";
		}

		public static class Parameters
		{
			/// <summary>
			/// Audio.Parameters repeats these six keys with identical text, so a video field and an
			/// audio field of the same kind cannot sit in one event.
			/// </summary>
			public const string AUTO_PLAY = "auto_play";
			public const string REASON_STOPPED = "reason_stopped";
			public const string PAUSE_COUNT = "pause_count";
			public const string TARGET_LOSS_COUNT = "target_loss_count";
			public const string PERCENT_PLAYED = "percent_played";
			public const string DURATION = "duration";
		}
	}

	public static class Audio
	{
		public static class Log
		{
			public const string PLAYED = "audio_played";
		}

		public static class Parameters
		{
			public const string AUTO_PLAY = "auto_play";
			public const string REASON_STOPPED = "reason_stopped";
			public const string PAUSE_COUNT = "pause_count";
			public const string TARGET_LOSS_COUNT = "target_loss_count";
			public const string PERCENT_PLAYED = "percent_played";
			public const string DURATION = "duration";
		}
	}

	public static class Error
	{
		public static class Log
		{
			public const string ERROR = "error";
		}

		public static class Parameters
		{
			/// <summary>
			/// Prefixed "error_", so NAME here differs from Experience.Parameters.NAME and from a
			/// custom "name" field.
			/// </summary>
			public const string CODE = "error_code";
			public const string NAME = "error_name";
		}
	}

	public static class Debug
	{
		public static class Log
		{
			public const string DEBUG_IDENTIFY = "debug_identify";
		}

		public static class Parameters
		{
			/// <summary>
			/// Every Debug key, and the event name, begins with "debug_", so none clashes with a
			/// Core or App key; DEVICE_DEPT is sent as "debug_device_department".
			/// </summary>
			public const string DEVICE_NAME = "debug_device_name";
			public const string DEVICE_DEPT = "debug_device_department";
			public const string DEVICE_CATEGORY = "debug_device_category";
			public const string SPECIAL_EVENT_NAME = "debug_special_event_name";
		}
	}
}
