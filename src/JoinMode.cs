/// <summary>
/// Byte-backed room join modes, values 0 to 3 in declared order.
/// </summary>
public enum JoinMode : byte
{
	Default,
	CreateIfNotExists,
	JoinOrRejoin,
	RejoinOnly
}
