using UnityEngine;

namespace UI.AppMenu.ArMenu
{
	/// <summary>
	/// Relays the Activate and SetToClose messages to the ATier found in its children on enable.
	/// </summary>
	public class TierFowardEvents : MonoBehaviour
	{
		private ATier tier;

		private void OnEnable()
		{
			tier = GetComponentInChildren<ATier>();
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
