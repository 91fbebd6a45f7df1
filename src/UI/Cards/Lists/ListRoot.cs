using UnityEngine;

namespace UI.Cards.Lists
{
	/// <summary>
	/// The root of the card lists. The camera that draws them (on this object or below it) is shared as
	/// guiCamera so that other screens, such as the splash on pause, can switch it off and on.
	/// </summary>
	public class ListRoot : MonoBehaviour
	{
		public static Camera guiCamera { get; private set; }

		private void Awake()
		{
			guiCamera = GetComponentInChildren<Camera>();
		}

		private void OnDestroy()
		{
			guiCamera = null;
		}
	}
}
