using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Utilities;

// Keeps the app's analytics events and sends them to the backend, as JSON arrays of AnalyticEvent
// posted to <BaseRequestURL>/analytics, in batches: at every flush interval, and when a flush is
// forced. A batch that can not be sent stays queued and is tried again at the next flush. What is
// left unsent after a flush is kept in the cache file, which the IOAnalyticsReporter replays here on
// the next start; the file is removed once everything has been sent.
// Events may come from any thread; flushes run one at a time, on worker threads (at quit, on the caller's).
public class AnalyticsManager : IAnalyticsManager
{
	public const string CACHE_FILE_NAME = "analytics_cache.json";
	public const string REQUEST_TYPE = "analytics";

	private const int BATCH_SIZE = 50;
	private const int REQUEST_TIMEOUT = 10000;

	private readonly object eventsLock = new object();
	private readonly object flushLock = new object();
	private readonly object cacheLock = new object();

	// Unsent events, oldest first. A batch leaves the list only once it has been sent.
	private readonly List<AnalyticEvent> events = new List<AnalyticEvent>();

	private readonly SerializationHandler serializationHandler = new SerializationHandler();
	private readonly System.Timers.Timer flushTimer;
	// Built from the reporters' data, and held for the manager's life.
	private readonly List<IAnalyticsReporter> reporters = new List<IAnalyticsReporter>();
	// Set at quit, after which a forced flush sends before it returns.
	private volatile bool quitting;

	public AnalyticsManager(double flushSeconds)
	{
		// The reporters that send to the manager directly: the replay of the cached events, and the
		// 4D sensor collection.
		DataBase<IAnalyticsReporter, IAnalyticsManager>[] reportersData =
		{
			new IOAnalyticsReporterData(),
			new Analytics4DReporterData()
		};

		foreach (DataBase<IAnalyticsReporter, IAnalyticsManager> reporterData in reportersData)
		{
			IAnalyticsReporter reporter = reporterData.Create(this);
			reporter.RegisterEnqueueMethods(EnqueueEvent, EnqueueEvents, ForceEventFlush);
			reporters.Add(reporter);
		}

		flushTimer = new System.Timers.Timer(flushSeconds * 1000d);
		flushTimer.AutoReset = true;
		flushTimer.Elapsed += (sender, e) => Flush();
		flushTimer.Start();

		// Events that come after quitting are still kept and sent by ForceEventFlush.
		ApplicationManager.DoOnApplicationQuit += StopFlushTimer;
	}

	public void EnqueueEvent(AnalyticEvent newEvent)
	{
		if (newEvent == null)
		{
			return;
		}

		lock (eventsLock)
		{
			events.Add(newEvent);
		}
	}

	public void EnqueueEvents(AnalyticEvent[] newEvents)
	{
		if (newEvents == null)
		{
			return;
		}

		lock (eventsLock)
		{
			foreach (AnalyticEvent newEvent in newEvents)
			{
				if (newEvent != null)
				{
					events.Add(newEvent);
				}
			}
		}
	}

	// The events are written to the cache file at once, so that they outlive the app if it stops
	// during the send. At quit the send is made here, so that it has finished, and the file is
	// removed, before the app ends; otherwise on a worker thread.
	public void ForceEventFlush()
	{
		WriteCache();
		if (quitting)
		{
			Flush();
			return;
		}
		ThreadPool.QueueUserWorkItem(state => Flush());
	}

	private void StopFlushTimer()
	{
		ApplicationManager.DoOnApplicationQuit -= StopFlushTimer;
		quitting = true;
		flushTimer.Stop();
	}

	// Sends the queued events batch by batch until none is left or a send fails, then keeps what is
	// left in the cache file.
	private void Flush()
	{
		lock (flushLock)
		{
			while (true)
			{
				AnalyticEvent[] batch;
				lock (eventsLock)
				{
					if (events.Count == 0)
					{
						break;
					}
					batch = events.GetRange(0, Math.Min(BATCH_SIZE, events.Count)).ToArray();
				}

				if (!Send(batch))
				{
					break;
				}

				lock (eventsLock)
				{
					// Events are only added at the end, and only this flush removes them.
					events.RemoveRange(0, batch.Length);
				}
			}

			WriteCache();
		}
	}

	// Posts the batch to the backend; false when it was not received. Nothing is sent before the
	// identity, which names the backend, has arrived.
	private bool Send(AnalyticEvent[] batch)
	{
		Identity identity = ConfigurationManager.CurrentIdentity;
		if (identity == null || string.IsNullOrEmpty(identity.BaseRequestURL))
		{
			return false;
		}

		string url = identity.BaseRequestURL.TrimEnd('/') + "/" + REQUEST_TYPE;

		try
		{
			byte[] body = Encoding.UTF8.GetBytes(serializationHandler.Serialize(batch, true));

			using (CoreWebClient client = new CoreWebClient(REQUEST_TIMEOUT))
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/json";
				client.UploadData(url, "POST", body);
			}

			Log.Debug(string.Format("AnalyticsManager: Send: Sent {0} events to {1}.", batch.Length, url));
			return true;
		}
		catch (Exception e)
		{
			Log.Warning(string.Format("AnalyticsManager: Send: Could not send {0} events to {1}: {2}", batch.Length, url, e.Message));
			return false;
		}
	}

	// The file holds the unsent events, or is removed when there are none.
	private void WriteCache()
	{
		lock (cacheLock)
		{
			try
			{
				AnalyticEvent[] unsent;
				lock (eventsLock)
				{
					unsent = events.ToArray();
				}

				string path = Path.Combine(Utilities.DeviceData.ApplicationCachePath, CACHE_FILE_NAME);
				if (unsent.Length > 0)
				{
					File.WriteAllText(path, serializationHandler.Serialize(unsent, true));
				}
				else if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				Log.Error(string.Format("AnalyticsManager: WriteCache: Could not write the analytics cache: {0}", e.Message));
			}
		}
	}
}
