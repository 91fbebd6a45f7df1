// Errors raised through the ErrorSystem.
public interface IAnalyticsError
{
	void LogError(AnalyticsDefaultErrorParameters defaultErrorParameters);
}
