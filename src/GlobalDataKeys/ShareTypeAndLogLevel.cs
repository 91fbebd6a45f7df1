/*
 * ShareType is a flag set in which each share channel has its own bit. ALL is -1, so every bit is
 * set.
 */
using System;


namespace GlobalDataKeys
{
	[Flags]
	public enum ShareType : int
	{
		NONE = 0,
		FACEBOOK = 1,
		TWITTER = 2,
		EMAIL = 4,
		TEXTMESSAGE = 8,
		PRINT = 16,
		SAVEIMAGE = 32,
		PINTEREST = 64,
		ALL = -1
	}

	public enum LogLevel
	{
		VERBOSE = 1,
		DEBUG = 2,
		WARNING = 3,
		ERROR = 4
	}
}
