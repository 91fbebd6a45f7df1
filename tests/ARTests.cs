using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Vuforia;
using Xunit;

public class ARTests : IDisposable
{
	static readonly string Repo = FindRepo();
	Process server;
	ApplicationManager app;

	static string FindRepo()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}

	static void CopyTree(string from, string to, string port)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(to, file.Substring(from.Length + 1));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.WriteAllBytes(target, File.ReadAllBytes(file));
			if (file.EndsWith(".json") || Path.GetFileName(file) == "android")
				File.WriteAllText(target, File.ReadAllText(file).Replace("127.0.0.1:8642", "127.0.0.1:" + port));
		}
	}

	static void Set(object o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}

	ApplicationManager Boot()
	{
		string dir = TestRun.Start();
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		string port = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
		l.Stop();
		CopyTree(Path.Combine(Repo, "stubs/server/data"), Path.Combine(dir, "data"), port);
		CopyTree(Path.Combine(Repo, "src/StreamingAssets"), Path.Combine(dir, "StreamingAssets"), port);
		Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
		Resources.root = Path.Combine(Repo, "src/Resources");
		server = Process.Start(new ProcessStartInfo("python3", string.Format("{0} --port {1} --data {2}/data --keep {2}/received", Path.Combine(Repo, "stubs/server/server.py"), port, dir))
		{ UseShellExecute = false, RedirectStandardOutput = true });
		server.StandardOutput.ReadLine();

		// Vuforia starts once per process: a new run starts it again.
		typeof(ARManager).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		GameObject arCamera = new GameObject("ARCamera");
		arCamera.AddComponent<ComponentFactoryStarterBehaviour>();
		QCARBehaviour qcar = arCamera.AddComponent<QCARBehaviour>();
		new GameObject("Render Camera").AddComponent<__App._AR._Scanner.RenderCamera>();
		GameObject app = new GameObject("ApplicationManager");
		app.SetActive(false);
		ApplicationManager manager = app.AddComponent<ApplicationManager>();
		Set(manager, "arCamera", qcar);
		GameObject objectCamera = new GameObject("Object Camera");
		objectCamera.tag = "MainCamera";
		Set(manager, "objectCamera", objectCamera.AddComponent<Camera>());
		Set(manager, "guiCamera", new GameObject("GUI Camera").AddComponent<Camera>());
		Set(manager, "defaultLight", new GameObject("Directional light").AddComponent<Light>());
		Set(manager, "preloadUI", new string[0]);
		app.SetActive(true);
		Assert.True(EngineLoop.RunUntil(() => manager.State == ApplicationManager.ApplicationState.Menu, 20));
		return manager;
	}

	public void Dispose()
	{
		if (app != null)
		{
			// The app's own teardown: its managers, scanners and targets go with it.
			UnityEngine.Object.Destroy(app.gameObject);
			EngineLoop.RunFrames(3);
		}
		if (server != null && !server.HasExited)
			server.Kill();
		EngineLoop.Reset();
	}

	// Picks the book as its button does and opens the camera.
	void ScanBook()
	{
		app = Boot();
		EvmevanManager.Instance.ActivateDataset(EvmevanDataSet.EnchantedForest);
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
	}

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.activeInHierarchy;
	}

	static Target TargetOf(string page)
	{
		return EvmevanManager.Instance.CurrentTarget != null && EvmevanManager.Instance.CurrentTarget.Name == page ? EvmevanManager.Instance.CurrentTarget : null;
	}

	[Fact]
	public void ScanningAPageShowsItsFirstChapterAndFindsItAgain()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Assert.Equal("EnchantedForest_p1", GameObject.Find("Forest Friend").transform.parent.name);
		Assert.Equal(0, TargetOf("EnchantedForest_p1").CurrentChapter);

		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => !Shown("Forest Friend"), 5));
		Assert.Null(EvmevanManager.Instance.CurrentTarget);

		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
	}

	[Fact]
	public void CloudRecognitionFindsAPageOutsideTheDataSets()
	{
		ScanBook();
		CameraStandIn.ShowTarget("OceanFriends_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Ocean Friend"), 10));
		Assert.Equal("OceanFriends_p1", EvmevanManager.Instance.CurrentTarget.TargetID);
	}

	[Fact]
	public void LaunchButtonsChangeTheChapterAndGoBack()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Func<string, GameObject> button = image => UnityEngine.Object.FindObjectsOfType<ExperienceButton>().Where(b => b.name.Contains(image)).Select(b => b.gameObject).FirstOrDefault();

		UICamera.Click(button("Next"));
		Assert.True(EngineLoop.RunUntil(() => TargetOf("EnchantedForest_p1").CurrentChapter == 1 && button("Back") != null, 5));
		Assert.False(Shown("Forest Friend"));

		UICamera.Click(button("Back"));
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
		Assert.Equal(0, TargetOf("EnchantedForest_p1").CurrentChapter);
		Assert.False(TargetOf("EnchantedForest_p1").CanGoBack());
	}

	[Fact]
	public void TrackingEffectsShowScanningThenLoading()
	{
		ScanBook();
		Func<TrackingEffects.TrackingEffectBase> effect = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.TrackingEffectBase>();
		Func<TrackingEffects.EffectBehaviors.EffectBehaviorBase> bar = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.Galdarix.BarEffectBehavior>();
		Assert.True(EngineLoop.RunUntil(() => bar() != null && bar().IsActivated, 5));
		Assert.Equal(TrackingEffects.TrackingEffectBase.State.Scanning, effect().state);

		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state == TrackingEffects.TrackingEffectBase.State.DownloadStart, 5));
		Assert.Equal("EnchantedForest_p1", effect().transform.parent.name);
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
		Assert.Null(effect());

		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state == TrackingEffects.TrackingEffectBase.State.Scanning, 5));
	}
}
