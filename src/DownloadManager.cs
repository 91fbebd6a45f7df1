using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using UI.Cards;
using UnityEngine;

// Behind the IOManager facade: gets remote files into the file cache (answering from the cache
// while the cached copy is current), loads cached or local files as assets and models, uploads
// files and keeps values under keys. Download callbacks and loader callbacks come on the main
// thread.
public class DownloadManager : IConnectivityResponder, IDisposable
{
	#region Types

	// The server's answer to a screenshot upload: the page to share and the image itself.
	public class ScreenshotResponse
	{
		[JsonProperty("share_url")]
		public string shareUrl;

		[JsonProperty("image_url")]
		public string imageUrl;
	}

	// One url being fetched, with every callback waiting for it; a url is fetched once at a time.
	private class Request
	{
		public readonly string url;
		public IOManager.DownloadComplete callbacks;
		public bool downloading;

		public Request(string url, IOManager.DownloadComplete callback)
		{
			this.url = url;
			this.callbacks = callback;
		}
	}

	private class AssetBundleRequest
	{
		public string path;
		public IOManager.AssetReturned<UnityEngine.Object> callback;
	}

	#endregion

	#region Private Variables

	private readonly FileCacheManager fileCacheManager;
	private readonly FileDownloader fileDownloader;
	private readonly ISerializationHandler serializationHandler;

	// Keyed by url; guarded by itself, since cache checks answer on worker threads.
	private readonly Dictionary<string, Request> requests = new Dictionary<string, Request>();

	private readonly Queue<AssetBundleRequest> assetBundleRequests = new Queue<AssetBundleRequest>();
	private bool loadingAssetBundles;

	private volatile ConnectivityStatus connectivityStatus = ConnectivityStatus.UnknownConnectivity;

	#endregion

	public DownloadManager(FileCacheManager fileCacheManager, FileDownloader fileDownloader, ISerializationHandler serializationHandler)
	{
		this.fileCacheManager = fileCacheManager;
		this.fileDownloader = fileDownloader;
		this.serializationHandler = serializationHandler;

		// Reads the manifest, or starts an empty cache if there is none or the last write broke off.
		this.fileCacheManager.Load();
	}

	#region Properties

	public IFileCacheManager FileCacheManager
	{
		get { return fileCacheManager; }
	}

	public float ProgressComplete
	{
		get { return fileDownloader.Status.ProgressComplete; }
	}

	public float DownloadRateInBytes
	{
		get { return fileDownloader.Status.DownloadRateInBytes; }
	}

	#endregion

	#region Configuration

	// A cacheMaxSize of -1 leaves the cache unbounded; a negative refresh interval keeps the current one.
	public void Configure(int cacheMaxSize, int downloadRefreshInterval, int downloadTimeout)
	{
		fileCacheManager.cacheMaxSize = cacheMaxSize;

		if(downloadRefreshInterval >= 0)
			fileDownloader.checkFinishedRefresh = downloadRefreshInterval;

		fileDownloader.downloadTimeout = downloadTimeout;
	}

	public void GotConnectionResponse(ConnectivityStatus connectivityStatus)
	{
		this.connectivityStatus = connectivityStatus;
	}

	public void Dispose()
	{
		lock(requests)
		{
			requests.Clear();
		}

		fileDownloader.CancelDownloads();
		fileDownloader.Dispose();
	}

	#endregion

	#region Downloading

	public void Download(string url, IOManager.DownloadComplete callback)
	{
		Download(url, callback, CoreWebClient.HTTPMethod.GET, null);
	}

