/*
 * Holds string constants grouped by use in nested static classes: file and directory names, URL
 * protocol prefixes, server request paths, screenshot upload form field names, request format
 * templates, error text and player preference keys. FileDownloader uses IO.CANCELED as the error
 * value of a cancelled download. It uses IO.Errors.CONTENT_LENGTH_MISMATCH as the error value when
 * a downloaded file's size differs from the expected total.
 */
namespace GlobalDataKeys
{
    public static class IO
    {
        /// <summary>
        /// FileDownload stores this as its error text when a download is cancelled, and IsCancelled
        /// tests for it with Equals, so the marker is matched by content rather than by reference.
        /// </summary>
        public readonly static string CANCELED = "CANCELED";
        public static class FileNames
        {
            public readonly static string JSON_MANIFEST_FILE_NAME            = "manifest.json";
            public readonly static string JSON_APP_CONFIG_FILE_NAME          = "appconfig.json";
            public readonly static string JSON_APP_CONFIG_LIGHT_FILE_NAME    = "appconfiglight.json";
            public readonly static string IDENTITY_JSON_FILE_NAME            = "identity.json";
            public readonly static string JSON_LOCAL_TEXT_FILE_NAME          = "localText.json";
            public readonly static string TEMP_SCREENSHOT_FILE_NAME          = "temp.png";
        }
        public static class DirectoryNames
        {
            /// <summary>
            /// A bare directory name with no separators.
            /// </summary>
            public readonly static string FILE_CACHE_DIRECTORY              = "downloads";
        }
        public static class Protocols
        {
            /// <summary>
            /// Each prefix includes its separator, so a URL can be tested with StartsWith; JAR ends
            /// at the colon.
            /// </summary>
            public readonly static string HTTP                              = "http://";
            public readonly static string HTTPS                             = "https://";
            public readonly static string FILE                              = "file://";
			public readonly static string JAR                               = "jar:";
        }
        public static class ServerRequests
        {
            public static class RequestTypes
            {
                public readonly static string SCREENSHOT                         = "screenshots";
                public readonly static string SCREENSHOT_UPLOAD                  = "screenshots.json";
                public readonly static string CONFIGURATION                      = "configuration";
                public readonly static string TARGET_GET                         = "target/vws_target";
                public readonly static string TARGET_POST                        = "target";
                public readonly static string CARD                               = "card";
                public readonly static string CARD_STREAM                        = "cards/mobile_app";
            }
            public static class UploadFields
            {
                public static class Screenshots
                {
                    public readonly static string APP_ID                        =  "screenshot[app_id]";
                    public readonly static string CONTENT_ID                    =  "screenshot[content_id]";
                    public readonly static string EXPERIENCE_ID                 =  "screenshot[experience_id]";
                    public readonly static string FILE                          =  "screenshot[file]";
                }
            }
            public static class Templates
            {
                /// <summary>
                /// Example: string.Format with "base", "card" and "7" gives "base/card/7"; the POST
                /// template drops the third part.
                /// </summary>
                public readonly static string SERVER_BASE_REQUEST_TEMPLATE      = "{0}/{1}/{2}";
                public readonly static string SERVER_BASE_REQUEST_TEMPLATE_POST = "{0}/{1}";
            }
        }

        public static class Errors
        {
            /// <summary>
            /// A const, unlike the readonly fields around it. FileDownloader stores it as the
            /// download's error text and logs it together with the URL.
            /// </summary>
            public const string CONTENT_LENGTH_MISMATCH = "Content length mismatch! File download aborted early?";
        }
    }

    public static class PlayerPrefKeys
    {
        public static readonly string FILE_CACHE_DIRTY_BIT      = "fileCacheDirty";

        public static readonly string APP_VERSION_KEY           = "appVersion";
        public static readonly string FAVOURITES_KEY            = "favourites";
        public static readonly string DEBUG_KEY                 = "debugmenu";
        public static readonly string ALLOW_GPS_KEY             = "allowGPS";
        public static readonly string SHOWED_UPDATE_PROMPT      = "ShowedUpdatePrompt";
        public static readonly string FIRST_RUN_KEY             = "firstRun";
    }
}
