/*
 * Tests the app's analytics and error reporting end to end: each test boots the app against a
 * local Backend process, drives it through engine frames, then reads the JSON batches that process
 * wrote to disk. Up keeps the backend in a field so Dispose can end the app's run before stopping
 * it, which lets the quit-time send reach a live server. Sent polls the received folder until a
 * named event shows up, and SentAtPause pauses the app to force a flush first. Several tests reuse
 * one port across a down backend and a later one, or across two boots, to check what the cache
 * carries over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// Analytics and error reporting through the AnalyticsReporter that ApplicationManager.InitAnalytics builds once
// the identity has arrived; each event is looked for in the batches the backend stand-in keeps.
public class AnalyticsTests : IDisposable
{
	/// <summary>
	/// Left null by tests that never call Up, which is why Dispose checks it.
	/// </summary>
	Backend backend;

	// The backend stand-in, up until the app has quit, so that no send of this run is left over for the next.
	Backend Up(int port = 0)
	{
		// Passing a port from FreePort brings the backend up where an app already booted against
		// that port will find it.
		return backend = new Backend(port);
	}

	public void Dispose()
	{
		// Ends the app's run before the backend stops, so the send made at quit still has
		// somewhere to go.
		AppScene.End();
		if (backend != null)
			backend.Dispose();
	}

	// A run of the app to its menu; before it starts, what a run before it would have left.
	static ApplicationManager Boot(int port, Action left = null, bool ui = false)
	{
		// Prepare makes fresh folders, so anything left runs after it, and before Create so Awake
		// already sees it.
		AppScene.Prepare(port);
		if (left != null)
			left();
		ApplicationManager app = AppScene.Create(true);
		if (ui)
			UIScene.Create();
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	// The events of the batches the backend has kept, in the order they came, once one is named so.
	List<JObject> Sent(string name, float timeout = 8f)
	{
		// Batches are kept beside the backend's data folder, one JSON array per file, each named
		// by a number.
		string folder = Path.Combine(Path.GetDirectoryName(backend.Data), "received", "analytics");
		List<JObject> events = new List<JObject>();
		EngineLoop.RunUntil(() =>
		{
			try
			{
				// Names are parsed as integers so that batch 10 sorts after batch 9; with no
				// folder yet, events stays as it was.
				events = !Directory.Exists(folder) ? events : Directory.GetFiles(folder).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
					.SelectMany(f => JArray.Parse(File.ReadAllText(f))).Cast<JObject>().ToList();
			}
			catch (Newtonsoft.Json.JsonReaderException)
			{
				// A batch still being written.
			}
			// Each poll rereads every batch; a batch that fails to parse leaves the list from the
			// previous poll.
			return events.Any(e => (string)e["event"] == name);
		}, timeout);
		// The failure message lists every event name received, in order.
		Assert.True(events.Any(e => (string)e["event"] == name), name + " was not sent: " + string.Join(", ", events.Select(e => e["event"])));
		return events;
	}

	// The app goes to the background: the session ends and what is queued is sent at once (well before the
	// next 5-second flush).
	List<JObject> SentAtPause(string name = "session_ended")
	{
		EngineLoop.SendApplicationPause(true);
		return Sent(name, 3f);
	}

	static JObject First(List<JObject> events, string name)
	{
		Assert.True(events.Any(e => (string)e["event"] == name), name + " not in " + string.Join(", ", events.Select(e => e["event"])));
		// The assertion first gives a readable message instead of First's bare exception.
		return (JObject)events.First(e => (string)e["event"] == name)["properties"];
	}

	static string[] Errors(List<JObject> events)
	{
		// The error_name of each error event, in the order they were sent.
		return events.Where(e => (string)e["event"] == "error").Select(e => (string)e["properties"]["error_name"]).ToArray();
	}

	// A page of a loaded dataset given to the target manager as the scanner does, with its target from JSON.
	static Target AddPage(ApplicationManager app, string chapters = "")
	{
		// A dataset with one image target, page1, sized 200 by 150, so that Load("Book") finds it
		// under streaming assets.
		Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "QCAR"));
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "QCAR", "Book.xml"),
			"<QCARConfig><Tracking><ImageTarget name=\"page1\" size=\"200 150\" /></Tracking></QCARConfig>");
		Vuforia.ObjectTracker tracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
		Vuforia.DataSet dataSet = tracker.CreateDataSet();
		dataSet.Load("Book");
		tracker.ActivateDataSet(dataSet);
		tracker.Start();
		Vuforia.CameraDevice.Instance.Init(Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT);
		Vuforia.CameraDevice.Instance.Start();
		app.ChangeState(State.AR);

		// chapters is raw JSON appended inside the object, starting with a comma; with the
		// default, the target has only its three IDs.
		Target target = IOManager.ProcessTarget("{\"targetID\": \"t1\", \"projectID\": \"p1\", \"contentID\": \"c1\"" + chapters + "}");
		var page = GameObject.Find("page1").GetComponent<Vuforia.ImageTargetBehaviour>();
		app.GetComponent<ARManager>().AddTarget(new QCARTargetData(target, page, page.GetSize()));
		// Gives the manager two frames to take up the new target.
		EngineLoop.RunFrames(2);
		return target;
	}

	[Fact]
	public void AFirstRunLogsAnInstallAndARunAfterAnotherVersionAnUpgrade()
	{
		int port = Up().Port;
		Boot(port);
		// No stored version, so this counts as a first run and reports the current version, 1.0.0.
		Assert.Equal("1.0.0", (string)First(SentAtPause(), "app_installed")["app_version"]);
		AppScene.End();

		// A second run on the same backend, with 0.9.0 stored before the app is created.
		Boot(port, () => PlayerPrefs.SetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY, "0.9.0"));
		List<JObject> events = SentAtPause("app_upgraded");
		Assert.Equal(new[] { "0.9.0", "1.0.0" }, new[] { "old_version", "new_version" }.Select(k => (string)First(events, "app_upgraded")[k]));
		// The list holds both runs' batches, so a single app_installed shows that the second run
		// did not log another.
		Assert.Single(events, e => (string)e["event"] == "app_installed");
	}

	[Fact]
	public void ClicksOnTheMenusButtonsLogTheirPresses()
	{
		// With the intro marked as shown, the splash comes up instead of the intro.
		Boot(Up().Port, () => PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1), true);
		// Waits until the object exists and the GUI camera takes input; returns null on timeout,
		// so the Click assertion fails.
		Func<string, GameObject> shown = path => EngineLoop.RunUntil(() => GameObject.Find(path) != null
			&& ApplicationManager.GUICamera.GetComponent<UICamera>().enabled, 10f) ? GameObject.Find(path) : null;
		Assert.True(UICamera.Click(shown("Element Root/Splash(Clone)/Start Button")));
		Assert.True(UICamera.Click(shown("Element Root/StandardMenu(Clone)/Books Button")));

		List<JObject> pressed = SentAtPause().Where(e => (string)e["event"] == "menu_button_pressed").ToList();
		// Both presses, in the order they were clicked.
		Assert.Equal(new[] { "Start Button", "Books Button" }, pressed.Select(e => (string)e["properties"]["button_name"]));
		Assert.All(pressed, e => Assert.Equal("Button", (string)e["properties"]["button_type"]));
	}

	[Fact]
	public void ATargetAcquiredThenLostIsLoggedWithItsCountAndTrackedDuration()
	{
		Target target = AddPage(Boot(Up().Port));
		Vuforia.CameraStandIn.ShowTarget("page1");
		EngineLoop.RunFrames(2);
		Assert.Equal(Targets.TrackingStatus.Tracking, target.CurrentTrackingStatus);
		// A condition that never holds just runs 1.6 seconds of frames while the page stays
		// tracked.
		EngineLoop.RunUntil(() => false, 1.6f);
		Vuforia.CameraStandIn.HideTarget("page1");
		EngineLoop.RunFrames(2);

		List<JObject> events = SentAtPause();
		JObject acquired = First(events, "target_acquired"), lost = First(events, "target_lost");
		Assert.Equal(new[] { "t1", "p1", "c1" }, new[] { "target_id", "project_id", "content_id" }.Select(k => (string)acquired[k]));
		Assert.Equal(1, (int)acquired["target_acquisition_counter"]);
		Assert.Equal(1, (int)lost["target_acquisition_counter"]);
		Assert.Equal(2, (int)lost["duration"]);
	}

	// The page's Next and Back buttons redirect the target to a chapter and back.
	[Fact]
	public void ChapterChangesAreLoggedWithTheChaptersLeftAndShown()
	{
		Target target = AddPage(Boot(Up().Port), ", \"chapters\": [{\"experienceKeys\": []}, {\"experienceKeys\": []}]");
		Vuforia.CameraStandIn.ShowTarget("page1");
		EngineLoop.RunFrames(2);
		target.Redirect("chapter://1", "next");
		target.Redirect("back", "back");
		EngineLoop.RunFrames(2);

		// Shown at acquisition from no chapter (-1) to 0, then Next goes to 1 and Back returns to
		// 0.
		Assert.Equal(new[] { "-1>0", "0>1", "1>0" }, SentAtPause().Where(e => (string)e["event"] == "target_new_chapter")
			.Select(e => e["properties"]["origin_chapter"] + ">" + e["properties"]["destination_chapter"]));
	}

	[Fact]
	public void A4DCollectionSamplesTheCameraAndTheTrackedPageFromFoundToLost()
	{
		AddPage(Boot(Up().Port));
		Vuforia.CameraStandIn.ShowTarget("page1");
		EngineLoop.RunFrames(2);
		// Moves the tracked page 5 units along z so the scene_position sampler sees a change.
		GameObject.Find("page1").transform.position = new Vector3(0f, 0f, 5f);
		EngineLoop.RunUntil(() => false, 0.3f);
		Vuforia.CameraStandIn.HideTarget("page1");
		EngineLoop.RunFrames(2);

		List<JObject> events = SentAtPause();
		JObject start = First(events, "4d_collection_start");
		Assert.Equal("p1", (string)start["project_id"]);
		// Keeps only this collection's events, matched by its data_set_id; its last event must be
		// the stop.
		events = events.Where(e => (string)e["properties"]["data_set_id"] == (string)start["data_set_id"]).ToList();
		Assert.Equal("4d_collection_stop", (string)events.Last()["event"]);
		Assert.Equal(new[] { "qcar_camera", "scene_position" }, events.Where(e => (string)e["event"] == "4d_collection_config")
			.Select(e => (string)e["properties"]["comparer"]));
		JObject moved = (JObject)events.Last(e => (string)e["properties"]["comparer"] == "scene_position")["properties"];
		Assert.Equal("Threshold", (string)moved["send_reason"]);
		// The z component of target t1's sampled position.
		Assert.Equal(5f, (float)moved["target_positions"]["t1"]["position"][2]);
	}

	[Fact]
	public void SoftErrorsAreLoggedInRaiseOrderWithThoseRaisedBeforeAnalyticsExisted()
	{
		// Both are raised before Boot, before any reporter exists, yet they must come first in the
		// sent order.
		ErrorSystem.RaiseSoftError(new Exception("first"));
		ErrorSystem.RaiseSoftError(new Exception("second"));
		Boot(Up().Port);
		ErrorSystem.RaiseSoftError(new InvalidOperationException("third"));
		Assert.Equal(new[] { "Error: System.Exception: first", "Error: System.Exception: second", "Error: System.InvalidOperationException: third" },
			Errors(SentAtPause()));
	}

	// With no IP yet, a session that ends forces a flush: the events waiting for the IP are passed on, then flushed.
	[Fact]
	public void AFlushForcedBeforeTheIPIsKnownPassesOnTheWaitingEventsFirst()
	{
		Boot(Up().Port);
		// A fresh IPResult is not acquired, so the reporter holds its events while it waits for
		// the IP.
		IPResult ip = new IPResult();
		List<string> passed = new List<string>();
		var flushed = new System.Threading.ManualResetEvent(false);
		// The callbacks may run off the test thread, hence the lock and the event the test waits
		// on.
		AnalyticsReporter reporter = new AnalyticsReporter(e => { lock (passed) passed.Add(e.name); }, () => { lock (passed) passed.Add("flush"); flushed.Set(); },
			"outside", "share", "target", () => new CoordinateResult(), () => ip);
		try
		{
			reporter.LogSessionStarted();
			reporter.LogSessionEnded();
			Assert.True(flushed.WaitOne(3000));
			lock (passed)
				Assert.Equal(new[] { "session_started", "session_ended", "flush" }, passed);
		}
		finally
		{
			// In finally so the IP is marked acquired even when an assertion fails.
			ip.acquired = true;
		}
	}

	// Custom parameters of an event may repeat one of its fields, with another value.
	[Fact]
	public void AddedDataReplacesTheValueOfAFieldTheEventHas()
	{
		// Starts with a=1 and b=2; AddData with b=3 leaves a=1 and b=3.
		AnalyticEvent added = new AnalyticEvent("e", new Dictionary<string, object> { { "a", 1 }, { "b", 2 } }, AnalyticInterface.ExperienceAnalytics);
		added.AddData(new Dictionary<string, object> { { "b", 3 } });
		Assert.Equal(new object[] { 1, 3 }, new[] { "a", "b" }.Select(k => added.data[k]));
	}

	[Fact]
	public void AnEventQueuedWhileTheBackendIsDownIsSentByTheNextFlushOnceItIsBack()
	{
		// Nothing listens on this port yet, so every send fails.
		int port = Backend.FreePort();
		Boot(port);
		ErrorSystem.RaiseSoftError(new Exception("while down"));
		EngineLoop.SendApplicationPause(true);
		string cache = Path.Combine(Application.temporaryCachePath, AnalyticsManager.CACHE_FILE_NAME);
		// The pause tries to send; the failed batch ends up in the cache file, including
		// session_ended.
		Assert.True(EngineLoop.RunUntil(() => File.Exists(cache) && File.ReadAllText(cache).Contains("session_ended"), 5f));
		// Resumes so that the app's timed flush keeps running.
		EngineLoop.SendApplicationPause(false);

		// Brings the backend up on the same port, so the next flush sends what was cached.
		Up(port);
		Assert.Contains("Error: System.Exception: while down", Errors(Sent("error")));
		SentAtPause();
	}

	[Fact]
	public void EventsSentAtQuitAreReceivedOnceAndLeftNoneToSendAgain()
	{
		Boot(Up().Port);
		string file = Path.Combine(Application.temporaryCachePath, AnalyticsManager.CACHE_FILE_NAME);
		EngineLoop.SendApplicationQuit();
		// The program ends here (example/Program.cs), so the send has finished and the cache file is gone.
		Assert.False(File.Exists(file));
		// A zero timeout reads the batches once, since the send finished before quit returned.
		Assert.Single(Sent("session_ended", 0f), e => (string)e["event"] == "session_ended");
	}

	[Fact]
	public void EventsLeftUnsentAtQuitAreSentOnceByTheNextRun()
	{
		int port = Backend.FreePort();
		Boot(port);
		// Prepare on the next boot makes a new folder, so this run's cache path is kept.
		string cache = Application.temporaryCachePath, file = Path.Combine(cache, AnalyticsManager.CACHE_FILE_NAME);
		ErrorSystem.RaiseSoftError(new Exception("left unsent"));
		// With no backend, the quit-time send fails and leaves its events in the cache file.
		AppScene.End();
		Assert.True(EngineLoop.RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("session_ended"), 5f));

		// Points the new run at the old cache before Create, so it finds the unsent file.
		Boot(Up(port).Port, () => Application.temporaryCachePath = cache);
		// Exactly one copy shows the left-over error was sent once and not repeated.
		Assert.Single(Errors(SentAtPause()), "Error: System.Exception: left unsent");
	}
}
