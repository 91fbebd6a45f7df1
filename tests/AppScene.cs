using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

// The scene the app boots from: the ApplicationManager object with the fields the scene gives it, over the
// repo's views (src/Resources) and a copy of its settings (src/StreamingAssets) pointed at the backend's port.
public static class AppScene
{
	public static readonly string Repo = FindRepo();

	// What the run logged (the app's logs and the device stand-in's lines), from Prepare to End.
	public static StringWriter Log = new LockedLog();

	// Written from the app's threads while a test reads it.
	sealed class LockedLog : StringWriter
	{
		public override void Write(char value) { lock (this) base.Write(value); }
		public override void Write(string value) { lock (this) base.Write(value); }
		public override void Write(char[] buffer, int index, int count) { lock (this) base.Write(buffer, index, count); }
		public override string ToString() { lock (this) return base.ToString(); }
	}

	static readonly TextWriter console = Console.Out;

	// The app's statics that a new process starts afresh; add a type whose statics break the next run.
	static readonly Type[] restarted = { typeof(ApplicationManager), typeof(UIManager), typeof(ConfigurationManager), typeof(ErrorSystem), typeof(ViewElementLoadingStatus), typeof(View), typeof(InputController), typeof(UI.AppMenu.CancelButton), typeof(Targets.TargetManager), typeof(Unibiller), typeof(PurchasableManager), typeof(ARManager), typeof(UI.AppMenu.ArMenu.TierButtonFlashlight), typeof(ReviewManager), typeof(UI.AppMenu.ArMenu.ScreenShotTool), typeof(UI.AppMenu.ImageReview.ButtonRetake) };

	static string FindRepo()
	{
		string dir = Path.GetDirectoryName(typeof(AppScene).Assembly.Location);
		while (!File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}

	// A fresh run (TestRun.Start) with the repo's views and settings; returns the run's folder.
	public static string Prepare(int port = 8642)
	{
		string dir = TestRun.Start();
		Resources.root = Path.Combine(Repo, "src", "Resources");
		Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
		CopyWithPort(Path.Combine(Repo, "src", "StreamingAssets"), Application.streamingAssetsPath, port);
		Scene.SetLayerNames();
		Log = new LockedLog();
		Console.SetOut(Log);
		return dir;
	}

	// The ApplicationManager object as the scene holds it (example/Scene.cs), made active (Awake runs); frames start it.
	public static ApplicationManager Create(bool useLocalConfig, params string[] preloadUI)
	{
		return Scene.CreateApplicationManager(useLocalConfig, preloadUI);
	}

	// Copies the folder; its JSON files name the given port for the backend's.
	public static void CopyWithPort(string source, string target, int port)
	{
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(target, file.Substring(source.Length + 1));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			if (file.EndsWith(".json"))
				File.WriteAllText(copy, File.ReadAllText(file).Replace("127.0.0.1:8642", "127.0.0.1:" + port));
			else
				File.Copy(file, copy);
		}
	}

	// Ends the run as the engine does when the app quits (Quit() itself kills the process), drops the scene, and
	// gives the app's statics the values a new process starts with.
	public static void End()
	{
		EngineLoop.SendApplicationQuit();
		foreach (ApplicationManager app in UnityEngine.Object.FindObjectsOfType<ApplicationManager>())
			UnityEngine.Object.Destroy(app.gameObject);
		EngineLoop.RunFrames(1);
		EngineLoop.Reset();
		foreach (Type type in restarted)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral)
				{
					// A timer of the ended run would fire into the next one, as no ended process does.
					var timer = field.GetValue(null) as System.Timers.Timer;
					if (timer != null)
						timer.Dispose();
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			if (type.TypeInitializer != null)
				type.TypeInitializer.Invoke(null, null);
		}
		Console.SetOut(console);
	}
}

// The backend stand-in (stubs/server/server.py) on a free port of 127.0.0.1, serving a copy of its data; stopped on Dispose.
public sealed class Backend : IDisposable
{
	readonly Process process;

	public readonly int Port;
	public readonly string Data;

	// The request lines it logged, e.g. "GET /configuration/1 HTTP/1.1" 200 -.
	public readonly List<string> Requests = new List<string>();

	// On the given port (one that FreePort gave), or on a free one.
	public Backend(int port = 0)
	{
		Port = port != 0 ? port : FreePort();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Data = Path.Combine(dir, "data");
		AppScene.CopyWithPort(Path.Combine(AppScene.Repo, "stubs", "server", "data"), Data, Port);
		var start = new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --data \"{2}\"", Path.Combine(AppScene.Repo, "stubs", "server", "server.py"), Port, Data))
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
			RedirectStandardError = true
		};
		process = Process.Start(start);
		process.ErrorDataReceived += (sender, e) =>
		{
			if (e.Data != null)
				lock (Requests)
					Requests.Add(e.Data);
		};
		process.BeginErrorReadLine();
		string line = process.StandardOutput.ReadLine();
		if (line == null || !line.Contains("serving"))
			throw new InvalidOperationException("The backend stand-in did not start: " + line);
	}

	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public string Url(string path)
	{
		return "http://127.0.0.1:" + Port + "/" + path;
	}

	// How many times it was asked for e.g. "GET /configuration/1".
	public int Count(string request)
	{
		lock (Requests)
			return Requests.Count(line => line.Contains("\"" + request + " "));
	}

	public void Dispose()
	{
		if (!process.HasExited)
			process.Kill();
		process.WaitForExit();
		process.Dispose();
	}
}
