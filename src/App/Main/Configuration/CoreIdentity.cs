/*
 * Holds fixed version numbers and timeouts, plus a device identity that stays at placeholder
 * values until Initialize runs. Initialize fills the identity with Android values and asks the
 * native plugin whether the runtime is ART. It then sets the flag that every identity getter and
 * ToString check, and reading any of them earlier throws an Exception naming the member.
 * ConfigurationManager uses the download timeout as its timer interval in milliseconds.
 */
using System;

namespace App.Main.Configuration
{
	public static class CoreIdentity
	{
		// core-services
		public static readonly Version CORE_VERSION = new Version( 3, 2, 0 );

		// analytics
		public static readonly Version ANALYTICS_VERSION = new Version( 1, 0, 1 );

		// configuration
		public const int CONFIGURATION_DOWNLOAD_TIMEOUT = 5000;
		/// <summary>
		/// Static but not readonly, so it can be reassigned at runtime.
		/// </summary>
		public static string TRUSTED_CERTS_URL = "https://data.example/apps/sample/certs/Trusted.pem";

		// license validation
		public const int VALIDATION_MUTEX_TIMEOUT = 60000;

		public static string OSVersion { get { CheckInitialized( "OSVersion_get" ); return osVersion; } }
		public static string DeviceType { get { CheckInitialized( "DeviceType_get" ); return deviceType; } }
		public static string Platform { get { CheckInitialized( "Platform_get" ); return platform; } }
		public static bool IsAndroidArt { get { CheckInitialized( "IsAndroidArt_get" ); return isAndroidArt; } }

		private static string osVersion = string.Empty;
		private static string deviceType = GlobalDataKeys.DeviceType.OTHER;
		private static string platform = GlobalDataKeys.Platform.UNKNOWN;
		private static bool isAndroidArt = false;
		private static bool isInitialized = false;

		public static void Initialize()
		{
			osVersion = UnityEngine.SystemInfo.operatingSystem;
			deviceType = GlobalDataKeys.DeviceType.ANDROID;
			platform = GlobalDataKeys.Platform.ANDROID;
			isAndroidArt = PluginBindingsAndroid.IsAndroidArt();

			// Set last, so if the plugin call throws, the getters keep reporting that they are not
			// initialized.
			isInitialized = true;
		}

		public static string ToString()
		{
			CheckInitialized( "ToString" );

			return string.Format( "[CoreIdentity: CoreVersion='{0}', AnalyticsVersion='{1}', Platform='{2}', ConfigurationDownloadTimeout='{3}']",
				CORE_VERSION,
				ANALYTICS_VERSION,
				Platform,
				CONFIGURATION_DOWNLOAD_TIMEOUT );
		}

		private static void CheckInitialized( string methodName )
		{
			if ( !isInitialized )
				throw new Exception( string.Format( "CoreIdentity: {0}: Not initialized.", methodName ) );
		}
	}
}
