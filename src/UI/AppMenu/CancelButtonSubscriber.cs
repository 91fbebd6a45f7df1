using UnityEngine;

namespace UI.AppMenu
{
	/// <summary>
	/// While enabled, it is on the cancel stack of CancelButton: a cancel press changes the menu state to
	/// menuState. Leaving it disabled takes it off the stack.
	/// </summary>
	public class CancelButtonSubscriber : MonoBehaviour
	{
		public string menuState;

		private bool subscribed = false;

		private void OnEnable()
		{
			CancelButton.AddCancelSubscriber(this, OnCancel);
			subscribed = true;
		}

		private void OnDisable()
		{
			// CancelButton takes the entry off before it calls OnCancel, so it is removed only if still there.
			if (subscribed)
			{
				subscribed = false;
				CancelButton.RemoveCancelSubscriber(this);
			}
		}

		private void OnCancel()
		{
			subscribed = false;
			if (!string.IsNullOrEmpty(menuState))
			{
				UIManager.ChangeMenuState(menuState);
			}
		}
	}
}
