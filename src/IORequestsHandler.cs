/*
 * Tracks downloads started together and reports them through one callback. The constructor starts
 * one download per URL, and each completion removes its URL from the pending list. When the list
 * empties, or Cancel runs first, the batch callback fires once with the original array. An empty
 * array starts nothing, so the callback fires only on Cancel.
 */
using System.Collections.Generic;
using System;
using System.IO;

public class IORequestsHandler
{
	readonly IOManager.IORequestDownloadComplete downloadRequestCompleteCallback;
	readonly DownloadManager downloadManager;

	readonly string[] requests;
	readonly List<string> pendingRequests;

	/// <summary>
	/// Guards the batch callback so that completion and cancellation cannot both report.
	/// </summary>
	bool fired = false;

	string mostRecentError;

	public IORequestsHandler(string[] requests, IOManager.IORequestDownloadComplete downloadRequestCompleteCallback, DownloadManager downloadManager)
	{
		this.requests = requests;
		this.pendingRequests = new List<string>(this.requests);
		this.downloadRequestCompleteCallback = downloadRequestCompleteCallback;
		this.downloadManager = downloadManager;

		foreach(string request in requests)
		{
			this.downloadManager.Download(request, FileRequestComplete);
		}
	}

	public void Cancel()
	{
		FireIORequestComplete(GlobalDataKeys.IO.CANCELED);

		while(pendingRequests.Count > 0)
		{
			string request = pendingRequests[0];

			pendingRequests.Remove(request);

			downloadManager.CancelCallback(request, FileRequestComplete);
		}
	}

	void FileRequestComplete(string requestedURL, string error)
	{
		// Errors arriving after the batch has reported are not recorded, and when several files
		// fail only the last error reaches the callback.
		if(!fired && !String.IsNullOrEmpty(error))
		{
			RaiseSoftError(new IOException(String.Format("Error: \"{0}\" @ IO Requests Handler: IO Requests Complete", error)));
			mostRecentError = error;
		}
		
		pendingRequests.Remove(requestedURL);
		
		if(pendingRequests.Count == 0)
			FireIORequestComplete(mostRecentError);
	}

	void FireIORequestComplete(string error)
	{
		if(!fired)
		{
			fired = true;
			downloadRequestCompleteCallback(requests, error);
		}
	}

	void RaiseSoftError(Exception e)
	{
		ErrorSystem.RaiseSoftError(e);
	}
}
