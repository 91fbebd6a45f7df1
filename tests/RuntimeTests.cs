using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// The runtime under the app (main-thread dispatch, sessions, the device's alerts, native messages), as the
// booted app uses it.
public class RuntimeTests
{
	static ApplicationManager Boot()
	{
		ApplicationManager app = AppScene.Create(true);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	[Fact]
	public void AnErrorRaisedOnAWorkerThreadIsShownOnTheMainThreadAsTheDevicesAlert()
	{
		// The backend answers the downloads of the start, whose failures would show the same alert.
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			Boot();
			var worker = new Thread(() => ErrorSystem.RaiseHardError(new IOException("lost"), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR));
			worker.Start();
			worker.Join();
			const string alert = "Device: Alert: Error | A download failed.";
			Assert.DoesNotContain(alert, AppScene.Log.ToString());

			EngineLoop.RunFrames(1);
			Assert.Contains(alert, AppScene.Log.ToString());
			AppScene.End();
		}
	}

	[Fact]
	public void TheSessionCountGrowsAcrossTwoRuns()
	{
		AppScene.Prepare();
		Boot();
		Assert.Equal(1, ApplicationManager.Session.Count);
		AppScene.End();

		Boot();
		Assert.Equal(2, ApplicationManager.Session.Count);
		AppScene.End();
	}

	[Fact]
	public void TheNativeWillPauseMessageRunsHandlersAddedAfterStartUp()
	{
		AppScene.Prepare();
		ApplicationManager app = Boot();
		bool ran = false;
		ApplicationManager.DoOnApplicationWillPause += () => ran = true;

		app.SendMessage("ApplicationWillPause", string.Empty);
		Assert.True(ran);
		AppScene.End();
	}
}
