/// <summary>
/// Byte-backed lobby kinds: Default 0, SqlLobby 2, AsyncRandomLobby 3.
/// </summary>
public enum LobbyType : byte
{
	Default,
	SqlLobby = 2,
	AsyncRandomLobby
}
