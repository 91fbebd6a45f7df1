using System.Collections.Generic;
using System.Diagnostics;

namespace AnalyticsWrapperInternal
{
	// Times events by key in real time. A key runs from StartEvent to StopEvent; starting a running
	// key starts it again.
	public class EventTimer
	{
		private readonly object timersLock = new object();
		private readonly Dictionary<string, Stopwatch> timers = new Dictionary<string, Stopwatch>();

		public void StartEvent(string key)
		{
			lock (timersLock)
			{
				timers[key] = Stopwatch.StartNew();
			}
		}

		// The seconds since the key was started, and the key is removed; null when it was not started.
		public float? StopEvent(string key)
		{
			lock (timersLock)
			{
				Stopwatch stopwatch;
				if (!timers.TryGetValue(key, out stopwatch))
				{
					return null;
				}
				timers.Remove(key);
				return (float)stopwatch.Elapsed.TotalSeconds;
			}
		}
	}
}
