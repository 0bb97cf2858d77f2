/// <summary>
/// Ordinal values 0 to 5 in declared order. Inserting a member shifts later values.
/// </summary>
public enum ChallengeState
{
	Initialized,
	Charging,
	Available,
	Started,
	Completed,
	Collected,
	/// <summary>
	/// Other names of Initialized, a challenge that has not begun charging.
	/// </summary>
	Locked = Initialized,
	Charged = Initialized
}
