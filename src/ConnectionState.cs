/// <summary>
/// Lists connection lifecycle states, stored as 0 through 4 in order.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
