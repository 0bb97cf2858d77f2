/// <summary>
/// League tiers: Beginner through Ultimate are 1 to 7, Coal through Plutonium 10 to 16.
/// </summary>
public enum LeagueType
{
	None,
	Beginner,
	Normal,
	Pro,
	Expert,
	Master,
	Elite,
	Ultimate,
	Coal = 10,
	Bronze,
	Silver,
	Gold,
	Platinum,
	Diamond,
	Plutonium
}
