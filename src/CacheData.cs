/*
 * Plain holder for one cached item's metadata: its etag, size, local and server access times,
 * local path and a string flag map.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines metadata about cached data (such as the etag, size, 
/// local path etc)
/// </summary>
public class CacheData
{
	public string etag;
	public long size;
	public DateTime lastAccess;
	public DateTime serverLastAccess;
	public string localPath;
	public Dictionary<string, string> flags = new Dictionary<string, string>();

	public CacheData ()
	{
	}

	/// <summary>
	/// A null flags argument keeps the empty map from the field initializer; a given map is stored
	/// by reference.
	/// </summary>
	public CacheData (string etag, long size, DateTime lastAccess, DateTime serverLastAccess, string localPath, Dictionary<string,string> flags = null)
	{
		this.etag = etag;
		this.size = size;
		this.lastAccess = lastAccess;
		this.serverLastAccess = serverLastAccess;
		this.localPath = localPath;

		if (flags != null) {
			this.flags = flags;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[CacheData: etag={0}, size={1}, lastAccess={2}, serverLastAccess={3}, localPath={4}]", 
			etag, size, lastAccess, serverLastAccess, localPath);
	}
}
