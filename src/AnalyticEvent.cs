/*
 * Holds one analytics event for JSON: the name goes out as "event", the data as "properties", and
 * the owning interface is left out. AddData merges further properties in.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class AnalyticEvent
{
	[JsonProperty(PropertyName = "event")]
	public string name { get; private set; }

	[JsonProperty(PropertyName = "properties")]
	public Dictionary<string, object> data { get; private set; }

	[JsonIgnore]
	public AnalyticInterface membership { get; private set; }

	public AnalyticEvent(string eventName, Dictionary<string, object> newData, AnalyticInterface owner)
	{
		name = eventName;
		// The caller's dictionary is kept as it is until AddData swaps in a new one.
		data = newData;
		membership = owner;
	}

	public void AddData(Dictionary<string, object> newData)
	{
		// A key already present takes the new value.
		data = data.Where(k => !newData.ContainsKey(k.Key)).Union(newData).ToDictionary(k => k.Key, v => v.Value);
	}
}
