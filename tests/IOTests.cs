using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// Downloads, the file cache, loads and the key store through IOManager as the booted app holds it; the
// configuration's pre-download group; connectivity from the pings.
public class IOTests
{
	static Backend WithFiles()
	{
		var backend = new Backend();
		Directory.CreateDirectory(Path.Combine(backend.Data, "files"));
		File.WriteAllText(Path.Combine(backend.Data, "files", "a.txt"), "page one");
		File.WriteAllBytes(Path.Combine(backend.Data, "files", "page.png"), new Texture2D(3, 2).EncodeToPNG());
		return backend;
	}

	// A run of the app to its menu; before it starts, what a run before it would have left.
	static ApplicationManager Boot(Backend backend, bool useLocalConfig = true, Action left = null)
	{
		AppScene.Prepare(backend == null ? 8642 : backend.Port);
		if (left != null)
			left();
		ApplicationManager app = AppScene.Create(useLocalConfig);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	static string Download(params string[] urls)
	{
		string error = null;
		bool done = false;
		IOManager.Download(urls, (requested, e) => { error = e; done = true; });
		Assert.True(EngineLoop.RunUntil(() => done, 10f));
		return error;
	}

	[Fact]
	public void DownloadsGoIntoTheCacheWhichAnswersTheNextRequestAndAMissingFileReportsItsError()
	{
		using (Backend backend = WithFiles())
		{
			Boot(backend);
			string text = backend.Url("files/a.txt"), image = backend.Url("files/page.png");

			Assert.True(string.IsNullOrEmpty(Download(text, image)));
			Assert.True(IOManager.CheckCache(text) && IOManager.CheckCache(image));
			Assert.Equal("page one", File.ReadAllText(IOManager.GetLocalPath(text)));
			Assert.True(string.IsNullOrEmpty(Download(text)));
			Assert.Equal(1, backend.Count("GET /files/a.txt"));
			Assert.False(string.IsNullOrEmpty(Download(backend.Url("files/missing.txt"))));

			Texture2D texture = null;
			IOManager.GetTexture(image, (t, url, e) => texture = t, 0);
			Assert.True(EngineLoop.RunUntil(() => texture != null, 5f));
			Assert.Equal(3, texture.width);
			Assert.Equal(2, texture.height);
			AppScene.End();
		}
	}

	[Fact]
	public void ALocalLoadCopiesAStreamingAssetOfASubfolderIntoTheCachePath()
	{
		using (var backend = new Backend())
		{
			Boot(backend);
			string loaded = null, error = "none";
			string dataSet = Path.Combine("QCAR", "EvmevanData", "DataSet", "EvmevanOceanFriends.xml");
			IOManager.LocalLoad(Path.Combine(Application.streamingAssetsPath, dataSet), (path, e) => { loaded = path; error = e; });
			Assert.True(EngineLoop.RunUntil(() => error != "none", 5f));
			Assert.Equal("file://" + Path.Combine(Application.temporaryCachePath, dataSet), loaded);
			AppScene.End();
		}
	}

	// A server on this machine that answers without a Content-Length, and never answers /wait.
	static TcpListener Lengthless()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					var reader = new StreamReader(client.GetStream());
					string request = reader.ReadLine();
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					if (request.Contains("/wait"))
						continue;
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n" + (request.StartsWith("HEAD") ? "" : "no length"));
					client.GetStream().Write(answer, 0, answer.Length);
					client.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		return listener;
	}

	// An answer without a length is kept whole; a url fetched again after it finished, while another download
	// still waits, is fetched again.
	[Fact]
	public void ADownloadWithoutALengthIsKeptAndOneFinishedIsMadeAgainWhileAnotherWaits()
	{
		TcpListener listener = Lengthless();
		using (var backend = new Backend())
		{
			Boot(backend);
			string server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
			var downloader = new FileDownloader(10000, 400);
			downloader.CreateDownload(server + "wait", Path.Combine(Application.temporaryCachePath, "wait"), (url, data, e) => { }, CoreWebClient.HTTPMethod.GET, null);
			foreach (string copy in new[] { "first", "second" })
			{
				string error = "none";
				downloader.CreateDownload(server + "page", Path.Combine(Application.temporaryCachePath, copy), (url, data, e) => error = e, CoreWebClient.HTTPMethod.GET, null);
				Assert.True(EngineLoop.RunUntil(() => error != "none", 5f), copy);
				Assert.Null(error);
				Assert.Equal("no length", File.ReadAllText(Path.Combine(Application.temporaryCachePath, copy)));
			}
			downloader.CancelDownloads();
			downloader.Dispose();
			AppScene.End();
		}
		listener.Stop();
	}

