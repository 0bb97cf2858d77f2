/// <summary>
/// Kinds of game statistic; the names are parts of the statistic keys and the numbers are kept in
/// game events.
/// </summary>
public enum StatisticType
{
	None,
	Victory,
	VictorySkunk,
	VictoryDoubleSkunk,
	Loss,
	LossSkunk,
	LossDoubleSkunk,
	Forfeit,
	ForfeitSkunk,
	ForfeitDoubleSkunk,
	GameCount,
	BestHand
}
