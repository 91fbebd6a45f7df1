using System;
using System.Collections.Generic;
using System.Threading;

// Handles exceptions. Hard errors are logged and shown to the user in an alert, while
// soft errors are only logged.
//
// Create an ErrorSystem with an IAnalyticsError reporter. Errors raised before that are queued and
// processed, in raise order, when it is created.
//
// ErrorSystem comes with two static functions, RaiseSoftError which internally logs an error, and
// RaiseHardError which logs an error and shows an alert. Both pass to the ErrorSystem the
// exception object to grab the relevant information. RaiseHardError takes a messageKey, which is
// looked up in the localized texts for the alert.

public class ErrorSystem
{
    private class Error
    {
        public delegate void ErrorDelegate(Exception e, string messageKey);

        public ErrorDelegate callback;
        public Exception e;
        public string messageKey;

        public Error(ErrorDelegate callback, Exception e, string messageKey = null)
        {
            this.callback = callback;
            this.e = e;
            this.messageKey = messageKey;
        }

        public void Process()
        {
            callback(e, messageKey);
        }
    }

    /// <summary>
    /// The last constructed ErrorSystem becomes the one all static raise calls use.
    /// </summary>
    private static ErrorSystem instance;
    private readonly IAnalyticsError analytics;

    public ErrorSystem(IAnalyticsError reporter)
    {
        if (reporter == null)
        {
            UnityEngine.Debug.LogError("null analytics reporter sent to error system!");
        }
        analytics = reporter;
        instance = this;
        FlushErrors();
    }

    /// <summary>
    /// Errors raised while no instance exists wait here, in raise order, until an instance is
    /// constructed. Raised from any thread, so it is used under its own lock.
    /// </summary>
    private static Queue<Error> errors = new Queue<Error>();

    public static void RaiseSoftError(Exception e)
    {
        RaiseError(e);
    }

    public static void RaiseHardError(Exception e, string messageKey)
    {
        RaiseError(e, messageKey);
    }

    private static void RaiseError(Exception e, string messageKey = null)
    {
        if (instance == null)
        {
            // Queued errors keep their message key, so a hard error raised early still shows its
            // alert once processed.
            lock (errors)
            {
                errors.Enqueue(new Error(RaiseError, e, messageKey));
            }
        }
        else
        {
            // Earlier queued errors are processed first so the log keeps raise order; each
            // re-enters RaiseError, which now finds an instance and an empty queue.
            instance.FlushErrors();
            instance.Log(e);
            // A null or empty key marks a soft error, which is logged but never shown.
            if (!string.IsNullOrEmpty(messageKey))
            {
                instance.NotifyUser(messageKey);
            }
        }
    }

    private void FlushErrors()
    {
        Error[] queued;
        lock (errors)
        {
            queued = errors.ToArray();
            errors.Clear();
        }
        foreach (Error error in queued) {
            error.Process();
        }
    }

    private void Log(Exception e)
    {
        string logMessage = string.Format("Error: {0}: {1}", e.GetType().FullName, e.Message);
        Utilities.Log.Error(logMessage, null);

        // A null reporter is allowed; errors are then only written to the local log.
        if (analytics != null)
        {
            analytics.LogError(new AnalyticsDefaultErrorParameters("Error", logMessage));
        }
    }

    private void NotifyUser(string messageKey)
    {
        // Alerts are built only on the thread with this name; from any other thread the work is
        // queued onto the main thread.
        if (Thread.CurrentThread.Name != Utilities.Core.MAIN_THREAD_NAME)
        {
            Loom.QueueOnMainThread(() =>
            {
                NotifyUserNonThreadSafe(messageKey);
            });
        }
        else
        {
            NotifyUserNonThreadSafe(messageKey);
        }
    }

    private void NotifyUserNonThreadSafe(string messageKey)
    {
        string alertMessage = Localization.Get(messageKey);

        // No alert is shown when the lookup returns null or an empty string.
        if (!string.IsNullOrEmpty(alertMessage) || alertMessage == messageKey)
        {
            PluginFactory.CreateAlertView("Error", alertMessage, () => { });
        }
    }
}
