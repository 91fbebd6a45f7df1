using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The start (example/): the program boots the app through its identity and configuration to the first menu, and
// typed commands stand for the user.
public class StartTests
{
	// The program on the given data folder, with settings pointed at the backend; its output lines are queued.
	sealed class Started : IDisposable
	{
		readonly Process process;
		readonly BlockingCollection<string> lines = new BlockingCollection<string>();

		public Started(string data, string settings)
		{
			var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"", typeof(Scene).Assembly.Location, data, settings))
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true
			};
			process = Process.Start(start);
			process.OutputDataReceived += (sender, e) =>
			{
				if (e.Data != null)
					lines.Add(e.Data);
			};
			process.BeginOutputReadLine();
		}

		public void Type(string command)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
		}

		// The next output line that holds the text, or null after the timeout.
		public string Read(string text, int seconds = 10)
		{
			string line;
			while (lines.TryTake(out line, TimeSpan.FromSeconds(seconds)))
				if (line.Contains(text))
					return line;
			return null;
		}

		// The screen, asked for every second until its menu is the given one and it shows the given object (a path);
		// null if it never does.
		public string[] Screen(string menu, string shows = "")
		{
			for (int i = 0; i < 30; i++)
			{
				Type("screen");
				string header = Read("== screen");
				var screen = new System.Collections.Generic.List<string>();
				string line;
				while (lines.TryTake(out line, TimeSpan.FromSeconds(10)) && line != "== end of screen")
					screen.Add(line);
				if (header == "== screen (menu " + menu + ")" && screen.Any(l => l.StartsWith(shows)))
					return screen.ToArray();
				Type("wait 1");
			}
			return null;
		}

		// True if the program ends within ten seconds with the given exit code.
		public bool Ends(int code)
		{
			return process.WaitForExit(10000) && process.ExitCode == code;
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
			process.WaitForExit();
			process.Dispose();
		}
	}

	[Fact]
	public void TheProgramBootsToTheIntroThenToTheSplashAndTypedCommandsGoThroughTheMenus()
	{
		using (var backend = new Backend())
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			string settings = Path.Combine(dir, "StreamingAssets");
			AppScene.CopyWithPort(Path.Combine(AppScene.Repo, "src", "StreamingAssets"), settings, backend.Port);
			using (var program = new Started(Path.Combine(dir, "data"), settings))
			{
				Assert.Contains("Element Root/Intro(Clone)/Skip Button [button]", program.Screen("Intro", "Element Root/Intro Page 2(Clone)"));
				program.Type("dance");
				Assert.NotNull(program.Read("Unknown command: dance"));
				program.Type("click Element Root/Nothing");
				Assert.NotNull(program.Read("No such object on screen: Element Root/Nothing"));
				program.Type("click Element Root/Intro(Clone)/Skip Button");
				Assert.NotNull(program.Screen("Splash", "Element Root/Splash(Clone)/Start Button [button]"));
				program.Type("quit");
				Assert.True(program.Ends(0));
			}
			// The next run shows the splash; its start button opens the main menu; back returns to the splash, where
			// back quits the app (ApplicationManager.Quit kills the process).
			using (var program = new Started(Path.Combine(dir, "data"), settings))
			{
				Assert.NotNull(program.Screen("Splash", "Element Root/Splash(Clone)/Start Button [button]"));
				program.Type("click Element Root/Splash(Clone)/Start Button");
				Assert.NotNull(program.Screen("StandardMenu", "Element Root/StandardMenu(Clone)/Books Button [button]"));
				program.Type("back");
				Assert.NotNull(program.Screen("Splash", "Element Root/Splash(Clone)"));
				program.Type("back");
				Assert.True(program.Ends(137));
			}
		}
	}
}
