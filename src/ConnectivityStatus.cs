// What the ConnectivityProvider knows of the network: nothing yet, reachable, unreachable, or
// switched off on purpose.
public enum ConnectivityStatus
{
	UnknownConnectivity,
	FullConnectivity,
	NoConnectivity,
	Offline
}
