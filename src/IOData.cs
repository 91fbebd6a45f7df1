/// <summary>
/// Holds the IO settings as public fields and, when Create runs, hands all of them in one call to
/// the container's IOManager.Configure. The -1 defaults of cacheMaxSize and
/// downloadRefreshInterval, and the ping defaults taken from ConnectivityProvider, are what
/// Configure receives when nothing overrides them.
/// </summary>
public class IOData : ManagerDataBase
{
    public int cacheMaxSize = -1;
    public int downloadRefreshInterval = -1;
    public int downloadTimeoutMilliseconds = 4000;
    public float pingInterval = ConnectivityProvider.DEFAULT_PING_INTERVAL;
    public float pingTimeOut = ConnectivityProvider.DEFAULT_PING_TIMEOUT;
    public int pingsNeededToFail = ConnectivityProvider.DEFAULT_PING_NEEDED_TO_FAIL;
    public string pingAdress = ConnectivityProvider.DEFAULT_PING_ADRESS;
    public bool postTargetRequests = false;
    public int loggingLevel;
    public bool allowGPS = true;
    public string[] initialCacheDevicePatterns;
    public string[][] initialCacheDeviceURLs;

    public IOData()
    {
    }

    /// <summary>
    /// Leaves downloadTimeoutMilliseconds at 4000, loggingLevel at 0 and both initial-cache arrays
    /// null.
    /// </summary>
    public IOData(int cacheMaxSize, int downloadRefreshInterval, float pingInterval, float pingTimeOut, int pingsNeededToFail, string pingAdress, bool postTargetRequests, bool allowGPS)
    {
        this.cacheMaxSize = cacheMaxSize;
        this.downloadRefreshInterval = downloadRefreshInterval;
        this.pingInterval = pingInterval;
        this.pingTimeOut = pingTimeOut;
        this.pingsNeededToFail = pingsNeededToFail;
        this.pingAdress = pingAdress;
        this.postTargetRequests = postTargetRequests;
        this.allowGPS = allowGPS;
    }

    public override ConfigurationBase Create(ApplicationManager container)
    {
        IOManager ioManager = container.IOManager;
        ioManager.Configure(cacheMaxSize, downloadRefreshInterval, pingInterval, pingTimeOut, pingsNeededToFail, pingAdress, downloadTimeoutMilliseconds, loggingLevel, postTargetRequests, allowGPS, initialCacheDevicePatterns, initialCacheDeviceURLs);
        // Configuring is a side effect on the IOManager; no configuration object is produced, so
        // callers get null.
        return null;
    }

    public override bool Equals(object obj)
    {
        IOData other = obj as IOData;
        if (other == null)
            return false;

        // Compares only these scalar settings; loggingLevel and the two initial-cache arrays take
        // no part, so instances that differ only there are equal.
        return
            cacheMaxSize == other.cacheMaxSize &&
            downloadRefreshInterval == other.downloadRefreshInterval &&
            downloadTimeoutMilliseconds == other.downloadTimeoutMilliseconds &&
            pingInterval == other.pingInterval &&
            pingTimeOut == other.pingTimeOut &&
            pingsNeededToFail == other.pingsNeededToFail &&
            pingAdress == other.pingAdress &&
            postTargetRequests == other.postTargetRequests &&
            allowGPS == other.allowGPS;
    }
}
