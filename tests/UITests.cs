using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;
using static UIScene;

// The menus: UIManager, as the configuration's UIData adds it, switches the views of its states; dialogs,
// the back and home buttons, the splash on pause and the debug menu.
public class UITests
{
	// One run of the app from the local configuration, with the scene's UI; ended (and the app's statics
	// made fresh) on Dispose. The prefs are the device's from an earlier run, if any.
	sealed class Run : IDisposable
	{
		public readonly ApplicationManager App;

		public Run(bool introShown, int port = 8642, string prefs = null)
		{
			AppScene.Prepare(port);
			if (prefs != null)
				File.WriteAllText(Prefs, prefs);
			if (introShown)
				PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
			App = AppScene.Create(true);
			UIScene.Create();
		}

		public static string Prefs
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		public void Dispose()
		{
			AppScene.End();
		}
	}

	// The views on the element root; one being removed has lost its name already.
	static string[] Views()
	{
		Transform root = GameObject.Find("Element Root").transform;
		return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Where(n => n != "").ToArray();
	}

	[Fact]
	public void FirstRunGoesToTheIntroAndALaterRunToTheSplash()
	{
		string prefs;
		using (new Run(false))
		{
			Assert.True(Shows("Intro"));
			// Page one is left out unless the configuration allows it; the home button waits for a shown intro.
			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Element Root/Intro Page 2(Clone)") != null, 5f));
			Assert.Null(GameObject.Find("Element Root/Intro(Clone)/Home Button"));

			Assert.True(Click("Intro(Clone)/Right Button"));
			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Element Root/Intro Page 3(Clone)") != null, 5f));
			Assert.Equal(1, PlayerPrefs.GetInt(UIManager.INTRO_SHOWN_KEY));
			Assert.True(Click("Intro(Clone)/Skip Button"));
			Assert.True(Shows("Splash"));
			Assert.Equal(new[] { "Splash(Clone)" }, Views());
			prefs = File.ReadAllText(Run.Prefs);
		}
		using (new Run(false, prefs: prefs))
			Assert.True(Shows("Splash"));
	}

	[Fact]
	public void AMenuChangeWhileATransitionRunsIsQueuedAndPlayedAfterIt()
	{
		using (new Run(true))
		{
			Assert.True(Shows("Splash"));
			Assert.True(Click("Splash(Clone)/Start Button"));
			Assert.True(UIManager.Transitioning);
			// Input is blocked while the views change.
			Assert.False(Click("StandardMenu(Clone)/Books Button"));

			UIManager.ChangeMenuState("Get More Stuff");
			Assert.Equal("StandardMenu", UIManager.CurrentState);
			Assert.True(Shows("Get More Stuff"));
			Assert.Equal(new[] { "Get More Stuff(Clone)", "Top Menu(Clone)" }, Views());
		}
	}

	// Input blocked past its timeout comes back, and the next block holds again.
	[Fact]
	public void InputBlockedPastItsTimeoutComesBackAndTheNextDisallowBlocksItAgain()
	{
		using (new Run(true))
		{
			Assert.True(Shows("Splash"));
			UICamera gui = ApplicationManager.GUICamera.GetComponent<UICamera>();
			InputController.Disallow();
			Assert.False(gui.enabled);
			Assert.True(EngineLoop.RunUntil(() => gui.enabled, 10f));
			InputController.Disallow();
			Assert.False(gui.enabled);
		}
	}

	// A branch on a named trunk set again while its view still plays in is rebuilt on that trunk.
	[Fact]
	public void ABranchSetAgainDuringItsTransitionStaysOnItsTrunk()
	{
		using (new Run(true))
		{
			Assert.True(Shows("Splash"));
			var branches = new GameObject("Branches").AddComponent<ViewElementBranch>();
			var trunk = new GameObject("Trunk");
			branches.SetBranchElements("Menu", new[] { "Elements/Top Menu" }, null, "Trunk");
			EngineLoop.RunFrames(2);
			branches.SetBranchElements("Menu", new[] { "Elements/StandardMenu" }, null, "Trunk");
			Assert.Same(trunk.transform, branches.GetBranchTransform("Menu").parent);
		}
	}

	[Fact]
	public void AnElementThatFailsToLoadLeavesTheMenuWorking()
	{
		using (new Run(true))
		{
			string settings = Path.Combine(Application.streamingAssetsPath, "appconfiglight.json");
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"Empty\": []", "\"Empty\": [\"Elements/Missing\", \"Elements/Top Menu\"]"));
			Assert.True(Shows("Splash"));
			UIManager.ChangeMenuState("Empty");
			Assert.True(Shows("Empty"));
			Assert.Contains("No prefab found for Elements/Missing", AppScene.Log.ToString());
			Assert.Equal(new[] { "Top Menu(Clone)" }, Views());

