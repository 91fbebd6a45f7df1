/*
 * Loads localized text and applies one language to the scene. LoadLocalization asks IOManager for
 * either the bundled streaming-assets file or the server copy and returns at once. The result
 * reaches ProcessData, which calls Init on the returned instance or raises a soft error. Init
 * picks a language from the device, preferring en_GB for English users who prefer it, then falling
 * back to the default language. Set merges in default entries for any missing keys before handing
 * the table to Localization and refreshing every active UILocalize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace LocalizationConfig
{
	public class Data
	{
		public Data()
		{
		}

		public string defaultLanguage { get; private set; }
		public Dictionary<string, Dictionary<string, string>> localizedText { get; private set; }
		
		private static string localPath { get { return Path.Combine(Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.JSON_LOCAL_TEXT_FILE_NAME); } }
        private static string serverPath {get { return IOManager.GetServerLocalizationPath(); }}  
   
		/// <summary>
		/// Returns true once the request is issued, not when the text has loaded; it returns false
		/// only when a path cannot be built.
		/// </summary>
		public static bool LoadLocalization( bool fromServer )
		{
			if ( !fromServer )
			{
				// The || short-circuits, so localPath, which calls Path.Combine, is built only
				// after both parts are known to be non-empty.
				if ( string.IsNullOrEmpty( Utilities.DeviceData.StreamingAssetsPath ) ||
				     string.IsNullOrEmpty( GlobalDataKeys.IO.FileNames.JSON_LOCAL_TEXT_FILE_NAME ) ||
				     string.IsNullOrEmpty( localPath ) )
				{
					Utilities.Log.Warning(
						string.Format(
							"LocalizationConfig.Data: LoadLocalization(fromServer={0}) could not build a valid local path from StreamingAssetsPath={1} and JSON_LOCAL_TEXT_FILE_NAME={2}",
							fromServer,
							Utilities.DeviceData.StreamingAssetsPath,
							GlobalDataKeys.IO.FileNames.JSON_LOCAL_TEXT_FILE_NAME ) );

					return false;
				}

				IOManager.GetLocalization(
					ProcessData,
					localPath );
			}
			else
			{
				// serverPath calls GetServerLocalizationPath again on each read, both here and in
				// the request below.
				if ( string.IsNullOrEmpty( serverPath ) )
				{
					Utilities.Log.Warning(
						string.Format(
							"LocalizationConfig.Data: LoadLocalization(fromServer={0}) could not build a valid local path from serverLocalizationPath={1}.",
							fromServer,
							serverPath ) );

					return false;
				}

				IOManager.GetServerLocalization(
					ProcessData,
					serverPath );
			}

			return true;
		}
		
		public void Init ()
		{
			var currentLanguage = UnityEngine.Application.systemLanguage.ToString ();
			UnityEngine.Debug.LogWarning ("Device Language :: " + currentLanguage);
			// For example, an English device whose preferred language contains "en_GB" uses the
			// "en_GB" table; other devices use the system language name, such as "French".
			if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.English 
			    && PluginFactory.UtilityPlugins.UserPreferredLanguage.Contains (GlobalDataKeys.Language.RegionCode.en_GB.ToString ()))
				currentLanguage = GlobalDataKeys.Language.RegionCode.en_GB.ToString ();

			if ( !localizedText.Keys.Contains( currentLanguage ) )
			{
				Utilities.Log.Warning(
					string.Format(
						"LocalizationConfig.Data: Init: Could not locate the devices system language of \"{0}\" within the available languages \"{1}\"; will default to {2}",
						currentLanguage,
						GetAvailableLanguagesString(),
						defaultLanguage ) );

				currentLanguage = defaultLanguage;

				// If even the default is absent, the Unknown name makes Set return early, leaving
				// the earlier Localization text unchanged.
				if ( !localizedText.Keys.Contains( currentLanguage ) )
				{
					Utilities.Log.Error(
						string.Format(
							"LocalizationConfig.Data: Init: Unable to set any language as the default language of \"{0}\" is not within the available languages \"{1}\".",
							currentLanguage,
							GetAvailableLanguagesString() ),
						null );

					currentLanguage = UnityEngine.SystemLanguage.Unknown.ToString();
				}
			}

			Set( currentLanguage );
		}

		/// <summary>
		/// Static so it can be passed as a callback; the deserialized Data instance arrives as its
		/// first argument.
		/// </summary>
		private static void ProcessData( Data localization, string url, string error )
		{
			if ( string.IsNullOrEmpty( error ) )
				localization.Init();
			else
				ErrorSystem.RaiseSoftError( new IOException( "LocalizationConfig.Data: ProcessData: Handle Localization Returned: " + error ) );
		}
		
		/// <summary>
		/// Joins the keys for log messages, e.g. "English, French".
		/// </summary>
		private string GetAvailableLanguagesString()
		{
			StringBuilder stringBuilder = new StringBuilder( string.Empty );

			int index = 0;
			foreach ( string language in localizedText.Keys )
			{
				stringBuilder.AppendFormat( "{0}{1}", index == 0 ? string.Empty : ", ", language );
				++index;
			}

			return stringBuilder.ToString();
		}

		private void Set( string language )
		{
            if (language == UnityEngine.SystemLanguage.Unknown.ToString())
                return;
            
			// Copied so that filling gaps from the default language never alters localizedText
			// itself.
			Dictionary<string, string> localizedTextLocalized = new Dictionary<string, string>( localizedText[ language ] );

			// For example, with default "English" holding keys a and b and "French" holding only
			// a, the result keeps the French a and adds the English b.
			if ( language != defaultLanguage )
			{
				if ( localizedText.Keys.Contains( defaultLanguage ) )
				{
					Dictionary<string, string> localizedTextDefault = localizedText[ defaultLanguage ];

					// proceed through every entry in the compiled (from the constructor) default language
					// localized text. 
					foreach ( string localizationKey in localizedTextDefault.Keys )
					{
						// if any of those entries do not appear within the localized text list of
						// entries, we must add the default value as it is what has been set as
						// the default value for this app. A warning will also be logged and to
						// notify the PP or CD personnel of the fact that not all languages are
						// complete.
						if ( !localizedTextLocalized.Keys.Contains( localizationKey ) )
						{
							Utilities.Log.Warning(
								string.Format(
									"LocalizationConfig.Data: Set: Language \"{0}\" was missing the localized text for the entry \"{1}\"; will use the default value (\"{2}\") of \"{3}\"",
									language,
									localizationKey,
									defaultLanguage,
									localizedTextDefault[ localizationKey ] ) );

							localizedTextLocalized.Add( localizationKey, localizedTextDefault[ localizationKey ] );
						}
					}
				}
				else
				{
					// Without the default table, the chosen language is applied as is, gaps and
					// all.
					Utilities.Log.Error(
						string.Format(
							"LocalizationConfig.Data: Set: Unable to compile the default language with the current language as the default language \"{0}\" is not within the available languages \"{1}\".",
							defaultLanguage,
							GetAvailableLanguagesString() ),
						null );
				}
			}

			// set it into the projects localization manager on the main object
			Localization.Set(
				language,
				localizedTextLocalized );

			// find and update all objects that use the UILocalize component.
			UILocalize[] uiLocalizers = UnityEngine.Object.FindObjectsOfType<UILocalize>();
			// FindObjectsOfType returns only active objects, so inactive UILocalize components are
			// not updated here.
			for ( int index = 0; index < uiLocalizers.Length; ++index )
				uiLocalizers[ index ].value = Localization.Get( uiLocalizers[ index ].key );
		}
	}
}
