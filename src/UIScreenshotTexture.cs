/*
 * Fills the texture with the last saved screenshot, loaded from disk whenever no texture is set.
 */
using UnityEngine;
using System.Collections;

public class UIScreenshotTexture : UITexture {
	bool loadingScreenshot = false;

	protected override void OnUpdate() {
		base.OnUpdate();

		// The flag stops another load from starting while a load is running.
		if(this.mainTexture == null && !loadingScreenshot) {
			loadingScreenshot = true;
			StartCoroutine("LoadScreenshot");
			return;
		}
	}

	IEnumerator LoadScreenshot() {
		string path = "file://" + TakeScreenshotReactorImpl.lastScreenshotPath;
		WWW loadScreenshot = new WWW(path);
		yield return loadScreenshot;
		if(string.IsNullOrEmpty(loadScreenshot.error))
		{
			this.mainTexture = loadScreenshot.texture;
		}
		else
		{
			Debug.LogError("Screenshot loading error " + path + " " + loadScreenshot.error);
			// A placeholder keeps mainTexture non-null, so a failed load is not retried every
			// frame.
			this.mainTexture = new Texture2D (100, 100);
		}

		loadingScreenshot = false;
	}
}
