/*
 * Captures screenshots through a static entry point. It raises the in-progress flag, adds a fresh
 * tool to a new "ScreenShot" GameObject, copies the options onto it and starts TakeShot. TakeShot
 * can hide the GUI layer's camera during capture and hands a timestamped filename to
 * Core.TakeScreenShot. Its completion callback shows the camera again and passes the filename to
 * the caller.
 */
using System;
using UnityEngine;
using System.Collections;
using Utilities;

namespace UI.AppMenu.ArMenu
{
	/// <summary>
	/// The approved capture tool for taking screenshots.
	/// </summary>
	public class ScreenShotTool : MonoBehaviour
	{
		/// <summary>
		/// Is a screenshot opperation in progress?
		/// </summary>
		/// <value><c>true</c> if took screen shot; otherwise, <c>false</c>.</value>
		public static bool TookScreenShot { get { return(tookScreenShot); } }
		private static bool tookScreenShot = false;

		private bool deactivateGUICamera = false;
		private Action<string> finishedEvent = null;

		public static void TakeScreenShot(bool deactivateGUICamera, Action<string> finishedEvent)
		{
			tookScreenShot = true;
			
			GameObject host = new GameObject("ScreenShot");
			ScreenShotTool tool = host.AddComponent<ScreenShotTool>();
			tool.deactivateGUICamera = deactivateGUICamera;
			tool.finishedEvent = finishedEvent;
			tool.StartCoroutine("TakeShot");
		}
		
		private IEnumerator TakeShot()
		{
			// The camera is held in the callback's closure, so the same instance hidden here is
			// re-enabled after capture; it stays null when hiding was not requested.
			Camera guiCamera = deactivateGUICamera ? NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI")) : null;

            if (guiCamera != null)
                guiCamera.gameObject.SetActive(false);

            string timestampedName = Core.GetTimestampedScreenshotFilename();
            Log.Debug("screenshot with filename: " + timestampedName);
			yield return StartCoroutine(Core.TakeScreenShot(timestampedName, delegate() {
                if (guiCamera != null)
					guiCamera.gameObject.SetActive(true);

				if (finishedEvent != null)
				{
					finishedEvent(timestampedName);
					tookScreenShot = false;
				}
			}));
		}
	}
}
