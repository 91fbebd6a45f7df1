using UnityEngine;

namespace UI.AppMenu.Styles
{
	/// <summary>
	/// The scale of a group of app icons, kept as an asset under _AppMenu/_Styles/_IconScales; the UI
	/// configuration sets it (IconScaleData).
	/// </summary>
	public class UXAppIconStyle : ScriptableObject
	{
		public float scale = 1f;

		// A negative scale would mirror the icons.
		public void OnValidate()
		{
			scale = Mathf.Max(0f, scale);
		}
	}
}
