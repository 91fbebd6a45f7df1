/*
 * Abstract base that records a sensor sample's reason, timestamp and raw data in private read-only
 * fields set once by the constructor.
 */
using System;
namespace Analytics4D
{
	public abstract class ASensorFrame
	{
		public ASensorFrame(SampleReason sampleReason, DateTime timestamp, System.Object sensorData)
		{
			this.sampleReason = sampleReason;
			this.timestamp = timestamp;
			this.sensorData = sensorData;
		}

		private readonly SampleReason sampleReason;
		private readonly DateTime timestamp;
		private readonly System.Object sensorData;
	}
}
