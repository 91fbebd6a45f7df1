/*
 * Keeps a persistent manifest mapping remote urls to files downloaded into one directory, with
 * their size, access times and per-entry flags, and answers whether a url can be served from disk.
 * A miss from CheckCache reserves a unique local path, and AddFile later records the url with that
 * path and releases the reservation. Entries with files on disk are checked for staleness by
 * comparing a stored Last-Modified time with a header request. Most changes rewrite the manifest
 * through WriteCache, bracketed by a dirty flag kept in memory and as a file, and Load wipes the
 * whole cache when that flag is found. An optional size limit evicts the entries with the oldest
 * last access before an addition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

public class FileCacheManager : IFileCacheManager
{
    /// <summary>
    /// Keyed by remote url and guarded by cacheLock; LoadCache replaces the whole dictionary at
    /// once.
    /// </summary>
    private Dictionary<string, CacheData> cache = new Dictionary<string, CacheData>();

    /// <summary>
    /// Paths handed out by GenerateLocalPath but not yet recorded by AddFile, so two downloads in
    /// flight never receive the same file name.
    /// </summary>
    private readonly List<string> currentlyDownloading = new List<string>();

    /// <summary>
    /// -1 means no limit; any other value is compared with the summed CacheData.size of all entries
    /// before an addition.
    /// </summary>
    private int _cacheMaxSize = -1;
    private readonly string manifestPath;
    private readonly string downloadDirectory;

    /// <summary>
    /// writeLock serializes manifest writes, cacheLock guards the dictionary and the reservation
    /// list, and dirtyBitLock guards the dirty flag.
    /// </summary>
    private object writeLock = new object();
    private object cacheLock = new object();
    private object dirtyBitLock = new object();

    //Cache the important paths to use them more quickly in the CheckCache
    private readonly string ApplicationCachePath;
    private readonly string StreamingAssetsPath;

    /// <summary>
    /// In-memory half of the dirty flag; the file at DirtyBitPath is the half that survives a
    /// restart.
    /// </summary>
    private bool bDirty = false;
    /// <summary>
    /// The flag file sits beside the manifest and exists while a change has started but its
    /// manifest write has not finished.
    /// </summary>
    private readonly string DirtyBitPath;
    private readonly ISerializationHandler serializationHandler;

    public FileCacheManager(string downloadDirectory, string manifestPath, ISerializationHandler serializationHandler)
    {
        ApplicationCachePath = Utilities.DeviceData.ApplicationCachePath;
        StreamingAssetsPath = UnityEngine.Application.streamingAssetsPath;
        this.downloadDirectory = downloadDirectory;
        this.manifestPath = manifestPath;
        this.serializationHandler = serializationHandler;

        // The staleness check in CheckCache requests headers through this delegate, set here to
        // the network helper.
        this.getHeaders = Utilities.Network.AsyncGetHeaders;

        DirtyBitPath = manifestPath + GlobalDataKeys.PlayerPrefKeys.FILE_CACHE_DIRTY_BIT;
    }

    public int cacheMaxSize
    {
        get { return _cacheMaxSize; }
        set { _cacheMaxSize = value; }
    }

    public void Load()
    {
        LoadCache();
    }

    /// <summary>
    /// An url already present keeps its old entry. Eviction runs before the new entry is inserted,
    /// so the new file's size is not part of that pass.
    /// </summary>
    public void AddFile(string url, CacheData data)
    {
        lock (cacheLock)
        {
            if (!cache.ContainsKey(url))
            {
                Log("File Cache Manager: Adding: " + url);

                SetDirtyBit();

                if (cacheMaxSize != -1)
                {
                    ClearToCacheLimit(url);
                }

                // Recording the file releases the path reservation made by GenerateLocalPath.
                if (currentlyDownloading.Contains(data.localPath))
                {
                    currentlyDownloading.Remove(data.localPath);
                }

                cache.Add(url, data);
                WriteCache();
            }
            else
            {
                Log("File Cache Manager: Not Adding: " + url + " Already in cache.");
            }
        }
    }

    /// <summary>
    /// Removing a file will remove it from the disk and the manifest
    /// </summary>
    /// <param name="url"></param>
    public void RemoveFile(string url)
    {
        Log("FileCacheManager::RemoveFile -- " + url + " -- LOCK");

        lock (cacheLock)
        {
            if (cache.ContainsKey(url))
            {
                // The public overload always deletes the file on disk and writes the manifest in
                // the same call.
                RemoveFile(url, cache[url], true);
            }
        }

        Log("FileCacheManager::RemoveFile -- " + url + " -- UNLOCK");
    }

    /// <summary>
    /// Returns the file path of the cached file or empty if not cached
    /// </summary>
    /// <param name="url"></param>
    /// <returns>The path as a string</returns>
    public string GetLocalPath(string url)
    {
        //Local Caching Streaming Assets + Cache
        if (url.StartsWith(ApplicationCachePath) || url.StartsWith(StreamingAssetsPath))
        {
            // Paths under the application cache or streaming assets are served in place; the file
            // protocol prefix is added only when missing.
            if (url.Contains(GlobalDataKeys.IO.Protocols.FILE))
                return url;
            else
                return GlobalDataKeys.IO.Protocols.FILE + url;
        }

        string r = null;

        lock (cacheLock)
        {
            // A miss raises a soft error and returns null, not an empty string.
            if (cache.ContainsKey(url))
                r = cache[url].localPath;
            else
                RaiseSoftError(new FileNotFoundException("File Cache Manager: File Not In Cache: " + url));
        }

        return r;
    }

    public void ClearCache()
    {
        lock (cacheLock)
        {
            // The flag is set before anything is deleted and cleared last, so an interruption
            // midway leaves it set and the next Load clears everything again.
            SetDirtyBit();

            Log("File Cache Manager: Clearing Cache");

            if (File.Exists(manifestPath))
            {
                File.Delete(manifestPath);
            }

            if (Directory.Exists(downloadDirectory))
            {
                // Directory.GetFiles lists only top-level files, so subdirectories of the download
                // directory are left in place.
                foreach (var file in Directory.GetFiles(downloadDirectory))
                {
                    File.Delete(file);
                }
            }
            else
            {
                Directory.CreateDirectory(downloadDirectory);
            }

            if (cache != null)
            {
                cache.Clear();
            }

            ClearDirtyBit();
        }
    }

    /// <returns>Check if file exists in cache.</returns>
    public bool CheckCache(string url)
    {
        lock (cacheLock)
        {
            if (cache.ContainsKey(url))
            {
                CacheData data = cache[url];

                // An entry counts as cached only while its file exists; no server check happens in
                // this overload.
                if (File.Exists(data.localPath))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The handler receives the response headers, or a dictionary with an "error" key when the
    /// request failed.
    /// </summary>
    public delegate void HeaderRequest(string url, Action<CaseInsensitiveOrdinalDictionary<string>> handler);

    private HeaderRequest getHeaders;


    /// <summary>
    /// Checks if the local file is in the cache and the Last-Modified header matches the latest on the server. 
    /// If so, we can use this local file. If not, we download a new one. This also clears the file from the cache if it is 
    /// there when the server time stamp does not match the local time stamp.
    /// </summary>
    /// <param name="url"></param>
    public void CheckCache(string url, Action<bool, string> callback)
    {
        string localUrl = url;

        Action<bool, string> localCallback = callback;

        // Local paths are answered synchronously as hits; every other hit is answered later from
        // the header callback.
        if (localUrl.StartsWith(ApplicationCachePath) || localUrl.StartsWith(StreamingAssetsPath))
        {
            localCallback(true, localUrl.Contains(GlobalDataKeys.IO.Protocols.FILE) ? localUrl : GlobalDataKeys.IO.Protocols.FILE + localUrl);
            return;
        }

        lock (cacheLock)
        {
            //This functions checks to see if the url already exists in our manifest of the cache
            if (cache.ContainsKey(localUrl))
            {
                //If the url exists get the CacheData for it. If the download already finished, the local path should be valid too
                CacheData data = cache[localUrl];

                //Check to see if a file is also on the physical disk
                if (!File.Exists(data.localPath))
                {
                    // The entry whose file is gone is dropped only from memory; the manifest
                    // reflects it at the next write. A fresh path is then reserved.
                    cache.Remove(localUrl);

                    UnityEngine.Debug.Log("In Cache, Not On Disk");

                    localCallback(false, GenerateLocalPath(localUrl));
                    return;
                }
                else
                {
                    // The handler runs later on a worker thread, after cacheLock has been released,
                    // so it takes the lock again to remove the entry and reserve a new path.
                    getHeaders(localUrl,
                               delegate(CaseInsensitiveOrdinalDictionary<string> headers)
                               {
                                   // A missing or empty "error" header means the header request
                                   // succeeded.
                                   if ((headers.ContainsKey("error") == false) || (String.IsNullOrEmpty(headers["error"])))
                                   {
                                       if (headers.ContainsKey("Last-Modified") && (String.IsNullOrEmpty(headers["Last-Modified"]) == false))
                                       {
                                           var serverLastAccess = DateTime.MinValue;
                                           // TryParse leaves DateTime.MinValue when parsing fails,
                                           // so an unparseable header matches only a stored
                                           // MinValue.
                                           DateTime.TryParse(headers["Last-Modified"], out serverLastAccess);

                                           if (data.serverLastAccess == serverLastAccess)
                                           {
                                               Log("File Cache Manager: Last Modified Dates Match " + localUrl);

                                               localCallback(true, data.localPath);

                                               return;
                                           }
                                           else
                                           {
                                               Utilities.Log.Warning(string.Format("File Cache Manager: Last Modified Mismatch: url=\"{0}\", header string value=\"{1}\", header dateTime value=\"{2}\", cacheData compared={3}", localUrl, headers["Last-Modified"], serverLastAccess.ToString(), data.ToString()));
                                           }
                                       }

                                       // Reached on a date mismatch and also when Last-Modified is
                                       // absent or empty; both cases treat the local copy as
                                       // stale.
                                       Log("File Cache Manager: File in Cache, In Cache, Not Up to Date: " + localUrl);
                                       lock (cacheLock)
                                       {
                                           // Deletes the stale file and rewrites the manifest
                                           // before a new path is reserved for the download.
                                           RemoveFile(localUrl, data, true);
                                       }

                                       // GetSafeLocalFileLocation is used because it takes
                                       // cacheLock around GenerateLocalPath.
                                       localCallback(false, GetSafeLocalFileLocation(localUrl));
                                   }
                                   else
                                   {
                                       // When the header request reports an error the cached copy
                                       // is assumed usable.
                                       localCallback(true, data.localPath);
                                   }
                               });
                }
            }
            else
            {
                Log("Not In Cache");

                // The reserved path is released when AddFile records the finished file.
                localCallback(false, GenerateLocalPath(localUrl));
            }
        }
    }

    /// <summary>
    /// Reports true once, after every url has reported a hit, and false for each miss. An empty
    /// array never invokes the callback. Hits that need a header request can arrive later on other
    /// threads, and responded is shared by all the closures.
    /// </summary>
    public void AreFilesCached(string[] urls, IOManager.CacheCheck callback)
    {
        int responded = 0;

        foreach (string url in urls)
        {
            CheckCache(url,
                       delegate(bool inCache, string localPath)
                       {
                           if (!inCache)
                           {
                               callback(false);
                           }
                           else
                           {
                               responded++;

                               if (responded == urls.Length)
                               {
                                   callback(true);
                               }
                           }
                       });
        }
    }

    public string GetSafeLocalFileLocation(string url)
    {
        string s;
        lock (cacheLock)
        {
            s = GenerateLocalPath(url);
        }
        return s;
    }

    /// <summary>
    /// The old file is deleted only when the new path differs ignoring case, so re-recording the
    /// same path keeps the file.
    /// </summary>
    public void UpdateCacheLocalPath(string url, string localPath)
    {
        lock (cacheLock)
        {
            SetDirtyBit();

            CacheData data;
            if (cache.TryGetValue(url, out data))
            {
                if (data != null)
                {
                    if (String.Compare(data.localPath, localPath, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (File.Exists(data.localPath))
                            File.Delete(data.localPath);
                    }

                    data.localPath = localPath;
                }

                cache[url] = data;

                WriteCache();
            }
            else
            {
                Utilities.Log.Debug(string.Format("UpdateCacheLocalPath called for '{0}', which is not in cache.", url));
                // Nothing changed, so the flag is cleared without writing the manifest.
                ClearDirtyBit();
            }
        }
    }

    public void UpdateCacheLocalPathAndSize(string url, string localPath, long size)
    {
        lock (cacheLock)
        {
            SetDirtyBit();

            CacheData data;
            if (cache.TryGetValue(url, out data))
            {
                if (data != null)
                {
                    if (String.Compare(data.localPath, localPath, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (File.Exists(data.localPath))
                            File.Delete(data.localPath);
                    }

                    data.localPath = localPath;
                    // The new size feeds GetCacheSize and so later eviction decisions.
                    data.size = size;
                }

                cache[url] = data;

                WriteCache();
            }
            else
            {
                Utilities.Log.Debug(string.Format("UpdateCacheLocalPath called for '{0}', which is not in cache.", url));
                ClearDirtyBit();
            }
        }
    }

    /// <summary>
    /// An existing value for the flag is replaced. For an url that is not cached nothing changes,
    /// but the manifest is still rewritten.
    /// </summary>
    public void SetCacheFlag(string url, string flag, string data)
    {
        lock (cacheLock)
        {
            SetDirtyBit();

            if (cache.ContainsKey(url))
            {
                if (cache[url].flags.ContainsKey(flag))
                {
                    cache[url].flags.Remove(flag);
                }
                cache[url].flags.Add(flag, data);
            }

            WriteCache();
        }
    }

    public string GetCacheFlag(string url, string flag)
    {
        // Returns null when either the url or the flag is missing.
        string r = null;
        lock (cacheLock)
        {
            if (cache.ContainsKey(url) && cache[url].flags.ContainsKey(flag))
            {
                r = cache[url].flags[flag];
            }
        }
        return r;
    }

    /// <summary>
    /// The caller must hold cacheLock. Query and fragment are stripped and the last segment becomes
    /// the file name: a url ending in /img.png?v=2 gives img.png, then img1.png, img2.png while
    /// those are taken. new Uri throws UriFormatException for a relative url.
    /// </summary>
    private string GenerateLocalPath(string url)
    {
        url = new Uri(url).GetLeftPart(UriPartial.Path);

        List<string> files = cache.Values.Select(cacheData => cacheData.localPath).ToList();

        files = files.Union(currentlyDownloading).ToList();

        string extension = System.IO.Path.GetExtension(url);
        string fileName = System.IO.Path.GetFileNameWithoutExtension(url);

        string localPath = System.IO.Path.Combine(downloadDirectory, fileName + extension);

        int i = 0;

        // Candidates are checked against both recorded paths and reserved ones, using
        // case-sensitive string equality.
        while (files.Contains(localPath))
        {
            localPath = System.IO.Path.Combine(downloadDirectory, fileName + (++i).ToString() + extension);
        }
        currentlyDownloading.Add(localPath);

        return localPath;
    }

    /// <summary>
    /// With a limit of 100 and entries of 60 and 70 bytes, the total 130 exceeds it, so the older
    /// entry goes; if that is the 60-byte one, 70 remains and the loop stops. Files are removed
    /// without individual manifest writes, and one write follows at the end.
    /// </summary>
    private void ClearToCacheLimit(string adding)
    {
        SetDirtyBit();

        long size = GetCacheSize();

        while (size > cacheMaxSize)
        {
            Log("File Cache Manager: Making room for " + adding);

            KeyValuePair<string, CacheData> oldest = GetOldestFile();

            // Guards against evicting the url currently being added.
            if (oldest.Key == adding)
            {
                Log("File Cache Manager: Cache at max size, but only current file present.");
                break;
            }

            CacheData data = oldest.Value;

            size -= data.size;
            Log("FileCacheManager::ClearToCacheLimit -- cacheSize=" + size + ",  cacheMaxSize=" + cacheMaxSize);

            RemoveFile(oldest.Key, data, false);
        }

        WriteCache();
    }

    private void LoadCache()
    {
        if (File.Exists(manifestPath) && !IsDirty())
        {
            // The deserialized dictionary replaces the in-memory cache as a whole.
            cache = serializationHandler.Deserialize<Dictionary<string, CacheData>>(File.ReadAllText(manifestPath));
        }
        else
        {
            // With no manifest, or with the dirty flag set or its file present, the directory is
            // wiped so disk and manifest start out matching.
            ClearCache();
        }
    }
    
    /// <summary>
    /// Debug dump comparing headers with the cached entry; the two ETag lookups with different
    /// casing show whether the header dictionary ignores case.
    /// </summary>
    private static void PrintHeadersAndCacheDataValues(CaseInsensitiveOrdinalDictionary<string> headers, string localUrl, CacheData cacheData)
    {
        var sb = new StringBuilder();
        sb.Append("FileCacheManager: PrintHeadersAndCacheDataValues:");

        //Headers
        sb.AppendFormat("\n<localUrl=\"{0}\"/>\n<header>", localUrl);

        foreach (var key in headers.Keys)
            sb.AppendFormat("\n\t<{0}=\"{1}\"/>", key, headers[key]);

        sb.AppendFormat("\n</header>");

        sb.AppendFormat("\n<cacheData>\n\t<etag=\"{0}\"/>\n\t<serverLastAccess=\"{1}\"/>\n</cacheData>", cacheData.etag, cacheData.serverLastAccess);

        sb.AppendFormat("\n<Comparer=\"{0}\"/>", headers.Comparer.ToString());
        sb.AppendFormat("\n<Type=\"{0}\"/>", headers.GetType().ToString());
        sb.AppendFormat("\n<Contains ETag=\"{0}\"/>", headers.ContainsKey("ETag"));
        sb.AppendFormat("\n<Contains Etag=\"{0}\"/>", headers.ContainsKey("Etag"));

        Utilities.Log.Debug(sb.ToString());
    }

    private void WriteCache()
    {
        Log("FileCacheManager::WriteCache  -- LOCK");

        lock (writeLock)
        {
            SetDirtyBit();

            // An empty cache deletes the manifest rather than writing an empty one.
            if (cache.Count > 0)
            {
                Log("File Cache Manager: Writing Cache: Serializing");
                string serialized = serializationHandler.Serialize(cache, false);
                
                Log("File Cache Manager: Writing Cache: Writing");
                File.WriteAllText(manifestPath, serialized);
            }
            else if (File.Exists(manifestPath))
            {
                Log("File Cache Manager: Writing Cache: Deleting Manifest");
                File.Delete(manifestPath);
            }

            // The flag file is removed only after the write completes; if the write throws, it
            // stays and the next Load clears the cache.
            ClearDirtyBit();
        }

        Log("FileCacheManager::WriteCache  -- UNLOCK");
    }

    private long GetCacheSize()
    {
        long size = 0;

        // Null entries contribute nothing to the total.
        foreach (KeyValuePair<string, CacheData> cacheEntry in cache)
        {
            if (cacheEntry.Value != null)
            {
                size += cacheEntry.Value.size;
            }
        }

        return size;
    }

    /// <summary>
    /// The caller must hold cacheLock. Passing false for writeCache lets ClearToCacheLimit batch
    /// several removals into one manifest write.
    /// </summary>
    private void RemoveFile(string url, CacheData data, bool writeCache)
    {
        Log("FileCacheManager::RemoveFile -- " + url);

        SetDirtyBit();
        // With null data nothing is removed and the flag file is cleared again.
        if (data == null)
        {
            Log("FileCacheManager::RemoveFile -- data null!");
            ClearDirtyBit();
            return;
        }

        Log("FileCacheManager::RemoveFile -- " + url + " -- TryGetValueSuccess");

        if (File.Exists(data.localPath))
        {
            File.Delete(data.localPath);
        }

        cache.Remove(url);

        if (writeCache)
        {
            WriteCache();
        }
    }

    private bool IsDirty()
    {
        lock (dirtyBitLock)
        {
            return bDirty || File.Exists(DirtyBitPath); 
        }
    }

    private void SetDirtyBit()
    {
        lock (dirtyBitLock)
        {
            bDirty = true;

            // File.Create makes or truncates an empty marker; its existence alone is the
            // persistent flag.
            using (FileStream fs = File.Create(DirtyBitPath))
            {
                fs.Flush();
                fs.Close();
            }
        }
    }

    private void ClearDirtyBit()
    {
        lock (dirtyBitLock)
        {
            if (File.Exists(DirtyBitPath))
            {
                File.Delete(DirtyBitPath);
            }
        }
    }

    /// <summary>
    /// Finds the entry with the smallest lastAccess, keeping the first one enumerated on ties. An
    /// empty cache returns the default pair, whose key is null.
    /// </summary>
    private KeyValuePair<string, CacheData> GetOldestFile()
    {
        KeyValuePair<string, CacheData> oldest = new KeyValuePair<string, CacheData>();

        foreach (KeyValuePair<string, CacheData> cacheEntry in cache)
        {
            if (oldest.Equals(default(KeyValuePair<string, CacheData>))
                || oldest.Value.lastAccess > cacheEntry.Value.lastAccess)
            {
                oldest = cacheEntry;
            }
        }

        return oldest;
    }

    private void RaiseSoftError(Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }

    private void Log(string log)
    {
        Utilities.Log.Debug(log);
    }
}
