/*
 * Holds an IP string, an acquired flag, and a manual-reset wait handle that starts unsignaled.
 */
using System.Threading;

public class IPResult {
    public bool acquired;
    public string ip;
    public EventWaitHandle aquiredEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

    public IPResult() {
        acquired = false;
        ip = string.Empty;
    }
}
