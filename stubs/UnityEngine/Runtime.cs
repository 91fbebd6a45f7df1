// Stand-in for the Unity engine (UnityEngine): Debug, Time, PlayerPrefs, Application, Screen, SystemInfo, AndroidJavaClass,
// LayerMask, Input (with the location service), TouchScreenKeyboard and the attributes the scripts carry.
// Paths, screen size, language, layer names and whether location is on are set by the host. Written from the callers
// in src/; see README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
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
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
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
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return EngineLoop.RealTime; } }

		internal static void Advance(float delta)
		{
			frameCount++;
			unscaledTime += delta;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = 0f;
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
		public static void SetString(string key, string value) { Change(key, s => s.strings[key] = value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (storeLock)
			{
				int value;
				return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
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

		public static void Save()
		{
			lock (storeLock)
				if (store != null)
					Write();
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum SystemLanguage
	{
		English,
		Unknown,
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
		/// <summary>
		/// Fixed values in this stub, unlike Unity, which reports the platform, editor state and
		/// engine version it actually runs as.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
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
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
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
		/// <summary>
		/// Setting sleepTimeout or orientation only stores the value in this stub; in Unity it
		/// changes how the device's screen dims or turns.
		/// </summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		/// <summary>
		/// The refresh rate is always 60 here, unlike Unity, which reports the display's own rate.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in device";
		/// <summary>
		/// Fixed text and sizes in this stub, unlike Unity, which reads them from the device.
		/// </summary>
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
		public static string processorType { get { return "stand-in CPU"; } }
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
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3,
	}

	public struct LocationInfo
	{
		public float latitude { get; }
		public float longitude { get; }
	}

	// The device has location off unless the host turns it on; its fix is then (0, 0).
	public sealed class LocationService
	{
		public bool isEnabledByUser { get; set; }
		public LocationInfo lastData { get; set; }
		public LocationServiceStatus status { get; private set; }

		public void Start()
		{
			// Start moves straight to Running or Failed in this stub; Unity passes through
			// Initializing first, so a caller that waits while the status is Initializing stops
			// waiting at once here.
			status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		static Input()
		{
			EngineLoop.FrameEnded += ClearFrame;
		}

		public static LocationService location { get; } = new LocationService();
		public static Vector3 mousePosition { get; set; }

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		// The host presses no mouse button: its touches come through FingerGestures (TouchStandIn).
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		// Host side: what happens during the next frame.
		public static void PressKey(KeyCode key)
		{
			keysUp.Add(key);
		}

		static void ClearFrame()
		{
			keysUp.Clear();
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

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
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
}
