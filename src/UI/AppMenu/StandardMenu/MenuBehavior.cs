namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// Whether the app shows its standard menu. Set from the UI configuration by Data.Init; when it is
	/// false the home buttons give way to OpenSplashButton and the app goes to the splash or straight to AR.
	/// </summary>
	public static class MenuBehavior
	{
		private static bool shouldShow = true;

		public static bool ShouldShow
		{
			get { return shouldShow; }
			internal set { shouldShow = value; }
		}
	}
}
