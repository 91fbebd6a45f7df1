using System;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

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

	// Picks the book as its button does and opens the camera.
	void ScanBook()
	{
		AppScene.Prepare(backend.Port);
		new GameObject("Render Camera").AddComponent<__App._AR._Scanner.RenderCamera>();
		app = AppScene.Create(false);
		Assert.True(EngineLoop.RunUntil(() => app.State == ApplicationManager.ApplicationState.Menu, 15));
		EvmevanManager.Instance.ActivateDataset(EvmevanDataSet.EnchantedForest);
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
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

	[Fact]
	public void CloudRecognitionFindsAPageOutsideTheDataSets()
	{
		ScanBook();
		CameraStandIn.ShowTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend 3"), 10));
		Assert.Equal("EnchantedForest_p3", EvmevanManager.Instance.CurrentTarget.TargetID);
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

	[Fact]
	public void TrackingEffectsShowScanningThenLoading()
	{
		ScanBook();
		Func<TrackingEffects.TrackingEffectBase> effect = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.TrackingEffectBase>();
		Func<TrackingEffects.EffectBehaviors.EffectBehaviorBase> bar = () => UnityEngine.Object.FindObjectOfType<TrackingEffects.Galdarix.BarEffectBehavior>();
		Assert.True(EngineLoop.RunUntil(() => bar() != null && bar().IsActivated, 5));
		Assert.Equal(TrackingEffects.TrackingEffectBase.State.Scanning, effect().state);

		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state == TrackingEffects.TrackingEffectBase.State.DownloadStart, 5));
		Assert.Equal("EnchantedForest_p1", effect().transform.parent.name);
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 5));
		Assert.Null(effect());

		CameraStandIn.HideTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => effect() != null && effect().state == TrackingEffects.TrackingEffectBase.State.Scanning, 5));
	}

	// A page of the dataset leaves cloud recognition running (its limit is -1, unlimited); a cloud page stops it
	// while in view, and losing it starts it again.
	[Fact]
	public void CloudRecognitionRunsBesideADataSetPageAndPausesForACloudPage()
	{
		ScanBook();
		var trackers = TrackerManagerTools.TrackerManager;
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend"), 10));
		Assert.True(trackers.IsCloudRecognitionActive);

		CameraStandIn.ShowTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => Shown("Forest Friend 3"), 10));
		Assert.False(trackers.IsCloudRecognitionActive);

		CameraStandIn.HideTarget("EnchantedForest_p3");
		Assert.True(EngineLoop.RunUntil(() => !Shown("Forest Friend 3"), 5));
		Assert.True(trackers.IsCloudRecognitionActive);
		Assert.True(Shown("Forest Friend"));
	}

	// Vision4D (the selfie's placement) turns Vuforia off: its tracker stops before the AR camera goes.
	[Fact]
	public void Vision4DStopsVuforiasTracker()
	{
		ScanBook();
		ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		Assert.True(EngineLoop.RunUntil(() => tracker.IsActive, 5));

		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Vision4D);
		Assert.False(tracker.IsActive);
		Assert.False(ApplicationManager.ARCamera.gameObject.activeSelf);
	}
}
