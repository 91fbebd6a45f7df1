/*
 * Groups the string keys and names the app shares: analytics counter keys, a camera layer name,
 * error and message identifiers, favourite labels with region codes, and platform and device
 * names. The fields are static readonly rather than const, so they cannot serve as case labels or
 * attribute arguments.
 */
namespace GlobalDataKeys
{
	public static class AnalyticKeys
	{
		public static readonly string SESSION_COUNT_KEY = "sessionCount";
		public static readonly string OUTSIDE_EVENT_COUNT_KEY = "outsideEventCountKey";
		public static readonly string SHARE_EVENT_COUNT_KEY = "shareEventCountKey";
		public static readonly string EXPERIENCE_COUNTER_KEY = "experienceCounterKey";
		public static readonly string TARGET_ACQUISITION_COUNTER_KEY = "targetAcquisitionCounterKey";
	}
	
	public static class Layers
	{
		public static readonly string BACKGROUND_CAMERA_LAYER = "BackgroundCamera";
	}
	
	/// <summary>
	/// Error identifiers passed alongside raised errors; ConfigurationManager tags every
	/// configuration failure with LOCAL_CONFIGURATION_ERROR.
	/// </summary>
	public static class ErrorKeys
	{
		// consume error codes
		public static readonly string BUNDLEDOWNLOAD_ERROR = "bundleDownloadError";
		public static readonly string DOWNLOAD_ERROR = "downloadError";
		public static readonly string INTERNAL_ERROR = "internalError";
		public static readonly string LOCAL_CONTENT_ERROR = "localContentError";
		public static readonly string CLOUD_CONTENT_ERROR = "cloudContentError";
		public static readonly string LOCAL_CONFIGURATION_ERROR = "localConfigurationError";
		public static readonly string NO_CONNECTIVITY_ERROR = "noConnectivity";
		public static readonly string LOW_CONNECTIVITY_ERROR = "lowConnectivity";
		public static readonly string DATETIME_ERROR = "dateTimeError";
		public static readonly string BUNDLE_ERROR = "bundleError";

		// create/share error codes
		public static readonly string UPLOAD_ERROR = "uploadError";
		
		public static readonly string PHOTO_UNAVAILABLE_ERROR_TITLE = "photoUnavailableErrorTitle";
		public static readonly string PHOTO_UNAVAILABLE_ERROR = "photoUnavailableError";
		public static readonly string PHOTO_ERROR_TITLE = "photoErrorTitle";
     	public static readonly string PHOTO_ERROR = "photoError";
	}

	public static class MessageKeys
	{
		public static readonly string SHARE_SUBJECT = "shareSubject";
		public static readonly string SHARE_CONTENT = "shareContent";
	}
	
	public static class Language
	{
		public static readonly string ADD_FAVOURITE = "Add to Favourites";
		public static readonly string REMOVE_FAVOURITE = "Remove from Favourites";

		/// <summary>
		/// LocalizationConfig.Data compares RegionCode.en_GB.ToString(), the text "en_GB", with the
		/// user's preferred language, so renaming a member changes the text that is matched.
		/// </summary>
		public enum RegionCode
		{
			NONE = 0,
			en_US = 1,
			en_GB = 2,
		};
	}

	/// <summary>
	/// CoreIdentity starts with UNKNOWN and switches to ANDROID in Initialize.
	/// </summary>
	public static class Platform
	{
		public static readonly string ANDROID = "android";
		public static readonly string IOS = "ios";
		public static readonly string UNKNOWN = "unknown";
	}

	/// <summary>
	/// CoreIdentity likewise starts with OTHER and switches to ANDROID.
	/// </summary>
	public static class DeviceType
	{
		public static readonly string OTHER = "Other";
		public static readonly string IPHONE = "iPhone";
		public static readonly string IPAD = "iPad";
		public static readonly string ANDROID = "Android";
	}
}
