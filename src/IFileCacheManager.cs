using System;

// The downloaded-file cache: a record per remote url of the local file that holds it, kept in a
// manifest so that it survives a restart.
public interface IFileCacheManager
{
	int cacheMaxSize { get; set; }

	void Load();

	void AddFile(string url, CacheData data);

	void RemoveFile(string url);

	string GetLocalPath(string url);

	void ClearCache();

	bool CheckCache(string url);

	void CheckCache(string url, Action<bool, string> callback);

	void AreFilesCached(string[] urls, IOManager.CacheCheck callback);

	string GetSafeLocalFileLocation(string url);

	void UpdateCacheLocalPath(string url, string localPath);

	void UpdateCacheLocalPathAndSize(string url, string localPath, long size);

	void SetCacheFlag(string url, string flag, string data);

	string GetCacheFlag(string url, string flag);
}