	// A flag set on a cached file, and a path update for a url not in the cache, leave a cache that the next start
	// loads whole.
	[Fact]
	public void ACacheFlagAndAPathUpdateOfAnUncachedUrlLeaveTheCacheForTheNextStart()
	{
		AppScene.Prepare();
		string downloads = Path.Combine(Application.temporaryCachePath, "downloads"), manifest = Path.Combine(Application.temporaryCachePath, "manifest.json");
		string url = "http://127.0.0.1/a.txt", file = Path.Combine(downloads, "a.txt");
		var cache = new FileCacheManager(downloads, manifest, new SerializationHandler());
		cache.Load();
		File.WriteAllText(file, "page one");
		cache.AddFile(url, new CacheData(null, 8, DateTime.UtcNow, DateTime.UtcNow, file));
		cache.SetCacheFlag(url, "seen", "yes");
		cache.UpdateCacheLocalPath("http://127.0.0.1/b.txt", file);

		var next = new FileCacheManager(downloads, manifest, new SerializationHandler());
		next.Load();
		Assert.True(next.CheckCache(url));
		Assert.Equal("yes", next.GetCacheFlag(url, "seen"));
		AppScene.End();
	}

	// The backend's configuration gets a group that pre-downloads its two files into persistent/Pages.
	static void AddPreDownloadGroup(Backend backend, int clearCacheIndex)
	{
		string path = Path.Combine(backend.Data, "configuration", "1.json");
		JObject configuration = JObject.Parse(File.ReadAllText(path));
		configuration["clearCacheIndex"] = clearCacheIndex;
		JToken books = configuration["managersData"].First(data => (string)data["#type"] == "EvmevanData");
		books["contentManagerSettings"]["PreDownloadData"] = JObject.FromObject(new
		{
			SubFolder = "Pages",
			DownloadCount = 1,
			assetPaths = new[] { backend.Url("files/a.txt"), backend.Url("files/page.png") }
		});
		File.WriteAllText(path, configuration.ToString());
	}

	[Fact]
	public void APreDownloadGroupHoldsTheDefaultStateUntilItsFilesAreInPlace()
	{
		using (Backend backend = WithFiles())
		{
			AddPreDownloadGroup(backend, 1);
			Boot(backend, false);
			string pages = Path.Combine(Application.persistentDataPath, "Pages");
			Assert.True(File.Exists(Path.Combine(pages, "a.txt")) && File.Exists(Path.Combine(pages, "page.png")));
			AppScene.End();
		}
	}

	// The next start clears the cache for the new clearCacheIndex and downloads the group again: the new copies
	// replace those in the subfolder, where the cache then finds them.
	[Fact]
	public void APreDownloadGroupStartedAgainAfterACacheClearTakesTheServersNewFiles()
	{
		using (Backend backend = WithFiles())
		{
			AddPreDownloadGroup(backend, 1);
			Boot(backend, false);
			string persistent = Application.persistentDataPath, cache = Application.temporaryCachePath;
			AppScene.End();

			AddPreDownloadGroup(backend, 2);
			// Newer than the first start's copy by more than the second that Last-Modified tells.
			File.SetLastWriteTimeUtc(Path.Combine(backend.Data, "configuration", "1.json"), DateTime.UtcNow.AddMinutes(1));
			File.WriteAllText(Path.Combine(backend.Data, "files", "a.txt"), "page one, new");
			Boot(backend, false, () => { Application.persistentDataPath = persistent; Application.temporaryCachePath = cache; });
			string copy = Path.Combine(persistent, "Pages", "a.txt");
			Assert.Equal("page one, new", File.ReadAllText(copy));
			Assert.Equal(copy, IOManager.GetLocalPath(backend.Url("files/a.txt")));
			Assert.DoesNotContain("IOException", AppScene.Log.ToString());
			AppScene.End();
		}
	}

