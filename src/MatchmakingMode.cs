/// <summary>
/// Byte-backed matchmaking strategies, values 0 to 2 in declared order.
/// </summary>
public enum MatchmakingMode : byte
{
	FillRoom,
	SerialMatching,
	RandomMatching
}
