/*
 * Turns a camera snapshot into a fail-safe character. The static instance and selectedPage are
 * shared with Overlay, which waits for both before showing the capture button. A click with a page
 * selected renders the scene through a temporary copy of the main camera, crops the band inside
 * the overlay, scales it to 512 by 512 and fetches the page's target data. That target gets the
 * image, is activated, made current and moved to chapter 1, after which fail-safe character mode
 * starts; disabling clears selectedPage.
 */
using UnityEngine;
using System.Collections;

public class ScreenCapture : MonoBehaviour
{
	public static ScreenCapture instance = null;
	public Camera MainCamera;
	public UIButton captureButton;
	public static Texture2D saveTex;
	public GameObject testPlane;
	public static PageHelperItem selectedPage = null;
	public CharacterSaveData character;
	
	public string bookID = "Skylanders";
	
	public Overlay overlay;
	
	public UITexture screen_size;
	
	public GameObject overlay_marker, screen_marker;

    Target currentTarget;

    /// <summary>
    /// Set on the first accepted click and cleared only in OnEnable, so one capture runs per
    /// enable.
    /// </summary>
    bool isClicked;

    /// <summary>
    /// Placeholder object the target is initialized on, kept until chapter 1 finishes.
    /// </summary>
    GameObject DummyGO;
	
	void OnEnable()
	{
		instance = this;
        isClicked = false;
		MainCamera = Camera.main;
	}
	
	void OnDisable()
	{
		selectedPage = null;
	}
	
	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
		//Switch between InstructionB text based on internet connectivity.
		GameObject label = GameObject.Find ("AlignPictureLabel");
		
