/*
 * Runs many HTTP file downloads at once, each on its own thread, and reports each result to a
 * caller's callback. CreateDownload stores one FileDownload per URL in a locked dictionary. Its
 * thread waits for a slot, counted by a static tally shared by all instances, and then starts an
 * asynchronous web-client download. On completion the result becomes CacheData or an error string,
 * and HandleFinishedDownloads is queued through Loom.QueueOnMainThread. That handler finalizes
 * finished entries, queuing each caller's callback, and empties the dictionary once every entry is
 * done; cancelling runs the same handler directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.IO;
using Utilities;
using System.ComponentModel;
using GlobalDataKeys;

/// <summary>
/// File downloader that will multi-thread the downloads and collect their results depending on the character of
/// the request.
/// </summary>
public class FileDownloader : IDisposable
{
    /// <summary>
    /// Keyed by URL, so there is at most one entry per URL; it is only read or changed inside
    /// modifyingDownloadsLock. An entry stays until it is cancelled or until every entry has
    /// finished.
    /// </summary>
    private Dictionary<string, FileDownload> downloads = new Dictionary<string, FileDownload>();

    /// <summary>
    /// Guards downloads. Monitor locks are re-entrant, so CancelDownload and CancelDownloads can
    /// call HandleFinishedDownloads, which takes this lock again, while they already hold it.
    /// </summary>
    private readonly object modifyingDownloadsLock = new object();

    /// <summary>
    /// On success finishedDownload is set and error is null. On failure or cancellation
    /// finishedDownload is null and error holds the client's message, a content-length mismatch
    /// text or IO.CANCELED.
    /// </summary>
    public delegate void DownloadCompleted(string url, CacheData finishedDownload, string error);

    private bool reportedConnectivityError;

    public event Action<float> DownloadProgressChanged;

    /// <summary>
    /// Passed to every FileDownload, which reports added, updated and removed downloads to it;
    /// Dispose sets it to null.
    /// </summary>
    public DownloadStatus Status { get; private set; }

    //---------------------------------------------------------------
    // Constructors
    //---------------------------------------------------------------

    public FileDownloader(int downloadTimeout, int checkFinishedRefresh)
    {
        // Instantiate
        Status = new DownloadStatus();

        // This is a process-wide setting. FileDownload also reads it as the cap on transfers
        // started at once across every FileDownloader, so with 32 here a 33rd download waits.
        ServicePointManager.DefaultConnectionLimit = 32;

        this.downloadTimeout = downloadTimeout;
        this.checkFinishedRefresh = checkFinishedRefresh;
    }

    public int checkFinishedRefresh { get; set; }

    /// <summary>
    /// Passed to each FileDownload created after it is set; downloads already created keep the
    /// value they were built with.
    /// </summary>
    public int downloadTimeout { get; set; }

    public void Dispose()
    {
        // The null check makes a second Dispose call do nothing.
        if (Status != null)
        {
            Status.Dispose();
            Status = null;
        }
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Used to download a file from the internet
    /// </summary>
    /// <param name="url">Url to the data that is going to be downloaded.</param>
    /// <param name="dest">Where the data that is downloaded should be outputted to.</param>
    /// <param name="callback">Callback called on the main thread when the download completes.</param>
    public void CreateDownload(
        string url, 
        string dest, 
        DownloadCompleted callback, 
        CoreWebClient.HTTPMethod httpMethod, 
        byte[] postData)
    {
        // Local params so that the new download doesn't
        // have to use the ones that we are using.
        string localUrl = url;
        string localDest = dest;
        DownloadCompleted localCallBack = callback;
        CoreWebClient.HTTPMethod localMethod = httpMethod;
        byte[] localPostData = postData;

        Utilities.Log.DeadLock("FileDownload::CreateDownload before lock");
        lock (modifyingDownloadsLock)
        {
            if (!downloads.ContainsKey(localUrl) || downloads[localUrl].IsFinished)
            {
                // A URL that is already pending is ignored, so its callback is dropped and only
                // the first caller is notified; one that has finished but is still kept until the
                // batch drains is replaced. The FileDownload constructor starts its thread at once.
                downloads[url] = new FileDownload(localUrl, localDest, localCallBack, Status, HandleFinishedDownloads, downloadTimeout, localMethod, localPostData);
            }
        }
        Utilities.Log.DeadLock("FileDownload::CreateDownload after lock");
    }

    public void CancelDownload(string url)
    {
        // Local params so that the new download doesn't
        // have to use the ones that we are using.
        string localUrl = url;

        Utilities.Log.DeadLock("FileDownload::CancelDownload(URL) before lock");
        lock (modifyingDownloadsLock)
        {
            // Cancelling marks the entry finished with the CANCELED error, so the handler below
            // removes it and queues its callback at once. The cancel also clears the entry's
            // completion action, so the client's completion event will not run the handler again
            // for it.
            if (downloads.ContainsKey(localUrl))
            {
                downloads[localUrl].CancelDownload();
                HandleFinishedDownloads();
            }
            else
            {
                // An unknown URL is reached both when it was never requested and when its batch
                // has already finished and been cleared, and both cases raise the same soft error.
                RaiseSoftError(new System.IO.IOException("File Download: Cancel Download: Not Downloading File: " + localUrl));
            }
        }

        Utilities.Log.DeadLock("FileDownload::CancelDownload(URL) after lock");
    }

    public void CancelDownloads()
    {
        
        Utilities.Log.DeadLock("FileDownload::CancelDownloads before lock");
        lock (modifyingDownloadsLock)
        {
            // Every entry is cancelled, including finished ones. An entry whose completion action
            // has already run only gets its canceled flag set and keeps its result.
            string[] keys = downloads.Keys.ToArray();
            for (int index = 0; index < keys.Length; ++index)
            {
                downloads[keys[index]].CancelDownload();
            }
            HandleFinishedDownloads();
        }
        Utilities.Log.DeadLock("FileDownload::CancelDownloads after lock");
        
    }

    /// <summary>
    /// This runs as the completion action for every FileDownload, and it is also run after a
    /// cancel. Entries that finished without being cancelled stay in the dictionary, with sent set,
    /// until every entry has finished; then the whole dictionary is cleared. Until that happens,
    /// CreateDownload for the same URL replaces the finished entry.
    /// </summary>
    void HandleFinishedDownloads()
    {
        Utilities.Log.DeadLock("FileDownload::HandleFinishedDownloads before lock");

        lock (modifyingDownloadsLock)
        {
            // There is nothing to do when the dictionary is empty, as when CancelDownloads runs
            // with no entries.
            if (downloads.Count == 0)
            {
                return;
            }

            // Example: entries A and B have finished and C is pending. A and B are finalized,
            // which queues their callbacks, and they stay. When C finishes, all three count as
            // finished, A and B are skipped by their sent flag, C is finalized and the dictionary
            // is cleared.
            string [] finishedDownloads = downloads.Where(download => download.Value.IsFinished).Select(download => download.Key).ToArray();

            bool finished = finishedDownloads.Length == downloads.Count && finishedDownloads.Length > 0;

            if (finishedDownloads.Length > 0)
            {
                // clear current
                foreach (string downloadURL in finishedDownloads)
                {
                    if (downloads.ContainsKey(downloadURL))
                    {
                        downloads[downloadURL].FinalizeDownload();
                        // Cancelled entries are dropped at once, so they never hold up the batch
                        // clear; FinalizeDownload has already queued their callback.
                        if (downloads[downloadURL].IsCancelled)
                        {
                            downloads.Remove(downloadURL);
                        }
                    }
                    else
                    {
                        LogError(string.Format("ATTEMPTING REMOVAL OF {0} TOO MUCH", downloadURL));
                    }
                }
            }

            if (finished)
            {
                Log("File Download: All Downloads Finished");
                downloads.Clear();
            }

        }
        Utilities.Log.DeadLock("FileDownload::HandleFinishedDownloads after lock");

    }

    //---------------------------------------------------------------
    // Supporting Classes 
    //---------------------------------------------------------------
    private class FileDownload
    {
        private readonly string url;
        private readonly string dest;
        /// <summary>
        /// The caller's callback, which may be null; FinalizeDownload then still joins the thread
        /// but queues nothing.
        /// </summary>
        private readonly DownloadCompleted requestComplete;
        private readonly DownloadStatus downloadStatusToNotify;
        /// <summary>
        /// Makes taking completedNotifier a one-time step: either CancelDownload or the completion
        /// path clears it, and the other then finds it null.
        /// </summary>
        private readonly object completeNotifierLock = new object();
        /// <summary>
        /// Guards bytesReceived and totalBytesToReceive and also wraps this download's calls into
        /// the shared status, so its progress, header and add/remove updates do not interleave.
        /// </summary>
        private readonly object bytesRecivedLock = new object();
        /// <summary>
        /// Appears only in the hard-error text, formatted with three decimals, so the default
        /// prints as -2.000.
        /// </summary>
        private volatile float buildID = -2f;

        /// <summary>
        /// Holds the owner's HandleFinishedDownloads. It is set to null once used or once
        /// cancelled, so it runs at most once per download.
        /// </summary>
        private Action completedNotifier;
        private long bytesReceived = 0;
        private long totalBytesToReceive = 0;
        /// <summary>
        /// Set by FinalizeDownload so that a finished entry kept in the dictionary across several
        /// handler runs has its callback queued only once.
        /// </summary>
        private bool sent = false;
        private string error;
        /// <summary>
        /// Set only when a download succeeds; together with error it decides IsFinished.
        /// </summary>
        private CacheData cacheData = null;
        private Thread downloadThread = null;
        private CoreWebClient client = null;
        /// <summary>
        /// Read by the wait loop in Download, so a cancel made before a slot is free stops the
        /// transfer from ever starting.
        /// </summary>
        private bool canceled = false;

        public delegate void DownloadUpdated(string url, long bytesReceived, long bytesTotal, long lastBytesRecieved, long lastBytesTotal);

        public FileDownload(
            string urlFrom,
            string destTo,
            DownloadCompleted complete,
            DownloadStatus downloadStatus,
            Action completedAction,
            int downloadTimeout,
            CoreWebClient.HTTPMethod httpMethod,
            byte[] postData)
        {
            Log("File Download: Instantiating: " + urlFrom + " downloadTimeout: " + downloadTimeout);

            requestComplete = complete;
            downloadStatusToNotify = downloadStatus;
            completedNotifier = completedAction;

            url = urlFrom;
            dest = destTo;

            // The thread only waits for a slot and starts the asynchronous transfer, then ends;
            // the transfer itself continues through the client's events.
            downloadThread = new Thread(() => 
            {
                Download(downloadTimeout, httpMethod, postData);
            });
            downloadThread.Name = string.Format("{0} - URL: {1}", "Downlaod Thread", urlFrom);

            downloadThread.Start();
        }

        #region Static methods

        /// <summary>
        /// Both are static, so the lock and the count are shared by every FileDownload in the
        /// process, whichever FileDownloader created it. totalDownloading counts transfers started
        /// and not yet completed.
        /// </summary>
        private static readonly object startDownloadLock = new object();
        private static int totalDownloading = 0;

        #endregion Static methods

        #region Properties
        public bool IsCancelled 
        { 
            get 
            {
                // True both for a cancel by CancelDownload and for a completion the client
                // reported as cancelled, since both store IO.CANCELED.
                return error != null && 
                    error.Equals(IO.CANCELED);
            } 
        }

        public bool IsFinished 
        { 
            get 
            {
                // Example: a content-length mismatch sets error and leaves cacheData null, which
                // still counts as finished. A download still running has neither.
                return !string.IsNullOrEmpty(error) || cacheData != null;
            } 
        }

        /// <summary>
        /// The amount of bytes that this download has downloaded.
        /// </summary>
        public long DownloadedAmount
        {
            get
            {
                lock (bytesRecivedLock)
                {
                    return bytesReceived;
                }
            }
        }

        /// <summary>
        /// The total amount of bytes in this download.
        /// </summary>
        public long TotalAmount
        {
            get
            {
                lock (bytesRecivedLock)
                {
                    return totalBytesToReceive;
                }
            }
        }
        #endregion Properties

        #region Methods

        // Called on Main thread to ensure cache file is safe to open and close later.
        public void FinalizeDownload()
        {
            // sent is only touched from HandleFinishedDownloads while modifyingDownloadsLock is
            // held.
            if (sent == false)
            {
                sent = true;
                // Joins the download thread before the callback is queued. The join returns once
                // that thread leaves its wait loop or returns from starting the transfer.
                ClearFileDownload();

                if (requestComplete == null)
                {
                    Utilities.Log.Warning("FileDownload: FinalizeDownload: requestComplete in null.");
                    return;
                }

                // These are local copies so that the following call can be made in the lock.
                string localUrl = url;
                CacheData localCacheData = cacheData;
                string localError = error;

                // The callback runs through Loom.QueueOnMainThread. Any exception it throws is
                // caught and logged, so it does not escape the queued action.
                Loom.QueueOnMainThread(() =>
                {
                    try
                    {
                        if (requestComplete != null)
                        {
                            requestComplete(localUrl, localCacheData, localError);
                        }
                        else
                        {
                            Utilities.Log.Warning("FileDownload: FinalizeDownload: Lost the action to do once we got to the main thread.");
                        }
                    }
                    catch(Exception e)
                    {
                        Utilities.Log.Error(string.Format("FileDownload: FinalizeDownload: URL of \"{0}\" caught exception of \"{1}\".", localUrl, e.ToString()));
                    }
                });
            }
        }

        // Can be called from a different thread to cancel early
        public void CancelDownload()
        {
            // Set outside the lock; the wait loop in Download reads it and then ends without
            // starting the transfer.
            canceled = true;
            Utilities.Log.DeadLock("FileDownload::CancelDownload before lock");
            lock (completeNotifierLock)
            {
                // A null notifier means the completion path or an earlier cancel has already run,
                // so the download's result and file are left alone.
                if (completedNotifier != null)
                {
                    completedNotifier = null;
                    error = IO.CANCELED;
                    Log(string.Format("File Download: Cancelling {0}", url));
                    try
                    {
                        // If the client does not exist yet or fails to cancel, the exception is
                        // caught and only logged.
                        client.CancelAsync();
                    }
                    catch (Exception e)
                    {
                        Log(string.Format("FileDownload: CancelDownload: Caught exception when calling CancelAsync on the web client \"{0}\"", e.ToString()));
                    }

                    // Removes whatever part of the file has already been written to dest.
                    if (File.Exists(dest))
                    {
                        File.Delete(dest);
                    }
                }
            }
            Utilities.Log.DeadLock("FileDownload::CancelDownload after lock");
        }

        #endregion Methods

        //---------------------------------------------------------------
        // Local Methods
        //---------------------------------------------------------------
        private void Download(
            int downloadTimeoutMilliseconds, 
            CoreWebClient.HTTPMethod httpMethod,
            byte[] postData)
        {
            Uri downloadURL = new Uri(url);
            Log(string.Format("File Download: Downloading: {0}", url));

            // Setup the client
            client = new CoreWebClient(downloadTimeoutMilliseconds, httpMethod, postData);
            client.Credentials = CredentialCache.DefaultNetworkCredentials;
            client.DownloadFileCompleted    += HandleClientDownloadFileCompleted;
            client.DownloadProgressChanged  += HandleClientDownloadProgressChanged;
            // Polls every 10 ms until a slot is free. Example: with the limit at 32 and 32
            // transfers running, a new download sleeps and retries until one completes and
            // decrements totalDownloading.
            while (!canceled && !ApplicationManager.HasQuit)
            {
                lock(startDownloadLock)
                {
                    // Rechecked inside the lock, since the application may have quit while this
                    // thread waited for the lock.
                    if (ApplicationManager.HasQuit)
                    {
                        break;
                    }

                    if (totalDownloading < ServicePointManager.DefaultConnectionLimit)
                    {
                        // The slot is taken under startDownloadLock, so two threads cannot both
                        // take the last free one.
                        ++totalDownloading;
                        lock(bytesRecivedLock)
                        {
                            downloadStatusToNotify.DownloadAdded(url);
                        }

                        // get the headers in an async fashion to not slow down the start of the 
                        // download.
                        if (httpMethod != CoreWebClient.HTTPMethod.POST)
                        {
                            // Headers come from a separate request whose reply may arrive before
                            // or after progress events; GetHeaders only ever raises the total.
                            // POST requests skip it.
                            Network.AsyncGetHeaders(url, GetHeaders);
                        }

                        // After starting the transfer the loop exits and the thread ends;
                        // completion arrives through HandleClientDownloadFileCompleted.
                        client.DownloadFileAsync(downloadURL, dest);

                        break;
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }
        }

        private void GetHeaders(CaseInsensitiveOrdinalDictionary<string> headers)
        {
            string amountString;
            // A missing or unparsable Content-Length leaves the total as it is, and progress
            // events can still fill it in.
            if (headers.TryGetValue("Content-Length", out amountString))
            {
                long value;
                if (!long.TryParse(amountString, out value))
                {
                    Utilities.Log.Error(
                        string.Format("File Download: Get Headers: Failed to extract the long out of the string value for Content-Length which is \"{0}\" for the url=\"{1}\".", amountString, url));
                    return;
                }

                lock (bytesRecivedLock)
                {
                    // Example: with a total of 0 and a header of 5000, the total becomes 5000 and
                    // the status gets (url, 0, 5000, 0, 0). If progress has already set 5000,
                    // nothing is sent.
                    if (totalBytesToReceive < value)
                    {
                        totalBytesToReceive = value;
                        // Notify the status that we have a download update.
                        downloadStatusToNotify.DownloadUpdated(url, 0, totalBytesToReceive, 0, 0);
                    }
                }
            }
            else
            {
                Utilities.Log.Warning(string.Format("File Download: Get Headers: Failed to find the header value of the Content-Length for the url=\"{0}\".", url));
            }
        }

        private void HandleClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            lock(startDownloadLock)
            {
                // The slot is released first, so a waiting download can take it whatever the
                // outcome here.
                --totalDownloading;
            }
            lock (bytesRecivedLock)
            {
                downloadStatusToNotify.DownloadRemoved(url);
            }
            if (client != null)
            {
                client.Dispose();
            }
            // After a quit no result is stored and nothing is queued, so the entry never becomes
            // finished.
            if (ApplicationManager.HasQuit)
            {
                return;
            }

            // One outcome is recorded: the CANCELED marker, the client's error message, or, after
            // the size check, either a mismatch error or new CacheData.
            if (e.Cancelled)
            {
                Log(string.Format("File Download: Handle Client Download File Completed: Cancelled: {0}", url));
                error = IO.CANCELED;
            }
            else if (e.Error != null)
            {
                Log(string.Format("File Download: Handle Client Download File Completed: Error: {0} url={1} ", e.Error.Message, url));
                error = e.Error.Message;
            }
            else
            {
                long localTotalAmount;
                long localBytesReceived;
                lock (bytesRecivedLock)
                {
                    localBytesReceived = bytesReceived;
                    localTotalAmount = totalBytesToReceive;
                }

                // A difference between counted bytes and the total is only logged; the file-size
                // check below decides whether the download fails.
                if (localBytesReceived != localTotalAmount)
                {
                    Utilities.Log.Error(
                        string.Format("File Download: Handle Client Download File Completed: Expected the amount of bytes received \"{0}\" to be \"{1}\" for url \"{2}\"",
                            localBytesReceived, localTotalAmount, url));
                }

                FileInfo info = new FileInfo(dest);
                // A total of 0, or -1 when the server sent no Content-Length, means the size is
                // unknown, so the length check is skipped and any file size is accepted.
                if (localTotalAmount > 0 && info.Length != localTotalAmount)
                {
                    // Example: a total of 1000 with a 900-byte file stores the mismatch error and
                    // no CacheData, so a hard error is raised when the completion action runs.
                    Log(string.Format("{0} - {1}", IO.Errors.CONTENT_LENGTH_MISMATCH, url));
                    error = IO.Errors.CONTENT_LENGTH_MISMATCH;
                }
                else
                {
					Log(string.Format("File Download: Handle Client Download File Completed: Complete: {0}", url));

                    DateTime modifiedTime;
                    // When Last-Modified is missing or unreadable, TryParse leaves
                    // DateTime.MinValue, and CacheData receives that value.
                    if (!DateTime.TryParse(client.ResponseHeaders.Get("Last-Modified"), out modifiedTime))
                    {
                        Utilities.Log.Warning(string.Format("File Download: Handle Client Download File Completed: Could not get the last modified date from the file \"{0}\".", url));
                    }

                    // A missing ETag is still passed on, so CacheData may hold a null or empty
                    // ETag.
                    string etag = client.ResponseHeaders.Get("ETag");
                    if (string.IsNullOrEmpty(etag))
                    {
                        Utilities.Log.Warning(string.Format("File Download: Handle Client Download File Completed: Could not get the ETag from the file \"{0}\".", url));
                    }
					cacheData = new CacheData(etag, info.Length, info.LastAccessTimeUtc, modifiedTime, dest, null);
                }
            }

            // Holding completeNotifierLock in the queued action means that either this path or
            // CancelDownload takes completedNotifier, not both.
            Loom.QueueOnMainThread(() =>
            {
                Utilities.Log.DeadLock("FileDownload::HandleClientDownloadFileCompleted before lock");
                lock (completeNotifierLock)
                {
                    if (completedNotifier != null)
                    {
                        // Cancellations reported by the client are not raised as hard errors;
                        // client errors and a content-length mismatch are.
                        if (!e.Cancelled && !string.IsNullOrEmpty(error))
                        {
                            ErrorSystem.RaiseHardError(
                                new IOException(string.Format("File Download: Handle Client Download File Completed: {0} with error\"{1}\" on <buildID={2:F3}>", url, error, buildID)),
                                ErrorKeys.DOWNLOAD_ERROR);
                        }
                        // Cleared before the call so that the action, HandleFinishedDownloads,
                        // runs only once for this download.
                        Action tempCopyAction = completedNotifier;
                        completedNotifier = null;
                        tempCopyAction();
                    }
                }
                Utilities.Log.DeadLock("FileDownload::HandleClientDownloadFileCompleted before lock");
            });
        }

        private void HandleClientDownloadProgressChanged(System.Object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            lock(bytesRecivedLock)
            {
                // Both the previous and the new figures go to the status. The total here
                // overwrites any larger value GetHeaders set; for example, 5000 from the header
                // becomes -1 if progress reports an unknown size.
                long lastBytesRecieved = bytesReceived;
                long localBytesReceived = bytesReceived = e.BytesReceived;

                long lastBytesTotal = totalBytesToReceive;
                long localBytesTotal = totalBytesToReceive = e.TotalBytesToReceive;

                downloadStatusToNotify.DownloadUpdated(url, localBytesReceived, localBytesTotal, lastBytesRecieved, lastBytesTotal);
            }
        }

        #region Helper Methods
        // Called from FinalizeDownload() to wait for and release the download thread
        private void ClearFileDownload()
        {
            Log("File Download: Cleaning Up Objects: " + url);
            // Null after the first call, so a later call does not join again.
            if (downloadThread != null)
            {
                try
                {
                    downloadThread.Join();
                }
                catch(ThreadInterruptedException e)
                {
                    Utilities.Log.Error("Caught a thread interrupted exception joining download thread: " + e.ToString());
                }
                catch(Exception e)
                {
                    Utilities.Log.Error("Caught a general exception joining download thread: " + e.ToString());
                }
                downloadThread = null;
            }
        }

        private void Log(string log)
        {
            Utilities.Log.Debug(log);
        }

        private void RaiseSoftError(Exception e)
        {
            ErrorSystem.RaiseSoftError(e);
        }

        #endregion

    }
    
    void Log(string log)
    {
        Utilities.Log.Debug(log);
    }

    void LogError(string log)
    {
        Utilities.Log.Error(log);
    }

    void RaiseSoftError(Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }
}