	// Files cached by a start and changed on the backend since: the next start checks them at once (their headers
	// answer on worker threads) and fetches each anew.
	[Fact]
	public void CachedFilesOutOfDateAtOneStartAreAllFetchedAnew()
	{
		using (var backend = new Backend())
		{
			Boot(backend, false);
			string persistent = Application.persistentDataPath, cache = Application.temporaryCachePath;
			AppScene.End();

			string[] changed = { "localization/1", "cards/mobile_app/1", "content/targets/EnchantedForest_p1.json", "content/targets/EnchantedForest_p2.json", "content/targets/OceanFriends_p1.json", "content/targets/ColorAlive_p1.json" };
			foreach (string file in changed)
				File.SetLastWriteTimeUtc(Path.Combine(backend.Data, file.EndsWith(".json") ? file : file + ".json"), DateTime.UtcNow.AddMinutes(1));
			Boot(backend, false, () => { Application.persistentDataPath = persistent; Application.temporaryCachePath = cache; });
			Assert.True(EngineLoop.RunUntil(() => changed.All(file => backend.Count("GET /" + file) == 2), 10f));
			Assert.Equal(1, backend.Count("GET /configuration/1"));
			// The second start keeps what the first one cached.
			Assert.True(IOManager.CheckCache(backend.Url("configuration/1")));
			AppScene.End();
		}
	}

	// The app at full connectivity from its pings.
	static void BootConnected()
	{
		Boot(null);
		Assert.True(Reaches(ConnectivityStatus.FullConnectivity));
	}

	static bool Reaches(ConnectivityStatus status)
	{
		return EngineLoop.RunUntil(() => IOManager.GetConnectivityStatus() == status, 10f, 0.5f);
	}

	// True when connectivity falls while the pings fail.
	static bool FallsWithoutPings()
	{
		try
		{
			// An address the stand-in cannot parse: its echo fails at once, and nothing leaves this machine.
			Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", "no-address");
			return Reaches(ConnectivityStatus.NoConnectivity);
		}
		finally
		{
			Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", null);
		}
	}

	// A download's total from its headers can come after the download ended: it starts no rate sampling, whose zero
	// rate would turn connectivity off.
	[Fact]
	public void AProgressReportAfterItsDownloadEndedLeavesConnectivityFull()
	{
		BootConnected();
		using (var status = new DownloadStatus())
		{
			status.DownloadAdded("late");
			status.DownloadRemoved("late");
			status.DownloadUpdated("late", 0, 100, 0, 0);
			Assert.False(EngineLoop.RunUntil(() => IOManager.GetConnectivityStatus() != ConnectivityStatus.FullConnectivity, 2f));
			AppScene.End();
		}
	}

	// A download's rate report stops the pings from a timer thread, to be ended in the next frame; the downloads
	// ending before that frame start them again at once, and the pings go on to see connectivity fall.
	[Fact]
	public void PingsGoOnWhenADownloadRateStopsThemAndTheDownloadsEndInTheSameFrame()
	{
		BootConnected();
		var status = new DownloadStatus();
		status.DownloadAdded("rate");
		status.DownloadUpdated("rate", 100, 100, 0, 0);
		Assert.True(SpinWait.SpinUntil(() => status.DownloadRateInBytes > 0, 5000));
		status.DownloadRemoved("rate");
		Assert.True(FallsWithoutPings());
		AppScene.End();
	}

	[Fact]
	public void ConnectivityFallsAfterTheConfiguredFailedPingsAndComesBack()
	{
		BootConnected();
		Assert.True(FallsWithoutPings());
		Assert.Contains("The ping test has failed 3 times", AppScene.Log.ToString());
		Assert.True(Reaches(ConnectivityStatus.FullConnectivity));
		AppScene.End();
	}
}