		if (label != null)
		{
			UILocalizeAndSetFont localizeComponent = label.GetComponent<UILocalizeAndSetFont> ();
			UILocalize uiLocalizeComponent = label.GetComponent<UILocalize> ();
			if (uiLocalizeComponent != null && localizeComponent != null)
			{
				
				// An unknown connectivity status counts as offline.
				if (IOManager.IsDisconnectedFromNetwork || IOManager.GetConnectivityStatus() == ConnectivityStatus.UnknownConnectivity)
				{
					// InstructionB - Detected no Network state
					localizeComponent.key = "failsafeAlignNoInternetText";
				} 
				else
				{
					// InstructionB - Detected Network state
					localizeComponent.key = "failsafeAlignInternetText";
                }

				// UILocalize gets the same key, and its text is looked up right away.
				uiLocalizeComponent.key = localizeComponent.key;
                uiLocalizeComponent.value = Localization.Get(uiLocalizeComponent.key);
			}
		
		}
	}

    public void OnClick()
    {
        // With no page chosen, the click just returns to AR.
        if (selectedPage == null)
        {
			UIManager.ChangeMenuState("AR");
            return;
        }

        if (captureButton != null)
        {
            // The button is disabled before the repeat check, so it stays off after any click.
            captureButton.isEnabled = false;
        }

        if (isClicked)
        {
            return;
        }
        isClicked = true;
		
        StartCoroutine(TakeScreenShot(Screen.width, Screen.height));
    }

    private Texture2D ScaleTexture(Texture2D imageIn, int targetWidth, int targetHeight)
    {
        // The result has a mip chain; Apply below rebuilds the lower levels from level 0.
        Texture2D result = new Texture2D(targetWidth, targetHeight, imageIn.format, true);
        Color[] rpixels = result.GetPixels(0);
        // Both factors reduce to 1 / target size, a step in normalized coordinates. Output pixel
        // px maps to column px % targetWidth and row px / targetWidth, so with width 512, px 1030
        // samples (6/512, 2/512).
        float incX = (1.0f / imageIn.width) * ((float)imageIn.width / targetWidth);
        float incY = (1.0f / imageIn.height) * ((float)imageIn.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = imageIn.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    IEnumerator TakeScreenShot(int width, int height)
    {
        // We should only read the screen buffer after rendering is complete
		yield return new WaitForEndOfFrame();
		
        // A 24-bit depth buffer lets the copied camera render with depth testing.
        var captureTexture = new RenderTexture (width,height,24);
		RenderTexture.active = captureTexture;
		
        //create tmp camera to render screen; cannot render screen by main camera
        GameObject tempCamera = new GameObject();
        tempCamera.AddComponent<Camera>();

        //copy setting from main camera
        tempCamera.camera.CopyFrom(MainCamera);

        tempCamera.camera.rect = new Rect(0, 0, 1, 1);//set temp Camera to full screen output
        tempCamera.camera.targetTexture = captureTexture; //set render output to temp texture
        tempCamera.camera.Render();
        // RenderTexture.active still points at captureTexture, which ReadPixels reads below.
        tempCamera.camera.targetTexture = null;
			
		// Each marker sits at half its widget's width, so their x difference over the screen
		// widget's full width is the fraction trimmed from each side.
		overlay_marker.transform.position = new Vector3(overlay.mySprite.width / 2, 0, 0);
		screen_marker.transform.position = new Vector3(screen_size.width / 2, 0, 0);
		// Fixed bands: 23% is trimmed from the bottom and 32% from the top. On a 1920-high screen
		// that is 441 and 614 pixels, leaving 865.
		float crop_bottom = height * .23f;
		float crop_top = height * .32f;

		// A 1080-wide screen widget and a 720-wide overlay put the markers at 540 and 360, giving
		// (540 - 360) / 1080 ≈ 0.167. On a 1080-pixel screen that trims 180 pixels per side,
		// leaving 720.
		float percent_crop =
		(screen_marker.transform.position.x - overlay_marker.transform.position.x
		 ) / (screen_marker.transform.position.x * 2);
		float crop_sides = width * percent_crop;

        saveTex = new Texture2D(width - ((int)crop_sides * 2), height - (int)crop_top - (int)crop_bottom);
		// ReadPixels counts from the bottom-left, so crop_bottom is the offset from the bottom
		// edge.
		saveTex.ReadPixels(new Rect((int)crop_sides, (int)crop_bottom, saveTex.width, saveTex.height), 0, 0);
		saveTex.Apply();

        RenderTexture.active = null; //release RenderTexture.active from the tmp captureTexture (otherwise crashes on Nexus 5)
        captureTexture.Release();
        Destroy(captureTexture);
        Destroy(tempCamera);
		
		// The crop is resampled to a fixed 512 by 512 whatever its aspect.
		saveTex = ScaleTexture(saveTex, 512, 512);
		
		GetTargetData();
    }

    private void GetTargetData()
    {
        if (selectedPage != null)
        {
            IOManager.GetTarget(selectedPage.TargetDataPath, TargetReturned, false);
        }
    }

    private void TargetReturned(Target data, string url, string error)
    {
        // On an error or a null target the flow stops here, with the button still disabled and
        // isClicked still set.
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError("CRITICAL ERROR: " + error);
            return;
        }

        if (data != null)
        {
            StartCoroutine(LoadCapturedTexture(data));
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Target Data Null");
        }
    }

    //Vision4D-ready Version
    IEnumerator LoadCapturedTexture_Vision4D(Target data)
    {
        data.LoadExtractedTexture(saveTex);

        GameObject TempGO = new GameObject();
        data.Init(TempGO, null, Vector2.one);

        data.SetExperienceTargetGameObject(1, TempGO);

        data.Activate(null);

        while (!data.IsChapterReady(1))
        {
            Debug.Log("waiting for chapter 1 finish");
            yield return new WaitForEndOfFrame();
        }

        EvmevanManager.Instance.SetCurrentTarget(data);

        Destroy(TempGO);
    }

    IEnumerator LoadCapturedTexture(Target data)
    {
        // Kept so the chapter handler can hand it to fail-safe mode.
        currentTarget = data;

        data.LoadExtractedTexture(saveTex);

        DummyGO = new GameObject();
        data.Init(DummyGO, null, Vector2.one);

        data.SetExperienceTargetGameObject(1, DummyGO);

        data.Activate(null);

        // Polls each frame until chapter 1 reports ready, and only then makes the target current.
        while (!data.IsChapterReady(1))
        {
            Debug.Log("waiting for chapter 1 finish");
            yield return new WaitForEndOfFrame();
        }

        EvmevanManager.Instance.SetCurrentTarget(data);

        // The handler is hooked before the chapter change starts, so its finish is caught.
        EvmevanManager.Instance.CurrentTarget.GetChapterController().OnChangeChaptersFinished += this.OnChangeChapterFinish;
        EvmevanManager.Instance.CurrentTarget.ChangeChapterIndex(1);

        ApplicationManager.Instance.AnalyticsReporter.LogCustomEvent("Failsafe_Character_Displayed");
    }

    private void OnChangeChapterFinish(int preChapter, int currentChapter)
    {
        // The handler runs for every chapter change; only arriving at chapter 1 starts fail-safe
        // mode and frees the placeholder.
        if (currentChapter == 1)
        {
            FailSafeCharacterMode.instance.EnableFailSafeMode(currentTarget);
            Destroy(DummyGO);
        }
    }
	
}
