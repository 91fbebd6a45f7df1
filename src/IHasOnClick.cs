// An input the user clicks, which names itself for the click's analytics event.
public interface IHasOnClick
{
	string AnalyticsNameOfInputType { get; }

	string AnalyticsNameOfInput { get; }
}
