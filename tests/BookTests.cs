using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 9, the colouring books (EvmevanManager): the stock and user manifests, choosing a book, My Stuff's
// characters and pages, the help menus, the intro, the privacy policy and the shop, run through the booted
// app on the backend stand-in, with clicks on the views' buttons.
public class BookTests : IDisposable
{
	readonly Backend backend = new Backend();

	public void Dispose()
	{
		AppScene.End();
		backend.Dispose();
	}

	// A first run (the intro not yet seen) or a later one; before runs on the fresh folders.
	void Start(bool introSeen = true, Action before = null)
	{
		AppScene.Prepare(backend.Port);
		if (introSeen)
			PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		if (before != null)
			before();
		Boot();
	}

	static void Boot()
	{
		ApplicationManager app = AppScene.Create(false);
		UIScene.Create();
		Assert.True(EngineLoop.RunUntil(() => app.State == ApplicationManager.ApplicationState.Menu, 15f));
	}

	static void Restart()
	{
		AppScene.End();
		Boot();
	}

	// Runs until the menu shows the state and takes input again.
	static bool Shows(string state)
	{
		return EngineLoop.RunUntil(() => UIManager.CurrentState == state && ApplicationManager.GUICamera.GetComponent<UICamera>().enabled, 10f);
	}

	static void Menu(string state)
	{
		UIManager.ChangeMenuState(state);
		Assert.True(Shows(state));
	}

	// Clicks the object (a path under the views' root) once it is there and takes input.
	static void Click(string path)
	{
		Click(() => GameObject.Find("Element Root/" + path), path);
	}

	static void Click(Func<GameObject> target, string what)
	{
		GameObject go;
		Assert.True(EngineLoop.RunUntil(() => (go = target()) != null && UICamera.Click(go), 5f), what);
	}

	// The prompt shown, or null (a cleared one is destroyed).
	static PromptController Prompt
	{
		get
		{
			PromptController prompt = EvmevanManager.Instance.PromptManager.CurrentController;
			return prompt == null ? null : prompt;
		}
	}

	// Clicks button 1 or 2 of the prompt shown; returns the next prompt's body, if any.
	static string Answer(int button, string input = null)
	{
		PromptController prompt = Prompt;
		if (input != null)
			prompt.inputComp.value = input;
		Click(() => (button == 1 ? prompt.buttonComp1 : prompt.buttonComp2).gameObject, "button " + button);
		return Prompt != null && Prompt != prompt ? Prompt.bodyTextComp.text : null;
	}

	static EvmevanPageItem Page(string bookID, string itemID)
	{
		return EvmevanManager.Instance.Manifest.BookDataList.First(b => b.bookID == bookID).evmevanItemIDs.First(p => p.ItemID == itemID);
	}

	static string Saved(string file)
	{
		return Path.Combine(Application.persistentDataPath, "EvmevanBook", file);
	}

