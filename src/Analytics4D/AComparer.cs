using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading;
using System;
using UnityEngine;

namespace Analytics4D
{
	abstract public class AComparer<T, W> : Analytics4D.IComparer, IData
		where T : ISampler<W>
		where W : IData
	{

		public AComparer(T sampler, string model)
		{
			this.sampler = sampler;
			this.model = model;

			var now = DateTime.UtcNow;
			this.startTime = now;
			this.lastTime = now;
		}

		public void RegisterAndBeginReporting(ReportChange reportChange)
		{
			this.reportChange = reportChange;
			// The first sample is the baseline for threshold comparisons and is sent once as a
			// Timespan send.
			this.previous = sampler.Sample();
			this.lastTime = DateTime.UtcNow;

			reportChange(GetData(), DateTime.UtcNow, "4d_collection_config");
			SendData(previous, DateTime.UtcNow, SendReason.Timespan);
		}

		public void Compare(float deltaTime)
		{
			// The thread of the last threshold check has set previous and lastTime before they are
			// read here. Both spans run from the last send.
			if (analyticsThread != null)
			{
				analyticsThread.Join();
			}

			var currentTime = DateTime.UtcNow;
			var passedTimespan = currentTime.Subtract(lastTime);

			if(passedTimespan < minTimespan)
			{
				return;
			}

			var current = sampler.Sample();

			if(passedTimespan >= timespan)
			{
				previous = current;
				lastTime = currentTime;
				SendData(current, currentTime, SendReason.Timespan);
			}
			else
			{
				// Threshold checks and sends run on a new thread per call, so SendData and the
				// report callback can run off Unity's main thread. The baseline is the last sample
				// sent, read here before the thread starts.
				var baseline = previous;
				analyticsThread = new Thread(() => 
				{
					if (SurpassedThreshold(baseline, current))
					{
						previous = current;
						lastTime = currentTime;
						SendData(current, currentTime, SendReason.Threshold);
					}
				});

				analyticsThread.Name = "Analytics Thread";
				analyticsThread.Start ();
			}
		}

		abstract protected bool SurpassedThreshold(W previous, W current);

		abstract protected void SendData(W current, DateTime comparisonTime, SendReason reason);

		virtual public Dictionary<string, object> GetData()
		{
			var comparer = new Dictionary<string, object>() {
		        {"comparer", model},
				{"timespan", timespan},
		        {"minimum_timespan", minTimespan},
		    };

			return comparer;
		}


		public string model { get; private set; }

		[JsonIgnore]
		protected ReportChange reportChange { get; private set; }

		[JsonIgnore]
		protected W previous { get; private set; }

		[JsonIgnore]
		private T sampler;
		[JsonIgnore]
		private readonly DateTime startTime;
		[JsonIgnore]
		private DateTime lastTime;
		[JsonIgnore]
		private Thread analyticsThread;

		public TimeSpan timespan;
		public TimeSpan minTimespan;

		public enum SendReason
		{
			Threshold,
			Timespan
		}
	}
}