	// Gets the url into the cache and then calls back with (url, error). A GET is answered from
	// the cache when the server's Last-Modified matches the cached copy (or, while there is no
	// connectivity, whenever a copy is cached); a POST is always sent. Requests for a url that is
	// already being fetched wait for that fetch.
	public void Download(string url, IOManager.DownloadComplete callback, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
	{
		if(string.IsNullOrEmpty(url))
		{
			Loom.QueueOnMainThread(() => callback(url, "Download Manager: Download: The url is null or empty."));
			return;
		}

		Request request;
		lock(requests)
		{
			if(requests.TryGetValue(url, out request))
			{
				request.callbacks += callback;
				return;
			}

			request = new Request(url, callback);
			requests.Add(url, request);
		}

		if(httpMethod == CoreWebClient.HTTPMethod.POST)
		{
			// The answer depends on the body, so an answer kept from an earlier post is dropped.
			fileCacheManager.RemoveFile(url);
			StartDownload(request, fileCacheManager.GetSafeLocalFileLocation(url), httpMethod, postData);
			return;
		}

		if((connectivityStatus == ConnectivityStatus.NoConnectivity || connectivityStatus == ConnectivityStatus.Offline) && fileCacheManager.CheckCache(url))
		{
			Utilities.Log.Debug("Download Manager: Download: No connectivity, using the cached copy of " + url);
			Complete(url, null);
			return;
		}

		fileCacheManager.CheckCache(url, (cached, localPath) =>
		{
			if(cached)
				Complete(url, null);
			else
				StartDownload(request, localPath, httpMethod, postData);
		});
	}

	// The callback no longer waits for the url; once nothing waits for it, its download is cancelled.
	public void CancelCallback(string url, IOManager.DownloadComplete callback)
	{
		bool unwanted = false;

		lock(requests)
		{
			Request request;
			if(requests.TryGetValue(url, out request))
			{
				request.callbacks -= callback;
				unwanted = request.callbacks == null;
			}
		}

		if(unwanted)
			CancelDownload(url);
	}

	// Every callback waiting for the url gets GlobalDataKeys.IO.CANCELED.
	public void CancelDownload(string url)
	{
		Request request;
		lock(requests)
		{
			if(requests.TryGetValue(url, out request) && !request.downloading)
				requests.Remove(url);
			else
				request = null;
		}

		// Still checking the cache: nothing to stop yet. Otherwise the downloader answers with the cancel.
		if(request != null)
			Cancelled(request);
		else
			fileDownloader.CancelDownload(url);
	}

	public void CancelDownloads()
	{
		List<Request> checking;
		lock(requests)
		{
			checking = requests.Values.Where(request => !request.downloading).ToList();
			foreach(Request request in checking)
				requests.Remove(request.url);
		}

		fileDownloader.CancelDownloads();

		foreach(Request request in checking)
			Cancelled(request);
	}

	public void ClearCache()
	{
		fileCacheManager.ClearCache();
	}

	public string GetLocalPath(string path)
	{
		return fileCacheManager.GetLocalPath(path);
	}

	public void UpdateCacheLocalPath(string url, string localPath)
	{
		fileCacheManager.UpdateCacheLocalPath(url, localPath);
	}

	// Each pattern is matched against the device model; the urls of every matching pattern (same
	// index) are fetched into the cache ahead of use.
	public void EvaluateInitialCacheRequests(string[] patterns, string[][] urls)
	{
		string deviceModel = SystemInfo.deviceModel;

		for(int i = 0; i < patterns.Length && i < urls.Length; i++)
		{
			if(string.IsNullOrEmpty(patterns[i]) || urls[i] == null)
				continue;

			if(!Regex.IsMatch(deviceModel, patterns[i], RegexOptions.IgnoreCase))
				continue;

			Utilities.Log.Debug(string.Format("Download Manager: EvaluateInitialCacheRequests: \"{0}\" matches \"{1}\", caching {2} files.", deviceModel, patterns[i], urls[i].Length));

			foreach(string url in urls[i])
				Download(url, InitialCacheRequestComplete);
		}
	}

	private void InitialCacheRequestComplete(string url, string error)
	{
		if(!string.IsNullOrEmpty(error))
			Utilities.Log.Warning(string.Format("Download Manager: Initial cache request for \"{0}\" failed: {1}", url, error));
	}

	private void StartDownload(Request request, string localPath, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
	{
		lock(requests)
		{
			// Cancelled while the cache was being checked.
			if(!requests.ContainsKey(request.url) || requests[request.url] != request)
				return;

			request.downloading = true;
		}

		fileDownloader.CreateDownload(request.url, localPath, DownloadFinished, httpMethod, postData);
	}

	// Called by the downloader on the main thread.
	private void DownloadFinished(string url, CacheData finishedDownload, string error)
	{
		if(string.IsNullOrEmpty(error) && finishedDownload != null)
			fileCacheManager.AddFile(url, finishedDownload);

		Answer(url, error);
	}

	private void Complete(string url, string error)
	{
		Loom.QueueOnMainThread(() => Answer(url, error));
	}

	// Ends the request for the url and calls its merged callbacks.
	private void Answer(string url, string error)
	{
		Request request;
		lock(requests)
		{
			if(requests.TryGetValue(url, out request))
				requests.Remove(url);
		}

		if(request != null && request.callbacks != null)
			request.callbacks(url, error);
	}

	private void Cancelled(Request request)
	{
		Loom.QueueOnMainThread(() =>
		{
			if(request.callbacks != null)
				request.callbacks(request.url, GlobalDataKeys.IO.CANCELED);
		});
	}

	#endregion

	#region Loading

	public IEnumerator GetBytes(string path, IOManager.AssetReturned<byte[]> callback)
	{
		return Load(path, callback, www => www.bytes);
	}

	public IEnumerator GetText(string path, IOManager.AssetReturned<string> callback)
	{
		return Load(path, callback, www => www.text);
	}

	// A texture larger than maxTextureDimension on either side is scaled down, keeping its aspect.
	public IEnumerator GetTexture(string path, IOManager.AssetReturned<Texture2D> callback, int maxTextureDimension)
	{
		return Load(path, callback, www => LimitSize(www.texture, maxTextureDimension));
	}

	public IEnumerator GetAudioClip(string path, IOManager.AssetReturned<AudioClip> callback)
	{
		return Load(path, callback, www => www.audioClip);
	}

	// Hands back the target described by the JSON at the path; with removeFromCache the file
	// leaves the cache once read (a target answer is only good once).
	public IEnumerator GetTarget(string path, IOManager.AssetReturned<Target> callback, bool removeFromCache)
	{
		return Load(path, callback, www =>
		{
			string text = www.text;

			if(removeFromCache)
				fileCacheManager.RemoveFile(path);

			return ProcessTarget(text);
		});
	}

	public IEnumerator GetConfiguration(string path, IOManager.AssetReturned<Configuration> callback)
	{
		return Load(path, callback, www => serializationHandler.Deserialize<Configuration>(www.text));
	}

	public IEnumerator GetCard(string path, IOManager.AssetReturned<CardBase> callback)
	{
		return Load(path, callback, www => serializationHandler.Deserialize<CardBase>(www.text));
	}

	// At most maxCards cards, the first ones of the stream; 0 or less keeps them all.
	public IEnumerator GetCardStream(string path, int maxCards, IOManager.AssetReturned<CardBase[]> callback)
	{
		return Load(path, callback, www =>
		{
			CardBase[] cards = serializationHandler.Deserialize<CardBase[]>(www.text);

			if(cards != null && maxCards > 0 && cards.Length > maxCards)
				cards = cards.Take(maxCards).ToArray();

			return cards;
		});
	}

	// The identity ships with the app, in the streaming assets.
	public IEnumerator GetIdentity(IOManager.AssetReturned<Identity> callback)
	{
		string path = Path.Combine(Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.IDENTITY_JSON_FILE_NAME);

		return Load(path, callback, www => serializationHandler.Deserialize<Identity>(www.text));
	}

	// The pair holds the path and the callback.
	public IEnumerator GetLocalization(KeyValuePair<string, IOManager.AssetReturned<LocalizationConfig.Data>> args)
	{
		return Load(args.Key, args.Value, www => serializationHandler.Deserialize<LocalizationConfig.Data>(www.text));
	}

	// Hands back the main asset of the bundle at the path. Bundles asked for with getNext load one
	// after the other, each going on to the next queued one; the others load at once.
	public void GetAssetBundle(string path, IOManager.AssetReturned<UnityEngine.Object> callback, Action<IEnumerator> runCoroutine, bool getNext)
	{
		if(!getNext)
		{
			runCoroutine(LoadAssetBundle(path, callback));
			return;
		}

		assetBundleRequests.Enqueue(new AssetBundleRequest { path = path, callback = callback });

		if(!loadingAssetBundles)
		{
			loadingAssetBundles = true;
			runCoroutine(LoadQueuedAssetBundles());
		}
	}

	private IEnumerator LoadQueuedAssetBundles()
	{
		while(assetBundleRequests.Count > 0)
		{
			AssetBundleRequest request = assetBundleRequests.Dequeue();

			yield return LoadAssetBundle(request.path, request.callback);
		}

		loadingAssetBundles = false;
	}

	private IEnumerator LoadAssetBundle(string path, IOManager.AssetReturned<UnityEngine.Object> callback)
	{
		return Load(path, callback, www =>
		{
			// A packed bundle is unpacked first; a plain one comes back as it is.
			byte[] unpacked = PluginFactory.AssetBundleDecompressor.Decompress(www.bytes);

			if(unpacked == null)
				throw new IOException("The bundle could not be unpacked.");

			AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(unpacked);

			if(bundle == null)
				throw new IOException("The file is not an asset bundle.");

			UnityEngine.Object mainAsset = bundle.mainAsset;

			// The loaded asset stays alive; only the bundle's own data is let go.
			bundle.Unload(false);

			return mainAsset;
		});
	}

	// Reads the cached copy of a url, or a local file, through the engine and hands back what
	// read makes of it; the callback gets the path as asked for.
	private IEnumerator Load<T>(string path, IOManager.AssetReturned<T> callback, Func<WWW, T> read)
	{
		string localURL = GetLocalURL(path);

		if(localURL == null)
		{
			yield return null;

			callback(default(T), path, string.Format("Download Manager: Load: \"{0}\" is not in the cache.", path));
			yield break;
		}

		WWW www = new WWW(localURL);

		yield return www;

		T asset = default(T);
		string error = www.error;

		if(string.IsNullOrEmpty(error))
		{
			try
			{
				asset = read(www);
			}
			catch(Exception e)
			{
				error = string.Format("Download Manager: Load: Could not read \"{0}\": {1}", path, e.Message);
			}
		}

		www.Dispose();

		if(!string.IsNullOrEmpty(error))
			Utilities.Log.Warning(error);

		callback(asset, path, error);
	}

	// A file:// url for the path: as given when it is one, the file itself for a local path, and
	// the cached copy for a remote url (null when it is not cached).
	private string GetLocalURL(string path)
	{
		if(string.IsNullOrEmpty(path))
			return null;

		if(path.StartsWith(GlobalDataKeys.IO.Protocols.FILE))
			return path;

		if(!path.Contains("://") && Path.IsPathRooted(path))
			return GlobalDataKeys.IO.Protocols.FILE + path;

		string localPath = fileCacheManager.GetLocalPath(path);

		if(string.IsNullOrEmpty(localPath))
			return null;

		return localPath.StartsWith(GlobalDataKeys.IO.Protocols.FILE) ? localPath : GlobalDataKeys.IO.Protocols.FILE + localPath;
	}

	private static Texture2D LimitSize(Texture2D texture, int maxTextureDimension)
	{
		if(maxTextureDimension <= 0 || (texture.width <= maxTextureDimension && texture.height <= maxTextureDimension))
			return texture;

		float scale = (float)maxTextureDimension / Mathf.Max(texture.width, texture.height);
		int width = Mathf.Max(1, Mathf.RoundToInt(texture.width * scale));
		int height = Mathf.Max(1, Mathf.RoundToInt(texture.height * scale));

		Color[] pixels = new Color[width * height];
		for(int y = 0; y < height; y++)
		{
			for(int x = 0; x < width; x++)
				pixels[y * width + x] = texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
		}

		Texture2D scaled = new Texture2D(width, height, TextureFormat.RGBA32, false);
		scaled.SetPixels(pixels);
		scaled.Apply();

		UnityEngine.Object.Destroy(texture);

		return scaled;
	}

	#endregion

	#region Processing

	public Target ProcessTarget(string data)
	{
		return serializationHandler.Deserialize<Target>(data);
	}

	public string ProcessAnalyticProperties(System.Object data)
	{
		return serializationHandler.Serialize(data, true);
	}

	// Null when the answer is not the JSON the server sends.
	public ScreenshotResponse ProcessScreenshotResponse(string response)
	{
		try
		{
			return serializationHandler.Deserialize<ScreenshotResponse>(response);
		}
		catch(Exception e)
		{
			Utilities.Log.Warning(string.Format("Download Manager: ProcessScreenshotResponse: Could not read \"{0}\": {1}", response, e.Message));
			return null;
		}
	}

	#endregion

	#region Uploading

	// Posts the file as a multipart form, with the fields beside it (null values left out), on a
	// worker thread; the callback gets the server's answer on the main thread, or null on failure.
	public void UploadFile(string url, string filePath, string fileField, string mimeType, NameValueCollection fields, Action<string> callback)
	{
		ThreadPool.QueueUserWorkItem(delegate
		{
			string response = null;

			try
			{
				string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
				byte[] body;

				using(MemoryStream stream = new MemoryStream())
				{
					foreach(string key in fields.AllKeys)
					{
						if(fields[key] == null)
							continue;

						WriteText(stream, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, key, fields[key]));
					}

					WriteText(stream, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, fileField, Path.GetFileName(filePath), mimeType));

					byte[] file = File.ReadAllBytes(filePath);
					stream.Write(file, 0, file.Length);

					WriteText(stream, string.Format("\r\n--{0}--\r\n", boundary));

					body = stream.ToArray();
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = "POST";
				request.ContentType = "multipart/form-data; boundary=" + boundary;
				request.ContentLength = body.Length;

				using(Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(body, 0, body.Length);
				}

				using(WebResponse webResponse = request.GetResponse())
				using(StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
				{
					response = reader.ReadToEnd();
				}
			}
			catch(Exception e)
			{
				Utilities.Log.Error(string.Format("Download Manager: UploadFile: Uploading \"{0}\" to \"{1}\" failed: {2}", filePath, url, e.Message));
				response = null;
			}

			Loom.QueueOnMainThread(() => callback(response));
		});
	}

	private static void WriteText(Stream stream, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		stream.Write(bytes, 0, bytes.Length);
	}

	#endregion

	#region Key Store

	// The value is kept serialized in the player preferences under the key.
	public void WriteToKey(string key, System.Object data)
	{
		PlayerPrefs.SetString(key, serializationHandler.Serialize(data));
		PlayerPrefs.Save();
	}

	// The default value when nothing readable is kept under the key.
	public T ReadFromKey<T>(string key)
	{
		if(!PlayerPrefs.HasKey(key))
			return default(T);

		try
		{
			return serializationHandler.Deserialize<T>(PlayerPrefs.GetString(key));
		}
		catch(Exception e)
		{
			Utilities.Log.Warning(string.Format("Download Manager: ReadFromKey: Could not read the value of \"{0}\": {1}", key, e.Message));
			return default(T);
		}
	}

	#endregion
}
