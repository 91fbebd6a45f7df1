/*
 * Moves the AR menu from Tier1 to Tier2 on click; in any other state the click does nothing.
 */
using System;
using UI.Cards;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    public class TierButtonShare : MonoBehaviour, IHasOnClick
    {
        private ARMenu arMenu;

		public String AnalyticsNameOfInputType
		{
			get
			{
				return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
			}
		}

		public String AnalyticsNameOfInput
		{
			get 
			{
				return name;
			}
		}
	
        private void Start()
        {
            // Needs an ARMenu above it, since OnClick uses the result.
            arMenu = NGUITools.FindInParents<ARMenu>(transform);
        }

        private void OnClick()
        {
            if (arMenu.state == ARMenuState.Tier1)
            {
                arMenu.state = ARMenuState.Tier2;
            }
        }
    }
}
