/*
 * Loads the app configuration and tells listeners when it changes. The constructor requests the
 * identity asynchronously; on success it runs the analytics callback and then loads configuration,
 * either from the bundled file or from the server, and it does the same again whenever the app
 * resumes from pause. A server load starts a one-shot timer that cancels the download if nothing
 * has arrived by then. Both paths end in ConfigurationReturned, which swaps in a differing
 * configuration, handles cache clearing, runs localization and raises the update callback. The
 * getters return fixed fallbacks until a configuration exists.
 */
using System;
using System.IO;
using System.Timers;
using UnityEngine;
using System.Collections.Generic;
using App.Main.Configuration;
using System.Linq;

public class ConfigurationManager
{
	private const int CONFIG_MEMORY_THRESHOLD = 768;

	/// <summary>
	/// Null until the first successful load; the getters, ReloadConfiguration and the timeout all
	/// test it.
	/// </summary>
	private Configuration configuration;
	private readonly Action notifyConfigurationUpdated;
	private readonly bool useLocalPath;
	private Timer getConfigurationTimeout;
	private Action localizationInit;

	public ConfigurationManager( Action analyticsInit, Action localizationInit, Action notifyConfigurationUpdated, bool useLocalPath )
	{
		// Both handlers are removed again in DeInit, which runs on quit and from the finalizer.
		ApplicationManager.DoOnApplicationQuit += DeInit;
		ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;

		this.notifyConfigurationUpdated = notifyConfigurationUpdated;
		this.useLocalPath = useLocalPath;

		IOManager.GetIdentity( ( Identity identity, string url, string error ) =>
		{
			if ( string.IsNullOrEmpty( error ) )
			{
				CurrentIdentity = identity;
				// Stored before SetConfiguration so it is in place when a configuration arrives
				// and ConfigurationReturned invokes it.
				this.localizationInit = localizationInit;
				analyticsInit();

				SetConfiguration();
			}
			else
				ErrorSystem.RaiseSoftError( new IOException( string.Format( "ConfigurationManager: ctor: Failed getting Identity with error \"{0}\"", error ) ) );
		} );
	}

	private void DeInit()
	{
		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		ApplicationManager.DoOnApplicationQuit -= DeInit;
		if ( getConfigurationTimeout != null )
			getConfigurationTimeout.Dispose();
	}

	/// <summary>
	/// Resuming (pause false) reloads configuration; pausing does nothing.
	/// </summary>
	private void DoOnApplicationPause( bool pause )
	{
		if ( !pause )
			SetConfiguration();
	}

	private void SetConfiguration()
	{
		if ( useLocalPath )
			ApplyConfiguration( localConfigurationPath );
		else
			SetConfigurationToServer();
	}

	~ConfigurationManager()
	{
		DeInit();
	}

	private static string _localConfigurationPath = null;
    private static bool UseLightConfig()
    {
        return true;

    }

	/// <summary>
	/// Built once and cached in the static field; which file name is joined to the streaming assets
	/// path depends on UseLightConfig.
	/// </summary>
	private static string localConfigurationPath
	{
		get
		{
			if ( _localConfigurationPath == null )
			{
                if (UseLightConfig())
                {
                    _localConfigurationPath = Path.Combine(Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.JSON_APP_CONFIG_LIGHT_FILE_NAME);
                }
                else
                {
                    _localConfigurationPath = Path.Combine(Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.JSON_APP_CONFIG_FILE_NAME);
                }
			}
			return _localConfigurationPath;
		}
	}
    
    public void ApplyConfiguration(string path)
	{
		IOManager.GetConfiguration(
			path,
			ConfigurationReturned );
	}

	/// <summary>
	/// Holds the url passed with the last applied configuration, not the configuration itself.
	/// </summary>
	public static string CurrentConfiguration { get; private set; }
	public static Identity CurrentIdentity { get; private set; }

    /// <summary>
    /// Reads CurrentIdentity, so it needs the identity request to have succeeded.
    /// </summary>
    static public string AppConfigURL
    {
        get
        {
            if (UseLightConfig())
            {
                return CurrentIdentity.AppConfigLightURL;
            }
            else
            {
                return CurrentIdentity.AppConfigURL;
            }
        }
    }
    
