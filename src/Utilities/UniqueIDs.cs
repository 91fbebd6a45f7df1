namespace Utilities
{
	// The device's ids, from the native plugin.
	public static class UniqueIDs
	{
		public static string VendorID
		{
			get { return PluginFactory.UtilityPlugins.VendorID; }
		}
	}
}
