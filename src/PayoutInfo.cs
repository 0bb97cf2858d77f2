/*
 * Holds one difficulty's payout figures: loss and win amounts, skunk and double-skunk bonuses, and
 * an XP bonus percentage, read from JSON under abbreviated keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


[JsonObject]
public class PayoutInfo
{
	[JsonProperty(PropertyName = "d")]
	public int difficulty;

	[JsonProperty(PropertyName = "l")]
	public int loss;

	[JsonProperty(PropertyName = "w")]
	public int win;

	[JsonProperty(PropertyName = "bs")]
	public int skunkBonus;

	[JsonProperty(PropertyName = "bds")]
	public int doubleSkunkBonus;

	[JsonProperty(PropertyName = "pct")]
	public int xpBonusPercent;
}
