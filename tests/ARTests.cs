using System;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using static UIScene;

// Printed pages found through Vuforia (the dataset of the chosen book, and the cloud for other pages), their
// chapters and the tracking effects, on the Vuforia stand-in with the pages the host shows the camera.
public class ARTests : IDisposable
{
	readonly Backend backend = new Backend();
	ApplicationManager app;

	public void Dispose()
	{
		AppScene.End();
		backend.Dispose();
	}

	// Starts the app and picks the book with its button on the book menu, which opens the camera.
	void ScanBook()
	{
		AppScene.Prepare(backend.Port);
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		app = AppScene.Create(false);
		UIScene.Create();
		Assert.True(Shows("Splash"));
		Assert.True(Click("Splash(Clone)/Start Button") && Shows("StandardMenu"));
		Assert.True(Click("StandardMenu(Clone)/Books Button") && Shows("BookSelect"));
		Assert.True(Click("BookSelect(Clone)/EnchantedForest Button") && Shows("AR"));
		Assert.Equal(EvmevanDataSet.EnchantedForest, EvmevanManager.Instance.ActiveEvmevanSet);
	}

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.activeInHierarchy;
	}

	static Target TargetOf(string page)
	{
		return EvmevanManager.Instance.CurrentTarget != null && EvmevanManager.Instance.CurrentTarget.Name == page ? EvmevanManager.Instance.CurrentTarget : null;
	}

	[Fact]
	public void ScanningAPageShowsItsFirstChapterAndFindsItAgain()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Assert.Equal("EnchantedForest_p1", GameObject.Find("Forest Friend").transform.parent.name);
		Assert.Equal(0, TargetOf("EnchantedForest_p1").CurrentChapter);

		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => !Shown("Forest Friend"), 5));
		Assert.Null(EvmevanManager.Instance.CurrentTarget);

		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
	}

	// A page whose content cannot be read leaves the book's other pages found, and two pages that share their
	// content's URL are each found with it.
	[Fact]
	public void ThePagesOfABookAreFoundWhenOnesContentFailsOrTwoShareIt()
	{
		string configuration = System.IO.Path.Combine(backend.Data, "configuration", "1.json");
		System.IO.File.WriteAllText(configuration, System.IO.File.ReadAllText(configuration).Replace(
			"\"EnchantedForest_p2\": \"#ContentBase/targets/EnchantedForest_p2.json\"",
			"\"EnchantedForest_p2\": \"#ContentBase/targets/EnchantedForest_p1.json\", \"EnchantedForest_p9\": \"#ContentBase/targets/broken.json\""));
		System.IO.File.WriteAllText(System.IO.Path.Combine(backend.Data, "content", "targets", "broken.json"), "{");
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		CameraStandIn.ShowTarget("EnchantedForest_p2");
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Forest Friend" && t.gameObject.activeInHierarchy) == 2, 10));
	}

	// The AR menu's card keeps the page in view tracked, and its Top Menu's Home goes to the menus. The menu tears
	// down every dataset but ColorAlive's; a second book chosen sets its own up again, so its page is found on the
	// phone and the cloud is not asked for it.
	[Fact]
	public void ASecondBookChosenFindsItsPageInItsOwnDataSet()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "Tracking" && Click(Menu + "Closed/Closed(Clone)/AR Menu Button"), 15));
		ClickTierButton(Tier1 + "Sharing Button/Tier Button Share(Clone)");
		Assert.True(Shows("ARMenuCard"));
		Assert.Equal(EvmevanManagerState.Tracking, EvmevanManager.Instance.State);
		CameraStandIn.HideAllTargets();
		Assert.True(Click("Top Menu(Clone)/Anchor/Standard Menu Button") && Shows("StandardMenu"));
		Assert.True(Click("StandardMenu(Clone)/Books Button") && Shows("BookSelect"));
		Assert.True(Click("BookSelect(Clone)/OceanFriends Button") && Shows("AR"));
		Assert.True(EngineLoop.RunUntil(() => EvmevanManager.Instance.PromptManager.CurrentController == null, 5));

		CameraStandIn.ShowTarget("OceanFriends_p1");
		Assert.True(EngineLoop.RunUntil(() => TargetOf("OceanFriends_p1") != null, 10));
		Assert.Equal(0, backend.Count("GET /target/vws_target/OceanFriends_p1/android?mobile_app_id=1"));
	}

	[Fact]
	public void LaunchButtonsChangeTheChapterAndGoBack()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Func<string, GameObject> button = image => UnityEngine.Object.FindObjectsOfType<ExperienceButton>().Where(b => b.name.Contains(image)).Select(b => b.gameObject).FirstOrDefault();

		UICamera.Click(button("Next"));
		Assert.True(EngineLoop.RunUntil(() => TargetOf("EnchantedForest_p1").CurrentChapter == 1 && button("Back") != null, 5));
		Assert.False(Shown("Forest Friend"));

		UICamera.Click(button("Back"));
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
		Assert.Equal(0, TargetOf("EnchantedForest_p1").CurrentChapter);
		Assert.False(TargetOf("EnchantedForest_p1").CanGoBack());
	}

	// A page found shows its first chapter through the phases: scanning, loading on the page, then the
	// configuration's chapter-change spinner (the effect joins the chapter-change indicator) until the
	// experiences appear.
	[Fact]
	public void TrackingEffectsShowScanningThenLoadingThenTheChapterChangeUntilTheExperiencesAppear()
	{
		ScanBook();
		Func<TrackingEffects.TrackingEffectBase> effect = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.TrackingEffectBase>();
		Func<TrackingEffects.EffectBehaviors.EffectBehaviorBase> bar = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.Galdarix.BarEffectBehavior>();
		Assert.True(EngineLoop.RunUntil(() => bar() != null && bar().IsActivated, 5));
		Assert.Equal(TrackingEffects.TrackingEffectBase.State.Scanning, effect().state);

		// While the chapter downloads, the effect moves onto the page and on to loading.
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state != TrackingEffects.TrackingEffectBase.State.Scanning, 5));
		Assert.Equal("EnchantedForest_p1", effect().transform.parent.name);
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
		Assert.Null(effect());
		string log = AppScene.Log.ToString();
		int shown = log.IndexOf("AddSubscriber"), ended = log.IndexOf("RemoveSubscriber");
		Assert.True(shown >= 0 && shown < ended && ended < log.IndexOf("Changed Chapter to: 0"), "The chapter-change effect was not shown until the experiences appeared.");

		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state == TrackingEffects.TrackingEffectBase.State.Scanning, 5));
	}

	// The cloud finds a page outside the dataset beside a page of the dataset, which leaves cloud recognition
	// running (its limit is -1, unlimited); the cloud page stops it while in view, and losing it starts it again.
	[Fact]
	public void CloudRecognitionFindsAPageOutsideTheDataSetBesideADataSetPage()
	{
		ScanBook();
		var trackers = TrackerManagerTools.TrackerManager;
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Assert.True(trackers.IsCloudRecognitionActive);

		CameraStandIn.ShowTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend 3"), 10));
		Assert.Equal("EnchantedForest_p3", EvmevanManager.Instance.CurrentTarget.TargetID);
		Assert.False(trackers.IsCloudRecognitionActive);

		CameraStandIn.HideTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => !Shown("Forest Friend 3"), 5));
		Assert.True(trackers.IsCloudRecognitionActive);
		Assert.True(Shown("Forest Friend"));
	}

	// A cloud page whose target cannot be initialized (here its one experience is empty) is not added.
	[Fact]
	public void ACloudPageThatCannotBeInitializedIsNotAdded()
	{
		string page = System.IO.Path.Combine(backend.Data, "target", "vws_target", "EnchantedForest_p3", "android.json");
		System.IO.File.WriteAllText(page, "{ \"targetID\": \"EnchantedForest_p3\", \"chapters\": [], \"experiences\": { \"friend\": null } }");
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Could not initialize the target EnchantedForest_p3"), 10));
		Assert.DoesNotContain(Targets.TargetManager.AllTargetTransforms(), t => t.name == "EnchantedForest_p3");
	}

	// Vision4D (the selfie's placement) turns Vuforia off: its tracker stops before the AR camera goes; back in
	// AR, pages are found again.
	[Fact]
	public void Vision4DStopsVuforiaAndARStartsItAgain()
	{
		ScanBook();
		ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		Assert.True(EngineLoop.RunUntil(() => tracker.IsActive, 5));

		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Vision4D);
		Assert.False(tracker.IsActive);
		Assert.False(ApplicationManager.ARCamera.gameObject.activeSelf);

		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
	}

	const string Menu = "AR Menu(Clone)/";
	const string Tier1 = Menu + "Tier1/Tier1(Clone)/Tier/";

	// Clicks a tier button (its "Button" child forwards the click) once the tier shows it and the menu takes input.
	static void ClickTierButton(string path)
	{
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Element Root/" + path + "/Button") != null && Click(path + "/Button"), 15));
	}

	[Fact]
	public void TheARMenusFlashlightTurnsTheTorchOnAndAPauseTurnsItOff()
	{
		ScanBook();
		Assert.True(Click(Menu + "Closed/Closed(Clone)/AR Menu Button"));
		ClickTierButton(Tier1 + "Flashlight Button/Tier Button Flashlight(Clone)");
		Assert.True(CameraStandIn.FlashTorchOn);
		Assert.Equal("iconFlashlightActive", GameObject.Find("Element Root/" + Tier1 + "Flashlight Button/Tier Button Flashlight(Clone)/Icon").GetComponent<UISprite>().spriteName);

		EngineLoop.SendApplicationPause(true);
		Assert.False(CameraStandIn.FlashTorchOn);
	}

	// Two pages in view give the menu two experience cards: Tier1 has the flashlight, share and photo buttons,
	// share opens Tier2 with a button per card, and the photo goes to its review.
	[Fact]
	public void TheARMenuHasItsTier1ButtonsAndACardButtonPerExperienceCard()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		CameraStandIn.ShowTarget("EnchantedForest_p2");
		Assert.True(EngineLoop.RunUntil(() => UI.Cards.CardManager.experiences.cards.Count == 2, 10));
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "Tracking" && Click(Menu + "Closed/Closed(Clone)/AR Menu Button"), 15));
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Element Root/" + Tier1 + "Photo Button") != null, 5));
		Assert.NotNull(GameObject.Find("Element Root/" + Tier1 + "Flashlight Button"));

		ClickTierButton(Tier1 + "Sharing Button/Tier Button Share(Clone)");
		string tier2 = Menu + "Tier2/Tier2(Clone)/Tier/";
		Func<string, string> label = title =>
		{
			GameObject go = GameObject.Find("Element Root/" + tier2 + title + "/" + title + "/Label");
			return go != null ? go.GetComponent<UILabel>().text : null;
		};
		Assert.True(EngineLoop.RunUntil(() => label("Meet the Friend") == "Meet the Friend" && label("Meet the Second Friend") == "Meet the Second Friend", 5));
		// A drag that starts on no row leaves Tier2 where it is.
		var row = GameObject.Find("Element Root/" + tier2).GetComponent<UI.AppMenu.ArMenu.Tier2>();
		float turned = 0f;
		row.GetComponent<DragRecognizer>().OnGesture += gesture => turned = Math.Max(turned, Math.Abs(row.LocalRotation));
		TouchStandIn.Drag(new Vector2(360f, 640f), new Vector2(460f, 640f), 4);
		Assert.Equal(0f, turned);
		// The menu button steps back to Tier1, and Tier2 turns its buttons shut as it goes.
		Assert.True(EngineLoop.RunUntil(() => Click(Menu + "Closed/Closed(Clone)/AR Menu Button"), 5));
		Assert.True(EngineLoop.RunUntil(() => row.Rotation < 0.01f, 5));

		ClickTierButton(Tier1 + "Photo Button/Tier Button Photo(Clone)");
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "ShowPhoto", 10));
	}

	// The photo review drops the book's dataset; its page, held up the whole time, is found again in the dataset
	// back in AR, and the cloud is not asked for it.
	[Fact]
	public void APageHeldUpThroughThePhotoReviewIsNotAskedOfTheCloud()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "Tracking" && Click(Menu + "Closed/Closed(Clone)/AR Menu Button"), 15));
		ClickTierButton(Tier1 + "Photo Button/Tier Button Photo(Clone)");
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "ShowPhoto" && Click("Review Cancel(Clone)/Anchor/Button"), 10));
		Assert.True(EngineLoop.RunUntil(() => UIManager.CurrentState == "Tracking" && Shown("Forest Friend"), 10));
		Assert.Equal(0, backend.Count("GET /target/vws_target/EnchantedForest_p1/android?mobile_app_id=1"));
	}

	// A card button in Tier2 opens its card under its title; the card's Back, with the pages still in view, returns
	// to their Tracking view.
	[Fact]
	public void ATier2CardOpensWithItsTitleAndItsBackReturnsToTracking()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		CameraStandIn.ShowTarget("EnchantedForest_p2");
		Assert.True(EngineLoop.RunUntil(() => UI.Cards.CardManager.experiences.cards.Count == 2 && UIManager.CurrentState == "Tracking" && Click(Menu + "Closed/Closed(Clone)/AR Menu Button"), 15));
		ClickTierButton(Tier1 + "Sharing Button/Tier Button Share(Clone)");
		ClickTierButton(Menu + "Tier2/Tier2(Clone)/Tier/Meet the Second Friend/Meet the Second Friend");
		Assert.True(Shows("ARMenuCard"));
		Assert.Equal("Meet the Second Friend", GameObject.Find("Element Root/" + Menu + "Card/Card(Clone)/Title").GetComponent<UILabel>().text);

		Assert.True(Click(Menu + "Card/Card(Clone)/Back Button") && Shows("Tracking"));
		Assert.Equal(EvmevanManagerState.Tracking, EvmevanManager.Instance.State);
	}

	// A configuration changed on the backend rebuilds the managers on resume; the book picked again is scanned
	// by the new scanners alone.
	[Fact]
	public void AfterTheConfigurationChangesTheBookIsPickedAndScannedAgain()
	{
		ScanBook();
		string configuration = System.IO.Path.Combine(backend.Data, "configuration", "1.json");
		System.IO.File.WriteAllText(configuration, System.IO.File.ReadAllText(configuration).Replace("\"pingInterval\": 5", "\"pingInterval\": 4"));
		System.IO.File.SetLastWriteTimeUtc(configuration, DateTime.UtcNow.AddMinutes(1));
		ARManager before = app.GetComponent<ARManager>();
		EngineLoop.SendApplicationPause(true);
		EngineLoop.SendApplicationPause(false);
		Assert.True(EngineLoop.RunUntil(() => before == null && app.State == ApplicationManager.ApplicationState.AR, 15) && Shows("AR"));
		Assert.Equal(4, ARManager.Scanners.Count);

		Assert.True(Click("Top Menu(Clone)/Anchor/Standard Menu Button") && Shows("StandardMenu"));
		Assert.True(Click("StandardMenu(Clone)/Books Button") && Shows("BookSelect"));
		Assert.True(Click("BookSelect(Clone)/EnchantedForest Button") && Shows("AR"));
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
	}
}
