// Stand-in for the Unity engine (UnityEngine): Debug, Time, PlayerPrefs, Application, Screen, SystemInfo, AndroidJavaClass,
// LayerMask, Input (with the location service), TouchScreenKeyboard and the attributes the scripts carry.
// Paths, screen size, language, layer names and the location are set by the host. Written from the callers
// in src/; see README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		static readonly object consoleLock = new object();

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			lock (consoleLock)
				Console.Out.WriteLine(prefix + text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static bool isDebugBuild { get { return true; } }

		public static void Break()
		{
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return new StackTrace(1, true).ToString();
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return EngineLoop.RealTime; } }
		public static float timeSinceLevelLoad { get { return time; } }

		internal static void Advance(float delta)
		{
			frameCount++;
			unscaledDeltaTime = delta;
			unscaledTime += delta;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	// Kept in PlayerPrefs.json under Application.persistentDataPath, written at each change and read back on the next run.
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly object storeLock = new object();
		static Store store;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath ?? ".", "PlayerPrefs.json"); }
		}

		static Store Current
		{
			get
			{
				if (store == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
		}

		static void Change(string key, Action<Store> change)
		{
			lock (storeLock)
			{
				Store s = Current;
				s.ints.Remove(key);
				s.floats.Remove(key);
				s.strings.Remove(key);
				change(s);
				Write();
			}
		}

		public static void SetInt(string key, int value) { Change(key, s => s.ints[key] = value); }
		public static void SetFloat(string key, float value) { Change(key, s => s.floats[key] = value); }
		public static void SetString(string key, string value) { Change(key, s => s.strings[key] = value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (storeLock)
			{
				int value;
				return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			lock (storeLock)
			{
				float value;
				return Current.floats.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			lock (storeLock)
			{
				string value;
				return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (storeLock)
				return Current.ints.ContainsKey(key) || Current.floats.ContainsKey(key) || Current.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Change(key, s => { });
		}

		public static void DeleteAll()
		{
			lock (storeLock)
			{
				store = new Store();
				loadedFrom = FilePath;
				Write();
			}
		}

		public static void Save()
		{
			lock (storeLock)
				if (store != null)
					Write();
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = Hugarian,
	}

	public static class Application
	{
		// Set by the host before the first frame.
		public static string dataPath { get; set; } = ".";
		public static string persistentDataPath { get; set; } = ".";
		public static string temporaryCachePath { get; set; } = ".";
		public static string streamingAssetsPath { get; set; } = ".";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static string version { get; set; } = "1.0";
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }

		// Quit does not end the host's process: the host reads this flag.
		public static bool QuitRequested { get; private set; }

		public static void Quit()
		{
			QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3,
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in device";
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-" + Environment.MachineName; } }
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
		public static string processorType { get { return "stand-in CPU"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "stand-in GPU"; } }
	}

	// A Java class of the phone: its static fields come from a table the host may fill, keyed
	// "class.FIELD"; android.os.Build's MANUFACTURER and MODEL default to the stand-in's device model.
	public class AndroidJavaClass
	{
		public static readonly Dictionary<string, object> staticFields = new Dictionary<string, object>();

		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public T GetStatic<T>(string fieldName)
		{
			object value;
			if (staticFields.TryGetValue(className + "." + fieldName, out value))
				return (T)value;
			if (className == "android.os.Build" && (fieldName == "MANUFACTURER" || fieldName == "MODEL"))
				return (T)(object)SystemInfo.deviceModel;
			return default(T);
		}
	}

	// Layer names come from a table that the host may fill; the first eight are Unity's built-in ones.
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		public static void SetLayerName(int layer, string name)
		{
			names[layer] = name;
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Menu = 319,
		Mouse0 = 323,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	// The host's touches and keys for the current frame.
	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3,
	}

	public struct LocationInfo
	{
		public LocationInfo(float latitude, float longitude)
		{
			this.latitude = latitude;
			this.longitude = longitude;
		}

		public float latitude { get; }
		public float longitude { get; }
	}

	// The device has location off unless the host turns it on and gives a fix.
	public sealed class LocationService
	{
		public bool isEnabledByUser { get; set; }
		public LocationInfo lastData { get; set; }
		public LocationServiceStatus status { get; private set; }

		public void Start()
		{
			status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsDown = new bool[3];
		static readonly bool[] buttonsUp = new bool[3];
		static Touch[] touches = new Touch[0];

		static Input()
		{
			EngineLoop.FrameEnded += ClearFrame;
		}

		public static LocationService location { get; } = new LocationService();
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return touches.Length; } }
		public static Touch[] touchesArray { get { return touches; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

		// Host side: what happens during the next frame.
		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
			keysUp.Add(key);
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !buttons[button])
				buttonsDown[button] = true;
			if (!pressed && buttons[button])
				buttonsUp[button] = true;
			buttons[button] = pressed;
		}

		public static void SetTouches(params Touch[] current)
		{
			touches = current ?? new Touch[0];
		}

		static void ClearFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			for (int i = 0; i < 3; i++)
				buttonsDown[i] = buttonsUp[i] = false;
		}
	}

	// The device's on-screen keyboard: a holder of its text and whether it is shown.
	public sealed class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}

	// Attributes the scripts carry; the engine reads SerializeField, NonSerialized and RequireComponent.

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}
}
