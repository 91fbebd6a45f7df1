/*
 * Acts as a static front for one scene-bound download and cache service. Awake stores the
 * component as the shared instance, builds the download manager over a file cache and its
 * manifest, and wires the connectivity monitor to it. Most public static calls forward to that
 * instance, so they need Awake to have run first and Configure to have supplied settings. Asset
 * reads run as coroutines started on this component, while network fetches first download into the
 * cache and then parse the cached copy through the matching reader. Pausing the application
 * cancels downloads, and destroying the component disposes both helpers.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using DownloadSystem;
using UI.Cards;
using UnityEngine;

using Logger = Utilities.Log;
using Debug = UnityEngine.Debug;
#endregion

public class IOManager : MonoBehaviour
{
	#region Public Delegates

	/// <summary>
	/// Receives the same array that was passed to Download and the last error seen, or null when
	/// every file finished cleanly; a cancelled batch reports the canceled key instead.
	/// </summary>
	public delegate void IORequestDownloadComplete(string[] requestedURLs, string error);

	public delegate void DownloadComplete(string requestedURL, string error);

	public delegate void CacheCheck (bool cached);

	public delegate void LocalIORequestComplete(string persistentPath, string error);

	/// <summary>
	/// Callers below treat a null or empty error as success, and pass null data with the error
	/// otherwise.
	/// </summary>
	public delegate void AssetReturned<T>(T data, string url, String error);

	#endregion

	#region Public Variables

	/// <summary>
	/// Set to true only while ClearCacheBasedOnIndex is in its clear step, and reset once that
	/// method returns.
	/// </summary>
	public static bool ClearingCache = false;

	public static float ProgressComplete
	{
		get { return instance.downloadManager.ProgressComplete; }
	}

	public static float DownloadRateInBytes
	{
		get { return instance.downloadManager.DownloadRateInBytes; }
	}

	public static int LoggingLevel
	{
		get { return IOManager.loggingLevel; }
	}

	public static ConnectivityStatus GetConnectivityStatus()
	{
		if(instance == null ||
			instance.connectivityProvider == null)
			return ConnectivityStatus.UnknownConnectivity;

		return instance.connectivityProvider.Status;
	}

	/// <summary>
	/// Anything short of full connectivity counts as disconnected, including the unknown status
	/// returned before Awake has run.
	/// </summary>
	public static bool IsDisconnectedFromNetwork
	{
		get { return IOManager.GetConnectivityStatus() != ConnectivityStatus.FullConnectivity; }
	}

	#endregion
    
	#region Private Variables

	/// <summary>
	/// Assigned in Awake; every static member reads through it, and a later Awake replaces the
	/// earlier instance.
	/// </summary>
	private static IOManager instance = null;

	private DownloadManager downloadManager;
	
	private ConnectivityProvider connectivityProvider;

	/// <summary>
	/// Chooses between POST and GET in DownloadTarget, and is set only by Configure.
	/// </summary>
	private bool postTargetRequests;

	private ServerRequestGenerator reqGen = new ServerRequestGenerator ();

	/// <summary>
	/// Both arrays are stored by Configure and handed together to the download manager by
	/// EvaluateInitialCacheRequests.
	/// </summary>
	private string[] initialCacheDevicePatterns;

	private string[][] initialCacheDeviceURLs;

	/// <summary>
	/// Defaults to 2 until Configure overwrites it; it is static so it can be read without an
	/// instance.
	/// </summary>
	private static int loggingLevel = 2;

	#endregion Private Variables

	#region GameObject State Callbacks

	void Awake()
	{
		instance = this;

		ISerializationHandler serializationHandler = new SerializationHandler();

		// The cache directory and its JSON manifest both live under the application cache path,
		// and one serialization handler is shared by the cache manager and the download manager.
		downloadManager = new DownloadManager(new FileCacheManager(Path.Combine(Utilities.DeviceData.ApplicationCachePath, GlobalDataKeys.IO.DirectoryNames.FILE_CACHE_DIRECTORY), Path.Combine(Utilities.DeviceData.ApplicationCachePath, GlobalDataKeys.IO.FileNames.JSON_MANIFEST_FILE_NAME), serializationHandler), new FileDownloader(10000, 400), serializationHandler);

		connectivityProvider = new ConnectivityProvider();

		connectivityProvider.RegisterConnectivityResponder(downloadManager);

		// Unsubscribed in OnDestroy, so the static event does not keep calling a destroyed
		// component.
		ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
	}

	/// <summary>
	/// Clears the cache once per distinct index stored in PlayerPrefs. For example, a stored 3 and
	/// an index of 4 clear the cache and store 4, so a second call with 4 does nothing. On first
	/// run the missing key is seeded with -1, so any positive index clears. An index of 0 is
	/// refused with an error log.
	/// </summary>
	public void ClearCacheBasedOnIndex(int index)
	{
		Debug.Log("StartingClearCache");

		if (index != 0)
		{
			Debug.Log("Checking Cache Index: "+PlayerPrefs.GetInt(EvmevanUtilities.CLEAR_CACHE_KEY));

			// in case PlayerPrefs dont have that key
			if(!PlayerPrefs.HasKey(EvmevanUtilities.CLEAR_CACHE_KEY))
			{
				PlayerPrefs.SetInt(EvmevanUtilities.CLEAR_CACHE_KEY, -1);
				PlayerPrefs.Save();
			}

			if(PlayerPrefs.GetInt(EvmevanUtilities.CLEAR_CACHE_KEY) != index)
			{
				// Raised before ClearCache and lowered at the end of the method on every path,
				// including when nothing was cleared.
				ClearingCache = true;

				Debug.LogWarning("Clearing Cache....Index: "+index);

				ClearCache();

				// The index is stored only after ClearCache returns, so if clearing throws, the
				// next call tries again.
				PlayerPrefs.SetInt(EvmevanUtilities.CLEAR_CACHE_KEY, index);
				PlayerPrefs.Save();
			}
		}
		else
		{
			Debug.LogError("Clear Cache index is 0, cant clear cache....");
		}

		ClearingCache = false;
	}

	void OnDestroy()
	{
		connectivityProvider.Dispose();
		connectivityProvider = null;
		
		ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		
		if(downloadManager != null)
			downloadManager.Dispose();
	}

	/// <summary>
	/// Only the pause edge acts. Going to the background cancels every download unless the UI is in
	/// the SavedCharacters state, and resuming does nothing, so cancelled downloads are not
	/// restarted here.
	/// </summary>
	void DoOnApplicationPause(bool pause)
	{
		if (pause)
		{
			if(downloadManager != null && UIManager.CurrentState != "SavedCharacters")
				downloadManager.CancelDownloads();
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Configure the specified cacheMaxSize, downloadRefreshInterval, pingInterval, pingTimeOut, pingsNeededToFail, pingAdress, downloadTimeout, loggingLevel, postTargetRequests and allowGPS.
	/// </summary>
	/// <param name='cacheMaxSize'>
	/// Cache max size.
	/// </param>
	/// <param name='downloadRefreshInterval'>
	/// Download refresh interval.
	/// </param>
	/// <param name='pingInterval'>
	/// Ping interval.
	/// </param>
	/// <param name='pingTimeOut'>
	/// Ping time out.
	/// </param>
	/// <param name='pingsNeededToFail'>
	/// Pings needed to fail.
	/// </param>
	/// <param name='pingAdress'>
	/// Ping adress.
	/// </param>
	/// <param name='downloadTimeout'>
	/// Download timeout.
	/// </param>
	/// <param name='loggingLevel'>
	/// Logging level.
	/// </param>
	/// <param name='postTargetRequests'>
	/// Post target requests.
	/// </param>
	/// <param name='allowGPS'>
	/// Allow GPS.
	/// </param>
	public void Configure(int cacheMaxSize, int downloadRefreshInterval, float pingInterval, float pingTimeOut, int pingsNeededToFail, string pingAdress, int downloadTimeout, int loggingLevel, bool postTargetRequests, bool allowGPS, string[] initialCacheDevicePatterns, string[][] initialCacheDeviceURLs)
	{
		// Ping settings go to the connectivity provider, cache size, refresh interval and timeout
		// go to the download manager, the GPS flag goes to the location provider, and the
		// remaining values are kept here. This must run after Awake, which creates both helpers.
		connectivityProvider.PingInterval = pingInterval;
		connectivityProvider.PingTimeOut = pingTimeOut;
		connectivityProvider.PingsNeededToFail = pingsNeededToFail;
		connectivityProvider.PingAddress = pingAdress;
		
		downloadManager.Configure(cacheMaxSize, downloadRefreshInterval, downloadTimeout);
		
		Utilities.LocationProvider.ConfigurationAllowsGPS = allowGPS;
		
		IOManager.loggingLevel = loggingLevel;

		this.postTargetRequests = postTargetRequests;

		this.initialCacheDevicePatterns = initialCacheDevicePatterns;
		
		this.initialCacheDeviceURLs = initialCacheDeviceURLs;
	}

	/// <summary>
	/// Checks if a file at the specified URL exists in the cache.
	/// </summary>
	/// <returns><c>true</c>, if the file exists in the cache, <c>false</c> otherwise.</returns>
	/// <param name="url">URL.</param>
	public static bool CheckCache(string url)
	{
		return instance.downloadManager.FileCacheManager.CheckCache(url);
	}

	/// <summary>
	/// Clears the cache, deleting all files and removing them from the cache manifest.
	/// </summary>
	public static void ClearCache()
	{
		instance.downloadManager.ClearCache();
	}

	#endregion

	/// <summary>
	/// Runs the initial cache requests supplied through Configure. Each missing piece logs and
	/// returns without making a request: errors for a missing instance or manager, and warnings for
	/// missing arrays.
	/// </summary>
	public static void EvaluateInitialCacheRequests()
	{
		if(instance == null)
		{
			Utilities.Log.Error("IOManager: EvaluateInitialCacheRequests: Instance was null.");
			return;
		}
		
		if(instance.downloadManager == null)
		{
			Utilities.Log.Error("IOManager: EvaluateInitialCacheRequests: Download manager was null.");
			return;
		}
		
		if(instance.initialCacheDevicePatterns == null)
		{
			Utilities.Log.Warning("IOManager: EvaluateInitialCacheRequests: initialCacheDevicePatterns was null.");
			return;
		}
		if(instance.initialCacheDeviceURLs == null)
		{
			Utilities.Log.Warning("IOManager: EvaluateInitialCacheRequests: initialCacheDeviceURLs was null.");
			return;
		}
		
		instance.downloadManager.EvaluateInitialCacheRequests(instance.initialCacheDevicePatterns, instance.initialCacheDeviceURLs);
	}

	#region Connectivity Responder

	/// <summary>
	/// Calls made before Awake do nothing and are not retried later.
	/// </summary>
	public static void RegisterConnectivityResponder(IConnectivityResponder responder)
	{
		if(instance != null)
			instance.connectivityProvider.RegisterConnectivityResponder(responder);
	}

	public static void UnregisterConnectivityResponder(IConnectivityResponder responder)
	{
		if(instance != null)
			instance.connectivityProvider.UnregisterConnectivityResponder(responder);
	}

	#endregion

	#region IO Methods

	#region Downloading

	/// <summary>
	/// Download the specified paths and downloadRequestCompleteCallback.
	/// </summary>
	/// <param name='paths'>
	/// The paths or URLs to download.
	/// </param>
	/// <param name='downloadRequestCompleteCallback'>
	/// The IORequestDownloadComplete callback to fire once the downloads are complete.
	/// </param>
	public static IORequestsHandler Download(string[] paths, IORequestDownloadComplete downloadRequestCompleteCallback)
	{
		// Returns null when the service is missing. Otherwise the returned handler has already
		// started every download and can be used to cancel the batch.
		if(instance == null)
		{
			Utilities.Log.Error("IOManager: Download: Instance was null.");
			return null;
		}

		if(instance.downloadManager == null)
		{
			Utilities.Log.Error("IOManager: Download: Download manager was null.");
			return null;
		}

		return new IORequestsHandler(paths, downloadRequestCompleteCallback, instance.downloadManager);
	}

	/// <summary>
	/// Download the specified path and downloadRequestCompleteCallback.
	/// </summary>
	/// <param name='path'>
	/// The path or URL to download.
	/// </param>
	/// <param name='downloadRequestCompleteCallback'>
	/// The IORequestDownloadComplete callback to fire once the downloads are complete.
	/// </param>
	public static IORequestsHandler Download(string path, IORequestDownloadComplete downloadRequestCompleteCallback)
	{
		// Wraps the single path in a one-element array, so the callback still receives an array.
		return IOManager.Download(new string[] { path }, downloadRequestCompleteCallback);
	}

	/// <summary>
	/// Cancels the download at the url.
	/// </summary>
	/// <param name="url">URL.</param>
	public static void CancelDownload(string url)
	{
		if(instance != null && instance.downloadManager != null)
			instance.downloadManager.CancelDownload(url);
	}

	/// <summary>
	/// Cancels multiple downloads at the urls.
	/// </summary>
	/// <param name="urls">URLS.</param>
	public static void CancelDownloads(string[] urls)
	{
		if(instance != null && instance.downloadManager != null)
		{
			// Each URL is cancelled on its own, and an empty array cancels nothing.
			foreach(string url in urls)
				instance.downloadManager.CancelDownload(url);
		}
	}

	/// <summary>
	/// Cancels all downloads.
	/// </summary>
	public static void CancelDownloads()
	{
		if(instance != null && instance.downloadManager != null)
			instance.downloadManager.CancelDownloads();
	}

	#endregion

	/// <summary>
	/// Updates the cache's local path referenced by the url.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="localPath">Local path.</param>
	public static void UpdateCacheLocalPath(string url, string localPath)
	{
		if(instance != null && instance.downloadManager != null)
			instance.downloadManager.UpdateCacheLocalPath(url, localPath);
	}

	public static void GetAssetBundle(string path, AssetReturned<UnityEngine.Object> callback, bool getNext)
	{
		// RunCoroutine is passed in so the download manager can start its own coroutines on this
		// component.
		instance.downloadManager.GetAssetBundle(path, callback, RunCoroutine, getNext);
	}

	public static void GetBytes(string path, AssetReturned<byte[]> callback)
	{
		// Like the readers below, this returns at once and reports through the callback when the
		// coroutine finishes on this component.
		instance.StartCoroutine(instance.downloadManager.GetBytes(path, callback));
	}

	public static void GetText(string path, AssetReturned<string> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetText(path, callback));
	}

	public static void GetTexture(string path, AssetReturned<Texture2D> callback, int maxTextureDimension)
	{
		instance.StartCoroutine(instance.downloadManager.GetTexture(path, callback, maxTextureDimension));
	}

	public static void GetAudioClip(string path, AssetReturned<AudioClip> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetAudioClip(path, callback));
	}

	/// <summary>
	/// Starts work on the shared instance, so the coroutine stops if that component is destroyed or
	/// its GameObject is deactivated.
	/// </summary>
	static void RunCoroutine(IEnumerator coroutine)
	{
		instance.StartCoroutine(coroutine);
	}

	/// <summary>
	/// A missing cache entry raises a soft error but still returns the null or empty result, so
	/// callers must check it.
	/// </summary>
	public static string GetLocalPath(string path)
	{
		string ret = instance.downloadManager.GetLocalPath(path);

		if(String.IsNullOrEmpty(ret))
			ErrorSystem.RaiseSoftError(new FileNotFoundException("IO Manager: Get Local Path: File Not Found in Cache"));

		return ret;
	}

	public static bool PostTargetRequests
	{
		get 
		{
			// Reads false before Awake, so early target requests use GET.
			if(instance != null)
				return instance.postTargetRequests;
			
			return false;
		}
	}

	#region Local Loads

	/// <summary>
	/// Takes the containing file from the streaming assets folder and returns a URL to copy in persistentData on android. 
	/// </summary>
	/// <param name="streamingAssetPath">Streaming asset path.</param>
	/// <param name="callback">Callback.</param>
	public static void LocalLoad(string streamingAssetPath, LocalIORequestComplete callback)
	{
		instance.StartCoroutine(ProcessLocalLoad(new KeyValuePair<string, LocalIORequestComplete>(streamingAssetPath, callback)));
	}

	/// <summary>
	/// Copies a streaming asset into the temporary cache on first use and reports a file URL to the
	/// copy. The checks run in order: empty path, path outside the streaming assets root, nothing
	/// after the root, and no file name, as for "/sa/dir/", which gives root "dir/" and an empty
	/// file name. Each failed check reports its error through the callback with a null path.
	/// </summary>
	static IEnumerator ProcessLocalLoad(KeyValuePair<string, LocalIORequestComplete> args)
	{
		string streamingAssetPath = args.Key;
		LocalIORequestComplete callback = args.Value;
		
		if(String.IsNullOrEmpty(streamingAssetPath))
		{
			callback(null, "IO Manager: LocalLoad: Supplied path was null or empty.");
			yield break;
		}
		
		if(!streamingAssetPath.StartsWith(Utilities.DeviceData.StreamingAssetsPath))
		{
			callback(null, String.Format("IO Manager: LocalLoad: The url \"{0}\" did not start with the streaming asset path \"{1}\".", streamingAssetPath, Utilities.DeviceData.StreamingAssetsPath));
			yield break;
		}
		
		// The +1 also strips the separator after the streaming assets root. For example, root
		// "/sa" and path "/sa/a/b.txt" give "a/b.txt"; the root itself gives an empty path.
		string root = streamingAssetPath.Length > Utilities.DeviceData.StreamingAssetsPath.Length ? streamingAssetPath.Remove(0, Utilities.DeviceData.StreamingAssetsPath.Length + 1) : String.Empty;
		
		if(String.IsNullOrEmpty(root))
		{
			callback(null, String.Format("IO Manager: LocalLoad: The url \"{0}\" did not have any path beyond the streaming asset path \"{1}\".", streamingAssetPath, Utilities.DeviceData.StreamingAssetsPath));
			yield break;
		}
		
		string fileName = Path.GetFileName(root);
		
		if(String.IsNullOrEmpty(fileName))
		{
			callback(null, String.Format("IO Manager: LocalLoad: The fileName of the url \"{0}\" is null or empty.", streamingAssetPath));
			yield break;
		}
		
		// The relative path is kept under the temporary cache path, subdirectories included.
		string persistentPath = Path.Combine(Application.temporaryCachePath, root);
		
		bool persistentFileExists = File.Exists(persistentPath);
		// An existing copy is reused without reading the source again, so a changed streaming
		// asset is only picked up once the temporary copy is gone.
		bool reWriteFile = !persistentFileExists;
		
		if(reWriteFile)
		{
			// Reading through WWW rather than File also reaches streaming assets on Android, where
			// they sit inside the application package.
			WWW readWWW = new WWW(streamingAssetPath);
			
			yield return readWWW;
			
			if(!String.IsNullOrEmpty(readWWW.error))
			{
				callback(null, String.Format("IO Manager: LocalLoad: The fileName of the url \"{0}\" could not be loaded through the WWW.", streamingAssetPath));
				yield break;
			}
			
			// The relative path may contain subfolders, so they are created before writing.
			Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
			File.WriteAllBytes(persistentPath, readWWW.bytes);
		}
		
		// Both fresh and reused copies reach this point, and the path gets the file protocol
		// prefix so it can be loaded as a URL.
		callback(GlobalDataKeys.IO.Protocols.FILE + persistentPath, null);
	}

	#endregion

	#region Screenshots

	/// <summary>
	/// Writes a screenshot to a temporary file, then uploads the file expected under the persistent
	/// data folder once the capture coroutine calls back.
	/// </summary>
	public static void UploadScreenshot(Action<string, string, string> callback, string appID = null, string contentID = null, string experienceID = null)
	{
		instance.StartCoroutine(Utilities.Core.TakeScreenShot(GlobalDataKeys.IO.FileNames.TEMP_SCREENSHOT_FILE_NAME, () => 
       	{
			string localPath = Path.Combine(Application.persistentDataPath, GlobalDataKeys.IO.FileNames.TEMP_SCREENSHOT_FILE_NAME);
			
			UploadScreenshotAtPath(callback, localPath, appID, contentID, experienceID);
		}));
	}

	/// <summary>
	/// The callback gets the share URL, the image URL and an error slot. A missing file or an empty
	/// response gives null, null and "ERROR". An unparsable response, or one without a share URL,
	/// gives null, null and the raw response text. Success gives both URLs and null, and the image
	/// URL may itself be null.
	/// </summary>
	public static void UploadScreenshotAtPath(Action<string, string, string> callback, string localPath, string appID = null, string contentID = null, string experienceID = null)
	{
		if(!File.Exists(localPath))
		{
			// A missing file is treated as a failed capture and raised as a hard error before the
			// callback runs.
			ErrorSystem.RaiseHardError(new IOException("IO Manager: Upload Screenshot: Failed to take screenshot."), GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
			
			callback(null, null, "ERROR");
			
			return;
		}

        //inject the parameter values
        NameValueCollection parameters = new NameValueCollection
		{
			{GlobalDataKeys.IO.ServerRequests.UploadFields.Screenshots.APP_ID, appID},
			{GlobalDataKeys.IO.ServerRequests.UploadFields.Screenshots.CONTENT_ID, contentID},
			{GlobalDataKeys.IO.ServerRequests.UploadFields.Screenshots.EXPERIENCE_ID, experienceID}
		};

        // The file is sent as a PNG under the screenshot field name, with the three IDs as extra
        // form fields; IDs left at their null default are still added, with null values.
        instance.downloadManager.UploadFile(instance.reqGen.GetScreenshotUploadURL(), localPath, GlobalDataKeys.IO.ServerRequests.UploadFields.Screenshots.FILE, "image/png", parameters, response => 
        {
			// An empty response counts as failure.
			if(String.IsNullOrEmpty(response))
			{
				Utilities.Log.Error("Upload Screenshot At Path: Upload Failed!");

				callback(null, null, "ERROR");

				return;
			}

			DownloadManager.ScreenshotResponse parsedResponse = instance.downloadManager.ProcessScreenshotResponse(response);

			if(parsedResponse == null || String.IsNullOrEmpty(parsedResponse.shareUrl))
			{
				Utilities.Log.Error("Upload Screenshot At Path: Screenshot response is null or does not contain shareUrl.");

				callback(null, null, response);

				return;
			}

			// A missing image URL only logs a warning, and the upload still counts as a success.
			if(parsedResponse.imageUrl == null)
				Utilities.Log.Warning("Upload Screenshot At Path: Screenshot response does not contain imageUrl.");

			callback(parsedResponse.shareUrl, parsedResponse.imageUrl, null);
		});
	}

	#endregion

	#region Server
	
	public static void DownloadServerConfiguration(DownloadComplete downloadCompleteCallback)
	{
		// Downloads the configuration into the cache and reports only the requested URL; unlike
		// DownloadConfiguration, no parsing follows.
		instance.downloadManager.Download(instance.reqGen.GetConfigurationRequestURL(), downloadCompleteCallback);
	}

	#endregion

	#region Targets

	public static void ClearCachedBasedOnIndex(int index)
	{
		instance.ClearCacheBasedOnIndex(index);
	}

	/// <summary>
	/// Downloads the target with the specified ID.
	/// </summary>
	/// <param name='targetID'>
	/// The ID of the target to download.
	/// </param>
	/// <param name='callback'>
	/// The callback to fire once the target has been retrieved.
	/// </param>
	public static void DownloadTarget(string targetID, AssetReturned<Target> callback)
	{
		// The POST or GET choice comes from Configure. Both paths fetch the target into the cache
		// and then parse it with removeFromCache set.
		if(IOManager.PostTargetRequests)
			PostTarget(targetID, callback);
		else
			RequestTarget(targetID, callback);
	}

	private static void RequestTarget(string targetID, AssetReturned<Target> callback)
	{
		string requestedURL = instance.reqGen.GetTargetRequestURL(targetID);
			
		Logger.Debug(string.Format("DownloadTarget Getting JSON from: {0}", requestedURL));

		// On success the cached response is parsed through GetTarget with removeFromCache true. On
		// failure the callback gets null data, the URL and the error.
		instance.downloadManager.Download(requestedURL, 
			(url, error) => 
			{
				if(string.IsNullOrEmpty(error))
					GetTarget(url, callback, true);
				else
					callback(null, url, error);
			}, CoreWebClient.HTTPMethod.GET, null);
	}

	private static void PostTarget(string targetID, AssetReturned<Target> finishedCallback)
	{
		string requestedURL = instance.reqGen.GetTargetPostURL(targetID);
		
		string data = string.Empty;
		
		AssetReturned<Target> callback = finishedCallback;
		
		// The body is form-style key=value pairs joined by &. For example, target "42" starts the
		// body with "type=vws_target&id=42&unity_version=" followed by the engine version.
		data += "type=vws_target";
		data += "&id=" + targetID;
		data += "&unity_version=" + Application.unityVersion;
		data += "&system_language=" + Application.systemLanguage.ToString();
		
		Identity identity = ConfigurationManager.CurrentIdentity;
		
		// Identity and device fields are added only when a current identity exists, and
		// coordinates only once the location provider has acquired a fix.
		if(identity != null)
		{
			data += "&mobile_app_id=" + identity.AppID;

			data += "&platform=" + App.Main.Configuration.CoreIdentity.Platform;
			
			data += "&" + AnalyticsKeys.Core.GALDARIX_APP_VERSION + "=" + identity.AppVersion;

			data += "&" + AnalyticsKeys.Core.DEVICE_TYPE + "=" + App.Main.Configuration.CoreIdentity.DeviceType;

			data += "&" + AnalyticsKeys.Core.DEVICE_OS_VERSION + "=" + App.Main.Configuration.CoreIdentity.OSVersion;
		}
		
		if(Utilities.LocationProvider.Coordinates.acquired)
		{
			data += "&lat=" + Utilities.LocationProvider.Coordinates.coordinates.x;
			
			data += "&lng=" + Utilities.LocationProvider.Coordinates.coordinates.y;
		}

		Logger.Debug(string.Format("DownloadTarget Posting JSON from: {0} data = {1}", requestedURL, data));

		// The body is sent as ASCII bytes with the POST method, and the success path parses the
		// cached response just as RequestTarget does.
		instance.downloadManager.Download(requestedURL,
		   (requestedURL2, error) => 
		   {
				if(string.IsNullOrEmpty(error))
					IOManager.GetTarget(requestedURL2, callback, true);
				else
					callback(null, requestedURL2, error);
			}, CoreWebClient.HTTPMethod.POST, Encoding.ASCII.GetBytes(data));
	}

	#endregion

	#region Other Text

	public static void DownloadText(string url, AssetReturned<string> callback)
	{
		Logger.Debug(string.Format("DownloadText '{0}'\ninstance is null: {1}", url, instance == null ? "yes" : "no"));

		// Works in two steps: the download lands in the cache, then GetText reads the cached copy
		// on a coroutine. An error skips the read and goes straight to the callback.
		instance.downloadManager.Download(url, 
			(requestedURL, error) =>
			{
				Logger.Debug(string.Format("DownloadText done downloaded some text? '{0}'", error));

				if(string.IsNullOrEmpty(error))
				{
					Logger.Debug("error is null or empty");

					instance.StartCoroutine(instance.downloadManager.GetText(requestedURL, callback));
				}
				else 
					callback(null, requestedURL, error);
			});
	}

	#endregion

	#region Cards

	/// <summary>
	/// Downloads the card at the card ID specified.
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="cardID">Card ID.</param>
	public static void DownloadCard(int cardID, AssetReturned<CardBase> callback)
	{
		string requestedURL = instance.reqGen.GetCardRequestURL(cardID);

		Logger.Debug(string.Format("DownloadCard Getting JSON from: {0}", requestedURL));

		// Follows the same download-then-parse pattern as DownloadText, with GetCard turning the
		// cached JSON into a card.
		instance.downloadManager.Download(requestedURL, 
	    	(requestedURL2, error) => 
			{
				if(string.IsNullOrEmpty(error))
					instance.GetCard(requestedURL2, callback);
				else
					callback(null, requestedURL2, error);
			});
	}

	#endregion

	#region Configuration

	/// <summary>
	/// Downloads the configuration from the configuration request URL.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void DownloadConfiguration(AssetReturned<Configuration> callback)
	{
		string requestedURL = instance.reqGen.GetConfigurationRequestURL();

		Logger.Debug(string.Format("DownloadConfiguration Getting JSON from: {0}", requestedURL));
		
		// Downloads first, then GetConfiguration parses the cached file at the URL the download
		// reports.
		instance.downloadManager.Download(requestedURL, 
			(requestedURL2, error) => 
			{
				if(string.IsNullOrEmpty(error))
					GetConfiguration(requestedURL2, callback);
				else
					callback(null, requestedURL2, error);
		});
	}

	#endregion
	#endregion

	#region Web Services

	#region Server

	public static string GetServerConfigurationPath()
	{
		return instance.reqGen.GetConfigurationRequestURL();
	}

	public static string GetServerLocalizationPath()
	{
		return ConfigurationManager.CurrentIdentity.LocalizationURL;
	}

	#endregion
	
	#region Targets

	/// <summary>
	/// Retrieves the target at the path specified
	/// </summary>
	/// <param name="path">The path or URL of the target to retrieve.</param>
	/// <param name="callback">The Target callback to fire once the retrieval is complete.</param>
	public static void GetTarget(string path, AssetReturned<Target> callback, bool removeFromCache)
	{
		// removeFromCache is passed straight through; both target download paths above set it to
		// true.
		instance.StartCoroutine(instance.downloadManager.GetTarget(path, callback, removeFromCache));
	}

	#endregion

	#region Configuration
	/// <summary>
	/// Retrieves the configuration at the specified path.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="callback">Callback.</param>
	public static void GetConfiguration(string path, AssetReturned<Configuration> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetConfiguration(path, callback));
	}
	#endregion

	#region Cards

	private void GetCard(string path, AssetReturned<CardBase> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetCard(path, callback));
	}

	/// <summary>
	/// Downloads the stream URL first, then hands the cached response and maxCards to the stream
	/// parser.
	/// </summary>
	public static void GetCardStream(AssetReturned<CardBase[]>  callback, int maxCards)
	{
		string requestedURL = instance.reqGen.GetCardStreamURL();

		instance.downloadManager.Download(requestedURL, 
    	  (requestedURL2, error) => 
    	  {
	          if(string.IsNullOrEmpty(error))
				  instance.StartCoroutine(instance.downloadManager.GetCardStream(requestedURL2, maxCards, callback));
			  else 
	          	  callback(null, requestedURL2, error);
        });
	}
	
	#endregion
	
	#region Identity

	public static void GetIdentity(AssetReturned<Identity> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetIdentity(callback));
	}

	/// <summary>
	/// Parses the configuration URL directly, with no download step first, unlike
	/// DownloadConfiguration.
	/// </summary>
	public static void GetServerConfiguration(AssetReturned<Configuration> callback)
	{
		instance.StartCoroutine(instance.downloadManager.GetConfiguration(instance.reqGen.GetConfigurationRequestURL(), callback));
	}

	#endregion

	#region Localization

	public static void GetServerLocalization(AssetReturned<LocalizationConfig.Data> callback, string url)
	{
		// The URL and callback travel together as one pair, which is the single argument the
		// localization reader takes.
		KeyValuePair<string, AssetReturned<LocalizationConfig.Data>> args = new KeyValuePair<string, AssetReturned<LocalizationConfig.Data>>(url, callback);

		instance.downloadManager.Download(args.Key, 
		  	(requestedURL, error) => 
		    {
		      if(string.IsNullOrEmpty(error))
		        	instance.StartCoroutine(instance.downloadManager.GetLocalization(args));
		      else 
		          	args.Value(null, requestedURL, error);
		    });
	}

	/// <summary>
	/// Reads localization without a download step, unlike GetServerLocalization.
	/// </summary>
	public static void GetLocalization(AssetReturned<LocalizationConfig.Data> callback, string url)
	{
		KeyValuePair<string, AssetReturned<LocalizationConfig.Data>> args = new KeyValuePair<string, AssetReturned<LocalizationConfig.Data>>(url, callback);
		
		instance.StartCoroutine(instance.downloadManager.GetLocalization(args));
	}

	#endregion

	#region Processing

	/// <summary>
	/// Runs synchronously and returns the parsed target directly instead of through a callback.
	/// </summary>
	public static Target ProcessTarget(string data)
	{
		Target ret = instance.downloadManager.ProcessTarget(data);

		return ret;
	}

	public static string ProcessAnalyticProperties(System.Object data)
	{
		return instance.downloadManager.ProcessAnalyticProperties(data);
	}

	#endregion

	#region File/JSON Serialization

	/// <summary>
	/// Serialization to and from named keys is left entirely to the download manager; ReadFromKey
	/// is its typed counterpart.
	/// </summary>
	public static void WriteToKey(string key, System.Object data)
	{
		instance.downloadManager.WriteToKey(key, data);
	}

	public static T ReadFromKey<T>(string key)
	{
		return instance.downloadManager.ReadFromKey <T>(key);
	}

	#endregion

	#endregion
}
