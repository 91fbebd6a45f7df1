/*
 * Holds one capture's width, height and bytes; the fields are readonly and set only by the
 * constructor.
 */
namespace UI.AppMenu.ArMenu
{
	public class ScreenShotValues
	{
		public readonly int width, height;
		public readonly byte[] bytes;
		
		public ScreenShotValues(int width, int height, byte[] bytes)
		{
			this.width  = width;
			this.height = height;
			this.bytes  = bytes;
		}
	}
}
