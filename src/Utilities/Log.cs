using System;
using System.Threading;

namespace Utilities
{
	// The app's logging, written over UnityEngine.Debug. Crash and event reports are logged lines too.
	public static class Log
	{
		public static void Error(string message)
		{
			UnityEngine.Debug.LogError(message);
		}

		// The context is a stack trace (a string) or the object the error is about; a string is logged
		// on the lines after the message.
		public static void Error(string message, object context)
		{
			if (context is UnityEngine.Object)
			{
				UnityEngine.Debug.LogError(message, (UnityEngine.Object)context);
			}
			else if (context != null)
			{
				UnityEngine.Debug.LogError(message + Environment.NewLine + context);
			}
			else
			{
				UnityEngine.Debug.LogError(message);
			}
		}

		// A null or empty argument list logs the format as it is (callers pass null for no context).
		public static void Error(string format, params object[] args)
		{
			UnityEngine.Debug.LogError(args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		public static void Warning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void Debug(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void Verbose(string message)
		{
			UnityEngine.Debug.Log("Verbose: " + message);
		}

		// Traces lock entry and exit, with the thread, to find dead locks.
		public static void DeadLock(string message)
		{
			Thread thread = Thread.CurrentThread;
			UnityEngine.Debug.Log(string.Format("DeadLock: [{0} {1}] {2}", thread.ManagedThreadId, thread.Name, message));
		}

		public static void ReportEvent(string eventType)
		{
			ReportEvent(eventType, string.Empty);
		}

		public static void ReportEvent(string eventType, string eventData)
		{
			UnityEngine.Debug.Log(string.Format("Event: {0} {1}", eventType, eventData));
		}

		// Called after the crash has been logged; the report carries the current stack.
		public static void ReportCrash()
		{
			UnityEngine.Debug.LogError("Crash reported." + Environment.NewLine + UnityEngine.StackTraceUtility.ExtractStackTrace());
		}
	}
}
