/*
 * Each test prepares the scene, optionally on a Backend whose files it edits first, and creates
 * the app. With true the app reads the local appconfiglight.json, and with false it downloads its
 * configuration. It then runs to a state and checks ConfigurationManager, the components,
 * PlayerPrefs, texts, log and request counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// The app boots from its identity and configuration (the local file or the backend), builds its managers from
// it and loads its texts; a configuration that changes on the backend rebuilds them.
public class ConfigurationTests
{
	static bool RunTo(ApplicationManager app, State state)
	{
		// Returns false on timeout instead of failing, so callers assert on it.
		return EngineLoop.RunUntil(() => app.State == state, 15f);
	}

	static string LocalConfiguration
	{
		get { return Path.Combine(Application.streamingAssetsPath, "appconfiglight.json"); }
	}

	[Fact]
	public void BootFromTheLocalFileReadsTheIdentityBuildsTheManagersAndTakesTheServersTexts()
	{
		using (var backend = new Backend())
		{
			string texts = Path.Combine(backend.Data, "localization", "1.json");
			// The server's "ok" becomes "Okay" so server texts can be told from built-in ones,
			// while "cancel" stays "Cancel".
			File.WriteAllText(texts, File.ReadAllText(texts).Replace("\"ok\": \"OK\"", "\"ok\": \"Okay\""));
			AppScene.Prepare(backend.Port);
			ApplicationManager app = AppScene.Create(true);

			Assert.True(RunTo(app, State.Menu));
			Assert.Equal(1, ConfigurationManager.CurrentIdentity.AppID);
			Assert.Equal(LocalConfiguration, ConfigurationManager.CurrentConfiguration);
			Assert.Equal(0, backend.Count("GET /configuration/1"));
			Assert.NotNull(app.AnalyticsReporter);
			Assert.Equal("1.0.0", PlayerPrefs.GetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY));
			Assert.NotNull(app.GetComponent<UIManager>());
			Assert.NotNull(app.GetComponent<ARManager>());
			Assert.NotNull(app.GetComponent<EvmevanManager>());
			// The texts can arrive after Menu, hence the wait.
			Assert.True(EngineLoop.RunUntil(() => Localization.Get("ok") == "Okay", 5f));
			Assert.Equal("Cancel", Localization.Get("cancel"));
			AppScene.End();
		}
	}

	[Fact]
	public void BootFromTheBackendTakesItsConfiguration()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			ApplicationManager app = AppScene.Create(false);

			Assert.True(RunTo(app, State.Menu));
			Assert.Equal(backend.Url("configuration/1"), ConfigurationManager.CurrentConfiguration);
			AppScene.End();
		}
	}

	[Fact]
	public void AFailedDownloadRaisesTheHardErrorAndFallsBackToTheLocalFile()
	{
		using (var backend = new Backend())
		{
			// With no configuration file on the backend, the download fails; the app must alert
			// and still reach Menu on the local file.
			File.Delete(Path.Combine(backend.Data, "configuration", "1.json"));
			AppScene.Prepare(backend.Port);
			ApplicationManager app = AppScene.Create(false);

			Assert.True(RunTo(app, State.Menu));
			Assert.Equal(LocalConfiguration, ConfigurationManager.CurrentConfiguration);
			Assert.Contains("Device: Alert: Error | The app's settings could not be loaded.", AppScene.Log.ToString());
			AppScene.End();
		}
	}

	[Fact]
	public void AMissingLocalFileIsReportedOnceAndNotRetried()
	{
		AppScene.Prepare();
		File.Delete(LocalConfiguration);
		ApplicationManager app = AppScene.Create(true);

		Func<int> alerts = () => AppScene.Log.ToString().Split('\n').Count(line => line.StartsWith("Device: Alert: Error"));
		Assert.True(EngineLoop.RunUntil(() => alerts() > 0, 10f));
		// The condition is never true, so this runs one more second in which a retry would add a
		// second alert.
		EngineLoop.RunUntil(() => false, 1f);
		Assert.Equal(1, alerts());
		Assert.Equal(State.StartUp, app.State);
		AppScene.End();
	}

	[Fact]
	public void AConfigurationChangedOnTheBackendRebuildsTheManagersAndReturnsToTheState()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			ApplicationManager app = AppScene.Create(false);
			Assert.True(RunTo(app, State.Menu));
			var states = new List<State>();
			// Every state entered is recorded, so the pass through ReInit is seen even though the
			// app ends in Menu.
			app.RegisterChangedApplicationState((old, now) => states.Add(now));
			UIManager before = app.GetComponent<UIManager>();

			string configuration = Path.Combine(backend.Data, "configuration", "1.json");
			// Changing pingInterval from 5 to 4 and dating the file a minute ahead makes the
			// resume's fetch differ.
			File.WriteAllText(configuration, File.ReadAllText(configuration).Replace("\"pingInterval\": 5", "\"pingInterval\": 4"));
			File.SetLastWriteTimeUtc(configuration, DateTime.UtcNow.AddMinutes(1));
			EngineLoop.SendApplicationPause(true);
			EngineLoop.SendApplicationPause(false);

			Assert.True(EngineLoop.RunUntil(() => states.Contains(State.ReInit) && app.State == State.Menu, 15f));
			// This uses == rather than Assert.Null, because a destroyed Unity component equals
			// null only through Unity's operator.
			Assert.True(before == null);
			Assert.NotNull(app.GetComponent<UIManager>());
			Assert.Equal(2, backend.Count("GET /configuration/1"));
			AppScene.End();
		}
	}
}
