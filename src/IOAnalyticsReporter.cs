using System;
using System.IO;

/// <summary>
/// Replays events cached in a file. The whole array from the file is passed to enqueueEvents in one
/// call.
/// </summary>
public class IOAnalyticsReporter : IAnalyticsReporter 
{
	string filePath;
	ISerializationHandler serializationHandler;
	Action<AnalyticEvent[]> enqueueEvents;
	string filename = AnalyticsManager.CACHE_FILE_NAME;

	public IOAnalyticsReporter()
	{
		serializationHandler = new SerializationHandler();
	}

	public IOAnalyticsReporter(string filename, ISerializationHandler serializationHandler, Action<AnalyticEvent[]> enqueueEvents)
	{
		filePath = Path.Combine(Utilities.DeviceData.ApplicationCachePath, filename);
		this.serializationHandler = serializationHandler;
		this.enqueueEvents = enqueueEvents;

		// Flushing here enqueues any cached events as soon as the reporter is built.
		Flush();
	}

	public void RegisterEnqueueMethods(Action<AnalyticEvent> enqueueEvent, Action<AnalyticEvent[]> enqueueEvents, Action forceFlush)
	{
		this.enqueueEvents = enqueueEvents;

		// The file is removed once read, so registering after the constructor replays nothing
		// twice. Only the array sink is used; the other arguments are ignored.
		Flush();
	}

	public void Flush ()
	{
		var events = ReadIOAnalytics();

		if (events != null)
		{
			enqueueEvents(events);
		}
	}

	/// <summary>
	/// Returns null when the file is absent. If no path has been set yet, it is built from filename
	/// under the cache directory. The file is removed once read: the manager writes what it has not
	/// sent again.
	/// </summary>
	AnalyticEvent[] ReadIOAnalytics ()
	{
		if (string.IsNullOrEmpty(filePath))
		{
			filePath = Path.Combine(Utilities.DeviceData.ApplicationCachePath, filename);
		}

		if (File.Exists(filePath))
		{
			var json = File.ReadAllText(filePath);
			File.Delete(filePath);
			AnalyticEvent[] events = serializationHandler.Deserialize<AnalyticEvent[]>(json);

			return events;
		}

		return null;
	}
}

public class IOAnalyticsReporterData : DataBase<IAnalyticsReporter, IAnalyticsManager> 
{
	public AnalyticInterface interfaces;

	public string filename = AnalyticsManager.CACHE_FILE_NAME;

	public IOAnalyticsReporterData() : base() 
	{
	}

	public override IAnalyticsReporter Create(IAnalyticsManager container) 
	{
		return new IOAnalyticsReporter(filename, new SerializationHandler(), container.EnqueueEvents);
	}

}
