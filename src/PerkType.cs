/// <summary>
/// The seven perk kinds, numbered 0 to 6 in declared order.
/// </summary>
public enum PerkType
{
	CompleteTimers,
	Coins,
	FreePlay,
	InstantCompleteDiscount,
	GameTypeDiscount,
	XP,
	FreeTimerRecharge
}
