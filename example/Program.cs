using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

// The engine's part for the app: sets the app's folders, builds the scene (Scene.cs) and runs frames, about thirty
// a second, until told to quit. Lines typed on standard input stand for the user and the camera (README, "Start").
public static class Program
{
	const float FrameTime = 1f / 30f;
	static readonly string[] uiRoots = { "Element Root", "Experience UI Root", "PopUpHolder" };
	static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double waitUntil;

	// Optional arguments: the folder for the app's own data (example/data by default) and the app's settings
	// folder (src/StreamingAssets by default).
	public static void Main(string[] args)
	{
		string repo = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(repo, "Game.csproj")))
			repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
		string data = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(repo, "example", "data"));
		Application.dataPath = data;
		Application.persistentDataPath = Path.Combine(data, "persistent");
		Application.temporaryCachePath = Path.Combine(data, "cache");
		Application.streamingAssetsPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(repo, "src", "StreamingAssets"));
		Resources.root = Path.Combine(repo, "src", "Resources");
		Directory.CreateDirectory(Application.persistentDataPath);
		Directory.CreateDirectory(Application.temporaryCachePath);

		// A phone held upright, as the app is made for: the camera's image comes a quarter turn round (Vuforia stand-in).
		Screen.orientation = ScreenOrientation.Portrait;
		Screen.width = 720;
		Screen.height = 1280;
		Scene.SetLayerNames();
		Scene.CreateApplicationManager(false);
		Scene.CreateSceneObjects();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Enqueue(line);
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();

		double next = 0;
		while (true)
		{
			EngineLoop.Frame(FrameTime);
			string command;
			while (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryDequeue(out command))
			{
				if (command.Trim() == "quit")
				{
					EngineLoop.SendApplicationQuit();
					Console.Out.Flush();
					Environment.Exit(0);
				}
				try
				{
					Run(command.Trim());
				}
				catch (Exception e)
				{
					Console.WriteLine("Command failed: " + command + " (" + e.Message + ")");
				}
			}
			next += FrameTime;
			double ahead = next - clock.Elapsed.TotalSeconds;
			if (ahead > 0)
				Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
	}

	static void Run(string command)
	{
		int space = command.IndexOf(' ');
		string verb = space < 0 ? command : command.Substring(0, space);
		string rest = space < 0 ? "" : command.Substring(space + 1).Trim();
		string[] words = rest.Split(' ');
		Func<int, float> n = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (verb)
		{
			case "":
				break;
			case "screen":
				PrintScreen();
				break;
			case "click":
				GameObject target = Find(rest);
				if (target != null && !UICamera.Click(target))
					Console.WriteLine("Not clickable now: " + rest);
				break;
			case "scroll":
				string path = string.Join(" ", words.Skip(2).ToArray());
				GameObject dragged = Find(path);
				if (dragged != null && !UICamera.Drag(dragged, new Vector2(n(0), n(1))))
					Console.WriteLine("Not draggable now: " + path);
				break;
			case "type":
				UIInput input = uiRoots.Select(GameObject.Find).Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<UIInput>()).FirstOrDefault();
				if (input == null)
					Console.WriteLine("No text field on screen");
				else
					input.value = rest;
				break;
			case "tap":
				TouchStandIn.Tap(new Vector2(n(0), n(1)));
				break;
			case "drag":
				TouchStandIn.Drag(new Vector2(n(0), n(1)), new Vector2(n(2), n(3)), words.Length > 4 ? (int)n(4) : 10);
				break;
			case "swipe":
				TouchStandIn.Swipe(new Vector2(n(0), n(1)), (FingerGestures.SwipeDirection)Enum.Parse(typeof(FingerGestures.SwipeDirection), words[2], true));
				break;
			case "pinch":
				TouchStandIn.Pinch(new Vector2(n(0), n(1)), n(2), words.Length > 3 ? (int)n(3) : 10);
				break;
			case "show":
				Vuforia.CameraStandIn.ShowTarget(rest);
				break;
			case "hide":
				if (rest == "")
					Vuforia.CameraStandIn.HideAllTargets();
				else
					Vuforia.CameraStandIn.HideTarget(rest);
				break;
			case "image":
				if (!Vuforia.CameraStandIn.SetCameraImage(rest == "" ? null : Path.GetFullPath(rest)))
					Console.WriteLine("Not a readable image: " + rest);
				break;
			case "pause":
				EngineLoop.SendApplicationPause(true);
				break;
			case "resume":
				EngineLoop.SendApplicationPause(false);
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				break;
			case "button":
				if (GUI.LastFrame.Contains("button: " + rest))
					GUI.PressButton(rest);
				else
					Console.WriteLine("No such button on screen: " + rest);
				break;
			case "wait":
				waitUntil = clock.Elapsed.TotalSeconds + n(0);
				break;
			default:
				Console.WriteLine("Unknown command: " + command + " (see README, \"Start\")");
				break;
		}
	}

	// An active object by its path as the screen prints it (names may hold a slash), or by its name.
	static GameObject Find(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go == null)
			go = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => PathOf(t) == path).Select(t => t.gameObject).FirstOrDefault();
		if (go == null)
			Console.WriteLine("No such object on screen: " + path);
		return go;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	// The active objects under the UI roots and those on the 3D GUI layer (buttons in the AR world), one a line by
	// path, with their labels' texts and whether they take a click (a button, enabled or not); then what OnGUI drew.
	static void PrintScreen()
	{
		Console.WriteLine("== screen (menu " + UIManager.CurrentState + (UIManager.Transitioning ? ", changing" : "") + ")");
		foreach (string root in uiRoots)
		{
			GameObject go = GameObject.Find(root);
			if (go != null)
				Print(go.transform, root);
		}
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.gameObject.layer == Scene.GUI3DLayer && (t.parent == null || t.parent.gameObject.layer != Scene.GUI3DLayer))
				Print(t, PathOf(t));
		foreach (string drawn in GUI.LastFrame)
			Console.WriteLine("OnGUI " + drawn);
		Console.WriteLine("== end of screen");
	}

	static void Print(Transform t, string path)
	{
		string line = path;
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
			line += " \"" + label.text + "\"";
		UIButton button = t.GetComponent<UIButton>();
		Collider collider = t.GetComponent<Collider>();
		if (button != null || t.gameObject.GetComponents<MonoBehaviour>().Any(b => b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
			line += (button != null && !button.isEnabled) || (collider != null && !collider.enabled) ? " [button, disabled]" : " [button]";
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf)
				Print(t.GetChild(i), path + "/" + t.GetChild(i).name);
	}
}
