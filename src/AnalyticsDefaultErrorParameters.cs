// The fields of an error event.
public struct AnalyticsDefaultErrorParameters
{
	public string errorCode;
	public string errorName;

	public AnalyticsDefaultErrorParameters(string errorCode, string errorName)
	{
		this.errorCode = errorCode;
		this.errorName = errorName;
	}
}
