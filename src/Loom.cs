using System;
using System.Collections.Generic;
using UnityEngine;

// Runs work on the main thread for other threads (timers, downloads), and coroutines for code that has
// no MonoBehaviour of its own. Its host object is made on the main thread by Current (Core.InitMainThread
// makes it at start); actions queued from any thread run in the host's next Update.
public class Loom : MonoBehaviour
{
	private static Loom current;

	private static readonly List<Action> queued = new List<Action>();

	private readonly List<Action> running = new List<Action>();

	public static Loom Current
	{
		get
		{
			if (current == null)
			{
				GameObject host = new GameObject("Loom");
				DontDestroyOnLoad(host);
				current = host.AddComponent<Loom>();
			}
			return current;
		}
	}

	public static void QueueOnMainThread(Action action)
	{
		lock (queued)
		{
			queued.Add(action);
		}
	}

	// Drops the work not yet run and the host with its coroutines.
	public static void ShutDown()
	{
		lock (queued)
		{
			queued.Clear();
		}
		if (current != null)
		{
			Destroy(current.gameObject);
		}
		current = null;
	}

	private void Update()
	{
		lock (queued)
		{
			running.AddRange(queued);
			queued.Clear();
		}
		// One failing action does not keep the others from running.
		foreach (Action action in running)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Utilities.Log.Error(string.Format("Loom: Update: Queued action threw {0}: {1}", e.GetType(), e.Message), e.StackTrace);
			}
		}
		running.Clear();
	}
}
