// Stand-in for the Unity engine (UnityEngine): the frame loop that the host (example/, the tests)
// calls once a frame, and the application messages it sends (pause, resume, quit).
// Not part of Unity's API. See README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class Invocation
		{
			internal readonly string methodName;
			internal float time;

			internal Invocation(string methodName, float time)
			{
				this.methodName = methodName;
				this.time = time;
			}
		}

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly HashSet<MonoBehaviour> registered = new HashSet<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly Stopwatch clock = Stopwatch.StartNew();

		// Unity compiles the scripts into an assembly named Assembly-CSharp; here they are in this one.
		static EngineLoop()
		{
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
				new System.Reflection.AssemblyName(args.Name).Name == "Assembly-CSharp" ? typeof(EngineLoop).Assembly : null;
		}

		public static bool InEndOfFrame { get; private set; }

		// The thread that runs frames; the engine's API is for this thread only.
		public static Thread MainThread { get; private set; }

		// Called after each frame, before the next; the GUI stand-in and the host hook in here.
		public static event Action FrameEnded;

		// Called by Reset, so that stand-ins with state of their own start afresh too.
		internal static event Action Resetting;

		internal static float RealTime { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Register(MonoBehaviour behaviour)
		{
			if (registered.Add(behaviour))
				behaviours.Add(behaviour);
		}

		internal static void AddCoroutine(Coroutine coroutine)
		{
			coroutines.Add(coroutine);
		}

		internal static void QueueDestroy(Object obj)
		{
			destroyQueue.Add(obj);
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			delayedDestroys.Add(new KeyValuePair<float, Object>(time, obj));
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.gameObject != null && b.gameObject.IsInScene && b.gameObject.activeInHierarchy;
		}

		// Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines, then destroys.
		public static void Frame(float deltaTime)
		{
			if (MainThread == null)
				MainThread = Thread.CurrentThread;
			Time.Advance(deltaTime);
			behaviours.RemoveAll(b => b.destroyed && registered.Remove(b));

			List<MonoBehaviour> current = behaviours.ToList();
			foreach (MonoBehaviour b in current)
				if (!b.startCalled && b.enabled && Live(b))
				{
					b.startCalled = true;
					b.Message("Start");
				}
			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.startCalled && b.enabled && Live(b))
					b.Message("Update");

			RunCoroutines(false);
			RunInvocations();

			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.startCalled && b.enabled && Live(b))
					b.Message("LateUpdate");
			GUI.BeginFrame();
			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.startCalled && b.enabled && Live(b) && b.HasMessage("OnGUI"))
					b.Message("OnGUI");
			GUI.EndFrame();

			InEndOfFrame = true;
			try
			{
				RunCoroutines(true);
			}
			finally
			{
				InEndOfFrame = false;
			}
			ProcessDestroys();
			if (FrameEnded != null)
				FrameEnded();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			coroutines.RemoveAll(c => c.finished);
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.finished)
					continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					c.Stop();
					continue;
				}
				if (c.Ready(endOfFrame))
					c.Step();
			}
			coroutines.RemoveAll(c => c.finished);
			foreach (MonoBehaviour b in behaviours)
				b.coroutines.RemoveAll(c => c.finished);
		}

		static void RunInvocations()
		{
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (b.invocations.Count == 0 || !Live(b))
					continue;
				foreach (Invocation i in b.invocations.ToList())
				{
					if (Time.time < i.time || !b.invocations.Contains(i))
						continue;
					b.invocations.Remove(i);
					b.Message(i.methodName);
				}
			}
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<float, Object> d in delayedDestroys.ToList())
				if (Time.time >= d.Key)
				{
					delayedDestroys.Remove(d);
					Object.Destroy(d.Value);
				}
			while (destroyQueue.Count > 0)
			{
				List<Object> batch = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (Object o in batch)
					o.DestroyNow();
			}
		}

		// Application messages, as the engine sends them to every active behaviour.

		public static void SendApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		public static void SendApplicationQuit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void Broadcast(string message, object argument)
		{
			foreach (GameObject g in GameObject.SceneObjects())
				if (g.activeInHierarchy)
					foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
						if (!b.destroyed)
							b.Message(message, argument);
		}

		// Runs frames of the given length until the condition holds or the time runs out; between frames
		// the host thread sleeps briefly so that other threads (downloads, timers) move on. True if it held.
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float deltaTime = 1f / 30f)
		{
			float end = RealTime + timeoutSeconds;
			while (!condition())
			{
				if (RealTime > end)
					return false;
				Frame(deltaTime);
				Thread.Sleep(2);
			}
			return true;
		}

		public static void RunFrames(int count, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < count; i++)
				Frame(deltaTime);
		}

		// Drops the whole scene without messages and starts the clock again: for a fresh run in one process.
		public static void Reset()
		{
			GameObject.ClearScene();
			behaviours.Clear();
			registered.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			delayedDestroys.Clear();
			Time.Reset();
			MainThread = Thread.CurrentThread;
			if (Resetting != null)
				Resetting();
		}
	}
}
