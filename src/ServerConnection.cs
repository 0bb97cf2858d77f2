/// <summary>
/// The three server kinds a connection can target, valued 0 to 2.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
