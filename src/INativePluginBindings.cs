using UnityEngine;

// The phone's native plugin, as PluginFactory.UtilityPlugins gives it: all its services in one object.
public interface INativePluginBindings : IBundleVersion, IPrinting, IUniqueIDs, IMailAndSMS,
	IPresentations, ISharePanels, IAlertViews, IAnalytics, ILogging, INetworkUtilities,
	IMemory, IDeviceData
{
	bool GetCameraVideoPermission(bool ask);
	void RequestLocationPermission(bool alwaysOn);
	// The object the native side sends its messages to, by name.
	GameObject UnityMessageTarget { get; set; }
}
