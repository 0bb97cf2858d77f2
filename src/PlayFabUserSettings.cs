/*
 * Keeps a per-item count of special offer views in one player setting, a dictionary keyed by
 * ItemId. Incrementing reads it through PlayFabManager, adds one or starts at 1, and writes the
 * whole dictionary back; reading returns 0 for unseen items.
 */
using System.Collections.Generic;

using PlayFab.ClientModels;

public class PlayFabUserSettings {
	public PlayFabUserSettings () {
	}

	public static void IncrementSpecialOfferViews( ItemInstance itemInstance ) {
		var specialOfferViews = PlayFabManager.GetObjectValue<Dictionary<string, int>>( "specialOfferViews" );
		if ( specialOfferViews == null ) {
			specialOfferViews = new Dictionary<string, int>();
		}
		if ( specialOfferViews.ContainsKey( itemInstance.ItemId ) ) {
			specialOfferViews[itemInstance.ItemId]++;
		} else {
			specialOfferViews[itemInstance.ItemId] = 1;
		}
		PlayFabManager.SetObjectValue( "specialOfferViews", specialOfferViews );
	}

	public static int GetSpecialOfferViews( ItemInstance itemInstance ) {
		int views = 0;
		var specialOfferViews = PlayFabManager.GetObjectValue<Dictionary<string, int>>( "specialOfferViews" );
		if ( specialOfferViews != null ) {
			specialOfferViews.TryGetValue( itemInstance.ItemId, out views );
		}
		return views;
	}
}
