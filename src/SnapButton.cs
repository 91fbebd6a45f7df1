using System.Collections.Generic;
using UnityEngine;
using UI.AppMenu.ArMenu;
using UI.AppMenu;
using UI.AppMenu.ImageReview;


/*
 * Listens to when the camera button is pressed and calls method for taking picture.
 */ 
public class SnapButton : MonoBehaviour {

	void OnClick()
	{
		// The analytics state is read after the capture call, and the capture completes later
		// through PhotoFinished.
		ScreenShotTool.TakeScreenShot(true, PhotoFinished);

		// Log camera capture command
		if (UIManager.CurrentState == "SelfieMode" || UIManager.CurrentState == "SelfieModeWithoutCameraButton")
		{
			ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, gameObject.name, new Dictionary<string, object> { {"cameraState", "selfieMode"} });
		}
		else
		{
			ApplicationManager.Instance.AnalyticsReporter.LogMenuButtonPressed(AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME, gameObject.name, new Dictionary<string, object> { {"cameraState", "normalMode"} });
		}
	}

	// Photo has been taken and saved. Open Image Review for user to approve.
	private void PhotoFinished(string screenShotPath)
	{
        // The path passed in is relative, so it is joined to persistentDataPath.
        ReviewManager.ShowReview(string.Format("{0}/{1}", Application.persistentDataPath, screenShotPath), UIManager.CurrentState, ReviewType.Photo, null, EvmevanManager.Instance.CurrentTarget, "AR");
    }
}
