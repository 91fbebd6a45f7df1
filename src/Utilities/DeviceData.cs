namespace Utilities
{
	// The device's paths, permissions and carrier, from the native plugin.
	public static class DeviceData
	{
		public static string StreamingAssetsPath
		{
			get { return PluginFactory.UtilityPlugins.StreamingAssetsPath; }
		}

		public static string ApplicationCachePath
		{
			get { return PluginFactory.UtilityPlugins.ApplicationCachePath; }
		}

		public static string CarrierName
		{
			get { return PluginFactory.UtilityPlugins.CarrierName; }
		}

		// True when the app may use the camera; with ask, the user is asked if they have not answered yet.
		public static bool GetCameraVideoPermission(bool ask)
		{
			return PluginFactory.UtilityPlugins.GetCameraVideoPermission(ask);
		}
	}
}
