/*
 * Takes a screenshot on click, with a shutter sound, then opens it in the image review. The button
 * stays disabled until the screenshot callback arrives.
 */
using System;
using UI.AppMenu.ImageReview;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    public class TierButtonPhoto : MonoBehaviour, IHasOnClick
    {
        public AudioClip cameraShutter;

        private UIButton button;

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

        private void Awake()
        {
            button = GetComponentInChildren<UIButton>();
        }

        private void OnClick()
        {
            // Clicks during a UI transition are ignored.
            if (UIManager.Transitioning)
            {
                return;
            }

            if (cameraShutter != null)
            {
                AudioSource.PlayClipAtPoint(cameraShutter, Vector3.zero);
            }
            else
            {
                Utilities.Log.Warning("TierButtonPhoto: OnClick: Could not find the audio clip to play for click sound.");
            }

            // Disabled so repeated taps cannot start a second capture before PhotoFinished
            // re-enables it.
            button.isEnabled = false;

            ScreenShotTool.TakeScreenShot(true, PhotoFinished);
        }

        private void PhotoFinished(string screenShotPath)
        {
            // The callback's path is joined to persistentDataPath to form the file to review.
            string reviewPath = Application.persistentDataPath + "/" + screenShotPath;
            ReviewManager.ShowReview(reviewPath, "AR", ReviewType.Photo, null, null, null);

            button.isEnabled = true;
        }
    }
}
