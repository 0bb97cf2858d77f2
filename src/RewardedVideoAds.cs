/*
 * Passes the optional callback to XPBonusTimedOfferDialog.Show and returns its result unchanged.
 */
using System;

public class RewardedVideoAds {

	public static bool ShowExperienceBonusTimedOffer(Action<bool> completionHandler = null)
	{
		return XPBonusTimedOfferDialog.Show(completionHandler);
	}

}
