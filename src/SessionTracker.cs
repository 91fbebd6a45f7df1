using System;
using UnityEngine;

// Counts the app's sessions, kept across runs in PlayerPrefs under the given key, and names the current
// session. The constructor runs in a static initializer, so PlayerPrefs are read only on first use.
public class SessionTracker
{
	private readonly string prefsKey;

	private readonly object sessionLock = new object();

	private string sessionId = Guid.NewGuid().ToString();

	public SessionTracker(string prefsKey)
	{
		this.prefsKey = prefsKey;
	}

	// The number of sessions started so far; -1 when the stored count can not be read or is negative.
	public int Count
	{
		get
		{
			lock (sessionLock)
			{
				return ReadCount();
			}
		}
	}

	public string SessionId
	{
		get
		{
			lock (sessionLock)
			{
				return sessionId;
			}
		}
	}

	// Starts a new session: the count grows by one and the session gets a new id. An invalid count is
	// left as it is and -1 returned.
	public int IncrementCount()
	{
		lock (sessionLock)
		{
			int count = ReadCount();
			if (count == -1)
			{
				return -1;
			}
			count++;
			PlayerPrefs.SetInt(prefsKey, count);
			PlayerPrefs.Save();
			sessionId = Guid.NewGuid().ToString();
			return count;
		}
	}

	private int ReadCount()
	{
		try
		{
			int count = PlayerPrefs.GetInt(prefsKey, 0);
			return count < 0 ? -1 : count;
		}
		catch (Exception e)
		{
			Utilities.Log.Error(string.Format("SessionTracker: ReadCount: Could not read \"{0}\": {1}", prefsKey, e.Message));
			return -1;
		}
	}
}
