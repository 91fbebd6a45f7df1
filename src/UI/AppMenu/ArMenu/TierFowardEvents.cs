using UnityEngine;

namespace UI.AppMenu.ArMenu
{
	/// <summary>
	/// Relays the Activate and SetToClose messages to the ATier found in its children on enable. The
	/// view element it sits on sends them too: Activate when its intro ends, SetToClose when its outro
	/// begins.
	/// </summary>
	public class TierFowardEvents : MonoBehaviour
	{
		private ATier tier;

		private ViewElement element;

		private void OnEnable()
		{
			tier = GetComponentInChildren<ATier>();
			element = GetComponent<ViewElement>();
			if (element != null)
			{
				element.on_begin_transition += BeginTransition;
				element.on_end_transition += EndTransition;
			}
		}

		private void OnDisable()
		{
			if (element != null)
			{
				element.on_begin_transition -= BeginTransition;
				element.on_end_transition -= EndTransition;
			}
		}

		private void BeginTransition()
		{
			if (element.transition_out == true)
			{
				SetToClose();
			}
		}

		private void EndTransition()
		{
			if (element.transition_out == false)
			{
				Activate();
			}
		}

		private void Activate()
		{
			tier.Activate();
		}

		private void SetToClose()
		{
			tier.SetToClose();
		}
	}
}
