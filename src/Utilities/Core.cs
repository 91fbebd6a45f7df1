using System;
using System.Collections;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Utilities
{
	// The app's core behaviour, added to the ApplicationManager's object: it owns the main thread's name,
	// the device's IP address and screenshots, and is the object the native plugin sends its messages to.
	public class Core : MonoBehaviour
	{
		// ConnectivityProvider and ErrorSystem compare the current thread's name with this.
		public const string MAIN_THREAD_NAME = "Galdarix Main Thread";

		private static Core instance;

		private static readonly IPResult ip = new IPResult();

		private Action onApplicationWillPause;

		public static Core Instance { get { return instance; } }

		// Never null; acquired (and its event set) once the address is known.
		public static IPResult ipAddress { get { return ip; } }

		// Raised with the native plugin's JSON result of a camera roll save.
		public event Action<string> saveImageCompleteEvent;

		// Called first thing on the main thread: names it, and makes Loom's host there so that work queued
		// from other threads runs.
		public static void InitMainThread()
		{
			Thread thread = Thread.CurrentThread;
			if (thread.Name == null)
			{
				thread.Name = MAIN_THREAD_NAME;
			}
			else if (thread.Name != MAIN_THREAD_NAME)
			{
				Log.Warning(string.Format("Core: InitMainThread: The main thread is already named \"{0}\".", thread.Name));
			}
			Loom host = Loom.Current;
		}

		public void Init(Action onApplicationWillPause)
		{
			this.onApplicationWillPause = onApplicationWillPause;
			PluginFactory.UtilityPlugins.UnityMessageTarget = gameObject;
			AcquireIPAddress();
		}

		// Once analytics exist, the native will-pause message also ends the analytics session.
		public void Init(IAnalyticsApp analytics)
		{
			onApplicationWillPause += analytics.LogSessionEnded;
		}

		// Writes a PNG of the screen, at the end of the frame, to persistentDataPath/fileName.
		public static IEnumerator TakeScreenShot(string fileName, Action onComplete)
		{
			yield return new WaitForEndOfFrame();

			Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			shot.Apply();
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), shot.EncodeToPNG());
			Destroy(shot);

			if (onComplete != null)
			{
				onComplete();
			}
		}

		public static string GetTimestampedScreenshotFilename()
		{
			return "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png";
		}

		// Saves the image at the path to the device's camera roll.
		public static void SaveImage(string path)
		{
			PluginFactory.UtilityPlugins.SaveImage(path);
		}

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		// Native message: the app is about to lose the foreground.
		private void ApplicationWillPause(string unused)
		{
			if (onApplicationWillPause != null)
			{
				onApplicationWillPause();
			}
		}

		// Native message: a camera roll save has finished.
		private void SaveImageComplete(string result)
		{
			if (saveImageCompleteEvent != null)
			{
				saveImageCompleteEvent(result);
			}
		}

		// The address of the device on its network, looked up on a worker thread; the loopback address
		// when the device has no other.
		private static void AcquireIPAddress()
		{
			if (ip.acquired)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				string address = "127.0.0.1";
				try
				{
					foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (network.OperationalStatus != OperationalStatus.Up || network.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						{
							continue;
						}
						foreach (UnicastIPAddressInformation unicast in network.GetIPProperties().UnicastAddresses)
						{
							if (unicast.Address.AddressFamily == AddressFamily.InterNetwork)
							{
								address = unicast.Address.ToString();
							}
						}
					}
				}
				catch (Exception e)
				{
					Log.Warning("Core: AcquireIPAddress: Could not list the network interfaces: " + e.Message);
				}
				ip.ip = address;
				ip.acquired = true;
				ip.aquiredEvent.Set();
			});
		}
	}
}
