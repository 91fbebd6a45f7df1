using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using static UIScene;

// Issue 14: selfie mode from a page and from My Stuff, its touches and camera flip, photos and their review
// (save, print, share, retake, cancel), the fail-safe capture and the bundled PDF, through the booted app on
// the backend stand-in, with clicks on the views' buttons and touches through TouchStandIn.
public class SelfieTests : IDisposable
{
	Backend backend = new Backend();

	public void Dispose()
	{
		AppScene.End();
		if (backend != null)
			backend.Dispose();
	}

	// The app on the main menu.
	void Start()
	{
		AppScene.Prepare(backend.Port);
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		AppScene.Create(false);
		UIScene.Create();
		Assert.True(Shows("Splash"));
		Click("Splash(Clone)/Start Button");
		Assert.True(Shows("StandardMenu"));
	}

	// Clicks the object (a path under the views' root, or any object) once it is there and takes input.
	static void Click(string path)
	{
		Click(() => GameObject.Find("Element Root/" + path), path);
	}

	static void Click(Func<GameObject> target, string what)
	{
		GameObject go;
		Assert.True(EngineLoop.RunUntil(() => (go = target()) != null && UICamera.Click(go), 10), what);
	}

	static string Log
	{
		get { return AppScene.Log.ToString(); }
	}

	// The character that selfie mode shows, once it is shown.
	static GameObject Holder()
	{
		GameObject holder = null;
		Assert.True(EngineLoop.RunUntil(() => (holder = GameObject.Find("Selfie Experience Holder")) != null && holder.activeSelf, 10));
		return holder;
	}

	// The selfie camera looks down on the character from 50 units behind it: the character (40 units, 144
	// pixels) is 180 pixels below the screen's centre; a touch falls on it off its centre.
	static readonly Vector2 onCharacter = new Vector2(680f, 210f);
	static readonly Vector2 aside = new Vector2(100f, 600f);

	// The camera's image, all of one colour.
	static void CameraSees(Color32 colour)
	{
		var page = new Texture2D(64, 36);
		page.SetPixels32(Enumerable.Repeat(colour, 64 * 36).ToArray());
		string image = Path.Combine(Application.temporaryCachePath, "page.png");
		File.WriteAllBytes(image, page.EncodeToPNG());
		Assert.True(CameraStandIn.SetCameraImage(image));
	}

	// Fox, the character of page 2 of the Enchanted Forest coloured orange from the camera's image and saved
	// from its 4D view under the name typed (also BookTests'); then the page is taken away
	// and the main menu opened.
	internal static readonly Color32 FoxColour = new Color32(230, 120, 20, 255);

	internal static void SaveFox()
	{
		CameraSees(FoxColour);
		BringPageToLife("EnchantedForest_p2");
		SaveAs("Fox");
		Assert.Equal("Fox", EvmevanManager.Instance.Manifest.SavedCharacters.Single().CharacterName);
		CameraStandIn.HideTarget("EnchantedForest_p2");
		Assert.True(Shows("AR"));
		Click("Top Menu(Clone)/Anchor/Standard Menu Button");
		Assert.True(Shows("StandardMenu"));
	}

	// The 4D view's Save button, then the name typed and saved in its prompt.
	static void SaveAs(string name)
	{
		Click(() => EvmevanManager.Instance.CurrentTarget.ExtractedTexture != null ? GameObject.Find("Element Root/Texture Extraction(Clone)/Save Button") : null, "Save");
		PromptController prompt = EvmevanManager.Instance.PromptManager.CurrentController;
		Assert.Equal(Localization.Get("saveCharacterQuestion"), prompt.titleTextComp.text);
		prompt.inputComp.value = name;
		Click(() => prompt.buttonComp1.gameObject, "Save " + name);
	}

	// Fox played from My Stuff.
	static void PlayFox()
	{
		UIManager.ChangeMenuState("MyStuffScreen");
		Assert.True(Shows("MyStuffScreen"));
		Click("My Stuff(Clone)/EnchantedForest Button");
		Assert.True(Shows("SavedCharacters"));
		Click(() => UnityEngine.Object.FindObjectsOfType<SetCharacter>().Select(c => c.gameObject).FirstOrDefault(), "Fox");
		Click(() => EvmevanManager.Instance.PromptManager.CurrentController.buttonComp1.gameObject, "Play");
		Assert.True(Shows("SelfieMode"));
	}