	/// <summary>
	/// A fresh timer is created on every call, with the timeout from CoreIdentity (5000 ms); it fires once.
	/// Elapsed fires on a thread-pool thread, so its work is marshalled to the main thread.
	/// </summary>
	public void SetConfigurationToServer()
	{
		getConfigurationTimeout = new Timer( CoreIdentity.CONFIGURATION_DOWNLOAD_TIMEOUT ) { AutoReset = false };
		getConfigurationTimeout.Elapsed += ( object sender, ElapsedEventArgs e ) =>
		{
			Loom.QueueOnMainThread(() =>
			{
				// Only cancels when nothing has been applied yet; if an earlier load succeeded,
				// the timer just expires.
				if ( configuration == null )
				{
					getConfigurationTimeout.Stop();
					getConfigurationTimeout.Dispose();
					
					// A failing cancel is logged and swallowed so it cannot escape the queued
					// main-thread action.
					try
					{
						IOManager.CancelDownload( AppConfigURL );
					}
					catch ( Exception exception )
					{
						Debug.LogError( "catching download error: " + exception );
					}
				}
			} );
		};

		getConfigurationTimeout.Start();

		IOManager.DownloadConfiguration(
			ConfigurationReturned );
	}
    
	/// <summary>
	/// Repeats the update notification for the current configuration without fetching anything;
	/// before the first load it does nothing.
	/// </summary>
	public void ReloadConfiguration()
	{
		if ( configuration == null )
			return;

		notifyConfigurationUpdated();
	}
    
	public ApplicationManager.ApplicationState GetDefaultState()
	{
		return configuration != null 
			? configuration.defaultState
			: ApplicationManager.ApplicationState.None;
	}

	public bool GetUpdateAvailable()
	{
		return configuration != null 
			? configuration.updateAvailable
			: false;
	}

	public string GetUpdatePromptImageURL()
	{
		return configuration != null 
			? configuration.updatePromptImageURL
			: string.Empty;
	}
    
	/// <summary>
	/// Unlike the other getters, this returns null rather than an empty value when no configuration
	/// is loaded, so callers must check for null.
	/// </summary>
	public string[] GetComingSoonIAP()
	{
		return configuration != null 
			? configuration.comingSoonIAP
			: null;
	}

    public bool UseSystemSleepTimeout()
    {
        return configuration != null 
            ? configuration.UseSystemSleepTimeout()
            : false;
    }
    /// <summary>
    /// Returns a new list on each call, empty when no configuration is loaded.
    /// </summary>
    public List<ConfigurationBase> GetManagers(ApplicationManager applicationManager)
	{
		return configuration != null 
			? configuration.GetManagers(applicationManager).ToList()
			: new List<ConfigurationBase>();
	}
    
	/// <summary>
	/// Also serves as the callback for local loads. A failure falls back to the bundled local file,
	/// on the main thread, unless the local file itself failed.
	/// </summary>
	private void ConfigurationReturned( Configuration newConfiguration, string url, string error )
	{
		if ( string.IsNullOrEmpty( error ) )
		{
			// A configuration equal to the current one by Configuration.Equals is ignored, so
			// repeated loads on resume do not re-run localization or notify listeners.
			if ( configuration == null ||
				!configuration.Equals( newConfiguration ) )
			{
				if ( configuration == null )
				{
					Utilities.Log.Debug( "New Configuration: Current Configuration NULL" );
				}
				else
				{
					Utilities.Log.Debug( "New Configuration" );
				}
				Utilities.Log.Debug( "newConfiguration == null: " + (newConfiguration == null).ToString()) ;
                
				configuration = newConfiguration;

                // The first-run preference defaults to 1, so cached content is cleared by index
                // only when the key has been explicitly stored as 0; a first run stores the index, so
                // the next start keeps what this one downloads.
                if (PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.FIRST_RUN_KEY, 1) == 0)
                {
                    IOManager.ClearCachedBasedOnIndex(configuration.clearCacheIndex);
                }  
                else
                {
                    PlayerPrefs.SetInt(EvmevanUtilities.CLEAR_CACHE_KEY, configuration.clearCacheIndex);
                }

				localizationInit();
				CurrentConfiguration = url;

				notifyConfigurationUpdated();
			}
		}
		else
		{
			// Every failure is raised as a hard error tagged as a local configuration error,
			// server failures included.
			ErrorSystem.RaiseHardError( new IOException( "Configuration Manager: Configuration Returned: Fatal Error: " + error ), GlobalDataKeys.ErrorKeys.LOCAL_CONFIGURATION_ERROR );

			// Comparing with the cached local path stops the fallback from requeuing itself over
			// and over when the bundled file keeps failing.
			if ( url != localConfigurationPath )
				Loom.QueueOnMainThread( () =>
				{
					ApplyConfiguration( localConfigurationPath );
				} );
		}
	}
}
