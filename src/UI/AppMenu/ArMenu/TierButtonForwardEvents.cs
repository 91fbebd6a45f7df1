/*
 * Passes its click on as an OnClick message to the configured target, if one is set, and reports
 * the GameObject name for analytics.
 */
using System;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
	public class TierButtonForwardEvents : MonoBehaviour, IHasOnClick
	{
		[SerializeField]
		private GameObject target;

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
	
		private void OnClick()
		{
		    if (target != null)
		    {
				target.SendMessage("OnClick",  SendMessageOptions.DontRequireReceiver);
		    }
		}
	}
}
