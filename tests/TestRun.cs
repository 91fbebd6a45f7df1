using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A fresh run of the app in one process: an empty scene, a new clock, and the app's folders under a new temp dir.
public static class TestRun
{
	public static string Start()
	{
		EngineLoop.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Application.persistentDataPath = Path.Combine(dir, "persistent");
		Application.temporaryCachePath = Path.Combine(dir, "cache");
		Application.dataPath = dir;
		Directory.CreateDirectory(Application.persistentDataPath);
		Directory.CreateDirectory(Application.temporaryCachePath);
		return dir;
	}
}
