/*
 * Tracks the byte progress of concurrent downloads keyed by url and derives an overall completion
 * fraction and a moving-average transfer rate. Callers report each download with DownloadAdded,
 * then DownloadUpdated as bytes arrive, then DownloadRemoved. Each update stores per-url counts,
 * recomputes the summed totals and adds the byte delta to a sample counter. A 500 ms timer turns
 * that counter into a rate and notifies static subscribers; the first update after an idle period
 * starts it, and removing the last download stops it. The dictionary and totals share one lock and
 * the sampling state another; the sampling lock is only taken alone or while already holding the
 * dictionary lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;

/// <summary>
/// This class keeps track of download progress for http calls and content downloads.<br/>
/// ActiveDownloadsCount will be non-zero if this is downloading anything. <br/>
/// TotalBytesToReceive will be 0 if unknown.
/// Each active download is keyed by its url, and the data is a DownloadValues, which contains 2 longs,
/// (How many total bytes to receive) and (How many of these bytes have been received).
/// </summary>
public class DownloadStatus : IDisposable
{
    public delegate void DownloadRateChanged(float downloadRate);

    public delegate void DownloadRateStopped();

    /// <summary>
    /// Read only in the constructor, so a change affects instances created afterwards; Dispose
    /// removes the GUI callback either way.
    /// </summary>
    public static bool showStatusOnGUI = false;

    /// <summary>
    /// Locked on itself; the same lock also covers the totalBytesToReceive and bytesReceived sums.
    /// </summary>
    private readonly Dictionary<string, DownloadValues> downloadValues = new Dictionary<string, DownloadValues>();
    /// <summary>
    /// Guards bytesDownloadedThisSample, the sample queue and the timer's Enabled state together.
    /// </summary>
    private readonly object sampleRateLock = new object();
    private readonly Queue<float> currentDownloadSampleRates = new Queue<float>();

    /// <summary>
    /// Volatile so the getters can read these from other threads without taking a lock.
    /// </summary>
    private volatile float progressComplete = 0f;
    private volatile float downloadRateInBytes = 0f;

    private volatile int activeDownloadsCount = 0;

    /// <summary>
    /// Sums over every tracked download, rebuilt from scratch by UpdateTotals rather than adjusted
    /// incrementally.
    /// </summary>
    private long totalBytesToReceive = 0L;
    private long bytesReceived = 0L;
    /// <summary>
    /// Bytes reported since the last timer tick; UpdateRate reads it and resets it to zero.
    /// </summary>
    private long bytesDownloadedThisSample = 0L;

    /// <summary>
    /// Also the divisor for each sample, so the reported rate is in bytes per millisecond.
    /// </summary>
    private const long SAMPLE_RATE = 500; // number of ms to wait before re-sampling the download rate

    /// <summary>
    /// Ten samples of 500 ms each make the rate an average over the last five seconds of sampling.
    /// </summary>
    private const uint NUMBER_OF_SAMPLES = 10; // number of rate samples to measure the average download speed

    private System.Timers.Timer sampleTimer;

    /// <summary>
    /// Static, so subscriptions and notifications are shared across every instance.
    /// </summary>
    private static DownloadRateChanged downloadRateChangedEvent;

    private static DownloadRateStopped downloadRateStoppedEvent;

    public DownloadStatus()
    {
        if (showStatusOnGUI)
            DebugGUI.AddOnGUI(DoOnGUI);

        // A System.Timers.Timer starts disabled and raises Elapsed on a thread-pool thread, so
        // UpdateRate runs concurrently with the download callbacks.
        sampleTimer = new System.Timers.Timer(SAMPLE_RATE);
        sampleTimer.Elapsed += UpdateRate;
    }

    public static void RegisterForDownloadRateChangedEvent(DownloadRateChanged downloadRateChangedAction)
    {
        // Removing before adding means repeated registration of the same handler still yields a
        // single call per event.
        downloadRateChangedEvent -= downloadRateChangedAction;
        downloadRateChangedEvent += downloadRateChangedAction;
    }

    public static void UnRegisterFromDownloadRateChangedEvent(DownloadRateChanged downloadRateChangedAction)
    {
        downloadRateChangedEvent -= downloadRateChangedAction;
    }

    public static void RegisterForDownloadRateStoppedEvent(DownloadRateStopped downloadRateStoppedAction)
    {
        downloadRateStoppedEvent -= downloadRateStoppedAction;
        downloadRateStoppedEvent += downloadRateStoppedAction;
    }

    public static void UnRegisterFromDownloadRateStoppedEvent(DownloadRateStopped downloadRateStoppedAction)
    {
        downloadRateStoppedEvent -= downloadRateStoppedAction;
    }

    #region Nested type: DownloadValues

    private class DownloadValues
    {
        public long totalBytesToReceive;
        public long bytesReceived;
    }

    #endregion

    public float ProgressComplete { get { return progressComplete; } }

    public float DownloadRateInBytes { get { return downloadRateInBytes; } }

    public int ActiveDownloadsCount { get { return activeDownloadsCount; } }

    /// <summary>
    /// Read under the dictionary lock so it sees a value written completely by UpdateTotals.
    /// </summary>
    public long TotalBytesToReceive { get { lock (downloadValues) { return totalBytesToReceive; } } }

    public long BytesReceived { get { lock (downloadValues) { return bytesReceived; } } }

    public void Dispose()
    {
        DebugGUI.RemoveOnGUI(DoOnGUI);

        if (sampleTimer != null)
        {
            sampleTimer.Enabled = false;
            sampleTimer.Dispose();
            sampleTimer = null;
        }

        currentDownloadSampleRates.Clear();

        // These events are static, so disposing any one instance drops the subscriptions of all of
        // them.
        downloadRateStoppedEvent = null;
        downloadRateChangedEvent = null;

        GC.SuppressFinalize(this);
    }

    public void DownloadAdded(string url)
    {
        lock (downloadValues)
        {
            // Dictionary.Add throws ArgumentException when the url is already tracked, so one url
            // cannot be active twice.
            downloadValues.Add(url, new DownloadValues());

            activeDownloadsCount = downloadValues.Count;
        }
    }

    public void DownloadRemoved(string url)
    {
        lock (downloadValues)
        {
            downloadValues.Remove(url);

            activeDownloadsCount = downloadValues.Count;

            // When the last download leaves, sampling stops and stopped subscribers are invoked
            // while both locks are held.
            if (ActiveDownloadsCount == 0 && sampleTimer != null)
            {
                lock (sampleRateLock)
                {
                    sampleTimer.Enabled = false;

                    if (downloadRateStoppedEvent != null)
                        downloadRateStoppedEvent();
                }
            }


            // Recomputing after removal takes the finished download's bytes out of the totals and
            // out of the progress fraction.
            UpdateTotals();
        }
    }

    public void DownloadUpdated(string url, long bytesReceived, long bytesTotal, long lastBytesRecieved, long lastBytesTotal)
    {
        lock (downloadValues)
        {
            // A report that comes after its download was removed (a late progress or header
            // report) counts no bytes and restarts no sampling.
            if (!downloadValues.ContainsKey(url))
            {
                Utilities.Log.Error(string.Format("DownloadStatus: DownloadUpdated: Does not contain key for url \"{0}\"", url));
                return;
            }

            // The delta between consecutive reports: a previous count of 4000 and a current one of
            // 10000 add 6000 to this sample.
            long downloadedBytesThisUpdate = bytesReceived - lastBytesRecieved;

            lock (sampleRateLock)
            {
                bytesDownloadedThisSample += downloadedBytesThisUpdate;

                if (sampleTimer != null)
                {
                    // The first report after idle discards old samples so the new average does not
                    // include rates from an earlier session.
                    if (sampleTimer.Enabled == false)
                    {
                        currentDownloadSampleRates.Clear();
                        sampleTimer.Enabled = true;
                    }
                }
            }

            downloadValues[url].totalBytesToReceive = bytesTotal;
            downloadValues[url].bytesReceived = bytesReceived;

            //We don't care about..up-dates... if there are no total bytes received
            if (bytesReceived > 0)
                UpdateTotals();
        }
    }

    private void UpdateRate(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        // Once the application has quit, a tick disposes this instance instead of taking a sample.
        if (ApplicationManager.HasQuit)
        {
            Dispose();
            return;
        }

        long currentDownloadSampleBytes;

        float sampleSum = 0.0f;

        lock (sampleRateLock)
        {
            // An Elapsed callback can still fire after the timer was disabled or disposed; this
            // skips it so no stale sample is added.
            if (sampleTimer == null || sampleTimer.Enabled == false) return;

            currentDownloadSampleBytes = bytesDownloadedThisSample;
            bytesDownloadedThisSample = 0L;

            // For example, 250000 bytes in one tick gives 250000 / 500 = 500 bytes per
            // millisecond.
            currentDownloadSampleRates.Enqueue((float)currentDownloadSampleBytes / SAMPLE_RATE);

            while (currentDownloadSampleRates.Count > NUMBER_OF_SAMPLES)
                currentDownloadSampleRates.Dequeue();

            foreach (float sample in currentDownloadSampleRates)
                sampleSum += sample;

            // The queue holds at least the sample just added; samples of 400, 500 and 600 average
            // to 500.
            downloadRateInBytes = sampleSum / currentDownloadSampleRates.Count;

            if (downloadRateChangedEvent != null)
                downloadRateChangedEvent(downloadRateInBytes);
        }
    }

    private void UpdateTotals()
    {
        // Monitor locks are reentrant, so DownloadRemoved and DownloadUpdated can call this while
        // already holding the lock.
        lock (downloadValues)
        {
            totalBytesToReceive = 0L;
            bytesReceived = 0L;

            foreach (DownloadValues value in downloadValues.Values)
            {
                bytesReceived += value.bytesReceived;
                totalBytesToReceive += value.totalBytesToReceive;
            }

            // For example, 300 of 1200 bytes gives 0.25; a zero total, as when no size is known,
            // yields 0 instead of a division by zero.
            this.progressComplete = totalBytesToReceive == 0L ? 0f : (float) bytesReceived/totalBytesToReceive;
        }
    }

    private void DoOnGUI()
    {
        using (new GUIGroupAlignment(GUIAlignment.Horizontal))
        {
            GUILayout.Label("Bytes Received:");

            GUILayout.Label(string.Format("{0} / {1}", bytesReceived, totalBytesToReceive));
        }
        using (new GUIGroupAlignment(GUIAlignment.Horizontal))
        {
            GUILayout.Label("Progress Complete:");

            GUILayout.Label(this.progressComplete.ToString());
        }

        // The keys are copied under the lock so the loop below walks a snapshot while other
        // threads add and remove downloads.
        string[] keys = null;
        lock (downloadValues)
            keys = downloadValues.Keys.ToArray();

        using (new GUIGroupAlignment(GUIAlignment.Horizontal))
        {
            GUILayout.Label("Total:");

            GUILayout.Label(keys.Length.ToString());
        }

        foreach (var key in keys)
        {
            using (var rate = new GUIGroupAlignment(GUIAlignment.Horizontal))
            {
                GUILayout.Label(key);
            }
        }
    }
}