	[Fact]
	public void ASavedCharacterInSelfieModeIsMovedScaledAndTurnedByTouches()
	{
		Start();
		SaveFox();
		PlayFox();
		GameObject fox = Holder();
		Assert.Equal(11, fox.layer);
		Assert.Equal("SelfieCam", Camera.main.name);

		// A drag on the character moves it without turning it and frees its body on release, a drag beside it turns
		// it (the turn is the collider's part of the character); a pinch scales it.
		Transform body = fox.GetComponentInChildren<BoxCollider>().transform;
		Quaternion facing = body.rotation;
		TouchStandIn.Drag(onCharacter, onCharacter + new Vector2(100f, 0f), 4);
		// 100 pixels of a view 720 pixels and 200 units high.
		Assert.InRange(fox.transform.position.x, -972.3f, -972.1f);
		Assert.Equal(0f, Quaternion.Angle(facing, body.rotation), 1);
		Assert.False(fox.rigidbody.isKinematic);
		TouchStandIn.Drag(aside, aside + new Vector2(50f, 0f), 10);
		Assert.Equal(50f, Quaternion.Angle(facing, body.rotation), 1);
		Assert.True(Vector3.Angle(facing * Vector3.up, body.rotation * Vector3.up) < 0.1f);
		TouchStandIn.Pinch(onCharacter + new Vector2(100f, 0f), 30f, 4);
		Assert.Equal(1.45f, fox.transform.localScale.x, 3);

		// Home leaves for the splash menu and gives the AR camera its tag back.
		Click("Selfie(Clone)/Home Button");
		Assert.True(Shows("Splash"));
		Assert.Null(GameObject.Find("Selfie Experience Holder"));
		Assert.Equal("BackgroundCamera", Camera.main.name);
	}

	// The Enchanted Forest picked on the book menu opens the camera.
	static void OpenBook()
	{
		Click("StandardMenu(Clone)/Books Button");
		Assert.True(Shows("BookSelect"));
		Click("BookSelect(Clone)/EnchantedForest Button");
		Assert.True(Shows("AR"));
	}

	// Picks the book and shows the page to the camera; its 4D button brings the character to life (chapter 1).
	static void BringPageToLife(string page)
	{
		OpenBook();
		CameraStandIn.ShowTarget(page);
		Click(() => GameObject.Find(page + "/ExperienceHolder_4DUI(Clone)/4D Button"), "4D button");
		Assert.True(Shows("TextureExtractionMode"));
	}

	// Page 1's character, coloured from the camera's image, is taken into selfie mode in its colours.
	[Fact]
	public void APageTakenIntoSelfieModeFlipsTheCameraAndLeavesToThePreviousMenu()
	{
		Start();
		CameraSees(FoxColour);
		BringPageToLife("EnchantedForest_p1");
		// The swap button shows enabled once the character is there; the front camera no longer sees the page.
		Func<GameObject> swap = () => GameObject.Find("Element Root/Texture Extraction(Clone)/Camera Swap Button");
		Click(() => swap().GetComponent<UIButton>().state == UIButtonColor.State.Normal ? swap() : null, "Camera Swap");
		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(Shows("SelfieMode"));
		GameObject character = Holder();
		Assert.Equal(FoxColour, ((Texture2D)character.GetComponentInChildren<Renderer>().material.mainTexture).GetPixels32()[0]);
		Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.GetCameraDirection());
		Assert.Equal(-1f, GameObject.Find("BackgroundPlane").transform.localScale.x);

