namespace Utilities
{
	// The device's printing, through the native plugin: images and PDFs.
	public static class Printing
	{
		public static void PrintImage(string path)
		{
			PluginFactory.UtilityPlugins.PrintImage(path);
		}
	}
}
