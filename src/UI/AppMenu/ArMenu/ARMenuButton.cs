/*
 * Steps the AR menu back one state per click, relying on enum order, and opens Tier1 when the menu
 * is Closed or lower; the menu is looked up again on each enable.
 */
using UI.Cards;
using UI.Cards.Lists;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
	public class ARMenuButton : MonoBehaviour, IHasOnClick
	{
		private ARMenu menu;
        public string AnalyticsNameOfInputType { get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; } }
        public string AnalyticsNameOfInput { get { return name; } }

		private void OnEnable()
		{
			menu = FindObjectOfType(typeof(ARMenu)) as ARMenu;
		}

		private void OnClick()
		{
			if(menu == null)
				Utilities.Log.Error("ARMenuButton: OnClick: Could not locate the ARMenu.");
			else
                menu.state = menu.state > ARMenuState.Closed ? menu.state - 1 : ARMenuState.Tier1;
		}
	}
}