		Click("Selfie Camera Swap(Clone)/Camera Swap Button");
		Assert.True(Shows("AR"));
		Assert.True(EngineLoop.RunUntil(() => CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_BACK, 5));
		Assert.True(character == null);
		Assert.Equal("BackgroundCamera", Camera.main.name);
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("BackgroundPlane").transform.localScale.x == 1f, 5));

		// Selfie mode left, a later resume leaves the menus alone.
		Click("Top Menu(Clone)/Anchor/Standard Menu Button");
		Assert.True(Shows("StandardMenu"));
		EngineLoop.SendApplicationPause(true);
		EngineLoop.SendApplicationPause(false);
		EngineLoop.RunFrames(30);
		Assert.Equal("StandardMenu", UIManager.CurrentState);
	}

	// An empty name is taken as a cancel: nothing is saved.
	[Fact]
	public void ACharacterGivenNoNameIsNotSaved()
	{
		Start();
		BringPageToLife("EnchantedForest_p1");
		SaveAs("");
		Assert.Empty(EvmevanManager.Instance.Manifest.SavedCharacters);
	}

	// With no page found in time, the help picks page 1 of the Enchanted Forest and its outline; the capture
	// of the camera's image colours the page's character, shown in fail-safe mode. The capture leaves out the
	// screen's bottom 23% and top 32%, where the camera sees blue and green around the page.
	[Fact]
	public void TheFailSafeCaptureGivesTheCharacterTheCapturedPage()
	{
		Start();
		var seen = new Texture2D(64, 100);
		for (int y = 0; y < 100; y++)
			for (int x = 0; x < 64; x++)
				seen.SetPixel(x, y, y < 23 ? new Color32(0, 0, 255, 255) : y < 68 ? new Color32(200, 40, 40, 255) : new Color32(0, 255, 0, 255));
		File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, "page.png"), seen.EncodeToPNG());
		Assert.True(CameraStandIn.SetCameraImage(Path.Combine(Application.temporaryCachePath, "page.png")));
		OpenBook();
		Assert.True(EngineLoop.RunUntil(() => EvmevanManager.Instance.PromptManager.CurrentController != null, 40, 1f));
		Click(() => EvmevanManager.Instance.PromptManager.CurrentController.buttonComp2.gameObject, "No");
		Assert.True(Shows("HelpSelectBook"));
		Click("Help Select Book(Clone)/EnchantedForest Button");
		Assert.True(Shows("HelpSelectPage"));
		Click(() => UnityEngine.Object.FindObjectsOfType<HelpPageThumbnails>().Where(p => p.name == "EnchantedForest_p1").Select(p => p.gameObject).FirstOrDefault(), "page");
		Assert.True(Shows("HelpTutorial"));
		Click("Help Tutorial(Clone)/Next Button");
		Assert.True(Shows("HelpAlignPicture"));

		Click("Help Align Picture(Clone)/Capture Button");
		Assert.True(Shows("FailSafeExperienceMode"));
		GameObject character = null;
		Assert.True(EngineLoop.RunUntil(() => (character = GameObject.Find("Fail Safe Experience Holder")) != null && character.activeSelf, 10));
		var texture = (Texture2D)character.renderer.sharedMaterial.mainTexture;
		Assert.Equal(512, texture.width);
		Assert.Equal(new Color32(200, 40, 40, 255), texture.GetPixels32()[256 * 512 + 256]);
		Assert.Equal(new Color32(200, 40, 40, 255), texture.GetPixels32()[20 * 512 + 256]);
		Assert.Equal(new Color32(200, 40, 40, 255), texture.GetPixels32()[490 * 512 + 256]);
		Assert.Equal(11, character.layer);

		// The character goes on into selfie mode; after it, a saved character plays in selfie mode too.
		Click("Fail Safe(Clone)/Selfie Button");
		Assert.True(Shows("SelfieMode"));
		Assert.Same(character, Holder());
		Click("Selfie(Clone)/Home Button");
		Assert.True(Shows("Splash"));
		Click("Splash(Clone)/Start Button");
		Assert.True(Shows("StandardMenu"));
		SaveFox();
		PlayFox();
		Assert.True(Holder().GetComponent<DragObjectTrigger>() != null);
	}

	// The AR menu's photo button, then the review of the photo; returns the photo's file.
	static string TakeARPhoto()
	{
		Click("AR Menu(Clone)/Closed/Closed(Clone)/AR Menu Button");
		Click("AR Menu(Clone)/Tier1/Tier1(Clone)/Tier/Photo Button/Tier Button Photo(Clone)/Button");
		Assert.True(Shows("ShowPhoto"));
		Assert.NotNull(GameObject.Find("Element Root/Show Image(Clone)/Image").GetComponent<UITexture>().mainTexture);
		return ReviewManager.PathToImageFile;
	}

	static string Kept(string folder)
	{
		return Directory.GetFiles(Path.Combine(Application.persistentDataPath, folder)).Single();
	}

	[Fact]
	public void AnARPhotoIsReviewedThenSavedPrintedOrCancelled()
	{
		Start();
		OpenBook();

		string photo = TakeARPhoto();
		Click("Review Save(Clone)/Anchor/Button");
		Assert.True(Shows("AR"));
		Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Kept("CameraRoll")));

		photo = TakeARPhoto();
		Click("Review Print(Clone)/Anchor/Button");
		Assert.True(Shows("AR"));
		Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Kept("Printed")));

		TakeARPhoto();
		Click("Review Cancel(Clone)/Anchor/Button");
		Assert.True(Shows("AR"));
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CameraRoll")));
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Printed")));

		// A review left while its photo loads stays left.
		ReviewManager.ShowReview(photo, "AR", UI.AppMenu.ImageReview.ReviewType.Photo);
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "ReviewPhoto" && !UIManager.Transitioning, 5));
		ReviewManager.ReturnToPreviousMenu();
		Assert.True(Shows("AR"));
		EngineLoop.RunFrames(30);
		Assert.Equal("AR", UIManager.CurrentState);
		Assert.Null(ReviewManager.ReviewTexture);
	}

	[Fact]
	public void ASelfiePhotoIsSharedThroughAnUploadedLinkAndRetaken()
	{
		Start();
		SaveFox();
		PlayFox();
		GameObject fox = Holder();
		Click("Selfie(Clone)/Snap Button");
		Assert.True(Shows("ShowPhoto"));
		string photo = ReviewManager.PathToImageFile;

		Click("Review Share(Clone)/Anchor/Button");
		string line = null;
		Assert.True(EngineLoop.RunUntil(() => (line = Log.Split('\n').FirstOrDefault(l => l.StartsWith("Device: Share"))) != null, 10));
		string kept = Path.Combine(backend.Data, "..", "received", "screenshots");
		string upload = Directory.GetFiles(kept, "*.png").Single();
		Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(upload));
		Assert.Contains(backend.Url("received/screenshots/" + Path.GetFileNameWithoutExtension(upload) + ".json"), line);

		Click("Review Retake(Clone)/Anchor/Button");
		Assert.True(Shows("SelfieMode"));
		Assert.True(fox != null && fox.activeInHierarchy);
	}

	[Fact]
	public void TheShopPrintsTheBundledPDF()
	{
		Start();
		Click("StandardMenu(Clone)/Get More Stuff Button");
		Assert.True(Shows("Get More Stuff"));
		Click("Get More Stuff(Clone)/Print Button");
		string printed = null;
		Assert.True(EngineLoop.RunUntil(() => Directory.Exists(Path.Combine(Application.persistentDataPath, "Printed")) && (printed = Kept("Printed")) != null, 5));
		Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "CCA_Print4Pages_Opt.pdf")), File.ReadAllBytes(printed));
	}

	// With the backend gone the upload fails: no link is shared, and the review's buttons come back after
	// the upload's time is up.
	[Fact]
	public void AFailedUploadSharesNothing()
	{
		Start();
		OpenBook();
		TakeARPhoto();
		backend.Dispose();
		backend = null;

		// The failure comes back before the upload's time runs (frames of no time).
		Click("Review Share(Clone)/Anchor/Button");
		UIButton save = GameObject.Find("Element Root/Review Save(Clone)/Anchor/Button").GetComponent<UIButton>();
		Assert.True(EngineLoop.RunUntil(() => Log.Contains("Upload Screenshot At Path: Upload Failed!"), 10, 0f));
		EngineLoop.RunFrames(2, 0f);
		Assert.DoesNotContain("Device: Share", Log);
		Assert.False(save.isEnabled);
		Assert.True(EngineLoop.RunUntil(() => save.isEnabled, 15, 0.5f));
		Assert.Equal("ShowPhoto", UIManager.CurrentState);
	}
}
