using System.IO;
using UnityEngine;
using UI.AppMenu.ArMenu;

// Each fire takes a screenshot without the GUI; when it is written, lastScreenshotPath is its full path
// (UIScreenshotTexture shows it).
public abstract class TakeScreenshotReactorImpl : FireReactorBase
{
	public static string lastScreenshotPath;

	public override void Fire()
	{
		ScreenShotTool.TakeScreenShot(true, delegate(string fileName)
		{
			lastScreenshotPath = Path.Combine(Application.persistentDataPath, fileName);
			Log(GetType().ToString() + " [" + GetInstanceID() + " ]- Screenshot saved: " + lastScreenshotPath);
		});
	}
}
