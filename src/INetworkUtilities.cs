// The device's view of the network.
public interface INetworkUtilities
{
	string ActiveNetworkType { get; }
}
