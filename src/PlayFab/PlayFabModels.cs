/*
 * Declares Json.NET shapes for data exchanged with PlayFab: login and sync snapshots of
 * statistics, user data, inventory, catalogs and currency, plus league progress, session history,
 * events to record, catalog and offer custom data, and results of consuming offers and coin
 * rewards. Callers deserialize JSON into these plain public-field classes. Nested types such as
 * LeagueProgress, Sessions and QuickStoreCustomData are filled as part of their parent objects.
 * Three classes have static helpers that parse a JSON string or a cloud script function result
 * directly.
 */
using System;
using System.Collections.Generic;

using Cribbage;

using Newtonsoft.Json;

using PlayFab.ClientModels;

namespace PlayFab {
	[JsonObject]
	internal class OnClientLoginResult {
		[JsonProperty]
		public Dictionary<string, string> titleData;
		[JsonProperty]
		public Dictionary<string, int> Statistics;
		[JsonProperty]
		public Dictionary<string, UserDataRecord> UserData;
		[JsonProperty]
		public ItemInstance[] UserInventory;
		[JsonProperty]
		public CatalogItem[] Catalog;
		[JsonProperty]
		public CatalogItem[] OffersCatalog;
		[JsonProperty]
		public Dictionary<string, int> UserVirtualCurrency;
	}

	/// <summary>
	/// OptIn means only members marked JsonProperty are read or written; every field here is
	/// marked, so all ten take part, while the other classes use the default opt-out mode.
	/// </summary>
	[JsonObject( MemberSerialization.OptIn )]
	internal class OnSyncClientResult {
		[JsonProperty]
		public Dictionary<string, int> Statistics;
		[JsonProperty]
		public Dictionary<string, UserDataRecord> UserData;
		[JsonProperty]
		public ItemInstance[] UserInventory;
		[JsonProperty]
		public CatalogItem[] Catalog;
		[JsonProperty]
		public CatalogItem[] OffersCatalog;
		[JsonProperty]
		public Dictionary<string, int> UserVirtualCurrency;
		[JsonProperty]
		public string[] flags;
		[JsonProperty]
		public Dictionary<string, object> settings;
		[JsonProperty]
		public LeagueProgress progress;
		[JsonProperty]
		public Sessions sessions;
	}

	[JsonObject]
	internal class LeagueProgress {
		[JsonProperty]
		public int level;
		[JsonProperty]
		public int experiencePoints;
		/// <summary>
		/// With no converter attached, Json.NET reads this enum from either its integer value or
		/// its name string.
		/// </summary>
		[JsonProperty]
		public LeagueType leagueType;
		[JsonProperty]
		public int leagueMedals;
		/// <summary>
		/// The JSON key is challenges, so renaming the field leaves the wire format unchanged.
		/// </summary>
		[JsonProperty( "challenges" )]
		public string[] completedChallenges;
	}

	[JsonObject]
	internal class Sessions {
		/// <summary>
		/// Bound to the JSON key sessionCount rather than count.
		/// </summary>
		[JsonProperty( "sessionCount" )]
		public int count;
		[JsonProperty]
		public DateTime firstSession;
		[JsonProperty]
		public DateTime lastSession;
	}

	[JsonObject]
	internal class EventsToRecordResult {
		[JsonProperty]
		public List<EventToRecord> events;

		public static EventsToRecordResult FromResult( ExecuteCloudScriptResult result ) {
			// FunctionResult is turned back into JSON text with ToString and parsed a second time;
			// a null FunctionResult throws here.
			return JsonConvert.DeserializeObject<EventsToRecordResult>( result.FunctionResult.ToString() );
		}
	}

	[JsonObject]
	internal class EventToRecord {
		[JsonProperty]
		public string eventName;
		[JsonProperty]
		public Dictionary<string, object> parameters;
	}

	[JsonObject]
	public class CatalogItemCustomData {
		[JsonProperty]
		public string promo;
		[JsonProperty]
		public QuickStoreCustomData quickStore;

		public static CatalogItemCustomData Parse( string json ) {
			// Malformed JSON makes Json.NET throw rather than return null.
			return JsonConvert.DeserializeObject<CatalogItemCustomData>( json );
		}
	}

	[JsonObject]
	public class OfferCustomData {
		[JsonProperty]
		public string icon;
		[JsonProperty]
		public string assetBundleKey;
		[JsonProperty]
		public string storePrefabPath;
		[JsonProperty]
		public string popperPrefabPath;
		[JsonProperty]
		public string dialogPrefabPath;
		[JsonProperty]
		public string mainMenuPrefabPath;
		[JsonProperty]
		public string purchaseItem;
		[JsonProperty]
		public string bonusText;
		[JsonProperty]
		public QuickStoreCustomData quickStore;

		public static OfferCustomData Parse( string json ) {
			return JsonConvert.DeserializeObject<OfferCustomData>( json );
		}
	}

	[JsonObject]
	public class QuickStoreCustomData {
		[JsonProperty]
		public string title;
	}

	[JsonObject]
	public class OnConsumeOfferResult {
		[JsonProperty]
		public ItemInstance[] Inventory;
		[JsonProperty]
		public Dictionary<string, int> VirtualCurrency;
	}

	[JsonObject]
	internal class OnLogLevelUpResult {
		[JsonProperty]
		public string VirtualCurrency;
		[JsonProperty]
		public int BalanceChange;
		[JsonProperty]
		public int Balance;
	}

	[JsonObject]
	internal class OnLogCoinReward {
		[JsonProperty]
		public string VirtualCurrency;
		[JsonProperty]
		public int BalanceChange;
		[JsonProperty]
		public int Balance;
	}
}
