using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using static UIScene;

// Colouring: the child's colouring taken from the camera image onto the character (chapter 1 of a page), and
// magic crayons that find their colours on the page and place particles there (chapter 2).
public class ColouringTests : IDisposable
{
	// Pink and cyan are the stock crayons' colours (RainbowCrayon, GlitterCrayon).
	static readonly Color32 Pink = new Color32(255, 0, 128, 255), Cyan = new Color32(0, 200, 255, 255), Green = new Color32(0, 160, 0, 255), Yellow = new Color32(255, 220, 0, 255);

	readonly Backend backend = new Backend();

	public void Dispose()
	{
		AppScene.End();
		backend.Dispose();
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.width = 1280;
		Screen.height = 720;
	}

	// Starts the app on a portrait phone, the backend's configuration changed by the given edit, and picks the
	// book, which opens the camera. The page, shown to the camera, fills its view.
	void ScanBook(Func<string, string> edit = null)
	{
		Screen.orientation = ScreenOrientation.Portrait;
		Screen.width = 50;
		Screen.height = 70;
		AppScene.Prepare(backend.Port);
		string config = Path.Combine(backend.Data, "configuration", "1.json");
		File.WriteAllText(config, (edit ?? (s => s))(File.ReadAllText(config)));
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		AppScene.Create(false);
		UIScene.Create();
		Assert.True(Shows("Splash"));
		Assert.True(Click("Splash(Clone)/Start Button") && Shows("StandardMenu"));
		Assert.True(Click("StandardMenu(Clone)/Books Button") && Shows("BookSelect"));
		Assert.True(Click("BookSelect(Clone)/EnchantedForest Button") && Shows("AR"));
	}

	// Shows the camera page EnchantedForest_p1 coloured by quarters (bottom left, bottom right, top left, top right).
	static void ShowPage(params Color32[] quarters)
	{
		var page = new Texture2D(10, 14);
		for (int y = 0; y < 14; y++)
			for (int x = 0; x < 10; x++)
				page.SetPixel(x, y, quarters[(y < 7 ? 0 : 2) + (x < 5 ? 0 : 1)]);
		string png = Path.Combine(Application.temporaryCachePath, "page.png");
		File.WriteAllBytes(png, page.EncodeToPNG());
		Assert.True(CameraStandIn.SetCameraImage(png));
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "Tracking" && GameObject.Find("Forest Friend") != null, 10));
	}

	// The particle holder of each crayon that looks for its colour on the page.
	static GameObject Holder(string crayon)
	{
		return UnityEngine.Object.FindObjectsOfType<ColorRecoProcess>().Where(p => p.crayonID == crayon).Select(p => p.particleHolder).FirstOrDefault();
	}

	static void EnterColorReco()
	{
		Assert.True(Shows("Tracking") && Click("Tracking(Clone)/Magic Crayon Button") && Shows("ColorRecoMode"));
		Assert.True(EngineLoop.RunUntil(() => Holder("RainbowCrayon") != null && Holder("RainbowCrayon").transform.childCount > 0, 10));
	}

	[Fact]
	public void ChapterOneColoursTheCharacterWithThePage()
	{
		ScanBook();
		ShowPage(Pink, Green, Cyan, Yellow);
		UICamera.Click(UnityEngine.Object.FindObjectsOfType<ExperienceButton>().First(b => b.name.Contains("Next")).gameObject);
		Func<Material> material = () =>
		{
			GameObject body = GameObject.Find("Character ~ transition/Character");
			return body != null ? body.GetComponent<Renderer>().materials[0] : null;
		};
		Assert.True(EngineLoop.RunUntil(() => material() != null && material().mainTexture != null, 10));
		Assert.Equal("Evmevan_Extract", material().shader.name);
		Assert.NotNull(material().GetTexture("_Normal"));
		Texture2D texture = (Texture2D)material().mainTexture;
		Assert.Equal((Color)Pink, texture.GetPixelBilinear(0.25f, 0.25f));
		Assert.Equal((Color)Green, texture.GetPixelBilinear(0.75f, 0.25f));
		Assert.Equal((Color)Cyan, texture.GetPixelBilinear(0.25f, 0.75f));
		Assert.Equal((Color)Yellow, texture.GetPixelBilinear(0.75f, 0.75f));
	}

	// The page is pink (the unlocked crayon's colour) on its left half and green on its right. The crayon looks
	// at every 4th cell (pixelSteps) of the page's 128 x 128 mip (colorRecoMipLevel 2 of 512): 16 x 32 cells are pink.
	// The particles lie on the page's left half, wherever the camera holds the page.
	[Fact]
	public void AMagicCrayonPlacesParticlesWhereItsColourIsOnThePage()
	{
		ScanBook();
		ShowPage(Pink, Green, Pink, Green);
		EnterColorReco();
		Assert.Null(Holder("GlitterCrayon"));
		Assert.Equal("EnchantedForest_p1", Holder("RainbowCrayon").transform.parent.name);
		EngineLoop.RunFrames(600);
		Transform[] particles = Holder("RainbowCrayon").transform.Cast<Transform>().ToArray();
		Assert.Equal(16 * 32, particles.Length);
		Assert.All(particles, p => Assert.InRange(p.localPosition.x, 0f, 105f));
		Assert.All(particles, p => Assert.InRange(p.localPosition.z, 0f, 297f));
		Transform page = Holder("RainbowCrayon").transform.parent;
		Assert.All(particles.Select(p => page.InverseTransformPoint(p.position)), p => Assert.True(p.x >= -105.01f && p.x <= 0f && Mathf.Abs(p.y) < 0.01f && Mathf.Abs(p.z) <= 148.51f, p.ToString()));
	}

	// The crayon of the book in hand (GlitterCrayon here) starts on; with a limit of one active crayon, turning
	// on another turns it off.
	[Fact]
	public void ACrayonButtonTogglesItsCrayonWithinTheActiveCrayonLimit()
	{
		ScanBook(s => s.Replace("\"maxActiveCrayons\": 4", "\"maxActiveCrayons\": 1").Replace("\"GlitterCrayon\", \"isUnlocked\": false, \"bookID\": \"ColorAlive\"", "\"GlitterCrayon\", \"isUnlocked\": true, \"bookID\": \"EnchantedForest\""));
		ShowPage(Pink, Cyan, Pink, Cyan);
		EnterColorReco();
		Assert.True(EngineLoop.RunUntil(() => Holder("GlitterCrayon") != null && Holder("GlitterCrayon").activeSelf, 5));
		Assert.False(Holder("RainbowCrayon").activeSelf);

		Assert.True(Click("Color Reco(Clone)/Crayon RainbowCrayon"));
		Assert.True(Holder("RainbowCrayon").activeSelf);
		Assert.False(Holder("GlitterCrayon").activeSelf);
		Assert.True(Click("Color Reco(Clone)/Crayon RainbowCrayon"));
		Assert.False(Holder("RainbowCrayon").activeSelf);
		Assert.Empty(EvmevanManager.Instance.ActiveCrayons);
	}

	[Fact]
	public void WithNoCrayonUnlockedTheMagicCrayonButtonGoesToCrayonUnlock()
	{
		ScanBook(s => s.Replace("\"RainbowCrayon\", \"isUnlocked\": true", "\"RainbowCrayon\", \"isUnlocked\": false"));
		Assert.True(Click("AR(Clone)/Magic Crayon Button") && Shows("CrayonUnlockMode"));
		Assert.Equal(EvmevanManagerState.MagicCrayonUnlockMode, EvmevanManager.Instance.State);
	}
}