			UIManager.ChangeMenuState("StandardMenu");
			Assert.True(Shows("StandardMenu"));
			Assert.Equal(new[] { "StandardMenu(Clone)" }, Views());
		}
	}

	[Fact]
	public void ASingleButtonPromptShowsItsTextsAndCallsItsCallbackWhenClickedThenGoesAway()
	{
		using (new Run(true))
		{
			Assert.True(Shows("Splash"));
			int clicked = 0, cancelled = 0;
			EvmevanManager.Instance.PromptManager.CreatePrompt((Texture2D)null, "Title", "Body", () => cancelled++, "OK", () => clicked++);

			Transform prompt = GameObject.Find("PopUpHolder/SingleButtonPrompt(Clone)").transform;
			Assert.Equal("Title", prompt.Find("Title").GetComponent<UILabel>().text);
			Assert.Equal("Body", prompt.Find("Body").GetComponent<UILabel>().text);
			Assert.Equal("OK", prompt.Find("Button 1/Label").GetComponent<UILabel>().text);
			Assert.True(UICamera.Click(prompt.Find("Button 1").gameObject));
			EngineLoop.RunFrames(1);
			Assert.Equal(1, clicked);
			Assert.Equal(0, cancelled);
			Assert.Null(GameObject.Find("PopUpHolder/SingleButtonPrompt(Clone)"));
		}
	}

	[Fact]
	public void TheAndroidBackButtonReturnsToTheMenuAndOnTheSplashQuits()
	{
		using (Run run = new Run(true))
		{
			Assert.True(Shows("Splash"));
			UIManager.ChangeApplicationState(State.AR);
			Assert.True(Shows("AR"));

			// Back from AR: the application goes to Menu (the main menu) and the splash comes after it.
			Input.PressKey(KeyCode.Escape);
			Assert.True(Shows("Splash"));
			Assert.Equal(State.Menu, run.App.State);

			// Quit kills the process; a quit handler that throws stands for that end.
			bool quit = false;
			Action end = () => { quit = true; throw new OperationCanceledException("quit"); };
			ApplicationManager.DoOnApplicationQuit += end;
			Input.PressKey(KeyCode.Escape);
			EngineLoop.RunFrames(1);
			ApplicationManager.DoOnApplicationQuit -= end;
			Assert.True(quit);
		}
	}

	[Fact]
	public void TheHomeButtonReturnsToTheMainMenu()
	{
		using (Run run = new Run(true))
		{
			Assert.True(Shows("Splash"));
			Assert.True(Click("Splash(Clone)/Start Button"));
			Assert.True(Shows("StandardMenu"));
			Assert.True(Click("StandardMenu(Clone)/Books Button"));
			Assert.True(Shows("BookSelect"));
			Assert.True(Click("Top Menu(Clone)/Anchor/Standard Menu Button"));
			Assert.True(Shows("StandardMenu"));

			UIManager.ChangeApplicationState(State.AR);
			Assert.True(Shows("AR"));
			Assert.True(Click("Top Menu(Clone)/Anchor/Standard Menu Button"));
			Assert.True(Shows("StandardMenu"));
			Assert.Equal(State.Menu, run.App.State);
		}
	}

	[Fact]
	public void APauseShowsTheSplashAndAResumeWithoutNetworkRaisesTheNoConnectivityError()
	{
		using (new Run(true))
		{
			Assert.True(Shows("Splash"));
			GameObject splash = GameObject.Find("SplashUI").transform.GetChild(0).gameObject;
			Assert.False(splash.activeSelf);
			try
			{
				// The pings fail from now on: no network.
				Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", "none");
				Assert.True(EngineLoop.RunUntil(() => IOManager.IsDisconnectedFromNetwork, 30f));
				EngineLoop.SendApplicationPause(true);
				Assert.True(splash.activeSelf);
				Assert.DoesNotContain("No internet connection.", AppScene.Log.ToString());

				EngineLoop.SendApplicationPause(false);
				EngineLoop.RunFrames(2);
				Assert.Contains("Device: Alert: Error | No internet connection.", AppScene.Log.ToString());
				Assert.False(splash.activeSelf);
			}
			finally
			{
				Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", null);
			}
		}
	}

	[Fact]
	public void TheDebugMenuShownWhenItsFlagIsSetReloadsAndAppliesTheConfiguration()
	{
		using (var backend = new Backend())
		using (Run run = new Run(true, backend.Port))
		{
			Assert.True(Shows("Splash"));
			Assert.DoesNotContain("button: " + DebugMenu.RELOAD_BUTTON, GUI.LastFrame);

			PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY, 1);
			EngineLoop.RunFrames(1);
			Assert.Contains("button: " + DebugMenu.RELOAD_BUTTON, GUI.LastFrame);
			UIManager before = run.App.GetComponent<UIManager>();
			GUI.PressButton(DebugMenu.RELOAD_BUTTON);
			Assert.True(EngineLoop.RunUntil(() => run.App.State == State.Menu && run.App.GetComponent<UIManager>() != before, 15f));

			// The backend's configuration is the same, so nothing is rebuilt.
			before = run.App.GetComponent<UIManager>();
			GUI.PressButton(DebugMenu.APPLY_BUTTON);
			Assert.True(EngineLoop.RunUntil(() => backend.Count("GET /configuration/1") == 1, 15f));
			EngineLoop.RunFrames(30);
			Assert.Same(before, run.App.GetComponent<UIManager>());
		}
	}
}
