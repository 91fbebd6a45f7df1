using System;
using System.Threading;
using System.Collections;
using UnityEngine;

/// <summary>
/// This provides the only way for the system to know if it has connection.
/// Use <see cref="RegisterConnectivityResponder"/> to subscribe to connectivity.
/// </summary>
public class ConnectivityProvider : IDisposable
{
	/// <summary>
	/// Status comes from two sources. Download rate reports set it directly and pause pinging.
	/// Pings set it while no download is reporting.
	/// </summary>
	Action<ConnectivityStatus> connectivityChangedEvent;
	ConnectivityStatus status = ConnectivityStatus.UnknownConnectivity;
	readonly object pingLock = new object();

	/// <summary>
	/// Defines the time between pings.
	/// </summary>
	/// <value>The ping interval.</value>
	public float PingInterval = DEFAULT_PING_INTERVAL;

	/// <summary>
	/// Defines the timeout before failing the ping.
	/// </summary>
	/// <value>The ping timeout.</value>
	public float PingTimeOut = DEFAULT_PING_TIMEOUT;

	/// <summary>
	/// Defines the amount of failed pings in a row necessary 
	/// from going from FullConnectivity to NoConnectivity.
	/// </summary>
	public int PingsNeededToFail = DEFAULT_PING_NEEDED_TO_FAIL;

	/// <summary>
	/// Defines the adress that the pings should be sent to.
	/// For detecting connectivity.
	/// </summary>
	public string PingAddress = DEFAULT_PING_ADRESS;
	/// <summary>
	/// A generation number. Each ping coroutine keeps the number it started with and quits once
	/// this differs. Bumping it ends the running test.
	/// </summary>
	volatile int currentPingTest;
	bool shouldRunPingTest;
	IEnumerator pingTestProcess;
	int pingsFailedInARow;

	public const float DEFAULT_PING_INTERVAL      = 5f;
	public const float DEFAULT_PING_TIMEOUT       = 2.5f;
	public const int DEFAULT_PING_NEEDED_TO_FAIL = 3;
	public const string DEFAULT_PING_ADRESS      = "8.8.8.8";

	/// <summary>
	/// Initializes a new instance of the 
	/// <see cref="ConnectivityProvider"/> class.
	/// </summary>
	public ConnectivityProvider ()
	{
		// The subscriptions are made before the first ping starts.
		DownloadStatus.RegisterForDownloadRateStoppedEvent (DownloadRateStopped);
		DownloadStatus.RegisterForDownloadRateChangedEvent (DownloadRateChanged);
		StartPingTest ();
	}

	/// <summary>
	/// Unregisters the connection responder.
	/// </summary>
	/// <param name="responder">prefab implementing IConnectivityResponder.</param>
	public void UnregisterConnectivityResponder (IConnectivityResponder responder)
	{
		if (connectivityChangedEvent != null) {
			connectivityChangedEvent -= responder.GotConnectionResponse;
		}
	}

	/// <summary>
	/// Registers the connection responder. Use to get the status of the Connectivity.
	/// </summary>
	/// <param name="responder">prefab implementing IConnectivityResponder.</param>
	public void RegisterConnectivityResponder (IConnectivityResponder responder)
	{
		// Removing first means registering the same responder twice still leaves one subscription.
		UnregisterConnectivityResponder(responder);
		connectivityChangedEvent += responder.GotConnectionResponse;
	}

	/// <summary>
	/// Gets the status of the connection.
	/// </summary>
	/// <value>The status.</value>
	public ConnectivityStatus Status {
		get {
			return status;
		}
		// Listeners fire only on a real change. When set from RunPingTest, they run while pingLock
		// is held.
		private set {
			if (value != status) {
				if (value != ConnectivityStatus.FullConnectivity) {
					Utilities.Log.Warning (string.Format ("ConnectivityProvider: Status_set: {0} to {1}", status, value));
				}
				else {
					Utilities.Log.Debug (string.Format ("ConnectivityProvider: Status_set: {0} to {1}", status, value));
				}

				status = value;
				if (connectivityChangedEvent != null) {
					connectivityChangedEvent (status);
				}
			}
		}
	}

	/// <summary>
	/// Releases all resource used by the <see cref="ConnectivityProvider"/> object.
	/// </summary>
	/// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="ConnectivityProvider"/>. The
	/// <see cref="Dispose"/> method leaves the <see cref="ConnectivityProvider"/> in an unusable state. After calling
	/// <see cref="Dispose"/>, you must release all references to the <see cref="ConnectivityProvider"/> so the garbage
	/// collector can reclaim the memory that the <see cref="ConnectivityProvider"/> was occupying.</remarks>
	public void Dispose ()
	{
		DownloadStatus.UnRegisterFromDownloadRateChangedEvent (DownloadRateChanged);
		DownloadStatus.UnRegisterFromDownloadRateStoppedEvent (DownloadRateStopped);
		GC.SuppressFinalize (this);
	}

