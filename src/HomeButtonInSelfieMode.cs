/*
 * In either selfie menu state, a click takes selfie mode off the front camera and disables it. It
 * passes "Get More Stuff" and sets preIndexGetMore for a Preload target, then clears the stored
 * previous state.
 */
using UnityEngine;

public class HomeButtonInSelfieMode : MonoBehaviour 
{
	void OnClick()
	{
		if (UIManager.CurrentState == "SelfieModeWithoutCameraButton" || UIManager.CurrentState == "SelfieMode")
		{
			SelfieMode.Instance.UseFrontCam = false;

		    if (EvmevanManager.Instance.CurrentTarget != null && EvmevanManager.Instance.CurrentTarget.TargetID == "Preload")
		    {
		        SelfieMode.Instance.Disable("Get More Stuff");
                EvmevanManager.Instance.preIndexGetMore = true;
		    }
		    else
		    {
		        SelfieMode.Instance.Disable(true);
		    }
			
			SelfieMode.Instance.PreviousState = string.Empty;
		}
	}
}
