/*
 * Shows the selected help page's overlay. Start polls each frame until ScreenCapture has both an
 * instance and a selected page, then downloads that page's overlay. The first returned path is
 * loaded as a texture into mySprite, after which the capture button is shown; failures at either
 * step are only logged.
 */
using UnityEngine;
using System.Collections;

public class Overlay : MonoBehaviour {
    public UITexture mySprite;

	
	IEnumerator  Start () 
	{
		while (ScreenCapture.selectedPage == null || ScreenCapture.instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		IOManager.Download(ScreenCapture.selectedPage.OverlayPath, this.DownloadFinished);
		
	}

    void DownloadFinished(string[] resourcePaths, string error)
    {
		if (string.IsNullOrEmpty(error))
        {
			IOManager.GetTexture(resourcePaths[0],this.ReceiveThumbnailTexture,2000);
		}
		else
		{
			Debug.LogError("Overlay: DownloadFinished: ERROR = " + error);
        }
    }

	private void ReceiveThumbnailTexture(Texture2D t, string url, string error)
	{
		if (string.IsNullOrEmpty(error))
		{
			mySprite.mainTexture = t;
			ScreenCapture.instance.captureButton.gameObject.SetActive (true);
		}
		else
		{
			Debug.LogError("PrintableThumbnail: ReceiveThumbnailTexture: ERROR = " + error);
		}
	}
}
