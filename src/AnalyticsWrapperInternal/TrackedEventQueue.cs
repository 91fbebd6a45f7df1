using System.Collections.Generic;
using System.Linq;

namespace AnalyticsWrapperInternal
{
	// The tracked events waiting for their end, in the order they were added. Ids come from a counter
	// kept across runs under the given PlayerPrefs key, so an id is never given twice.
	public class TrackedEventQueue<T> where T : TrackedEvent
	{
		private readonly object eventsLock = new object();
		private readonly List<T> events = new List<T>();
		private readonly SessionTracker idCounter;

		public TrackedEventQueue(string prefsKey)
		{
			idCounter = new SessionTracker(prefsKey);
		}

		public bool IsEmpty
		{
			get
			{
				lock (eventsLock)
				{
					return events.Count == 0;
				}
			}
		}

		// The oldest event, or null when there is none.
		public T Peek
		{
			get
			{
				lock (eventsLock)
				{
					return events.Count > 0 ? events[0] : null;
				}
			}
		}

		// The next id; each read takes a new one.
		public int IncrementId
		{
			get { return idCounter.IncrementCount(); }
		}

		public int Add(T trackedEvent)
		{
			lock (eventsLock)
			{
				events.Add(trackedEvent);
			}
			return trackedEvent.id;
		}

		// Takes the event with the id out of the queue; null when there is none.
		public T GetTrackedEvent(int id)
		{
			lock (eventsLock)
			{
				T trackedEvent = events.FirstOrDefault(e => e.id == id);
				if (trackedEvent != null)
				{
					events.Remove(trackedEvent);
				}
				return trackedEvent;
			}
		}

		public override string ToString()
		{
			lock (eventsLock)
			{
				return "[" + string.Join(", ", events.Select(e => e.ToString()).ToArray()) + "]";
			}
		}
	}
}
