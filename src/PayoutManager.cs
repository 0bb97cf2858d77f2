/*
 * Serves per-difficulty payouts from the Payouts JSON resource, which is loaded once and cached,
 * and builds level-up payouts on request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

public class PayoutManager
{
	private static List<PayoutInfo> s_payouts;
	private static List<PayoutInfo> payouts
	{
		get
		{
			if (s_payouts == null)
			{
				UnityEngine.Object o = Resources.Load("Payouts");
				TextAsset textAsset = o as TextAsset;
				if (o == null)
				{
					Debug.LogError("Could not load payouts");
				}
				s_payouts = JsonConvert.DeserializeObject<List<PayoutInfo>>(textAsset.text);
			}
			return s_payouts;
		}
	}

	public static PayoutInfo Payout(int difficulty)
	{
		// The difficulty is used as a zero-based list index, so the order of the JSON array sets
		// the mapping; an index outside the list throws ArgumentOutOfRangeException.
		return PayoutManager.payouts[difficulty];
	}
	
	public static LevelPayoutInfo LevelPayout(int level)
	{
		LevelPayoutInfo payout = new LevelPayoutInfo();
		payout.level = level;
		// Every level gets the same AppController.LevelUpCoinReward; the level only labels the
		// result.
		payout.currency = AppController.LevelUpCoinReward;
		return payout;
	}
}
