namespace Utilities
{
	// The device's alerts, through the native plugin.
	public static class AlertViews
	{
		public static void ShowAlertWithTitleAndMessage(string title, string message)
		{
			PluginFactory.UtilityPlugins.ShowAlertWithTitleAndMessage(title, message);
		}
	}
}
