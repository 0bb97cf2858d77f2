/// <summary>
/// Scoring event kinds, None first, then pairs, runs and flushes among others.
/// </summary>
public enum ScoreAction
{
	None,
	Nob,
	Fifteen,
	ThirtyOne,
	LastCard,
	Go,
	Pair,
	Triple,
	Quad,
	SeriesOf3,
	SeriesOf4,
	SeriesOf5,
	SeriesOf6,
	SeriesOf7,
	Flush4,
	Flush5
}
