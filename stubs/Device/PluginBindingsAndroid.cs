// Stand-in for the phone's native plugin (PluginBindingsAndroid, the Android counterpart of
// src/PluginBindingsiOS.cs): permissions are granted; alerts, web pages, videos, share sheets and
// printing are printed as one line each; images saved to the camera roll or printed are copied into a
// folder under the app's data folder; ids are made once and kept there. Written from the callers in
// src/; see README.
using System;
using System.IO;
using GlobalDataKeys;
using UnityEngine;

public class PluginBindingsAndroid : NativePluginBindingsBase, INativePluginBindings
{
	// Folders under Application.persistentDataPath.
	public const string CAMERA_ROLL_FOLDER = "CameraRoll";
	public const string PRINTED_FOLDER = "Printed";
	public const string IDS_FOLDER = "DeviceIds";

	// The device's language, as Android names its locale; the host may change it.
	public static string Locale = "en_US";

	private static readonly object idsLock = new object();

	private GameObject unityMessageTarget;

	// The stand-in runs on the Android runtime (ART).
	public static bool IsAndroidArt()
	{
		return true;
	}

	private static void Print(string what, params object[] values)
	{
		UnityEngine.Debug.Log("Device: " + what + ": " + string.Join(" | ", Array.ConvertAll(values, v => v == null ? "" : v.ToString())));
	}

	// Copies the file into the folder under the app's data folder; the copy's path, or null.
	private static string CopyInto(string folder, string path)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			UnityEngine.Debug.LogError("Device: No file at \"" + path + "\".");
			return null;
		}
		string directory = Path.Combine(Application.persistentDataPath, folder);
		Directory.CreateDirectory(directory);
		string copy = Path.Combine(directory, Path.GetFileName(path));
		File.Copy(path, copy, true);
		return copy;
	}

	private static string KeptId(string name)
	{
		string directory = Path.Combine(Application.persistentDataPath, IDS_FOLDER);
		string file = Path.Combine(directory, name);
		lock (idsLock)
		{
			if (!File.Exists(file))
			{
				Directory.CreateDirectory(directory);
				File.WriteAllText(file, Guid.NewGuid().ToString());
			}
			return File.ReadAllText(file).Trim();
		}
	}

	// NativePluginBindingsBase

	public override bool GetCameraVideoPermission(bool ask)
	{
		return true;
	}

	public override void RequestLocationPermission(bool alwaysOn)
	{
		Print("Location permission", "granted");
	}

	public override string StreamingAssetsPath
	{
		get { return Application.streamingAssetsPath; }
	}

	public override string ApplicationCachePath
	{
		get { return Application.temporaryCachePath; }
	}

	public override GameObject UnityMessageTarget
	{
		get { return unityMessageTarget; }
		set { unityMessageTarget = value; }
	}

	public override void Shutdown()
	{
		Print("Shutdown");
	}

	// IPrinting

	public void PrintImage(string imagePath)
	{
		Print("Print", imagePath, CopyInto(PRINTED_FOLDER, imagePath));
	}

	public void SaveImage(string imagePath, Action<bool> completionHandler = null)
	{
		string copy = CopyInto(CAMERA_ROLL_FOLDER, imagePath);
		Print("Save to camera roll", imagePath, copy);
		if (completionHandler != null)
		{
			completionHandler(copy != null);
		}
	}

	// IUniqueIDs

	public string VendorID
	{
		get { return KeptId("vendor"); }
	}

	public string AdvertiserID
	{
		get { return KeptId("advertiser"); }
	}

	// IPresentations

	public void PresentWebPage(string url, string shareMessage, ShareType shareTypes, bool showControls, int viewId)
	{
		Print("Web page", url, shareMessage, shareTypes);
	}

	public void PresentYoutube(string videoID, int outsideEventID)
	{
		Print("YouTube video", videoID);
	}

	public void PresentVimeo(string videoID, int outsideEventID)
	{
		Print("Vimeo video", videoID);
	}

	// ISharePanels

	public void ShowSharePanelForMessage(string shareMessage, string subject, ShareType shareMethods, int viewId)
	{
		Print("Share", shareMessage, subject, shareMethods);
	}

	public void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL, ShareType shareMethods, int viewId)
	{
		Print("Share", shareURL, shareMessage, subject, mediaURL, shareMethods);
	}

	public void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL, ShareType shareMethods, int viewId)
	{
		Print("Share", imagePath, shareMessage, subject, mediaURL, shareMethods);
	}

	public void ShowSharePanelForURLAndImage(string shareURL, string imagePath, string shareMessage, string subject, ShareType shareMethods, int viewId)
	{
		Print("Share", shareURL, imagePath, shareMessage, subject, shareMethods);
	}

	// IAlertViews

	public void ShowAlertWithTitleAndMessage(string title, string message)
	{
		Print("Alert", title, message);
	}

	// As Android's ConnectivityManager names the active network.
	public string ActiveNetworkType
	{
		get
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					return "WIFI";
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					return "MOBILE";
				default:
					return "NONE";
			}
		}
	}

	// IDeviceData

	public string UserPreferredLanguage
	{
		get { return Locale; }
	}

	// The stand-in phone has no SIM card.
	public string CarrierName
	{
		get { return string.Empty; }
	}
}
