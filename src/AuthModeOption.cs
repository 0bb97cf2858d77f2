/// <summary>
/// Enumerates three authentication modes, numbered 0 to 2 in declared order.
/// </summary>
public enum AuthModeOption
{
	Auth,
	AuthOnce,
	AuthOnceWss
}
