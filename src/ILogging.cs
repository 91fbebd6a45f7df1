using GlobalDataKeys;

// The device's log.
public interface ILogging
{
	void Log(LogLevel level, string message, string stackTrace = null);
}
