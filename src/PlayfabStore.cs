/*
 * Wraps a PlayFab store listing and exposes its id, catalog version and items straight from the
 * wrapped result. RealMoneyItems builds a new list, in store order, of the items that carry a
 * price in the RM currency code.
 */
using System;
using System.Collections.Generic;

using Cribbage;

using PlayFab.ClientModels;

using UnityEngine;

public class PlayfabStore {
	public GetStoreItemsResult storeDefinition;

	public PlayfabStore( GetStoreItemsResult storeDefinition ) {
		this.storeDefinition = storeDefinition;
	}

	public string storeId {
		get {
			return storeDefinition.StoreId;
		}
	}

	public string catalogVersion {
		get {
			return storeDefinition.CatalogVersion;
		}
	}

	public List<StoreItem> items {
		get {
			return storeDefinition.Store;
		}
	}

	public List<StoreItem> RealMoneyItems {
		get {
			var result = new List<StoreItem>();
			for ( int i=0; i<storeDefinition.Store.Count; i++ ) {
				var item = storeDefinition.Store[i];
				// Only the presence of an RM price matters here, not its amount.
				if ( item.VirtualCurrencyPrices.ContainsKey( "RM" ) )
					result.Add( item );
			}
			return result;
		}
	}

	public void PurchaseItem( StoreItem storeItem, string source, string trigger, Action<PurchaseResult> handler ) {
	}
}