	void DownloadRateStopped ()
	{
		StartPingTest ();
	}

	/// <summary>
	/// Any rate report stops pinging. A positive rate means FullConnectivity, while zero or below
	/// means NoConnectivity at once, with no failure threshold.
	/// </summary>
	void DownloadRateChanged (float downloadRate)
	{
		StopPingTest ();

		var newStatus = (downloadRate > 0) ? ConnectivityStatus.FullConnectivity : ConnectivityStatus.NoConnectivity;

		if (newStatus != Status && newStatus != ConnectivityStatus.FullConnectivity) {
			Utilities.Log.Warning (string.Format ("ConnectivityProvider: DownloadRateChanged: The rate of downloads caused the connectivity provider to go from {0} to {1}", Status, newStatus));
		}

		Status = newStatus;
	}

	/// <summary>
	/// The flag prevents a second start. Coroutines must start on the main thread, so other threads
	/// queue the start through Loom.
	/// </summary>
	void StartPingTest ()
	{
		lock (pingLock) {
			if (!shouldRunPingTest) {
				shouldRunPingTest = true;
				if (Thread.CurrentThread.Name != Utilities.Core.MAIN_THREAD_NAME) {
					Loom.QueueOnMainThread (TryRunPingTest);
				}
				else {
					TryRunPingTest ();
				}
			}
		}
	}

	/// <summary>
	/// The flag is checked again because a stop may have come in between queueing and running.
	/// </summary>
	void TryRunPingTest ()
	{
		lock (pingLock) {
			if (!shouldRunPingTest) {
				return;
			}

			// A run still held here is replaced: a stop whose TryStopPingTest was skipped (a start
			// came in the same frame) leaves its ended run behind.
			if (pingTestProcess != null) {
				Loom.Current.StopCoroutine (pingTestProcess);
			}
			// Pre-increment gives this run a new generation, so any older run quits.
			pingTestProcess = RunPingTest (++currentPingTest);
			Loom.Current.StartCoroutine (pingTestProcess);
		}
	}

	void StopPingTest ()
	{
		lock (pingLock) {
			if (shouldRunPingTest) {
				shouldRunPingTest = false;
				pingsFailedInARow = 0;
				// Bumping the generation ends a running coroutine at its next check, even before
				// the queued StopCoroutine runs.
				currentPingTest++;
				if (Thread.CurrentThread.Name != Utilities.Core.MAIN_THREAD_NAME) {
					Loom.QueueOnMainThread (TryStopPingTest);
				}
				else {
					TryStopPingTest ();
				}
			}
		}
	}

	/// <summary>
	/// Skips the stop if a start came in after it was queued.
	/// </summary>
	void TryStopPingTest ()
	{
		lock (pingLock) {
			if (shouldRunPingTest) {
				return;
			}

			if (pingTestProcess != null) {
				Loom.Current.StopCoroutine (pingTestProcess);
				pingTestProcess = null;
			}
		}
	}

	/// <summary>
	/// One ping cycle. It waits for a reply or PingTimeOut, then updates Status.
	/// </summary>
	IEnumerator RunPingTest (int testNumber)
	{
		Ping pingSender = new Ping (PingAddress);
		bool timedOut = false;
		float startTime = UnityEngine.Time.time;
		while (!pingSender.isDone) {
			yield return new WaitForEndOfFrame ();
			if (pingSender.isDone) {
				break;
			}
			// With the default 2.5 s timeout, a ping still pending after 2.5 s counts as failed.
			if (Time.time - startTime > PingTimeOut) {
				timedOut = true;
				break;
			}

			lock (pingLock) {
				if (currentPingTest != testNumber) {
					yield break;
				}
			}
		}

		lock (pingLock) {
			if (currentPingTest != testNumber) {
				yield break;
			}

			// A time of -1 counts as no reply. With the default of 3, three failures in a row give
			// NoConnectivity, and any success resets the count.
			if (!timedOut && pingSender.time != -1) {
				pingsFailedInARow = 0;
				Status = ConnectivityStatus.FullConnectivity;
			}
			else if (++pingsFailedInARow >= PingsNeededToFail) {
				if (Status != ConnectivityStatus.NoConnectivity)
				{
					Utilities.Log.Warning (string.Format ("ConnectivityProvider: RunPingTest: The ping test has failed {0} times and will change the status from {1} to NoConnectivity", pingsFailedInARow, Status));
				}
				Status = ConnectivityStatus.NoConnectivity;
			}
		}

		// A timed-out ping skips the PingInterval wait.
		if (!timedOut) {
			yield return new WaitForSeconds (PingInterval);
		}

		lock (pingLock) {
			if (currentPingTest != testNumber) {
				yield break;
			}

			pingTestProcess = null;
			TryRunPingTest ();
		}
	}
}
