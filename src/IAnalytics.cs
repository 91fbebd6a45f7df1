// The device's own analytics library.
public interface IAnalytics
{
}