	static T Find<T>(Func<T, bool> which) where T : Component
	{
		T found = null;
		Assert.True(EngineLoop.RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(which)) != null, 5f), typeof(T).Name);
		return found;
	}

	[Fact]
	public void ChoosingABookLoadsItsDataSetAndTheCurrentBookButtonGoesBackToTheBooks()
	{
		Start();
		Menu("BookSelect");
		Click("BookSelect(Clone)/EnchantedForest Button");
		Assert.True(Shows("AR"));
		Assert.True(EngineLoop.RunUntil(() => Prompt == null, 5f));
		Assert.Equal(EvmevanManagerState.Scanning, EvmevanManager.Instance.State);
		Assert.Equal(EvmevanDataSet.EnchantedForest, EvmevanManager.Instance.ActiveEvmevanSet);
		Assert.Equal("EnchantedForest", EvmevanManager.Instance.bookIDSelected);
		Assert.Equal("EnchantedForest", GameObject.Find("Element Root/AR(Clone)/Current Book Button").GetComponent<UITexture>().mainTexture.name);

		Click("AR(Clone)/Current Book Button");
		Assert.True(Shows("BookSelect"));
		Assert.Equal(string.Empty, EvmevanManager.Instance.bookIDSelected);
	}

	// A character the user coloured and saved from a page of the Enchanted Forest.
	void StartWithFox()
	{
		Start();
		Menu("StandardMenu");
		SelfieTests.SaveFox();
	}

	// My Stuff's Enchanted Forest.
	static void OpenForestStuff()
	{
		Menu("MyStuffScreen");
		Click("My Stuff(Clone)/EnchantedForest Button");
		Assert.True(Shows("SavedCharacters"));
	}

	// My Stuff of the book opens on its saved characters; a click on Fox offers play or delete.
	static void ClickFox()
	{
		OpenForestStuff();
		Assert.Equal(OrganizerState.Characters, Find<MySavedStuffOrganizer>(o => true).State);
		SetCharacter fox = Find<SetCharacter>(c => c.labelComp.text == "Fox");
		Click(() => fox.gameObject, "Fox");
		Assert.Equal("Fox", Prompt.titleTextComp.text);
	}

	[Fact]
	public void PlayingASavedCharacterShowsItFromItsBundleInSelfieMode()
	{
		StartWithFox();
		ClickFox();
		Answer(1);
		Assert.True(Shows("SelfieMode"));
		Target target = EvmevanManager.Instance.CurrentTarget;
		Assert.Equal(1, target.CurrentChapter);
		Assert.Equal(Saved("Bundles/EnchantedForest_p2.bundle"), Path.GetFullPath(target.Experiences.Values.OfType<ARExperience>().Single().bundleURL));
		// Coloured as it was saved.
		GameObject fox = null;
		Assert.True(EngineLoop.RunUntil(() => (fox = GameObject.Find("Selfie Experience Holder")) != null, 5f));
		Texture2D texture = (Texture2D)fox.GetComponentInChildren<Renderer>().materials[0].mainTexture;
		Assert.Equal((Color)SelfieTests.FoxColour, texture.GetPixelBilinear(0.5f, 0.5f));
	}

	[Fact]
	public void DeletingASavedCharacterRemovesItAndItsFilesForGood()
	{
		StartWithFox();
		string[] files = { "Thumbnails/Fox.png", "CharacterTextures/Fox.png", "Bundles/EnchantedForest_p2.bundle" };
		Assert.All(files, f => Assert.True(File.Exists(Saved(f))));
		ClickFox();
		Assert.Equal(Localization.Get("setCharacterDeletePromptText"), Answer(2));
		Answer(1);
		Assert.True(Shows("MyStuffScreen"));
		Assert.All(files, f => Assert.False(File.Exists(Saved(f))));

		Restart();
		Assert.Empty(EvmevanManager.Instance.Manifest.SavedCharacters);
	}

	// My Stuff for a book with pages and no characters opens on its pages; a click on one.
	static PrintableThumbnails ClickPage(string itemID)
	{
		OpenForestStuff();
		PrintableThumbnails page = Find<PrintableThumbnails>(p => p.labelComp.text == Page("EnchantedForest", itemID).CPIName && p.buttonComp.isEnabled);
		Assert.Equal(OrganizerState.Pages, Find<MySavedStuffOrganizer>(o => true).State);
		Click(() => page.gameObject, itemID);
		return page;
	}

	[Fact]
	public void APrintablePageIsDownloadedThenPrintedOrSaved()
	{
		Start();
		PrintableThumbnails page = ClickPage("EnchantedForest_p1");
		Assert.Equal(Localization.Get("downloading"), Prompt.titleTextComp.text);
		Assert.True(EngineLoop.RunUntil(() => Prompt != null && Prompt.titleTextComp.text == Localization.Get("letsGetStarted"), 5f));
		byte[] file = File.ReadAllBytes(Path.Combine(backend.Data, "content", "books", "EnchantedForest_p1.png"));

		Answer(1);
		Assert.Equal(file, File.ReadAllBytes(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Printed")).Single()));
		Click(() => page.gameObject, "page again");
		Answer(2);
		Assert.Equal(file, File.ReadAllBytes(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CameraRoll")).Single()));
	}

	[Fact]
	public void ALockedPageOffersTheShop()
	{
		Start();
		ClickPage("EnchantedForest_p2");
		Assert.Equal(Localization.Get("pageUnavailableTitle"), Prompt.titleTextComp.text);
		Answer(1);
		Assert.True(Shows("Get More Stuff"));
	}

	// After the help timer's time in AR with no page found, the fail-safe prompt; "no" opens the help's
	// books; the book in use opens its pages; a page opens the tutorial with that page.
	[Fact]
	public void TheHelpTimerOffersHelpAndTheHelpMenusPickTheBookAndPage()
	{
		Start();
		Menu("BookSelect");
		Click("BookSelect(Clone)/EnchantedForest Button");
		Assert.True(Shows("AR"));
		Assert.True(EngineLoop.RunUntil(() => Prompt == null, 5f));
		EngineLoop.RunFrames(25, 1f);
		Assert.Null(Prompt);
		Assert.True(EngineLoop.RunUntil(() => Prompt != null, 5f, 1f));
		Assert.Equal(Localization.Get("failsafePromptText"), Prompt.bodyTextComp.text);

		Answer(2);
		Assert.True(Shows("HelpSelectBook"));
		Click("Help Select Book(Clone)/EnchantedForest Button");
		Assert.True(Shows("HelpSelectPage"));
		HelpPageThumbnails page = Find<HelpPageThumbnails>(p => p.name == "EnchantedForest_p2");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HelpPageThumbnails>().Length);
		Click(() => page.gameObject, "help page");
		Assert.True(Shows("HelpTutorial"));
		Assert.True(EngineLoop.RunUntil(() => ScreenCapture.selectedPage != null && ScreenCapture.selectedPage.name == "EnchantedForest_p2", 5f));
	}

	// Only that page of the intro is shown (0: none).
	static bool IntroOn(int page)
	{
		return EngineLoop.RunUntil(() => Enumerable.Range(1, 3).All(i => (GameObject.Find("Element Root/Intro Page " + i + "(Clone)") != null) == (i == page)), 5f);
	}

	// Skipped on its first page (page 1 is left out by the configuration), the intro counts as seen; shown
	// again, its arrows page forward and back.
	[Fact]
	public void SkippingTheIntroMarksItSeenAndItsArrowsPageBothWays()
	{
		Start(false);
		Assert.True(Shows("Intro"));
		Assert.True(IntroOn(2));
		Click("Intro(Clone)/Skip Button");
		Assert.Equal(1, PlayerPrefs.GetInt(UIManager.INTRO_SHOWN_KEY));
		Assert.True(Shows("Splash"));

		Menu("Intro");
		Assert.True(IntroOn(2));
		Click("Intro(Clone)/Right Button");
		Assert.True(IntroOn(3));
		Click("Intro(Clone)/Left Button");
		Assert.True(IntroOn(2));
	}

	// The parents' privacy policy asks for the birth year: a child is told no, a grown-up gets the page.
	[Fact]
	public void ThePrivacyPolicyOpensForAGrownUpOnly()
	{
		Start(false);
		Assert.True(IntroOn(2));
		Click("Intro(Clone)/Right Button");
		Click("Intro Page 3(Clone)/Parents Button");
		Assert.Equal(Localization.Get("ageGateQuestion"), Prompt.titleTextComp.text);
		Assert.Equal(Localization.Get("ageCheckText1"), Answer(1, (DateTime.Today.Year - 8).ToString()));
		Answer(1);

		Click("Intro Page 3(Clone)/Parents Button");
		Answer(1, "1980");
		Assert.Contains("Device: Web page: " + UIManager.privacyPolicy, AppScene.Log.ToString());
		Assert.Single(AppScene.Log.ToString().Split('\n'), line => line.StartsWith("Device: Web page"));
	}

	// The shop's buttons show a price, bought, or coming soon. A purchase asks for the birth year; the store
	// stand-in declines it; only after this test lets the store approve does the book's page unlock.
	[Fact]
	public void ThePurchaseButtonShowsItsStateAndBuysOnlyWhatTheStoreApproves()
	{
		Start(before: () =>
		{
			string config = Path.Combine(backend.Data, "configuration", "1.json");
			File.WriteAllText(config, File.ReadAllText(config).Replace("\"comingSoonIAP\": []", "\"comingSoonIAP\": [\"OceanFriendsPages\"]"));
		});
		Menu("Get More Stuff");
		EngineLoop.RunFrames(1);
		Func<string, PurchasableButton> button = id => Find<PurchasableButton>(b => b.purchaseID == id);
		PurchasableButton forest = button("EnchantedForestPages"), ocean = button("OceanFriendsPages");
		Assert.Equal("$1.99", forest.priceText.text);
		Assert.False(forest.purchasedText.gameObject.activeSelf);
		Assert.True(ocean.comingSoon.activeSelf);
		Assert.False(forest.comingSoon.activeSelf);

		Func<PurchasableButton, string, string> buy = (item, year) =>
		{
			Click(() => item.gameObject, item.purchaseID);
			Assert.Equal(Localization.Get("ageGateQuestion"), Prompt.titleTextComp.text);
			string result = Answer(1, year);
			Answer(1);
			return result;
		};
		Assert.Equal(Localization.Get("ageCheckText"), buy(forest, (DateTime.Today.Year - 8).ToString()));
		Assert.Equal(Localization.Get("purchaseFailedText"), buy(forest, "1980"));
		Assert.False(Page("EnchantedForest", "EnchantedForest_p2").IsUnlocked);

		Unibiller.StandInApprovesPurchases = true;
		Assert.Equal(Localization.Get("purchaseCompleteText"), buy(forest, "1980"));
		Assert.True(Page("EnchantedForest", "EnchantedForest_p2").IsUnlocked);
		Assert.False(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		Assert.True(forest.purchasedText.gameObject.activeSelf);
		Assert.False(forest.priceText.gameObject.activeSelf);

		// A second purchase in the same visit refreshes its own button too.
		Assert.Equal(Localization.Get("purchaseCompleteText"), buy(ocean, "1980"));
		Assert.True(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		Assert.True(ocean.purchasedText.gameObject.activeSelf);
	}

	[Fact]
	public void TheUserManifestSurvivesARestartEncrypted()
	{
		Start();
		Assert.False(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		EvmevanManager.Instance.Manifest.UnlockBookItems("OceanFriends");
		Restart();

		Assert.DoesNotContain("OceanFriends", File.ReadAllText(Saved("manifest.json")));
		Assert.True(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		Assert.True(EvmevanManager.Instance.Manifest.PurchasableDataList.Single(p => p.bookID == "OceanFriends").isPurchased);
	}

	// An empty saved manifest is replaced by the stock, saved encrypted.
	[Fact]
	public void AnEmptySavedManifestIsReplacedByTheStock()
	{
		Start(before: () =>
		{
			Directory.CreateDirectory(Saved(""));
			File.WriteAllText(Saved("manifest.json"), "");
		});
		Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Manifest update not required"), 5f));
		Assert.Equal(new[] { "ColorAlive", "EnchantedForest", "OceanFriends" }, EvmevanManager.Instance.Manifest.BookDataList.Select(b => b.bookID));
		Assert.NotEmpty(File.ReadAllText(Saved("manifest.json")));
	}

	// A plain manifest of an older version keeps the user's data, gains the stock's new books and paths and the
	// configuration's crayon colours, and is saved encrypted.
	[Fact]
	public void APlainOlderManifestIsReadAndMergedWithTheStock()
	{
		string configuration = Path.Combine(backend.Data, "configuration", "1.json");
		File.WriteAllText(configuration, File.ReadAllText(configuration).Replace("\"loadColors\": {}", "\"loadColors\": {\"RainbowCrayon\": [{\"r\": 1, \"g\": 2, \"b\": 3, \"a\": 255}]}"));
		Start(before: () =>
		{
			Directory.CreateDirectory(Saved(""));
			File.WriteAllText(Saved("manifest.json"), "{\"manifestVersionCode\": 0, \"magicCrayons\": [{\"itemID\": \"RainbowCrayon\", \"isUnlocked\": true}], \"savedCharacters\": [{\"characterName\": \"Fox\", \"bookID\": \"EnchantedForest\", \"targetID\": \"EnchantedForest_p1\"}]," +
				"\"bookDataList\": [{\"bookID\": \"EnchantedForest\", \"evmevanItemIDs\": [{\"itemID\": \"EnchantedForest_p1\", \"isUnlocked\": true, \"cpiFilePath\": \"old\"}]}]}");
		});
		Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Finished Updating Manifest"), 5f));

		EvmevanManifest manifest = EvmevanManager.Instance.Manifest;
		Assert.Equal(1, manifest.ManifestVersionCode);
		Assert.Equal("Fox", manifest.SavedCharacters.Single().CharacterName);
		Assert.Equal(new[] { "EnchantedForest", "ColorAlive", "OceanFriends" }, manifest.BookDataList.Select(b => b.bookID));
		Assert.Equal("#ContentBase/books/EnchantedForest_p1.png", Page("EnchantedForest", "EnchantedForest_p1").cpiFilePath);
		Assert.Equal(new[] { new Color32(1, 2, 3, 255) }, manifest.MagicCrayons.Single(c => c.ItemID == "RainbowCrayon").colorRecoColors);
		Assert.DoesNotContain("Fox", File.ReadAllText(Saved("manifest.json")));
	}
}
