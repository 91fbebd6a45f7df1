using System.Diagnostics;

namespace AnalyticsWrapperInternal
{
	// Measures real time from its construction: Duration is the seconds since then.
	public abstract class Timer
	{
		private readonly Stopwatch stopwatch = Stopwatch.StartNew();

		public float Duration
		{
			get { return (float)stopwatch.Elapsed.TotalSeconds; }
		}
	}
}
