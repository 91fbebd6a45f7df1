// The device's view of the network.
public interface INetworkUtilities
{
	int RegisterURLHandler(string pattern);
	int GetHeaders(string url);
	string ActiveNetworkType { get; }
}
