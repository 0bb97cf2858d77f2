/*
 * Wraps the PlayFab coin balance for the UI. It relays PlayFab currency updates as its own balance
 * notification and records, in a local flag, the first purchase priced in "CN".
 */
using PlayFab.ClientModels;
using UnityEngine;

public class CurrencyManager : MonoBehaviour {
	public const string BalanceUpdatedNotification = "cmBalanceUpdated";
	public const string BalanceIncreasedNotification = "cmBalanceIncreased";
	public const string CoinsSpentNotification = "cmCoinsSpentNotification";
	
	// ~~ Lifecycle
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	void Start() {
		NotificationManager.AddObserver("pfm:currencyUpdated", delegate(Notification n) {
			NotificationManager.PostNotification(BalanceUpdatedNotification);
		});
		
		// The observer is registered only while the flag is unset, and it removes itself after the
		// first qualifying purchase.
		if(!HasSpentCoins) {
			NotificationManager.AddObserver("purchaseCompleted", delegate(Notification n) {
				CatalogItem item = n.data as CatalogItem;
				if(item != null && item.VirtualCurrencyPrices.ContainsKey("CN")) {
					HasSpentCoins = true;
					NotificationManager.RemoveObserver(this, "purchaseCompleted");
				}
			});
		}
	}
	
	public static bool HasSpentCoins {
		get {
			return StorageManager.LocalFlag("cm:hasSpentCoins");
		}
		set {
			StorageManager.SetLocalFlag("cm:hasSpentCoins", value);
		}
	}
	
	public static long CurrentBalance {
		get {
			return PlayFabManager.CoinBalance;
		}
	}
	
	public static bool HasSufficientFunds(CatalogItem item, int quantity = 1) {
		if(item != null) {
			return PlayFabManager.CoinBalance >= ((long)item.VirtualCurrencyPrices["CN"]*quantity);
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Returns the shortfall for quantity items, never below zero. A price of 50 with quantity 2
	/// and a balance of 30 gives 70; a balance of 150 gives 0. This method and HasSufficientFunds
	/// both need a "CN" entry in the price dictionary.
	/// </summary>
	public static int GetAdditionalCoinsRequired(CatalogItem item, int quantity = 1) {
		long total = item.VirtualCurrencyPrices["CN"]*quantity;
		return (int)Mathf.Clamp(total - (int)CurrentBalance, 0, total);
	}
}
