using System;

/// <summary>
/// Something the player is given, such as for watching a video; Collect hands it over.
/// </summary>
public abstract class Reward
{
	public enum RewardType
	{
		Coins,
		XPBonus,
		LevelUpDoubleCoins,
		GameDoubleXP,
		GoldenHand,
		InstantComplete
	}

	public RewardType type;

	protected Reward(RewardType type)
	{
		this.type = type;
	}

	public abstract void Collect();
}

/// <summary>
/// Coins added to the player's balance on the server, which then sends the new balance.
/// </summary>
public class CoinReward : Reward
{
	public int amount;

	public CoinReward(int amount) : base(RewardType.Coins)
	{
		this.amount = amount;
	}

	public override void Collect()
	{
		PlayFabManager.CollectCoinReward(amount);
		PlayFabManager.SyncCurrency();
	}
}

/// <summary>
/// The level-up coins once more, for watching a video on the level-up dialog.
/// </summary>
public class LevelUpCoinReward : Reward
{
	public int amount;

	public LevelUpCoinReward(int amount) : base(RewardType.LevelUpDoubleCoins)
	{
		this.amount = amount;
	}

	public override void Collect()
	{
		PlayFabManager.LogCoinReward("LevelUp", amount);
	}
}

/// <summary>
/// Double XP for amount hours from now, through the XP offer perk.
/// </summary>
public class XPBonusReward : Reward
{
	public const string PerkId = "perk.offer.xp.double";

	public int amount;

	public XPBonusReward(int hours) : base(RewardType.XPBonus)
	{
		amount = hours;
	}

	public override void Collect()
	{
		ActivePerk perk = PerkManager.ActivePerkWithId(PerkId);
		if (perk == null)
		{
			perk = PerkManager.ActivatePerk(PerkId);
		}
		if (perk != null)
		{
			perk.SetExpiryDate(TimeSpan.FromHours(amount));
		}
	}
}
