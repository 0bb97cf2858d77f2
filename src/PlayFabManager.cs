/*
 * Wraps the PlayFab client API as one manager that survives scene loads. It signs the player in,
 * by a stored custom id or by Facebook, and loads their data through cloud script into
 * PlayFabDataStore. Game code reads values that combine the server copy with local queues of
 * pending changes: settings, flags, statistics, sessions, challenges and unlocks. Writes go into
 * those queues and are marked dirty. A coroutine started at each successful login sends the
 * non-empty queues to the onSyncClient cloud script about once a minute or on demand, then applies
 * the server's answer and clears the queues it replaced. Awake must run before any static member
 * that reaches the shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;


public class PlayFabManager : MonoBehaviour {
	/// <summary>
	/// Login progress of the shared instance. IsLoggedIn and RunAfterLoginCoroutine read it, and
	/// Login uses LoggingIn to make a second call wait for the first.
	/// </summary>
	enum State {
		Initializing,
		LoggingIn,
		LoggedIn,
		Syncing,
		Idle,
	}

	/// <summary>
	/// Gates only the two Log overloads; direct Debug.Log, LogWarning and LogError calls elsewhere
	/// in the class always write.
	/// </summary>
	private static bool debugMode = true;
	/// <summary>
	/// Set in Awake. Every static member that reaches instance state, such as IsLoggedIn, Sync,
	/// GetAssetBundle and the sign-in calls, dereferences it, so they all need Awake to have run
	/// first.
	/// </summary>
	private static PlayFabManager sharedManager = null;

	/// <summary>
	/// Formats with string.Format, so args must match the placeholders in format or Format throws;
	/// nothing is formatted when debugMode is off.
	/// </summary>
	private static void Log(string format, params object[] args) {
		if (debugMode) {
			Debug.Log("PlayFabManager: " + string.Format(format, args));
		}
	}

	private static void Log(string msg) {
		if (debugMode) {
			Debug.Log("PlayFabManager: " + msg);
		}
	}

	/// <summary>
	/// Names posted through NotificationManager; listeners subscribe by these strings, so changing
	/// a value changes what they must listen for.
	/// </summary>
	public const string LoginNotification = "playfabLogin";
	public const string StateChangedNotification = "pfm:stateChanged";
	public const string CurrencyUpdatedNotification = "pfm:currencyUpdated";
	public const string LeagueUpdatedNotification = "pfm:leagueUpdated";
	public const string OfferConsumedNotification = "pfm:itemdInstanceConsumed";
	public const string InventoryUpdatedNotification = "pfm:inventoryUpdated";
	public const string SyncCompletedNotification = "pfm:syncCompleted";

	/// <summary>
	/// Set in the Unity inspector. titleId also goes into PlayFabSettings in Awake, into the login
	/// requests and into the Facebook product addresses.
	/// </summary>
	public string titleId;
	public string googleProjectId;
	public string photonApplicationId;

	/// <summary>
	/// True once the current GCM token has been sent to PlayFab. It is cleared when a new token
	/// arrives or a login succeeds, so Update sends the token again.
	/// </summary>
	private bool tokenSent;

	[HideInInspector]
	private static string s_PlayFabId;

	/// <summary>
	/// Static so any code can read the signed-in player id; HandleLogin sets it and GetPlayerTags
	/// sends it.
	/// </summary>
	public static string PlayFabId {
		get {
			return s_PlayFabId;
		}
		set {
			s_PlayFabId = value;
		}
	}



	private State currentState = State.Initializing;
	private bool isNewAccount;

	/// <summary>
	/// Posts StateChangedNotification only when the value actually changes; assigning currentState
	/// directly, as some paths do, posts nothing.
	/// </summary>
	private void UpdateCurrentState(State state) {
		if (state != currentState) {
			currentState = state;
			NotificationManager.PostNotification(StateChangedNotification);
		}
	}

	/// <summary>
	/// Filled by OnGCMRegistration and sent to PlayFab from Update once logged in.
	/// </summary>
	private string gcmDeviceToken;
	/// <summary>
	/// Set when pushing the experience statistics fails. While it is true, SyncCoroutine sends
	/// progress even with an empty challenge queue; UpdateChallenges clears it once the server
	/// returns progress.
	/// </summary>
	private static bool failedToUpdatePlayerExperience = false;

	public static TitleData TitleData {
		get {
			return PlayFabDataStore.titleData;
		}
	}

	/// <summary>
	/// Packs the first three dot-separated parts of the bundle version into one int, eight bits
	/// each. For 1.2.3 the loop gives ((1&lt;&lt;8 | 2)&lt;&lt;8) | 3 = 66051. The version needs at
	/// least three parts or parts[i] throws, and each part must parse as a UInt16. The result goes
	/// to onClientLogin as clientVersion.
	/// </summary>
	private static int clientVersion {
		get {
			var version = 0;
			var parts = SystemInfoManager.BundleVersion.Split( '.' );
			int i;
			for( i = 0; i < 3; i++ ) {
				var current = Convert.ToUInt16( parts[i] );
				version <<= 8;
				version |= current;
			}
			return version;
		}
	}

	/// <summary>
	/// A pending local write wins over the last server copy, so a value set since the last sync
	/// reads back at once. Null means neither dictionary holds the name.
	/// </summary>
	private static object GetValue( string settingName ) {
		if( PlayFabDataStore.settingsQueue.ContainsKey( settingName ) ) {
			return PlayFabDataStore.settingsQueue[settingName];
		}
		if( PlayFabDataStore.settings.ContainsKey( settingName ) ) {
			return PlayFabDataStore.settings[settingName];
		}
		return null;
	}

	public static bool HasValue( string settingName ) {
		return PlayFabDataStore.settings.ContainsKey( settingName ) ||
			PlayFabDataStore.settingsQueue.ContainsKey( settingName );
	}

	/// <summary>
	/// SetObjectValue stores JSON text, so this reads the value in string form and deserializes it;
	/// a missing name yields default(T).
	/// </summary>
	public static T GetObjectValue<T>( string settingName ) {
		var settingValue = GetStringValue( settingName );
		if( settingValue == null ) {
			return default(T);
		}
		return JsonConvert.DeserializeObject<T>( settingValue );
	}

	/// <summary>
	/// A missing name gives 0. Otherwise Convert.ToInt32 accepts a boxed number or a numeric string
	/// and throws on anything else.
	/// </summary>
	public static int GetIntValue( string settingName ) {
		var settingValue = GetValue( settingName );
		if( settingValue == null ) {
			return 0;
		}
		return Convert.ToInt32( settingValue );
	}

	public static bool GetBoolValue( string settingName ) {
		var settingValue = GetValue( settingName );
		if( settingValue == null ) {
			return false;
		}
		return Convert.ToBoolean( settingValue );
	}

	/// <summary>
	/// A value that is not a string is turned into text with ToString, so a queued int 5 comes back
	/// as "5".
	/// </summary>
	private static string GetStringValue( string settingName ) {
		var value = GetValue( settingName );
		if( value != null && !(value is string) ) {
			value = value.ToString();
		}
		return (string)value;
	}

	/// <summary>
	/// Writes go only to the queue. SyncCoroutine sends it as settings, and UpdateSettings empties
	/// it when the server returns its settings.
	/// </summary>
	public static void SetIntValue( string settingName, int value ) {
		PlayFabDataStore.settingsQueue[settingName] = value;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.settingsQueue );
	}

	public static void SetBoolValue( string settingName, bool value ) {
		PlayFabDataStore.settingsQueue[settingName] = value;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.settingsQueue );
	}

	/// <summary>
	/// Stores JSON text rather than the object itself, so GetObjectValue can rebuild a T from it.
	/// </summary>
	public static void SetObjectValue( string settingName, object value ) {
		PlayFabDataStore.settingsQueue[settingName] = JsonConvert.SerializeObject( value );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.settingsQueue );
	}

	/// <summary>
	/// Queued flags win over server ones. Flags are only ever set to true, so an absent flag reads
	/// false.
	/// </summary>
	public static bool GetFlag( string flagName ) {
		if( PlayFabDataStore.userFlagQueue.ContainsKey( flagName ) ) {
			return PlayFabDataStore.userFlagQueue[flagName];
		}
		if( PlayFabDataStore.userFlags.ContainsKey( flagName ) ) {
			return PlayFabDataStore.userFlags[flagName];
		}
		return false;
	}

	/// <summary>
	/// Nothing is queued when the server copy already holds the flag as true. Otherwise the next
	/// sync sends the queued names as flags.
	/// </summary>
	public static void SetFlag( string flagName ) {
		if( PlayFabDataStore.userFlags.ContainsKey( flagName ) && PlayFabDataStore.userFlags[flagName] ) {
			return;
		}
		PlayFabDataStore.userFlagQueue[flagName] = true;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.userFlagQueue );
	}

	/// <summary>
	/// Sessions the server knows plus ones recorded locally but not yet synced: a server count of
	/// 10 with 2 queued gives 12.
	/// </summary>
	public static int sessionCount {
		get {
			Log( "sessionInfo.count: {0}; sessionQueue.Count: {1}", PlayFabDataStore.sessionInfo.count, PlayFabDataStore.sessionQueue.Count );
			return PlayFabDataStore.sessionInfo.count + PlayFabDataStore.sessionQueue.Count;
		}
	}

	/// <summary>
	/// SyncCoroutine sends each queued session as one entry with count 1. UpdateSessions empties
	/// the queue once the server returns new totals.
	/// </summary>
	public static void RecordSession( System.DateTime date ) {
		PlayFabDataStore.sessionQueue.Add( new Session( date ) );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionQueue );
	}

	/// <summary>
	/// Updates the local session info first, then pushes both values as player statistics at once
	/// instead of waiting for the sync loop. If that push fails, failedToUpdatePlayerExperience is
	/// set.
	/// </summary>
	public static void UpdateExperience( int level, int points ) {
		PlayFabDataStore.sessionInfo.experienceLevel = level;
		PlayFabDataStore.sessionInfo.experiencePoints = points;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionInfo );
		UpdatePlayerExperience();
	}

	public static int ExperienceLevel {
		get {
			return PlayFabDataStore.sessionInfo.experienceLevel;
		}
	}

	public static int ExperiencePoints {
		get {
			return PlayFabDataStore.sessionInfo.experiencePoints;
		}
	}

	/// <summary>
	/// Adds the queued, unsynced increment to the server value, with a missing key counting as 0 on
	/// either side: server 10 and queued 3 give 13.
	/// </summary>
	public static int GetStatistic( string key ) {
		var value = 0;
		var queuedValue = 0;
		PlayFabDataStore.statistics.TryGetValue( key, out value );
		PlayFabDataStore.statisticsQueue.TryGetValue( key, out queuedValue );
		return value + queuedValue;
	}

	/// <summary>
	/// A queued high score replaces the server value instead of adding to it: server 50 with 70
	/// queued gives 70.
	/// </summary>
	public static int GetHighScoreStatistic( string key ) {
		var value = 0;
		if( PlayFabDataStore.statistics.ContainsKey( key ) ) {
			value = PlayFabDataStore.statistics[key];
		}
		if( PlayFabDataStore.highScoreQueue.ContainsKey( key ) ) {
			value = PlayFabDataStore.highScoreQueue[key];
		}
		return value;
	}

	/// <summary>
	/// Increments build up until a sync: calls with 5 and then 3 leave 8 queued. The queue is
	/// cleared only when a sync answer includes statistics.
	/// </summary>
	public static void IncrementStatistic( string key, int value ) {
		if( PlayFabDataStore.statisticsQueue.ContainsKey( key ) ) {
			PlayFabDataStore.statisticsQueue[key] += value;
		}
		else {
			PlayFabDataStore.statisticsQueue[key] = value;
		}
		PlayFabDataStore.MarkDirty( PlayFabDataStore.statisticsQueue );
	}

	/// <summary>
	/// A later call overwrites an earlier queued score for the same key.
	/// </summary>
	public static void SetHighScoreStatistic( string key, int value ) {
		PlayFabDataStore.highScoreQueue[key] = value;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.highScoreQueue );
	}

	/// <summary>
	/// Both caches are keyed by the platform-suffixed key from GetPlatformKey, and entries are
	/// never removed.
	/// </summary>
	private Dictionary<string, string> bundleUrlCache = new Dictionary<string, string>();
	private Dictionary<string, AssetBundle> bundleCache = new Dictionary<string, AssetBundle>();

	// Items
	public static List<string> UnlockedItems {
		// With nothing queued this returns the stored list itself, so a caller's changes reach the
		// store. Otherwise it returns a new list with server entries first, then queued ones.
		get {
			if( PlayFabDataStore.unlockedItemQueue.Count == 0 ) {
				return PlayFabDataStore.unlockedItems;
			}

			var unlockedItems = new List<string>();
			unlockedItems.AddRange( PlayFabDataStore.unlockedItems );
			unlockedItems.AddRange( PlayFabDataStore.unlockedItemQueue );

			return unlockedItems;
		}
	}

	/// <summary>
	/// An id already unlocked on the server reports true at once without a request; an id that is
	/// only queued still goes through UnlockItems.
	/// </summary>
	public static void UnlockItem( string id, System.Action<bool> handler ) {
		if( PlayFabDataStore.unlockedItems.Contains( id ) ) {
			handler( true );
		}
		else {
			UnlockItems( new List<string>() { id }, handler );
		}
	}

	/// <summary>
	/// Throws ArgumentException before queueing anything when the list is empty or any id lacks the
	/// "locked." prefix. If at least one id is new, the whole list is queued and onUnlockItems
	/// runs. On success the ids move from the queue into unlockedItems; on failure they stay queued
	/// and the handler gets false.
	/// </summary>
	public static void UnlockItems( List<string> ids, System.Action<bool> handler ) {
		if( ids.Count == 0 ) {
			throw new System.ArgumentException( "Missing ", "ids" );
		}

		var itemsToCheck = new List<string>();

		for( int i = 0; i < ids.Count; i++ ) {
			var id = ids[i];
			if( !id.StartsWith( "locked." ) ) {
				throw new System.ArgumentException( "Incorrect '" + id + "'", "id" );
			}
			
			if( !PlayFabDataStore.unlockedItems.Contains( id ) ) {
				itemsToCheck.Add( id );
			}
		}

		if( itemsToCheck.Count == 0 ) {
			Log( "No items to unlock" );
			handler( true );
		}
		else {
			PlayFabDataStore.unlockedItemQueue.AddRange( ids );
			PlayFabDataStore.MarkDirty( PlayFabDataStore.unlockedItemQueue );
			ExecuteCloudScript( "onUnlockItems", Parameters( "unlockIds", ids ), result => {
				if( result.Error != null ) {
					Debug.LogError( result.Error.Message );
				}
				else {
					Log( result.Logs.ToString() );
					foreach( var id in ids ) {
						PlayFabDataStore.unlockedItemQueue.Remove( id );
					}
					PlayFabDataStore.unlockedItems.AddRange( ids );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.unlockedItems );
				}
				handler( result.Error == null );
			} );
		}
	}

	/// <summary>
	/// Queued completions count, so a challenge finished before the next sync already reads as
	/// completed.
	/// </summary>
	public static bool HasCompletedChallenge( string challengeId ) {
		if( PlayFabDataStore.challengeQueue.Contains( challengeId ) ) {
			return true;
		}
		if( PlayFabDataStore.completedChallenges.Contains( challengeId ) ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Queued ids come first, then server ids; an id present in both appears twice.
	/// </summary>
	public static string[] CompletedChallenges {
		get {
			var challengeIds = new List<string>();
			challengeIds.AddRange( PlayFabDataStore.challengeQueue );
			challengeIds.AddRange( PlayFabDataStore.completedChallenges );
			return challengeIds.ToArray();
		}
	}

	/// <summary>
	/// Also marks the league info dirty. The next sync sends the queue as progress, together with
	/// the current league type and medal count.
	/// </summary>
	public static void CompleteChallenge( string challengeId ) {
		PlayFabDataStore.challengeQueue.Add( challengeId );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.challengeQueue );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
	}


	// LeagueInfo
	public static LeagueInfo LeagueInfo {
		get {
			return PlayFabDataStore.leagueInfo;
		}
	}

	public static void LeagueAddMedals( int count ) {
		PlayFabDataStore.leagueInfo.medalCount += count;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
	}

	/// <summary>
	/// Replaces the league info with a fresh one for the id, logs Game_LeagueUp with the new league
	/// type and notifies listeners. It then sets syncNow so the sync loop runs now rather than
	/// after its minute.
	/// </summary>
	public static void LeagueLevelUp( string id ) {
		PlayFabDataStore.leagueInfo = new LeagueInfo( id );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
		LogEvent( "Game_LeagueUp", Parameters( "league", PlayFabDataStore.leagueInfo.current.type.ToString() ) );
		NotificationManager.PostNotification( LeagueUpdatedNotification );
		sharedManager.syncNow = true;
	}

	/// <summary>
	/// Replaces the league info with a medal count of 0.
	/// </summary>
	public static void LeagueReset( string current, string next ) {
		PlayFabDataStore.leagueInfo = new LeagueInfo( current, next, 0 );
	}

	// Golden Hand
	public static int GoldenHandBalance {
		get {
			var inventoryItem = PlayFabDataStore.InventoryItemForId( "golden.hand" );
			if( inventoryItem != null && inventoryItem.RemainingUses.HasValue ) {
				return inventoryItem.RemainingUses.Value;
			}
			return 0;
		}
	}

	/// <summary>
	/// Consumes one use through PlayFab. When the server reports none left, the item is dropped by
	/// building a new inventory array without it; otherwise only its remaining uses are updated.
	/// The handler gets null on success, or the error message.
	/// </summary>
	public static void ConsumeGoldenHand( System.Action<string> handler ) {
		var inventoryItem = PlayFabDataStore.InventoryItemForId( "golden.hand" );
		if( inventoryItem != null ) {
			ConsumeInventoryItem( 1, inventoryItem.ItemInstanceId, (result, error) => {
				if( error == null ) {
					if( result.RemainingUses == 0 ) {
						var items = new List<ItemInstance>( PlayFabDataStore.inventory );
						items.Remove( inventoryItem );
						PlayFabDataStore.inventory = items.ToArray();
					}
					else {
						inventoryItem.RemainingUses = result.RemainingUses;
						PlayFabDataStore.MarkDirty( PlayFabDataStore.inventory );
					}
					handler( null );
				}
				else {
					handler( error.ErrorMessage );
				}
			} );
		}
		else {
			handler( "Could not load requested item" );
		}
	}

	/// <summary>
	/// Balance of the CN currency as last loaded or merged; 0 when unknown.
	/// </summary>
	public static int CoinBalance {
		get {
			var value = 0;
			PlayFabDataStore.currencies.TryGetValue( "CN", out value );
			return value;
		}
	}

	/// <summary>
	/// Shortfall against the item's CN price: a price of 150 with a balance of 100 gives 50, and
	/// any balance at or above the price gives 0. The item must have a CN price, or the lookup
	/// throws KeyNotFoundException.
	/// </summary>
	public static int GetAdditionalCoinsRequired( StoreItem storeItem ) {
		var price = (int)storeItem.VirtualCurrencyPrices["CN"];
		var coinBalance = CoinBalance;
		if( price > coinBalance ) {
			return price - coinBalance;
		}
		return 0;
	}

	/// <summary>
	/// Merges into the stored currencies instead of replacing them, so codes missing from the
	/// argument keep their old balance. Null changes nothing and posts nothing.
	/// </summary>
	private static void UpdateCurrencies( Dictionary<string, int> virtualCurrencies ) {
		if( virtualCurrencies != null ) {
			foreach( var currency in virtualCurrencies.Keys ) {
				PlayFabDataStore.currencies[currency] = virtualCurrencies[currency];
			}
			NotificationManager.PostNotification( CurrencyUpdatedNotification );
		}
	}

	/// <summary>
	/// Fetches only the virtual currencies through GetPlayerCombinedInfo and merges them. The
	/// handler gets true whether or not the request failed; a failure shows only in the log.
	/// </summary>
	public static void SyncCurrency( System.Action<bool> handler = null ) {
		Log( "SyncCurrency" );
		GetUserVirtualCurrencies( ( result, error ) => {
			if( error != null ) {
				Debug.LogError( "ERROR: " + error.ErrorMessage );
			}
			else {
				UpdateCurrencies( result.InfoResultPayload.UserVirtualCurrency );
			}

			if( handler != null ) {
				handler( true );
			}
		} );
	}

	// Catalog & offers

	public static void GetRealMoneyCatalogItem( String itemId, Action<CatalogItem> handler ) {
		// A null id answers null without loading the catalog.
		if( itemId == null ) {
			handler( null );
		}
		else {
			// The first catalog item with a matching id decides the answer: it is returned only if
			// it has an RM price, otherwise null, and the search stops either way.
			GetDefaultCatalog( (CatalogItem[] items) => {
				CatalogItem result = null;
				for( int i = 0; items != null && i < items.Length; i++ ) {
					var item = items[i];
					if( item.ItemId == itemId ) {
						if( item.VirtualCurrencyPrices.ContainsKey( "RM" ) ) {
							result = item;
						}
						break;
					}
				}
				handler( result );
			} );
		}
	}

	/// <summary>
	/// Keeps catalog order; a failed catalog load yields an empty array.
	/// </summary>
	public static void GetRealMoneyCatalogItems( Action<CatalogItem[]> handler ) {
		GetDefaultCatalog( (CatalogItem[] items) => {
			var catalogItems = new List<CatalogItem>();
			for( int i = 0; items != null && i < items.Length; i++ ) {
				var item = items[i];
				if( item.VirtualCurrencyPrices.ContainsKey( "RM" ) ) {
					catalogItems.Add( item );
				}
			}
			handler( catalogItems.ToArray() );
		} );
	}

	public static void GetRealMoneyCatalogItemIds( Action<string[]> handler ) {
		GetDefaultCatalog( (CatalogItem[] items) => {
			var realMoneyItems = new List<string>();
			for( int i = 0; items != null && i < items.Length; i++ ) {
				var item = items[i];
				if( item.VirtualCurrencyPrices.ContainsKey( "RM" ) ) {
					realMoneyItems.Add( item.ItemId );
				}
			}
			handler( realMoneyItems.ToArray() );
		} );
	}

	/// <summary>
	/// True for an id in the purchased list or for any inventory item with that id.
	/// </summary>
	public static bool IsPurchased( String id ) {
		return PlayFabDataStore.PurchasedItems.Contains( id ) || PlayFabDataStore.InventoryItemForId( id ) != null;
	}

	public static List<string> PurchasedItems {
		get {
			return PlayFabDataStore.PurchasedItems;
		}
	}

	/// <summary>
	/// Adds the id locally before the server answers, then buys the item for 0 in the UN currency.
	/// On success the first granted item's id is added as well. The local entry stays even if the
	/// server call fails.
	/// </summary>
	public static void PurchaseFreeItem( String id, System.Action<bool> handler = null ) {
		PlayFabDataStore.PurchasedItems.Add( id );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.PurchasedItems );
		PurchaseItem( id, 0, "UN", ( result, error ) => {
			if( error != null ) {
				Debug.LogError( id + ": " + error.ErrorMessage );
			}
			else {
				Log( "free purchase: " + result.Items[0] );
				PlayFabDataStore.PurchasedItems.Add( result.Items[0].ItemId );
			}
			if( handler != null ) {
				handler( error == null );
			}
		} );
	}

	/// <summary>
	/// Buys one item for CN. On success the granted items go into the inventory and their ids into
	/// the purchased list, currencies are refetched in the background, and the handler gets the
	/// items. On failure the handler gets null and the message.
	/// </summary>
	public static void PurchaseItem( String id, int price, System.Action<ItemInstance[], string> handler ) {
		PurchaseItem( id, price, "CN", ( result, error ) => {
			if( error != null ) {
				Debug.LogError( id + ": " + error.ErrorMessage );
				handler( null, error.ErrorMessage );
			}
			else {
				Log( "purchased: " + id );
				PlayFabDataStore.AddInventoryItems( result.Items );

				if( result.Items.Count > 0 ) {
					foreach( var item in result.Items ) {
						PlayFabDataStore.PurchasedItems.Add( item.ItemId );
					}

					PlayFabDataStore.MarkDirty( PlayFabDataStore.PurchasedItems );
				}

				SyncCurrency();
				handler( result.Items.ToArray(), null );
			}
		} );
	}

	/// <summary>
	/// A quantity of 1 uses the single-call purchase. Larger quantities run StartPurchase,
	/// PayForPurchase and ConfirmPurchase in order, each only after the one before succeeded. Any
	/// failing step gives false; on success SyncCurrency refreshes the balances and then passes
	/// true to the handler.
	/// </summary>
	public static void PurchaseItem( int quantity, string id, int price, Action<bool> handler ) {
		if( quantity == 1 ) {
			PurchaseItem( id, price, ( items, error ) => {
				handler( error == null );
			} );
		}
		else {
			StartPurchase( quantity, id, price, "CN", ( startPurchaseResult, startPurchaseError ) => {
				if( startPurchaseError != null ) {
					Debug.LogError( "ERROR: " + startPurchaseError.ErrorMessage );
					handler( false );
				}
				else {
					// Kept from the start result because ConfirmPurchase needs the same order id.
					string orderId = startPurchaseResult.OrderId;

					PayForPurchase( startPurchaseResult, ( payForPurchaseResult, payForPurchaseError ) => {
						if( payForPurchaseError != null ) {
							Debug.LogError( "ERROR: " + payForPurchaseError.ErrorMessage );
							handler( false );
						}
						else {
							ConfirmPurchase( orderId, ( confirmPurchaseResult, confirmPurchaseError ) => {
								if( confirmPurchaseError != null ) {
									Debug.LogError( "ERROR: " + confirmPurchaseError.ErrorMessage );
									handler( false );
								}
								else {
									Log( "Purchase success!" );
									SyncCurrency( handler );
								}
							} );
						}
					} );
				}
			} );
		}
	}

	/// <summary>
	/// Linear match on ItemId against the offers catalog loaded at login; null when the item is not
	/// an offer.
	/// </summary>
	public static CatalogItem CatalogItemForOffer( ItemInstance offer ) {
		for( var i = 0; i < PlayFabDataStore.offersCatalog.Count; i++ ) {
			var catalogItem = PlayFabDataStore.offersCatalog[i];
			if( catalogItem.ItemId == offer.ItemId ) {
				return catalogItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Parses the catalog item's CustomData JSON. Returns null for a null offer or for one missing
	/// from the offers catalog.
	/// </summary>
	public static OfferCustomData GetOfferCustomData( ItemInstance offer ) {
		OfferCustomData offerCustomData = null;
		if( offer != null ) {
			var catalogItem = CatalogItemForOffer( offer );

			if( catalogItem != null ) {
				offerCustomData = JsonConvert.DeserializeObject<OfferCustomData>( catalogItem.CustomData );
			}
		}
		else {
			Debug.LogError( "Can not find item for null offer" );
		}

		return offerCustomData;
	}

	public static List<ItemInstance> Offers {
		get {
			return PlayFabDataStore.offers;
		}
	}

	/// <summary>
	/// Runs onConsumeOffer, which returns the new inventory and currencies. On success both are
	/// applied and OfferConsumedNotification is posted with the offer as its payload. On failure
	/// only the error and logs are written and nothing local changes. The offer must not be null.
	/// </summary>
	public static void ConsumeOffer( ItemInstance offer ) {
		Debug.Log( "ConsumeOffer: " + offer.ItemInstanceId );
		var parameters = Parameters( "ItemInstanceId", offer.ItemInstanceId );

		ExecuteCloudScript( "onConsumeOffer", parameters, result => {
			if( result.Error != null ) {
				Debug.LogErrorFormat( "ConsumeOffer failed: {0}, {1}", result.Error.Message, JsonConvert.SerializeObject( result.Logs ) );
			}
			else {
				Log( "ConsumeOffer: " + JsonConvert.SerializeObject( result.Logs ) );
				Log( "ConsumeOffer: " + result.FunctionResult.ToString() );

				var consumeOfferResult = JsonConvert.DeserializeObject<OnConsumeOfferResult>( result.FunctionResult.ToString() );

				UpdateInventory( consumeOfferResult.Inventory );
				UpdateCurrencies( consumeOfferResult.VirtualCurrency );

				NotificationManager.PostNotification( null, OfferConsumedNotification, offer );
			}
		} );
	}

	/// <summary>
	/// Uses up one of the offer's uses; the offer is removed locally only when the server reports
	/// none left.
	/// </summary>
	public static void DismissOffer( ItemInstance offer ) {
		ConsumeInventoryItem( 1, offer.ItemInstanceId, (result, error) => {
			if( error != null ) {
				Debug.LogErrorFormat( "DismissOffer {0} failed: {1}", offer.ItemId, error.ErrorMessage );
			}
			else {
				if( result.RemainingUses == 0 ) {
					PlayFabDataStore.offers.Remove( offer );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.offers );
				}
			}
		} );
	}

	/// <summary>
	/// Consumes every remaining use in one request, so RemainingUses must have a value or .Value
	/// throws. The offer is removed locally when the server reports 0 left.
	/// </summary>
	public static void RemoveOffer( ItemInstance offer ) {
		ConsumeInventoryItem( offer.RemainingUses.Value, offer.ItemInstanceId, (result, error) => {
			if( error != null ) {
				Debug.LogErrorFormat( "RemoveOffer {0} failed: {1}", offer.ItemId, error.ErrorMessage );
			}
			else {
				if( result.RemainingUses == 0 ) {
					PlayFabDataStore.offers.Remove( offer );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.offers );
				}
			}
		} );
	}

	/// <summary>
	/// Setting TitleId here, before Start or any login, makes every PlayFab call use it.
	/// DontDestroyOnLoad keeps the instance and its coroutines alive across scene loads. A second
	/// instance would replace sharedManager.
	/// </summary>
	void Awake() {
		PlayFabSettings.TitleId = titleId;
		DontDestroyOnLoad( gameObject );

		sharedManager = this;
	}

	/// <summary>
	/// Writes one line per purchased id as a warning, or None when the list is empty.
	/// </summary>
	private void DumpPurchases() {
		var sb = new StringBuilder();
		sb.AppendLine( "Purchases:" );
		if( PurchasedItems.Count == 0 ) {
			sb.AppendLine( "\tNone" );
		}
		else {
			for( var i = 0; i < PurchasedItems.Count; i++ ) {
				sb.AppendFormat( "\t{0}\n", PurchasedItems[i] );
			}
		}
		Debug.LogWarning( sb.ToString() );
	}

	/// <summary>
	/// True when an earlier session recorded a Facebook login or a custom login id is stored, so
	/// signing in needs no user action.
	/// </summary>
	public static bool CanAutoLogin {
		get {
			return HasLoggedInWithFacebook || HasLoginIdentifier;
		}
	}

	/// <summary>
	/// Logs in with the Facebook access token without creating an account; when already logged in,
	/// the handler gets success at once.
	/// </summary>
	public static void SigninWithFacebook( System.Action<PlayFabSigninResult> handler = null ) {
		Log( "SigninWithFacebook" );
		if( !IsLoggedIn ) {
			LoginWithFacebookID( sharedManager.titleId, (result, error) => {
				sharedManager.HandleLogin( result, error, handler );
			} );
		}
		else if( handler != null ) {
			handler( PlayFabSigninResult.ResultWithSuccess() );
		}
	}

	/// <summary>
	/// The custom-id sign-in runs as a coroutine on the shared instance; when already logged in,
	/// the handler gets success at once.
	/// </summary>
	public static void Signin( System.Action<PlayFabSigninResult> handler = null ) {
		if( !IsLoggedIn ) {
			sharedManager._Signin( handler );
		}
		else if( handler != null ) {
			handler( PlayFabSigninResult.ResultWithSuccess() );
		}
	}

	public static void ConnectToFacebook( System.Action<PlayFabSigninResult> handler = null ) {
		sharedManager._ConnectToFacebook( handler );
	}

	/// <summary>
	/// Links Facebook to the current account. If that Facebook account already belongs to another
	/// player, this logs in as that player instead, and HandleLogin replaces the current session.
	/// Any other error is passed to the handler.
	/// </summary>
	public void _ConnectToFacebook( System.Action<PlayFabSigninResult> handler = null ) {
		LinkFacebookAccount( (result, error) => {
			// Set from the link result first; on the already-claimed path, HandleLogin later
			// overwrites it from the login's account info.
			HasLoggedInWithFacebook = (error == null);
			if( error != null ) {
				if( error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed ) {
					LoginWithFacebookID( titleId, (loginResult, loginError) => {
						HandleLogin( loginResult, loginError, handler );
					} );
				}
				else {
					Debug.LogError( "LinkFacebookAccount: " + error.ErrorMessage );
					if( handler != null ) {
						handler( PlayFabSigninResult.ResultWithError( error ) );
					}
				}
			}
			else {
				Log( "LinkFacebookAccount: success!" );
				HasLoggedInWithFacebook = true;
				if( handler != null ) {
					handler( PlayFabSigninResult.ResultWithSuccess() );
				}
			}
		} );
	}

	public static void ClearFacebookLogin() {
		HasLoggedInWithFacebook = false;
	}

	void _Signin( System.Action<PlayFabSigninResult> handler = null ) {
		Log( "_Signin" );
		StartCoroutine( Login( handler ) );
	}

	/// <summary>
	/// Persisted as int 0 or 1 under pfm:loggedInWithFacebook and saved at once, so it survives a
	/// restart.
	/// </summary>
	public static bool HasLoggedInWithFacebook {
		get {
			if( PlayerPrefs.HasKey( "pfm:loggedInWithFacebook" ) ) {
				return Convert.ToBoolean( PlayerPrefs.GetInt( "pfm:loggedInWithFacebook" ) );
			}
			return false;
		}

		set {
			PlayerPrefs.SetInt( "pfm:loggedInWithFacebook", value ? 1 : 0 );
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Going to the background while logged in sets syncNow, so the sync loop sends queued changes
	/// on its next pass instead of waiting out the minute.
	/// </summary>
	void OnApplicationPause( bool paused ) {
		if( paused && IsLoggedIn ) {
			syncNow = true;
		}
	}

	/// <summary>
	/// Push setup runs only on a Google Play runtime with a project id. The callbacks lead to
	/// OnGCMReady, then OnGCMRegistration, whose token Update sends.
	/// </summary>
	void Start() {
		if( SystemInfoManager.IsRunTimeGooglePlay && !string.IsNullOrEmpty( googleProjectId ) ) {
			PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGCMReady;
			PlayFabGoogleCloudMessaging._RegistrationCallback += OnGCMRegistration;
			PlayFabAndroidPlugin.Init( googleProjectId );
		}
	}

	/// <summary>
	/// Asks for a token only when the plugin reports ready.
	/// </summary>
	private void OnGCMReady( bool status ) {
		Debug.Log( "OnGCMReady: " + status );
		if( status ) {
			PlayFabGoogleCloudMessaging.GetToken();
		}
	}

	/// <summary>
	/// A non-empty token replaces the stored one and clears tokenSent, so Update registers it on
	/// the next logged-in frame. An empty token keeps the old one.
	/// </summary>
	private void OnGCMRegistration( string token, string error ) {
		Debug.Log( "OnGCMRegistration: " + token );

		if( !string.IsNullOrEmpty( token ) ) {
			Debug.Log( "GCM Init Success" );
			gcmDeviceToken = token;
			tokenSent = false;
		}
		else {
			Debug.Log( "Push Token was null or empty: " );
		}
	}

	/// <summary>
	/// syncNow cuts the sync loop's minute wait short and is cleared when a pass starts.
	/// assetBundleLoadInProgress lets only one bundle load run at a time.
	/// </summary>
	private bool syncNow;
	private bool assetBundleLoadInProgress;

	/// <summary>
	/// Each frame flushes PlayerPrefs to disk only when the data store reports that it saved
	/// changes. Once logged in, a pending GCM token is sent. tokenSent is set before the reply
	/// arrives, so a failed send is not repeated until a new token or a login resets it.
	/// </summary>
	void Update() {
		if( PlayFabDataStore.Save() ) {
			PlayerPrefs.Save();
		}
		if( !IsLoggedIn ) {
			return;
		}

		if( !tokenSent && gcmDeviceToken != null ) {

			var request = new AndroidDevicePushNotificationRegistrationRequest();
			request.DeviceToken = gcmDeviceToken;

			PlayFabClientAPI.AndroidDevicePushNotificationRegistration( request,
				result => {
					Debug.Log( "AndroidDevicePushNotificationRegistration: Success!" );
				},
				registrationError => {
					Debug.LogError( "AndroidDevicePushNotificationRegistration: " + registrationError.ErrorMessage );
				} );
			tokenSent = true;
		}
	}

	void LateUpdate() {
	}

	/// <summary>
	/// Lowercase hex, two characters per byte: the bytes 0x0A and 0xFF give "0aff".
	/// </summary>
	static string ByteArrayToString( byte[] ba ) {
		StringBuilder hex = new StringBuilder( ba.Length * 2 );
		foreach( byte b in ba ) {
			hex.AppendFormat( "{0:x2}", b );
		}
		return hex.ToString();
	}

	/// <summary>
	/// The running sync loop. HandleLogin stops it before starting a new one, so only one loop runs
	/// per login.
	/// </summary>
	Coroutine syncCoroutine;

	/// <summary>
	/// Every login path ends here. On error the state returns to Initializing and the handler gets
	/// the error. On success it records whether Facebook is linked, stores the PlayFab id, marks
	/// the state logged in, starts loading user data and starts the sync loop at once. The handler
	/// and LoginNotification fire only after the onClientLogin step of LoadUserData is done.
	/// </summary>
	private void HandleLogin( LoginResult loginResult, PlayFabError error, Action<PlayFabSigninResult> handler ) {
		if( syncCoroutine != null ) {
			StopCoroutine( syncCoroutine );
			syncCoroutine = null;
		}

		if( error != null ) {
			currentState = State.Initializing;
			Debug.LogError( "Error logging in player: " + error.ErrorMessage );
			AnalyticsManager.Health_PF_Login_Attempt( error.Error.ToString() );
			if( handler != null ) {
				handler( PlayFabSigninResult.ResultWithError( error ) );
			}
		}
		else {
			// A new session must register the push token again.
			tokenSent = false;
			AnalyticsManager.Health_PF_Login_Attempt( "Success" );
			HasLoggedInWithFacebook = (
				loginResult.InfoResultPayload.AccountInfo.FacebookInfo != null &&
				loginResult.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId != null );
			PlayFabId = loginResult.PlayFabId;
			Log( "PlayFabID: " + PlayFabId );

			currentState = State.LoggedIn;
			isNewAccount = loginResult.NewlyCreated;

			if( loginResult.NewlyCreated ) {
				Log( "(new account)" );
			}
			else {
				Log( "(existing account)" );
			}
			UpdateCurrentState( State.LoggedIn );
			StartLoadUserData( () => {
				if( handler != null ) {
					handler( PlayFabSigninResult.ResultWithSuccess() );
				}
				NotificationManager.PostNotification( LoginNotification );
			} );
			syncCoroutine = StartCoroutine( SyncCoroutine() );
		}
	}

	/// <summary>
	/// Whether a custom id is stored; this decides part of CanAutoLogin.
	/// </summary>
	private static bool HasLoginIdentifier {
		get {
			return PlayerPrefs.HasKey( "pfm:loginIdentifier" );
		}
	}

	/// <summary>
	/// Reads the stored id. On first use it takes the device advertising identifier and stores it,
	/// so later logins reuse the same custom id.
	/// </summary>
	private static string LoginIdentifier {
		get {
			string identifier = null;

			if( HasLoginIdentifier ) {
				identifier = PlayerPrefs.GetString( "pfm:loginIdentifier" );
			}
			if( identifier == null ) {
				identifier = SystemInfoManager.AdvertisingIdentifier;
				LoginIdentifier = identifier;
			}
			return identifier;
		}

		set {
			if( value == null ) {
				PlayerPrefs.DeleteKey( "pfm:loginIdentifier" );
			}
			else {
				PlayerPrefs.SetString( "pfm:loginIdentifier", value );
			}
		}
	}

	/// <summary>
	/// Waits while another login is running, then reports success if that ended logged in.
	/// Otherwise it marks LoggingIn and logs in by custom id with account creation on, so a first
	/// run makes a new account.
	/// </summary>
	private IEnumerator Login( System.Action<PlayFabSigninResult> handler = null ) {
		Log( "Login" );

		while( currentState == State.LoggingIn ) {
			yield return null;
		}
		if( currentState == State.LoggedIn ) {
			if( handler != null ) {
				handler( PlayFabSigninResult.ResultWithSuccess() );
			}
			yield break;
		}
		currentState = State.LoggingIn;

		var request = new LoginWithCustomIDRequest { TitleId = titleId, CreateAccount = true, CustomId = LoginIdentifier };
		Log( "titleId: " + request.TitleId );

		LoginWithCustomID( titleId, true, LoginIdentifier, (result, error) => {
			HandleLogin( result, error, handler );
		} );
	}

	/// <summary>
	/// Runs as a coroutine so the steps of LoadUserData can wait for each reply.
	/// </summary>
	private void StartLoadUserData( System.Action handler ) {
		StartCoroutine( LoadUserData( handler ) );
	}

	/// <summary>
	/// Three steps run in sequence, each waiting on the done flag, which is reset between them:
	/// onClientLogin, then player tags, then events to record. The handler runs after the first
	/// step whether or not it succeeded, so callers see login complete before tags and events
	/// arrive.
	/// </summary>
	private IEnumerator LoadUserData( System.Action handler ) {
		bool done = false;

		// Queued challenges are sent with the current league so the server can count progress made
		// before login.
		var parameters = Parameters(
			"clientVersion", clientVersion,
			"isNewAccount", isNewAccount,
			"challenges", Parameters(
				"leagueType", LeagueManager.Info.current.type,
				"leagueMedals", LeagueManager.Info.medalCount,
				"challenges", PlayFabDataStore.challengeQueue
			)
		);

		// Migration data is added only when the migrator reports it is needed. CompleteMigration
		// runs only after a successful reply to a request that carried it.
		if( PlayFabMigrator.IsMigrationRequired ) {
			var parseMigration = PlayFabMigrator.GetMigrationParameters();
			parameters["parseMigration"] = parseMigration;
			UnityEngine.Debug.LogFormat( "parseMigration: {0}", JsonConvert.SerializeObject( parseMigration ) );
		}

		ExecuteCloudScript( "onClientLogin", parameters, (result) => {
			if( result.Error != null ) {
				Debug.LogErrorFormat( "Error executing onClientLogin: {0}", JsonConvert.SerializeObject( result ) );
			}
			else {
				Log( "onClientLogin succeeded: " + result.FunctionResult.ToString() );

				var playerData = JsonConvert.DeserializeObject<OnClientLoginResult>( result.FunctionResult.ToString() );
				var userData = playerData.UserData;

				// Title data arrives as a loose object and is serialized back to JSON, because
				// TitleData is built from a JSON string.
				if( playerData.titleData != null ) {
					var titleDataJson = JsonConvert.SerializeObject( playerData.titleData );
					var titleData = new TitleData( titleDataJson );
					PlayFabDataStore.titleData = titleData;
				}

				// Each session field is overwritten only when the server has a value for it.
				if( userData.ContainsKey( "sessionCount" ) ) {
					PlayFabDataStore.sessionInfo.count = Convert.ToInt32( userData["sessionCount"].Value );
				}
				if( userData.ContainsKey( "firstSession" ) ) {
					PlayFabDataStore.sessionInfo.firstSession = DateTime.Parse( userData["firstSession"].Value );
				}
				if( userData.ContainsKey( "lastSession" ) ) {
					PlayFabDataStore.sessionInfo.lastSession = DateTime.Parse( userData["lastSession"].Value );
				}
				PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionInfo );


				// Unlike UpdateCurrencies, this clears the store first so the server list is the
				// whole set. It posts one notification per currency, with the currency code as
				// payload.
				if( playerData.UserVirtualCurrency != null ) {
					var currencies = playerData.UserVirtualCurrency;
					PlayFabDataStore.currencies.Clear();
					foreach( var currency in currencies.Keys ) {
						PlayFabDataStore.currencies[currency] = currencies[currency];
						NotificationManager.PostNotification( this, CurrencyUpdatedNotification, currency );
					}
					PlayFabDataStore.MarkDirty( PlayFabDataStore.currencies );
				}

				// The league type only moves up: a server league ranked above the local one
				// replaces it, with 0 medals. The medal count is then always taken from the
				// server, so leagueMedals must be present whenever leagueType is, or the lookup
				// throws.
				if( userData.ContainsKey( "leagueType" ) ) {
					var currentType = PlayFabDataStore.leagueInfo.current.type;
					var playerType = LeagueManager.ParseLeagueType( userData["leagueType"].Value );
					if( LeagueManager.Compare( playerType, currentType ) > 0 ) {
						Log( "Updating league from {0} to {1}", PlayFabDataStore.leagueInfo.current.type, playerType );
						PlayFabDataStore.leagueInfo = new LeagueInfo( playerType, 0 );
						PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
						NotificationManager.PostNotification( "leagueUpdated" );
					}

					var medals = Convert.ToInt32( userData["leagueMedals"].Value );
					PlayFabDataStore.leagueInfo.medalCount = medals;
					PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
					NotificationManager.PostNotification( "leagueProgressUpdated" );
				}


				// Server challenges replace the local list; the challenge queue is left alone
				// until a sync answer returns progress.
				PlayFabDataStore.completedChallenges.Clear();
				if( userData.ContainsKey( "collectedChallenges" ) ) {
					var value = userData["collectedChallenges"].Value;
					var challenges = JsonConvert.DeserializeObject<string[]>( value );
					PlayFabDataStore.completedChallenges.AddRange( challenges );
				}
				PlayFabDataStore.MarkDirty( PlayFabDataStore.completedChallenges );

				// The offers catalog must be replaced before UpdateInventory runs, because
				// UpdateInventory uses it to tell offers from purchases.
				PlayFabDataStore.offersCatalog.Clear();
				if( playerData.OffersCatalog != null ) {
					PlayFabDataStore.offersCatalog.AddRange( playerData.OffersCatalog );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.offersCatalog );
				}

				UpdateInventory( playerData.UserInventory );
				UpdateStatistics( playerData.Statistics );

				if( parameters.ContainsKey( "parseMigration" ) ) {
					PlayFabMigrator.CompleteMigration();
				}
			}
			done = true;
		}
		);

		while( !done ) {
			yield return null;
		}

		if( handler != null ) {
			handler();
		}

		done = false;

		// Tags stay as they were when the request fails.
		GetPlayerTags( (result, error) => {
			if( result != null ) {
				PlayFabDataStore.PlayerTags = result.Tags.ToArray();
			}
			done = true;
		} );
		while( !done ) {
			yield return null;
		}

		done = false;

		GetPlayerEvents( () => {
			done = true;
		} );
		while( !done ) {
			yield return null;
		}

	}

	/// <summary>
	/// Forwards each event the server lists to FacebookManager.LogAppEvent with a value of 1. The
	/// handler runs on success and failure alike, so LoadUserData never stalls here.
	/// </summary>
	private void GetPlayerEvents( Action handler ) {
		ExecuteCloudScript( "getEventsToRecord", Parameters(), result => {
			if( result.Error != null ) {
				Debug.LogErrorFormat( "getEventsToRecord error: {0}\n{1}", result.Error.Message, JsonConvert.SerializeObject( result.Logs ) );
			} else {
				var eventsToRecordResult = EventsToRecordResult.FromResult( result );
				if( eventsToRecordResult.events != null ) {
					for( int i = 0; i < eventsToRecordResult.events.Count; i++ ) {
						var eventToRecord = eventsToRecordResult.events[i];
						FacebookManager.LogAppEvent( eventToRecord.eventName, 1.0f, eventToRecord.parameters );
					}
				}
			}
			handler();
		} );
	}

	/// <summary>
	/// Server progress replaces the local state. The challenge queue is emptied, completed
	/// challenges and league info are taken from the server, and leagueProgressUpdated carries the
	/// new type, medals and medals remaining. Clearing failedToUpdatePlayerExperience stops
	/// progress from being forced into later syncs.
	/// </summary>
	private void UpdateChallenges( LeagueProgress progress ) {
		PlayFabDataStore.challengeQueue.Clear();
		PlayFabDataStore.completedChallenges.Clear();

		PlayFabDataStore.completedChallenges.Clear();
		PlayFabDataStore.completedChallenges.AddRange( progress.completedChallenges );
		PlayFabDataStore.leagueInfo = new LeagueInfo( progress.leagueType, progress.leagueMedals );

		PlayFabDataStore.MarkDirty( PlayFabDataStore.leagueInfo );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.challengeQueue );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.completedChallenges );

		NotificationManager.PostNotification( this, "leagueProgressUpdated", new LeagueProgressNotification( LeagueInfo.current.type, LeagueInfo.medalCount, LeagueManager.MedalsRemaining ) );
		failedToUpdatePlayerExperience = false;
	}

	/// <summary>
	/// The server counts now include the queued sessions, so the queue is dropped to keep
	/// sessionCount from counting them twice.
	/// </summary>
	private void UpdateSessions( Sessions sessions ) {
		PlayFabDataStore.sessionQueue.Clear();
		PlayFabDataStore.sessionInfo.count = sessions.count;
		PlayFabDataStore.sessionInfo.firstSession = sessions.firstSession;
		PlayFabDataStore.sessionInfo.lastSession = sessions.lastSession;

		PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionInfo );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionQueue );
	}

	/// <summary>
	/// Replaces the local statistics with the server's. Experience only moves forward: a higher
	/// server level takes both level and points, otherwise higher server points are taken alone.
	/// Local level 3 with 50 points and server level 3 with 80 points gives 80 points.
	/// experiencePoints must exist whenever experienceLevel does.
	/// </summary>
	private void UpdateStatistics( Dictionary<string, int> statistics ) {
		PlayFabDataStore.statistics.Clear();
		foreach( var stat in statistics.Keys ) {
			PlayFabDataStore.statistics[stat] = statistics[stat];
		}
		PlayFabDataStore.MarkDirty( PlayFabDataStore.statistics );

		if( PlayFabDataStore.statistics.ContainsKey( "experienceLevel" ) ) {
			var level = PlayFabDataStore.statistics["experienceLevel"];
			var experience = PlayFabDataStore.statistics["experiencePoints"];

			if( PlayFabDataStore.sessionInfo.experienceLevel < level ) {
				PlayFabDataStore.sessionInfo.experienceLevel = level;
				PlayFabDataStore.sessionInfo.experiencePoints = experience;
				PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionInfo );
				NotificationManager.PostNotification( "LevelUpdated" );
				NotificationManager.PostNotification( "ExperienceUpdated" );
			}
			else if( PlayFabDataStore.sessionInfo.experiencePoints < experience ) {
				PlayFabDataStore.sessionInfo.experiencePoints = experience;
				PlayFabDataStore.MarkDirty( PlayFabDataStore.sessionInfo );
				NotificationManager.PostNotification( "ExperienceUpdated" );
			}
		}
	}

	/// <summary>
	/// The server answer already includes the queued settings, so the queue is emptied along with
	/// the old server copy.
	/// </summary>
	private static void UpdateSettings( Dictionary<string, object> settings ) {
		PlayFabDataStore.settings.Clear();
		PlayFabDataStore.settingsQueue.Clear();
		foreach( var name in settings.Keys ) {
			PlayFabDataStore.settings[name] = settings[name];
		}
		PlayFabDataStore.MarkDirty( PlayFabDataStore.settings );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.settingsQueue );
	}

	/// <summary>
	/// Every flag the server returns is set to true. Queued flags are dropped because the server
	/// list covers them.
	/// </summary>
	private static void UpdateFlags( string[] flags ) {
		PlayFabDataStore.userFlags.Clear();
		PlayFabDataStore.userFlagQueue.Clear();
		for( int i = 0; i < flags.Length; i++ ) {
			PlayFabDataStore.userFlags[flags[i]] = true;
		}
		PlayFabDataStore.MarkDirty( PlayFabDataStore.userFlags );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.userFlagQueue );
	}

	/// <summary>
	/// Rebuilds the unlocked, purchased and offer lists from scratch, sorting items by catalog
	/// version. Unlockables give unlocked ids and Offers give offers. Any other item counts as an
	/// offer if its id is in the offers catalog, and its asset bundle is loaded when the custom
	/// data names one; otherwise it counts as a purchase. A null inventory leaves all three lists
	/// empty.
	/// </summary>
	private static void UpdateInventory(ItemInstance[] inventory) {
		PlayFabDataStore.unlockedItems.Clear();
		PlayFabDataStore.PurchasedItems.Clear();
		PlayFabDataStore.offers.Clear();

		PlayFabDataStore.inventory = inventory;
		PlayFabDataStore.MarkDirty( PlayFabDataStore.inventory );

		if( inventory != null ) {
			for( int i = 0; i < inventory.Length; i++ ) {
				var item = inventory[i];
				switch( item.CatalogVersion ) {
					case "Unlockables":
						PlayFabDataStore.unlockedItems.Add( item.ItemId );
						break;
					case "Offers":
						PlayFabDataStore.offers.Add( item );
						break;
					default:
						var catalogItem = CatalogItemForOffer( item );
						if( catalogItem != null ) {
							PlayFabDataStore.offers.Add( item );
							var customData = GetOfferCustomData( item );
							if( customData.assetBundleKey != null ) {
								GetAssetBundle( customData.assetBundleKey );
							}
						}
						else {
							PlayFabDataStore.PurchasedItems.Add( item.ItemId );
						}
						break;
				}
			}
		}

		PlayFabDataStore.MarkDirty( PlayFabDataStore.unlockedItems );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.PurchasedItems );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.offers );

		NotificationManager.PostNotification( InventoryUpdatedNotification );
	}

	/// <summary>
	/// The server answer names one currency and its new balance, which overwrites the stored
	/// balance directly.
	/// </summary>
	public static void LogLevelUp( int level, int xp ) {
		var parameters = Parameters( "level", level, "xp", xp );
		ExecuteCloudScript( "onLogLevelUp", parameters, ( result ) => {
			if( result.Error != null ) {
				Debug.LogError( result.Error );
			}
			else if( result.FunctionResult != null ) {
				var json = result.FunctionResult.ToString();
				var levelUpResult = JsonConvert.DeserializeObject<OnLogLevelUpResult>( json );
				PlayFabDataStore.currencies[levelUpResult.VirtualCurrency] = levelUpResult.Balance;
				NotificationManager.PostNotification( CurrencyUpdatedNotification );
			}
		} );
	}

	/// <summary>
	/// The reply has the same shape as LogLevelUp's, so it is parsed as OnLogLevelUpResult.
	/// </summary>
	public static void LogCoinReward( string source, int amount ) {
		var parameters = Parameters( "source", source, "amount", amount );
		ExecuteCloudScript( "onLogCoinReward", parameters, (result) => {
			if( result.Error != null ) {
				Debug.LogError( result.Error );
			}
			else if( result.FunctionResult != null ) {
				var json = result.FunctionResult.ToString();
				var levelUpResult = JsonConvert.DeserializeObject<OnLogLevelUpResult>( json );
				PlayFabDataStore.currencies[levelUpResult.VirtualCurrency] = levelUpResult.Balance;
				NotificationManager.PostNotification( CurrencyUpdatedNotification );
			}
		} );
	}

	/// <summary>
	/// Fire-and-forget form that only logs the outcome; when not logged in, the error is logged
	/// too.
	/// </summary>
	public static void LogEvent( string eventName, Dictionary<string, object> args ) {
		LogEvent( eventName, args,
			(result, error) => {
				if( error != null ) {
					Debug.LogErrorFormat( "LogEvent: {0} => {1}", eventName, error.ErrorMessage );
				} else {
					Log( "LogEvent: success" );
				}
			} );
	}

	/// <summary>
	/// Builds a dictionary from alternating key and value arguments: ("a", 1, "b", 2) gives {a: 1,
	/// b: 2}. An odd count logs an error and returns an empty dictionary. A key that is not a
	/// string fails the cast, and a repeated key makes Add throw. No arguments give an empty
	/// dictionary, which SyncCoroutine then fills.
	/// </summary>
	public static Dictionary<string, object> Parameters( params object[] args ) {
		var hashT = new Dictionary<string, object>();
		if( args != null ) {
			if( args.Length % 2 != 0 ) {
				Debug.LogError( "AnalyticsManager Error: Parameters requires an even number of arguments: " + args.Length );
			}
			else {
				for( var i = 0; i < args.Length - 1; i += 2 ) {
					hashT.Add( (string)args[i], args[i + 1] );
				}
			}
		}
		return hashT;
	}

	/// <summary>
	/// Like Parameters but with strings only; a null array gives null instead of an empty
	/// dictionary.
	/// </summary>
	private static Dictionary<string, string> StringParameters( params string[] args ) {
		Dictionary<string, string> hashT = null;
		if( args != null ) {

			hashT = new Dictionary<string, string>();

			if( args.Length % 2 != 0 ) {
				Debug.LogError( "Error: StringParameters requires an even number of arguments!" );
			}
			else {
				for( var i = 0; i < args.Length - 1; i += 2 ) {
					hashT.Add( args[i], args[i + 1] );
				}
			}
		}
		return hashT;
	}

	/// <summary>
	/// Only the LoggedIn state counts; needs Awake to have set sharedManager.
	/// </summary>
	public static bool IsLoggedIn {
		get {
			return sharedManager.currentState == State.LoggedIn;
		}
	}

	public static bool IsNewAccount {
		get {
			return sharedManager.isNewAccount;
		}
	}

	/// <summary>
	/// Also requires network reachability.
	/// </summary>
	public static bool IsSafeToMakeRequest {
		get {
			return IsLoggedIn && SystemInfoManager.IsReachable;
		}
	}

	/// <summary>
	/// Callbacks waiting for the next completed sync pass; the list is cleared after each pass.
	/// </summary>
	private List<Action> syncNotificationHandlers = new List<Action>();
	/// <summary>
	/// Queues the handler and sets syncNow. The handler runs at the end of the next pass even if
	/// nothing needed sending, which can only happen while a sync loop started by a login is
	/// running.
	/// </summary>
	public static void Sync( Action handler ) {
		sharedManager.syncNotificationHandlers.Add( handler );
		sharedManager.syncNow = true;
	}

	/// <summary>
	/// Runs for the life of a login. Each pass waits for the network, then for up to 60 seconds or
	/// until syncNow, then sends only the non-empty queues to onSyncClient and waits for the reply.
	/// Each section the server returns replaces its local data and clears its queue; a failed call
	/// leaves every queue for the next pass. After that, one queued request is retried, and the
	/// sync handlers and SyncCompletedNotification fire.
	/// </summary>
	private IEnumerator SyncCoroutine() {
		float fireTime = 0;

		while( true ) {
			while( !SystemInfoManager.IsReachable ) {
				yield return null;
			}

			fireTime = Time.time + 60;
			while( Time.time < fireTime && !syncNow ) {
				yield return null;
			}

			syncNow = false;

			var parameters = Parameters();

			if( PlayFabDataStore.userFlagQueue.Count > 0 ) {
				// Only the names are sent, since queued flags are always true.
				parameters["flags"] = new List<string>( PlayFabDataStore.userFlagQueue.Keys );
			}

			if( PlayFabDataStore.settingsQueue.Count > 0 ) {
				parameters["settings"] = PlayFabDataStore.settingsQueue;
			}

			// Progress is also sent after a failed experience push, so the server gets the current
			// league state even with no new challenges.
			if( PlayFabDataStore.challengeQueue.Count > 0 || failedToUpdatePlayerExperience ) {

				parameters["progress"] = Parameters(
					"leagueType", LeagueManager.Info.current.type,
					"leagueMedals", LeagueManager.Info.medalCount,
					"leagueIndex", (int)LeagueManager.Info.current.type,
					"challenges", PlayFabDataStore.challengeQueue
				);
			}

			if( PlayFabDataStore.sessionQueue.Count > 0 ) {
				var sessions = new List<object>();
				for( int i = 0; i < PlayFabDataStore.sessionQueue.Count; i++ ) {
					var session = PlayFabDataStore.sessionQueue[i];
					// The Z in the format is literal text; the date is written as stored, without
					// conversion.
					sessions.Add( new Dictionary<string, object>() {
						{"date", session.date.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'")},
						{"count", 1}
					} );
				}
				parameters["sessions"] = sessions;
			}

			if( PlayFabDataStore.statisticsQueue.Count > 0 ) {
				parameters["statistics"] = PlayFabDataStore.statisticsQueue;
			}

			if( PlayFabDataStore.highScoreQueue.Count > 0 ) {
				parameters["highScores"] = PlayFabDataStore.highScoreQueue;
			}

			// With nothing queued the server is not called, but the handlers and the notification
			// below still fire.
			if( parameters.Count > 0 ) {
				var done = false;
				ExecuteCloudScript( "onSyncClient", parameters, result => {
					if( result.Error != null ) {
						Debug.LogErrorFormat( "onSyncClient error: {0}\n{1}", result.Error.Message, result.Error.StackTrace );
					}
					else {
						var resultValue = result.FunctionResult.ToString();
						Debug.Log( resultValue );
						var jsonResult = JsonConvert.DeserializeObject<OnSyncClientResult>( resultValue );
						if( jsonResult.flags != null ) {
							UpdateFlags( jsonResult.flags );
						}
						if( jsonResult.settings != null ) {
							UpdateSettings( jsonResult.settings );
						}
						if( jsonResult.progress != null ) {
							UpdateChallenges( jsonResult.progress );
						}
						if( jsonResult.sessions != null ) {
							UpdateSessions( jsonResult.sessions );
						}
						if( jsonResult.Statistics != null ) {
							// The server's statistics now hold the queued ones.
							PlayFabDataStore.statisticsQueue.Clear();
							PlayFabDataStore.highScoreQueue.Clear();
							PlayFabDataStore.MarkDirty( PlayFabDataStore.statisticsQueue );
							PlayFabDataStore.MarkDirty( PlayFabDataStore.highScoreQueue );
							UpdateStatistics( jsonResult.Statistics );
						}
					}
					done = true;
				} );

				while( !done ) {
					yield return null;
				}
			}

			// Started without waiting, so its reply may arrive after the handlers below have run.
			SyncCloudRequestQueue();

			for( var i = 0; i < syncNotificationHandlers.Count; i++ ) {
				syncNotificationHandlers[i]();
			}

			syncNotificationHandlers.Clear();

			NotificationManager.PostNotification( SyncCompletedNotification );
		}
	}

	/// <summary>
	/// Sends only the oldest queued request and removes it on success, so queued requests go out in
	/// order, one per sync pass. A failure keeps the request at the head to retry.
	/// </summary>
	private static void SyncCloudRequestQueue() {
		if( PlayFabDataStore.cloudRequestQueue.Count > 0 ) {
			var request = PlayFabDataStore.cloudRequestQueue[0];
			ExecuteCloudScript( request, (result) => {
				if( result.Error == null ) {
					PlayFabDataStore.cloudRequestQueue.RemoveAt( 0 );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.cloudRequestQueue );
				}
			} );
		}
	}


	#region RESET STUFF

	/// <summary>
	/// Runs onResetUser. On success it clears the local pending purchases, unlock queue, purchases
	/// and unlocks; the completion handler runs either way.
	/// </summary>
	public static void Reset( System.Action completionHandler ) {
		ExecuteCloudScript( "onResetUser", null, ( result ) => {
			if( result.Error == null ) {
				Log( result.Logs.ToString() );
				PlayFabDataStore.PendingPurchasedItems.Clear();
				PlayFabDataStore.unlockedItemQueue.Clear();
				PlayFabDataStore.PurchasedItems.Clear();
				PlayFabDataStore.unlockedItems.Clear();
				PlayFabDataStore.MarkDirty( PlayFabDataStore.PendingPurchasedItems );
				PlayFabDataStore.MarkDirty( PlayFabDataStore.unlockedItemQueue );
				PlayFabDataStore.MarkDirty( PlayFabDataStore.PurchasedItems );
				PlayFabDataStore.MarkDirty( PlayFabDataStore.unlockedItems );
			}
			else {
				Debug.LogError( result.Error.Message );
			}
			completionHandler();
		} );
	}
	#endregion

	#region INFORMATION STUFF

	public static void RunAfterLogin( Action action ) {
		sharedManager.StartRunAfterLogin( action );
	}

	private void StartRunAfterLogin( Action action ) {
		StartCoroutine( RunAfterLoginCoroutine( action ) );
	}

	/// <summary>
	/// Runs the action once the state is Idle or LoggedIn. If it already is, StartCoroutine runs
	/// the action before returning; otherwise the coroutine checks again each frame.
	/// </summary>
	private IEnumerator RunAfterLoginCoroutine( Action action ) {
		while( currentState != State.Idle && currentState != State.LoggedIn ) {
			yield return null;
		}
		action();
	}
	#endregion

	#region NOTIFICATION STUFF

	public static void SendTestNotification() {
		Log( "SendTestNotification" );
		ExecuteCloudScript( "onSendTestNotification", Parameters(), (result) => {
			if( result.Error != null ) {
				Debug.LogError( "Failed to send test notification" );
			}
			else {
				Log( "Test notification succeeded" );
			}
		} );
	}

	#endregion

	#region PURCHASE STUFF

	/// <summary>
	/// Adds the receipt to the persisted receipt queue, validates it with the store backend for the
	/// platform, and removes it from the queue after the reply whatever the result. A successful
	/// validation answers true and reloads user data so granted items appear. In the editor the
	/// handler gets true without validation; in any other unhandled case the handler is never
	/// called.
	/// </summary>
	public static void ValidateReceipt( Product product, Action<bool> handler ) {
		var receipt = new StoreReceipt( product );
		PlayFabDataStore.receiptQueue.Add( receipt );
		PlayFabDataStore.MarkDirty( PlayFabDataStore.receiptQueue );
		Log( "Validating receipt for: {0}: {1}", product.definition.storeSpecificId, product.receipt );
		if( SystemInfoManager.IsRuntimePlatform( RuntimePlatform.IPhonePlayer ) ) {
			ValidateReceiptIOS( receipt, (error) => {
				Log( "Purchase validation returned" );
				if( error != null ) {
					Debug.LogError( "ERROR: " + error.Error + ": " + error.ErrorMessage );
					handler( false );
				}
				else {
					Log( "Purchase validation successful!" );
					handler( true );

					sharedManager.StartLoadUserData( () => {
						Log( "Synced" );
					} );
				}
				PlayFabDataStore.receiptQueue.Remove( receipt );
				PlayFabDataStore.MarkDirty( PlayFabDataStore.receiptQueue );
			} );
		}
		else if( SystemInfoManager.IsRuntimePlatform( RuntimePlatform.Android ) ) {
			if( SystemInfoManager.IsAmazonStore ) {
				ValidateReceiptAmazon( receipt, (result, error) => {
					Log( "Purchase validation returned" );
					if( error != null ) {
						Debug.LogError( "ERROR: " + error.Error + ": " + JsonConvert.SerializeObject( error ) );
						if( result != null ) {
							Debug.LogError( "ERROR: " + error.Error + ": " + JsonConvert.SerializeObject( result ) );
						}
						handler( false );
					}
					else {
						Log( "Purchase validation successful!" );
						handler( true );

						sharedManager.StartLoadUserData( () => {
							Log( "Synced" );
						} );
					}
					PlayFabDataStore.receiptQueue.Remove( receipt );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.receiptQueue );
				} );
			}
			else if( SystemInfoManager.IsGooglePlay ) {
				ValidateReceiptGoogle( receipt, (error) => {
					Log( "Purchase validation returned" );
					if( error != null ) {
						Debug.LogErrorFormat( "ERROR: {0}", JsonConvert.SerializeObject( error ) );
						handler( false );
					}
					else {
						Log( "Purchase validation successful!" );
						handler( true );

						sharedManager.StartLoadUserData( () => {
							Log( "Synced" );
						} );
					}
					PlayFabDataStore.receiptQueue.Remove( receipt );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.receiptQueue );
				} );
			}
		}
		else if( SystemInfoManager.IsRuntimeEditor ) {
			handler( true );
		}
	}
	#endregion

	#region INTERNAL PLAYFAB STUFF

	/// <summary>
	/// Pushes points and level as player statistics. On failure the flag makes the next sync send
	/// progress.
	/// </summary>
	private static void UpdatePlayerExperience() {
		var statUpdates = new List<StatisticUpdate>() {
			new StatisticUpdate() { StatisticName = "experiencePoints", Value = PlayFabDataStore.sessionInfo.experiencePoints },
			new StatisticUpdate() { StatisticName = "experienceLevel", Value = PlayFabDataStore.sessionInfo.experienceLevel }
		};

		UpdateUserStatistics( statUpdates, ( result, error ) => {
			if( error != null ) {
				Debug.LogError( "Error: " + error.ErrorMessage );
				failedToUpdatePlayerExperience = true;
			}
			else {
				Log( "Successfully updated experience" );
			}
		} );
	}

	/// <summary>
	/// Exact, case-sensitive match against the tags loaded after login.
	/// </summary>
	public static bool HasPlayerTag( string tagName ) {
		var hasTag = false;
		foreach( var tag in PlayFabDataStore.PlayerTags ) {
			if( tag == tagName ) {
				hasTag = true;
				break;
			}
		}
		return hasTag;
	}

	public static void GetAssetBundle( string key, System.Action<AssetBundle> handler = null ) {
		sharedManager.StartGetAssetBundle( key, handler );
	}

	/// <summary>
	/// Adds the suffix for the running platform: "bundle" on Android gives "bundle_Android". Any
	/// platform not listed, the Windows editor among them, throws NotImplementedException.
	/// </summary>
	private static string GetPlatformKey(string key) {
		switch( Application.platform ) {
			case RuntimePlatform.Android:
				return key + "_Android";
			case RuntimePlatform.IPhonePlayer:
				return key + "_iOS";
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
				return key + "_StandaloneOSXIntel64";
			case RuntimePlatform.WebGLPlayer:
				return key + "_WebGL";
			case RuntimePlatform.WindowsPlayer:
				return key + "_StandaloneWindows";
			default:
				throw new NotImplementedException( "Unsupported platform" );
		}
	}

	private void StartGetAssetBundle( string key, System.Action<AssetBundle> handler = null ) {
		StartCoroutine( GetAssetBundleCoroutine( key, handler ) );
	}

	/// <summary>
	/// Loads run one at a time: a call waits while another holds the flag. A bundle already cached
	/// under the platform key is reused. Otherwise the download URL is fetched once and cached,
	/// then the bundle is loaded through Unity's cache with version 1. The handler gets null when
	/// the URL lookup or the download fails.
	/// </summary>
	private IEnumerator GetAssetBundleCoroutine( string key, System.Action<AssetBundle> handler ) {
		while( assetBundleLoadInProgress ) {
			yield return null;
		}

		assetBundleLoadInProgress = true;

		AssetBundle assetBundle = null;

		key = GetPlatformKey(key);

		if( bundleCache.ContainsKey( key ) ) {
			assetBundle = bundleCache[key];
		}

		// A failed URL lookup caches nothing, so a later call asks again.
		if( assetBundle == null && !bundleUrlCache.ContainsKey( key ) ) {
			bool done = false;
			GetContentDownloadUrl( key, ( result, error ) => {
				if( error != null ) {
					Debug.LogError( error.ErrorMessage );
				}
				else {
					bundleUrlCache[key] = result.URL;
				}
				done = true;
			} );
			while( !done ) {
				yield return null;
			}
		}

		string url = null;
		if( assetBundle == null && bundleUrlCache.TryGetValue( key, out url ) ) {
			assetBundleLoadInProgress = true;
			Debug.Log( "URL: " + url );
			var www = WWW.LoadFromCacheOrDownload( url, 1 );
			yield return www;

			assetBundleLoadInProgress = false;
			if( !string.IsNullOrEmpty( www.error ) ) {
				Debug.LogError( www.error );
			}
			else {
				Debug.Log( "Successfully loaded asset bundle!" );
				assetBundle = www.assetBundle;
				bundleCache[key] = assetBundle;
			}
		}

		assetBundleLoadInProgress = false;

		if( handler != null ) {
			handler( assetBundle );
		}
	}

	#endregion

	#region PLAYFAB HELPER METHODS

	/// <summary>
	/// Pattern shared by the helpers below: PlayFab's separate success and error callbacks are
	/// folded into one handler that gets either the result or the error, with the other null.
	/// </summary>
	static private void GetContentDownloadUrl( string key, System.Action<GetContentDownloadUrlResult, PlayFabError> handler ) {
		PlayFabClientAPI.GetContentDownloadUrl( 
			new GetContentDownloadUrlRequest() { Key = key }, 
			result => {
				handler( result, null );
			}, 
			error => {
				handler( null, error );
			} 
		);
	}

	static private void ConsumeInventoryItem( int count, string itemInstanceId, System.Action<ConsumeItemResult, PlayFabError> handler ) {

		PlayFabClientAPI.ConsumeItem( new ConsumeItemRequest() { ConsumeCount = count, ItemInstanceId = itemInstanceId },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			}
		);
	}

	static private void GetUserInventory( System.Action<GetUserInventoryResult, PlayFabError> handler ) {

		var request = new GetUserInventoryRequest();

		PlayFabClientAPI.GetUserInventory( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Helpers with this check answer NotLoggedInError synchronously, without sending a request.
	/// </summary>
	static private void SubtractUserVirtualCurrency( string currency, int amount, System.Action<ModifyUserVirtualCurrencyResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.SubtractUserVirtualCurrency( new SubtractUserVirtualCurrencyRequest() { VirtualCurrency = currency, Amount = amount },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	static private void ValidateReceiptIOS( StoreReceipt receipt, System.Action<PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( NotLoggedInError );
			return;
		}

		PlayFabClientAPI.ValidateIOSReceipt( new ValidateIOSReceiptRequest() {
			ReceiptData = receipt.Receipt,
			PurchasePrice = receipt.playFabPurchasePrice,
			CurrencyCode = receipt.currencyCode
		},
			result => {
				handler( null );
			},
			error => {
				handler( error );
			}
		);
	}

	static private void ValidateReceiptGoogle( StoreReceipt receipt, System.Action<PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( NotLoggedInError );
			return;
		}

		var request = new ValidateGooglePlayPurchaseRequest();
		request.ReceiptJson = receipt.Receipt;
		// Google Play takes the price as uint, so the value is cast.
		request.PurchasePrice = (uint)receipt.playFabPurchasePrice;
		request.CurrencyCode = receipt.currencyCode;
		request.Signature = receipt.Signature;

		Debug.LogFormat( "ValidateReceiptGoogle: {0}", JsonConvert.SerializeObject( request ) );

		PlayFabClientAPI.ValidateGooglePlayPurchase( request,
			result => {
				handler( null );
			},
			error => {
				handler( error );
			}
		);
	}

	static private void ValidateReceiptAmazon( StoreReceipt receipt, System.Action<ValidateAmazonReceiptResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new ValidateAmazonReceiptRequest();
		request.ReceiptId = receipt.ReceiptId;
		request.UserId = receipt.UserId;
		request.CurrencyCode = receipt.currencyCode;
		request.PurchasePrice = receipt.playFabPurchasePrice;

		Debug.Log( "ValidateReceiptAmazon: " + JsonConvert.SerializeObject( request ) );

		PlayFabClientAPI.ValidateAmazonIAPReceipt( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			}
		);
	}

	/// <summary>
	/// Overload that takes the receipt fields directly instead of a StoreReceipt.
	/// </summary>
	static private void ValidateReceiptAmazon( string userId, string receiptId, int purchasePrice, string currencyCode, System.Action<ValidateAmazonReceiptResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.ValidateAmazonIAPReceipt( new ValidateAmazonReceiptRequest() {
			UserId = userId,
			ReceiptId = receiptId,
			PurchasePrice = purchasePrice,
			CurrencyCode = currencyCode
		},
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			}
		);
	}

	/// <summary>
	/// Asks only for virtual currencies; account info, inventory and user data are switched off.
	/// </summary>
	static private void GetUserVirtualCurrencies( System.Action<GetPlayerCombinedInfoResult, PlayFabError> handler ) {
		var request = new GetPlayerCombinedInfoRequest();
		request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
		request.InfoRequestParameters.GetUserAccountInfo = false;
		request.InfoRequestParameters.GetUserInventory = false;
		request.InfoRequestParameters.GetUserReadOnlyData = false;
		request.InfoRequestParameters.GetUserData = false;
		request.InfoRequestParameters.GetUserVirtualCurrency = true;

		GetUserCombinedInfo( request, handler );
	}

	static private void GetUserCombinedInfo( System.Action<GetPlayerCombinedInfoResult, PlayFabError> handler ) {
		var request = new GetPlayerCombinedInfoRequest();
		GetUserCombinedInfo( request, handler );
	}

	static private void GetUserCombinedInfo( GetPlayerCombinedInfoRequest request, System.Action<GetPlayerCombinedInfoResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.GetPlayerCombinedInfo( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	static private void GetUserStatistics( System.Action<GetPlayerStatisticsResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new GetPlayerStatisticsRequest();

		PlayFabClientAPI.GetPlayerStatistics( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Asks for account info with the login so HandleLogin can read the Facebook link.
	/// </summary>
	static private void LoginWithCustomID( string titleId, bool createAccount, string identifier, System.Action<LoginResult, PlayFabError> handler ) {
		var request = new LoginWithCustomIDRequest { TitleId = titleId, CreateAccount = createAccount, CustomId = identifier };

		request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
		request.InfoRequestParameters.GetUserAccountInfo = true;

		PlayFabClientAPI.LoginWithCustomID( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	static private void LinkFacebookAccount( System.Action<LinkFacebookAccountResult, PlayFabError> handler ) {
		PlayFabClientAPI.LinkFacebookAccount( new LinkFacebookAccountRequest() { AccessToken = FacebookManager.AccessToken },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// CreateAccount is off, so an unknown Facebook account fails instead of creating a player.
	/// </summary>
	static private void LoginWithFacebookID( string titleId, System.Action<LoginResult, PlayFabError> handler ) {
		Log( "LoginWithFacebookID" );
		var request = new LoginWithFacebookRequest();

		request.CreateAccount = false;
		request.AccessToken = FacebookManager.AccessToken;
		request.TitleId = titleId;

		request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
		request.InfoRequestParameters.GetUserAccountInfo = true;

		PlayFabClientAPI.LoginWithFacebook( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Failures always come back inside the result, never as a separate error. Not being logged in
	/// gives Error "NotLoggedInError", and a transport failure gives "CloudScriptHTTPRequestError";
	/// CollectCoinReward checks these two codes to queue a retry.
	/// </summary>
	static private void ExecuteCloudScript( ExecuteCloudScriptRequest request, System.Action<ExecuteCloudScriptResult> handler ) {
		if( !IsLoggedIn ) {

			var result = new ExecuteCloudScriptResult();
			var error = new ScriptExecutionError();
			error.Error = "NotLoggedInError";
			error.Message = NotLoggedInError.ErrorMessage;
			result.Error = error;

			handler( result );
			return;
		}
		PlayFabClientAPI.ExecuteCloudScript( request,
			result => handler( result ),
			error => {
				var result = new ExecuteCloudScriptResult();
				result.Error = new ScriptExecutionError { Error = "CloudScriptHTTPRequestError", Message = error.ErrorMessage };
				handler( result );
			}
		);
	}

	/// <summary>
	/// Same shape as the request overload, but the not-logged-in result sets only the message and
	/// leaves Error unset. Requests built here also ask for a PlayStream event.
	/// </summary>
	static private void ExecuteCloudScript( string action, object parameters, System.Action<ExecuteCloudScriptResult> handler ) {
		if( !IsLoggedIn ) {

			var result = new ExecuteCloudScriptResult();
			var error = new ScriptExecutionError();
			error.Message = NotLoggedInError.ErrorMessage;
			result.Error = error;

			handler( result );
			return;
		}

		var request = new ExecuteCloudScriptRequest { FunctionName = action, FunctionParameter = parameters, GeneratePlayStreamEvent = true };

		PlayFabClientAPI.ExecuteCloudScript( request,
			result => {
				handler( result );
			},
			error => {
				var result = new ExecuteCloudScriptResult();
				result.Error = new ScriptExecutionError { Error = "CloudScriptHTTPRequestError", Message = error.ErrorMessage };
				handler( result );
			} , null
		);
	}

	static private void LogEvent( string name, Dictionary<string, object> parameters, System.Action<WriteEventResponse, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.WritePlayerEvent( new WriteClientPlayerEventRequest() { EventName = name, Body = parameters },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Runs onGrantDebugOffer, then reloads the inventory so the offer shows up. The handler gets
	/// the error code, the reload error, or null.
	/// </summary>
	public static void GrantOffer( string offerId, Action<string> handler ) {
		ExecuteCloudScript( "onGrantDebugOffer", Parameters( "offerId", offerId ), result => {
			string error = null;
			if( result.Error != null ) {
				error = result.Error.Error;
				Debug.LogError( error );
				handler( error );
			}
			else {
				ReloadInventory( (reloadError) => {
					handler( reloadError );
				} );
			}
		} );
	}

	/// <summary>
	/// A full inventory fetch replaces the local item lists, and its currencies are merged in.
	/// </summary>
	public static void ReloadInventory( Action<string> handler ) {

		if( IsLoggedIn ) {
			GetUserInventory( (result, error) => {
				if( error != null ) {
					handler( error.ErrorMessage );
				}
				else {
					UpdateInventory( result.Inventory.ToArray() );
					UpdateCurrencies( result.VirtualCurrency );
					handler( null );
				}
			} );
		}
		else {
			handler( "User is not logged in" );
		}
	}

    /// <summary>
    /// The default catalog is fetched once and cached. A failed fetch leaves the cache null, passes
    /// null to the handler, and is retried on the next call.
    /// </summary>
    public static void GetDefaultCatalog(Action<CatalogItem[]> handler) {
		if( PlayFabDataStore.defaultCatalog == null ) {
			GetCatalogItems( null, (result, error) => {
				if( error == null ) {
					PlayFabDataStore.defaultCatalog = result.Catalog.ToArray();
				} else {
					Debug.LogError( error.ErrorMessage );
				}
				handler( PlayFabDataStore.defaultCatalog );
			} );
		} else {
			handler( PlayFabDataStore.defaultCatalog );
		}
    }

    public static void GetDefaultCatalogItem(string itemId, Action<CatalogItem> handler) {
		GetDefaultCatalog((CatalogItem[] items) => {
			CatalogItem result = null;
			if( items != null ) {
				for( int i = 0; i < items.Length; i++ ) {
					if( items[i].ItemId == itemId ) {
						result = items[i];
						break;
					}
				}
			}

			handler(result);
		});
    }

	private static void GetCatalogItems( string catalog, System.Action<GetCatalogItemsResult, PlayFabError> handler ) {
		var request = new GetCatalogItemsRequest { CatalogVersion = catalog };

		PlayFabClientAPI.GetCatalogItems( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	#region STORE
	public static void GetStores( string[] storeIdentifiers, System.Action<PlayfabStore[]> handler ) {
		sharedManager.StartGetStores( storeIdentifiers, handler );
	}

	private void StartGetStores( string[] storeIdentifiers, System.Action<PlayfabStore[]> handler ) {
		StartCoroutine( GetStoresCoroutine( storeIdentifiers, handler ) );
	}

	/// <summary>
	/// Fetches stores one after another, waiting for each. Failed stores are left out, so the array
	/// may be shorter than the identifiers but keeps their order.
	/// </summary>
	private IEnumerator GetStoresCoroutine( string[] storeIdentifiers, System.Action<PlayfabStore[]> handler ) {
		var stores = new List<PlayfabStore>();
		for( var i = 0; i < storeIdentifiers.Length; i++ ) {
			var done = false;
			var storeIdentifier = storeIdentifiers[i];
			GetStore( storeIdentifier, ( store ) => {
				if( store != null ) {
					stores.Add( store );
				}
				done = true;
			} );
			while( !done ) {
				yield return null;
			}
		}
		handler( stores.ToArray() );
	}

	/// <summary>
	/// Builds the OpenGraph product address with the title id as both the host prefix and the first
	/// path part, followed by none, the catalog version and the item id.
	/// </summary>
	public static string GetFacebookPurchaseItemURL( CatalogItem item ) {
		return string.Format( "https://{0}.playfabapi.com/OpenGraphProduct/{0}/none/{1}/{2}", sharedManager.titleId, item.CatalogVersion, item.ItemId );
	}

	/// <summary>
	/// The same address with the store id in place of none.
	/// </summary>
	public static string GetFacebookPurchaseItemURL( PlayfabStore store, StoreItem item ) {
		return string.Format( "https://{0}.playfabapi.com/OpenGraphProduct/{0}/{1}/{2}/{3}", sharedManager.titleId, store.storeId, store.catalogVersion, item.ItemId) ;
	}

	/// <summary>
	/// Holds successful store lookups for the app's lifetime; failed lookups are not stored and are
	/// fetched again.
	/// </summary>
	private static Dictionary<string, PlayfabStore> storeCache = new Dictionary<string, PlayfabStore>();

	public static void GetStore( string storeIdentifier, Action<PlayfabStore> handler ) {
		if( storeCache.ContainsKey( storeIdentifier ) ) {
			handler( storeCache[storeIdentifier] );
		}
		else {
			GetStoreItems( storeIdentifier, ( result, error ) => {
				PlayfabStore store = null;
				if( error != null ) {
					Debug.LogError( "GetStore: " + error.ErrorMessage );
				}
				else {
					store = new PlayfabStore( result );
					storeCache[storeIdentifier] = store;
				}
				handler( store );
			} );
		}
	}

	private static void GetStoreItems( string storeId, System.Action<GetStoreItemsResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new GetStoreItemsRequest() { StoreId = storeId };

		PlayFabClientAPI.GetStoreItems( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	private static void PurchaseItem( string itemId, int price, string currency, System.Action<PurchaseItemResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new PurchaseItemRequest() { ItemId = itemId, Price = price, VirtualCurrency = currency };

		PlayFabClientAPI.PurchaseItem( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	private static void StartPurchase( int quantity, string itemId, int price, string currency, System.Action<StartPurchaseResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new StartPurchaseRequest() {
			CatalogVersion = "v1.3.0",
			Items = new List<ItemPurchaseRequest>()
		};

		// Splits the quantity into entries of at most 25: 60 becomes 25, 25 and 10. A quantity of
		// 0 or less adds no entries.
		while( quantity > 0 ) {
			var itemPurchaseRequest = new ItemPurchaseRequest();
			itemPurchaseRequest.ItemId = itemId;
			itemPurchaseRequest.Quantity = (uint)Mathf.Min( quantity, 25 );
			quantity -= (int)itemPurchaseRequest.Quantity;
			request.Items.Add( itemPurchaseRequest );
		}


		PlayFabClientAPI.StartPurchase( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Runs onCollectCoinReward. When the player is offline or the request could not be sent, the
	/// request object goes into the persisted cloud request queue, which the sync loop resends one
	/// request per pass.
	/// </summary>
	public static void CollectCoinReward( int amount ) {
		var request = new ExecuteCloudScriptRequest();
		request.FunctionName = "onCollectCoinReward";
		request.FunctionParameter = Parameters( "amount", amount );

		ExecuteCloudScript( request, (result) => {
			if( result.Error != null ) {
				Debug.LogError( result.Error.Message );
				if( result.Error.Error == "NotLoggedInError" || result.Error.Error == "CloudScriptHTTPRequestError" ) {
					PlayFabDataStore.cloudRequestQueue.Add( request );
					PlayFabDataStore.MarkDirty( PlayFabDataStore.cloudRequestQueue );
				}
			}
		} );

	}



	/// <summary>
	/// Pays with the provider of the first CN payment option offered; if there is none,
	/// ProviderName stays unset.
	/// </summary>
	private static void PayForPurchase( StartPurchaseResult startPurchaseResult, System.Action<PayForPurchaseResult, PlayFabError> handler ) {
		var request = new PayForPurchaseRequest();

		for( var i = 0; i < startPurchaseResult.PaymentOptions.Count; i++ ) {
			var option = startPurchaseResult.PaymentOptions[i];
			if( option.Currency == "CN" ) {
				request.ProviderName = option.ProviderName;
				break;
			}
		}

		request.OrderId = startPurchaseResult.OrderId;
		request.Currency = "CN";

		PlayFabClientAPI.PayForPurchase( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	private static void ConfirmPurchase( string orderId, System.Action<ConfirmPurchaseResult, PlayFabError> handler ) {
		var request = new ConfirmPurchaseRequest() { OrderId = orderId };

		PlayFabClientAPI.ConfirmPurchase( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	private static void AddUserVirtualCurrency( string currency, int amount, System.Action<ModifyUserVirtualCurrencyResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		var request = new AddUserVirtualCurrencyRequest() {
			VirtualCurrency = currency,
			Amount = amount
		};

		PlayFabClientAPI.AddUserVirtualCurrency( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// Waits for the Android push registration reply and passes its success to the handler.
	/// </summary>
	private System.Collections.IEnumerator RegisterForNotificationsCoroutine( System.Action<bool> handler ) {
		var done = false;
		bool success = false;
		RegisterForAndroidNotifications( ( result, error ) => {
			if( error != null ) {
				Debug.LogError( error.ErrorMessage );
			}
			success = ( error == null );
			done = true;
		} );

		Log( "Waiting for playfab" );
		while( !done ) {
			yield return null;
		}

		handler( success );
	}

	/// <summary>
	/// No login check is made; the app id comes from the inspector field.
	/// </summary>
	public static void GetPhotonAuthenticationToken( Action<GetPhotonAuthenticationTokenResult, PlayFabError> handler ) {
		PlayFabClientAPI.GetPhotonAuthenticationToken( new GetPhotonAuthenticationTokenRequest {
			PhotonApplicationId = sharedManager.photonApplicationId
		}, result => {
			handler( result, null );
		}, error => {
			handler( null, error );
		} );
	}

	static private void RegisterForIOSNotifications( byte[] deviceToken, System.Action<RegisterForIOSPushNotificationResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		RegisterForIOSPushNotificationRequest request = new RegisterForIOSPushNotificationRequest();
		// Produces the same lowercase hex as ByteArrayToString.
		string hex = BitConverter.ToString( deviceToken ).Replace( "-", string.Empty ).ToLower();
		request.DeviceToken = hex;

		PlayFabClientAPI.RegisterForIOSPushNotification( request,
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	static private void RegisterForAndroidNotifications( System.Action<AndroidDevicePushNotificationRegistrationResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		AndroidDevicePushNotificationRegistrationRequest request = new AndroidDevicePushNotificationRegistrationRequest();

		PlayFabClientAPI.AndroidDevicePushNotificationRegistration( request,
			response => {
				handler( response, null );
			},
			error => {
				handler( null, error );
			} );
	}
	#endregion

	private static void UpdateUserData( Dictionary<string, string> data, System.Action<UpdateUserDataResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.UpdateUserData( new UpdateUserDataRequest() { Data = data },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	private static void UpdateUserStatistics( List<StatisticUpdate> stats, System.Action<UpdatePlayerStatisticsResult, PlayFabError> handler ) {
		if( !IsLoggedIn ) {
			handler( null, NotLoggedInError );
			return;
		}

		PlayFabClientAPI.UpdatePlayerStatistics( new UpdatePlayerStatisticsRequest() { Statistics = stats },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}

	/// <summary>
	/// A new error object on every read, with only the message set.
	/// </summary>
	private static PlayFabError NotLoggedInError {
		get {
			return new PlayFabError { ErrorMessage = "Not logged in to playfab" };
		}
	}

	/// <summary>
	/// Sends the PlayFabId stored at login.
	/// </summary>
	private static void GetPlayerTags( Action<GetPlayerTagsResult, PlayFabError> handler ) {
		PlayFabClientAPI.GetPlayerTags( new GetPlayerTagsRequest() { PlayFabId = PlayFabId },
			result => {
				handler( result, null );
			},
			error => {
				handler( null, error );
			} );
	}
	#endregion
}
