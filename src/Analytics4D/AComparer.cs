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

			reportChange(GetData(), DateTime.UtcNow, "4d_collection_config");
			SendData(previous, DateTime.UtcNow, SendReason.Timespan);
		}

		public void Compare(float deltaTime)
		{
			// Elapsed time runs from construction, not from the last send, and lags one call
			// behind because lastTime is read before it is updated.
			var passedTimespan = lastTime.Subtract(startTime);
			lastTime = DateTime.UtcNow;

			if(passedTimespan < minTimespan)
			{
				return;
			}

			var currentTime = DateTime.UtcNow;

			var current = sampler.Sample();

			if(passedTimespan >= timespan)
			{
				// Takes a fresh sample rather than the current one, so previous is set to a sample
				// that was not sent.
				SendData(sampler.Sample(), currentTime, SendReason.Timespan);
			}
			else
			{
				// Threshold checks and sends run on a new thread per call, so SendData and the
				// report callback can run off Unity's main thread.
				var analyticsThread = new Thread(() => 
				{
					var innerCurrentTime = DateTime.UtcNow;

					if (SurpassedThreshold(previous, current))
					{
						SendData(current, innerCurrentTime, SendReason.Threshold);
					}
				});

				analyticsThread.Name = "Analytics Thread";
				analyticsThread.Start ();
			}
            
			previous = current;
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

		public TimeSpan timespan;
		public TimeSpan minTimespan;

		public enum SendReason
		{
			Threshold,
			Timespan
		}
	}
}
