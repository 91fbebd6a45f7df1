// Told by the ConnectivityProvider each time the connectivity status changes; register through
// IOManager.RegisterConnectivityResponder.
public interface IConnectivityResponder
{
	void GotConnectionResponse(ConnectivityStatus connectivityStatus);
}
