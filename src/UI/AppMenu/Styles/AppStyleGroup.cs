using System.Collections.Generic;
using UnityEngine;

namespace UI.AppMenu.Styles
{
	/// <summary>
	/// The app's style asset (_AppMenu/_Styles/appStyle): its colour styles by name. The UI configuration
	/// sets the colour of each UXWidgetStyle it names (StyleData).
	/// </summary>
	public class AppStyleGroup : ScriptableObject
	{
		public Dictionary<string, ScriptableObject> colors = new Dictionary<string, ScriptableObject>();
	}
}
