namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// The standard menu settings of the UI configuration ("standardMenuData"). The flag is a hide flag so
	/// that a missing entry keeps the menu.
	/// </summary>
	public class Data
	{
		public bool hideMenu = false;

		public void Init()
		{
			MenuBehavior.ShouldShow = !hideMenu;
		}
	}
}
