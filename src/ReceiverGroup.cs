/// <summary>
/// Byte-backed receiver choices: others, all, or the master client.
/// </summary>
public enum ReceiverGroup : byte
{
	Others,
	All,
	MasterClient
}
