using System.Collections.Generic;

// The device's own analytics library.
public interface IAnalytics
{
	void FlurryLog(string eventName, Dictionary<string, string> paramsData);
}
