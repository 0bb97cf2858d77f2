/*
 * Keeps the game's client-side PlayFab state in Unity PlayerPrefs as JSON strings under "pfm:"
 * keys, with one cached instance per value held in a static field. Each property reads its key the
 * first time it is used and falls back to an empty instance when the key is absent or can't be
 * parsed. Callers change most of these collections in place and then pass the same instance to
 * MarkDirty, so that Save writes it later. titleData, inventory and PlayerTags are written as soon
 * as they are assigned instead. The supporting types at the end describe session records, progress
 * and store receipts stored the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using System.Linq;
using System;
using Newtonsoft.Json;
using UnityEngine.Purchasing;

namespace PlayFab {
/// <summary>
/// All state is static and shared by every caller, and nothing here locks, so callers share the
/// same cached instances. Because DirtyObjects keys on the instance, a collection marked dirty must
/// be the exact object the property returned.
/// </summary>
public static class PlayFabDataStore {
    /// <summary>
    /// Stays null until the getter succeeds; if the getter fails it stays null and the next read
    /// tries again.
    /// </summary>
    private static TitleData s_titleData;
    public static TitleData titleData {
        get {
            if (s_titleData == null) {
                try {
					Debug.Log("Getting stored title data");
                    // The bundled default is loaded on every first read, even when stored data
                    // exists, because the two versions must be compared.
                    TitleData data = Get<TitleData>("pfm:titleData");
					TitleData defaultTitleData = GetDefaultTitleData();
					// The bundled copy wins when it is missing from storage or newer: stored
					// version 3 with bundled version 4 uses bundled data, and stored 4 with
					// bundled 4 keeps the stored copy. The chosen default is not written back to
					// PlayerPrefs here.
					if (data == null || defaultTitleData.version > data.version) {
                        Debug.LogWarning("Using default data");
						s_titleData = defaultTitleData;
					} else {
						s_titleData = data;
					}
                } catch (System.Exception e) {
                    Debug.LogError("PlayFabDataStore: " + e.ToString());
                }
            }
            return s_titleData;
		}
        // Writes through to PlayerPrefs at once rather than waiting for Save; assigning null
        // deletes the stored key.
        set {
            s_titleData = value;
            Set<TitleData>("pfm:titleData", value);
        }
    }
    private static TitleData GetDefaultTitleData() {
        Debug.Log("Getting default title data");
        // Resources.Load returns null when no asset by this name exists under a Resources folder,
        // so the text access then throws into the titleData getter's catch.
        TextAsset titleDataAsset = Resources.Load<TextAsset>("title-data");

        return new TitleData(titleDataAsset.text);
    }
    /// <summary>
    /// Records which cached instances have unsaved changes until Save writes them.
    /// </summary>
    private static DirtyObjects dirtyObjects = new DirtyObjects();
    private static Dictionary<string, object> s_settings;
    /// <summary>
    /// Every lazily loaded property below uses the same pattern: load once, replace null with an
    /// empty value, then return the cached instance from then on. Changes to the returned
    /// dictionary persist only after MarkDirty(settings) and Save.
    /// </summary>
    public static Dictionary<string, object> settings {
        get {
            if (s_settings == null) {
                s_settings = Get<Dictionary<string, object>>("pfm:settings");
                if (s_settings == null) {
                    s_settings = new Dictionary<string, object>();
                }
            }
            return s_settings;
        }
    }
    /// <summary>
    /// Stored under its own key, separate from settings, so that the queued and the applied values
    /// survive a restart independently.
    /// </summary>
    private static Dictionary<string, object> s_settingsQueue;
    public static Dictionary<string, object> settingsQueue {
        get {
            if (s_settingsQueue == null) {
                s_settingsQueue = Get<Dictionary<string, object>>("pfm:settingsQueue");
                if (s_settingsQueue == null) {
                    s_settingsQueue = new Dictionary<string, object>();
                }
            }
            return s_settingsQueue;
        }
    }
    private static Dictionary<string, bool> s_userFlagQueue;
    public static Dictionary<string, bool> userFlagQueue {
        get {
            if (s_userFlagQueue == null) {
                s_userFlagQueue = Get<Dictionary<string, bool>>("pfm:userFlagQueue");
                if (s_userFlagQueue == null) {
                    s_userFlagQueue = new Dictionary<string, bool>();
                }
            }
            return s_userFlagQueue;
        }
    }
    private static Dictionary<string, bool> s_userFlags;
    public static Dictionary<string, bool> userFlags {
        get {
            if (s_userFlags == null) {
                s_userFlags = Get<Dictionary<string, bool>>("pfm:userFlags");
                if (s_userFlags == null) {
                    s_userFlags = new Dictionary<string, bool>();
                }
            }
            return s_userFlags;
        }
    }
    private static List<Session> s_sessionQueue;
    public static List<Session> sessionQueue {
        get {
            if (s_sessionQueue == null) {
                // Session has only a DateTime constructor, which Newtonsoft uses when rebuilding
                // each queued entry.
                s_sessionQueue = Get<List<Session>>("pfm:sessionQueue");
                if (s_sessionQueue == null) {
                    s_sessionQueue = new List<Session>();
                }
            }
            return s_sessionQueue;
        }
    }
    private static SessionInfo s_sessionInfo;
    public static SessionInfo sessionInfo {
        get {
            // A missing or unreadable key yields a fresh SessionInfo whose experienceLevel starts
            // at 1.
            if (s_sessionInfo == null) {
                s_sessionInfo = Get<SessionInfo>("pfm:sessionInfo");
                if (s_sessionInfo == null) {
                    s_sessionInfo = new SessionInfo();
                }
            }
            return s_sessionInfo;
        }
    }
    private static Dictionary<string, int> s_statisticsQueue;
    public static Dictionary<string, int> statisticsQueue {
        get {
            if (s_statisticsQueue == null) {
                s_statisticsQueue = Get<Dictionary<string, int>>("pfm:statisticsQueue");
                if (s_statisticsQueue == null) {
                    s_statisticsQueue = new Dictionary<string, int>();
                }
            }
            return s_statisticsQueue;
        }
    }
    private static List<ExecuteCloudScriptRequest> s_cloudRequestQueue;
    public static List<ExecuteCloudScriptRequest> cloudRequestQueue {
        get {
            if (s_cloudRequestQueue == null) {
                s_cloudRequestQueue = Get<List<ExecuteCloudScriptRequest>>("pfm:cloudRequestQueue");
                if (s_cloudRequestQueue == null) {
                    s_cloudRequestQueue = new List<ExecuteCloudScriptRequest>();
                }
            }
            return s_cloudRequestQueue;
        }
    }
    private static Dictionary<string, int> s_highScoreQueue;
    public static Dictionary<string, int> highScoreQueue {
        get {
            if (s_highScoreQueue == null) {
                s_highScoreQueue = Get<Dictionary<string, int>>("pfm:highScoreQueue");
                if (s_highScoreQueue == null) {
                    s_highScoreQueue = new Dictionary<string, int>();
                }
            }
            return s_highScoreQueue;
        }
    }
    private static Dictionary<string, int> s_statistics;
    public static Dictionary<string, int> statistics {
        get {
            if (s_statistics == null) {
                s_statistics = Get<Dictionary<string, int>>("pfm:statistics");
                if (s_statistics == null) {
                    s_statistics = new Dictionary<string, int>();
                }
            }
            return s_statistics;
        }
    }
    private static List<string> s_unlockedItemQueue;
    public static List<string> unlockedItemQueue {
        get {
            if (s_unlockedItemQueue == null) {
                // The storage key is "pfm:pendingUnlocks", not a name derived from the property;
                // Save must use the same key.
                s_unlockedItemQueue = Get<List<string>>("pfm:pendingUnlocks");
                if (s_unlockedItemQueue == null) {
                    s_unlockedItemQueue = new List<string>();
                }
            }
            return s_unlockedItemQueue;
        }
    }
    private static List<string> s_unlockedItems;
    public static List<string> unlockedItems {
        get {
            if (s_unlockedItems == null) {
                s_unlockedItems = Get<List<string>>("pfm:unlockedItems");
                if (s_unlockedItems == null) {
                    s_unlockedItems = new List<string>();
                }
            }
            return s_unlockedItems;
        }
    }
    private static List<string> s_challengeQueue;
    public static List<string> challengeQueue {
        get {
            if (s_challengeQueue == null) {
                s_challengeQueue = Get<List<string>>("pfm:challengeQueue");
                if (s_challengeQueue == null) {
                    s_challengeQueue = new List<string>();
                }
            }
            return s_challengeQueue;
        }
    }
    private static List<string> s_completedChallenges;
    public static List<string> completedChallenges {
        get {
            if (s_completedChallenges == null) {
                s_completedChallenges = Get<List<string>>("pfm:completedChallenges");
                if (s_completedChallenges == null) {
                    s_completedChallenges = new List<string>();
                }
            }
            return s_completedChallenges;
        }
    }
    private static LeagueInfo s_leagueInfo;
    public static LeagueInfo leagueInfo {
        get {
            if (s_leagueInfo == null) {
                s_leagueInfo = Get<LeagueInfo>("pfm:leagueInfo");
                if (s_leagueInfo == null) {
                    s_leagueInfo = new LeagueInfo();
                }
            }
            return s_leagueInfo;
        }
        // Moves the dirty mark from the old instance to the new one, so Save writes the
        // replacement. The leagueInfo reads before the assignment return the old cached object,
        // and the one after it returns value.
        set {
            if(dirtyObjects[leagueInfo]) {
                dirtyObjects.Clear(leagueInfo);
            }
            s_leagueInfo = value;
            // Read after s_leagueInfo is assigned, so this marks the new instance. A null value
            // would make the getter reload from storage first, and that reloaded object is what
            // gets marked.
            dirtyObjects.Mark(leagueInfo);
        }
    }
    private static Dictionary<string, int> s_currencies;
    public static Dictionary<string, int> currencies {
        get {
            if (s_currencies == null) {
                s_currencies = Get<Dictionary<string, int>>("pfm:currencies");
                if (s_currencies == null) {
                    s_currencies = new Dictionary<string, int>();
                }
            }
            return s_currencies;
        }
    }
    private static List<string> s_PendingPurchasedItems;
    public static List<string> PendingPurchasedItems {
        get {
            if (s_PendingPurchasedItems == null) {
                s_PendingPurchasedItems = Get<List<string>>("pfm:pendingPurchases");
                if (s_PendingPurchasedItems == null) {
                    s_PendingPurchasedItems = new List<string>();
                }
            }
            return s_PendingPurchasedItems;
        }
    }
    private static List<string> s_PurchasedItems;
    public static List<string> PurchasedItems {
        get {
            if (s_PurchasedItems == null) {
                s_PurchasedItems = Get<List<string>>("pfm:purchases");
                if (s_PurchasedItems == null) {
                    s_PurchasedItems = new List<string>();
                }
            }
            return s_PurchasedItems;
        }
    }
    private static List<StoreReceipt> s_receiptQueue;
    public static List<StoreReceipt> receiptQueue {
        get {
            if (s_receiptQueue == null) {
                s_receiptQueue = Get<List<StoreReceipt>>("pfm:receiptQueue");
                if (s_receiptQueue == null) {
                    s_receiptQueue = new List<StoreReceipt>();
                }
            }
            return s_receiptQueue;
        }
    }
    /// <summary>
    /// Matches on the catalog ItemId, not the instance id, and returns the first matching entry or
    /// null; reading inventory may load it from PlayerPrefs first.
    /// </summary>
    public static ItemInstance InventoryItemForId(string itemId) {
        for(int i = 0; i < inventory.Length; i++) {
            if(itemId == inventory[i].ItemId) {
                return inventory[i];
            }
        }
        return null;
    }
    /// <summary>
    /// An item replaces the entry with its ItemInstanceId (a consumable's uses stack on one
    /// instance), others are appended. The setter then persists the whole array immediately.
    /// </summary>
    public static void AddInventoryItems(List<ItemInstance> items) {
        // Works on a copy, so the cached array is only replaced once, in the assignment at the
        // end.
        List<ItemInstance> newInventory = new List<ItemInstance>(inventory);
        for (int i = 0; i < items.Count; i++) {
            // Example: inventory [A#1, B#2] plus items [A#1'] gives [B#2, A#1']. The replaced
            // entry moves to the end, and if the same instance id appears twice in items, the
            // later one wins.
            newInventory.RemoveAll(item => item.ItemInstanceId == items[i].ItemInstanceId);
            newInventory.Add(items[i]);
        }
        // Going through the setter persists the new array immediately, so no MarkDirty call is
        // needed.
        inventory = newInventory.ToArray();
    }
    private static ItemInstance[] s_inventory;
    public static ItemInstance[] inventory {
        get {
            if (s_inventory == null) {
                s_inventory = Get<ItemInstance[]>("pfm:inventory");
                if (s_inventory == null) {
                    s_inventory = new ItemInstance[0];
                }
            }
            return s_inventory;
        }
        // Writes through on assignment like titleData; changing elements of the current array
        // instead needs MarkDirty(inventory) and Save.
        set {
            s_inventory = value;
            Set<ItemInstance[]>("pfm:inventory", value);
        }
    }
    private static List<ItemInstance> s_offers;
    public static List<ItemInstance> offers {
        get {
            if (s_offers == null) {
                s_offers = Get<List<ItemInstance>>("pfm:offers");
                if (s_offers == null) {
                    s_offers = new List<ItemInstance>();
                }
            }
            return s_offers;
        }
    }
    private static List<CatalogItem> s_offersCatalog;
    public static List<CatalogItem> offersCatalog {
        get {
            if (s_offersCatalog == null) {
                s_offersCatalog = Get<List<CatalogItem>>("pfm:offersCatalog");
                if (s_offersCatalog == null) {
                    s_offersCatalog = new List<CatalogItem>();
                }
            }
            return s_offersCatalog;
        }
    }

    /// <summary>
    /// A linear scan by ItemId; returns null while defaultCatalog is unassigned or has no match.
    /// </summary>
    public static CatalogItem GetItemFromDefaultCatalog(string itemId) {
        if(defaultCatalog != null) {
            for (int i = 0; i < defaultCatalog.Length; i++) {
                if(defaultCatalog[i].ItemId == itemId) {
                    return defaultCatalog[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// A plain field with no PlayerPrefs key, so it holds only what was assigned during this run
    /// and starts null.
    /// </summary>
    public static CatalogItem[] defaultCatalog;

    private static string[] s_playerTags;
    public static string[] PlayerTags {
        get {
            if (s_playerTags == null) {
                s_playerTags = Get<string[]>("pfm:tags");
                if (s_playerTags == null) {
                    s_playerTags = new string[0];
                }
            }
            return s_playerTags;
        }
        // Persists at once; assigning null removes the stored key, and the next read then yields
        // an empty array.
        set {
            s_playerTags = value;
            Set<string[]>("pfm:tags", value);
        }
    }

    /// <summary>
    /// Objects are compared by reference, so the argument must be the instance a property returned,
    /// or Save will not find it.
    /// </summary>
    public static void MarkDirty(object o) {
        dirtyObjects.Mark(o);
    }

    /// <summary>
    /// Returns false only when nothing is marked. Each branch reads the property, which can load
    /// and cache a value that hasn't been touched yet, then writes it and drops its mark.
    /// </summary>
    public static bool Save() {
        if (dirtyObjects.Count == 0) {
            return false;
        }
        // Assigning false through the indexer and calling Clear both remove the mark, so the two
        // forms used below behave the same.
        if(dirtyObjects[settings]) {
            Set<Dictionary<string, object>>("pfm:settings", settings);
            dirtyObjects[settings] = false;
        }
        if(dirtyObjects[settingsQueue]) {
            Set<Dictionary<string, object>>("pfm:settingsQueue", settingsQueue);
            dirtyObjects[settingsQueue] = false;
        }
        if(dirtyObjects[cloudRequestQueue]) {
            Set<List<ExecuteCloudScriptRequest>>("pfm:cloudRequestQueue", cloudRequestQueue);
            dirtyObjects[cloudRequestQueue] = false;
        }
        if(dirtyObjects[userFlags]) {
            Set<Dictionary<string, bool>>("pfm:userFlags", userFlags);
            dirtyObjects[userFlags] = false;
        }
        if(dirtyObjects[userFlagQueue]) {
            Set<Dictionary<string, bool>>("pfm:userFlagQueue", userFlagQueue);
            dirtyObjects[userFlagQueue] = false;
        }
        if(dirtyObjects[sessionInfo]) {
            Set<SessionInfo>("pfm:sessionInfo", sessionInfo);
            dirtyObjects.Clear(sessionInfo);
        }
        if(dirtyObjects[sessionQueue]) {
            Set<List<Session>>("pfm:sessionQueue", sessionQueue);
            dirtyObjects.Clear(sessionQueue);
        }
        if(dirtyObjects[statisticsQueue]) {
            Set<Dictionary<string, int>>("pfm:statisticsQueue", statisticsQueue);
            dirtyObjects.Clear(statisticsQueue);
        }
        if(dirtyObjects[highScoreQueue]) {
            Set<Dictionary<string, int>>("pfm:highScoreQueue", highScoreQueue);
            dirtyObjects.Clear(highScoreQueue);
        }
        if(dirtyObjects[statistics]) {
            Set<Dictionary<string, int>>("pfm:statistics", statistics);
            dirtyObjects.Clear(statistics);
        }
        if(dirtyObjects[unlockedItemQueue]) {
            Set<List<string>>("pfm:pendingUnlocks", unlockedItemQueue);
            dirtyObjects.Clear(unlockedItemQueue);
        }
        if(dirtyObjects[unlockedItems]) {
            Set<List<string>>("pfm:unlockedItems", unlockedItems);
            dirtyObjects.Clear(unlockedItems);
        }

		if(dirtyObjects[challengeQueue])
		{
			Set<List<string>>("pfm:challengeQueue", challengeQueue);
			dirtyObjects.Clear(challengeQueue);
		}

		if(dirtyObjects[completedChallenges])
		{
			Set<List<string>>("pfm:completedChallenges", completedChallenges);
			dirtyObjects.Clear(completedChallenges);
		}

		if(dirtyObjects[leagueInfo])
		{
			Set<LeagueInfo>("pfm:leagueInfo", leagueInfo);
			dirtyObjects.Clear(leagueInfo);
		}
        if (dirtyObjects[currencies]) {
            Set<Dictionary<string, int>>("pfm:currencies", currencies);
            dirtyObjects.Clear(currencies);
        }
        if(dirtyObjects[PendingPurchasedItems]) {
            Set<List<string>>("pfm:pendingPurchases", PendingPurchasedItems);
            dirtyObjects.Clear(PendingPurchasedItems);
        }
        if(dirtyObjects[PurchasedItems]) {
            Set<List<string>>("pfm:purchases", PurchasedItems);
            dirtyObjects.Clear(PurchasedItems);
        }
        if(dirtyObjects[receiptQueue]) {
            Set<List<StoreReceipt>>("pfm:receiptQueue", receiptQueue);
            dirtyObjects.Clear(receiptQueue);
        }
        if(dirtyObjects[offers]) {
            Set<List<ItemInstance>>("pfm:offers", offers);
            dirtyObjects[offers] = false;
        }
        if(dirtyObjects[offersCatalog]) {
            Set<List<CatalogItem>>("pfm:offersCatalog", offersCatalog);
            dirtyObjects[offersCatalog] = false;
        }
        // inventory is saved here only if someone marked it; its setter has already written it
        // when a new array was assigned.
        if (dirtyObjects[inventory]) {
            Set<ItemInstance[]>("pfm:inventory", inventory);
            dirtyObjects[inventory] = false;
        }
        // Returns true whenever anything was marked, including an object that matches none of the
        // branches above; such a mark stays in place.
        return true;
    }

    /// <summary>
    /// Returns default(T) for a missing key or unreadable JSON; the exception is logged, and the
    /// caller then substitutes an empty value. The bad stored text is left alone until the next Set
    /// overwrites it.
    /// </summary>
    private static T Get<T>(string id) {
        try {
            if (id == null) {
                throw new System.ArgumentException("id");
            }
            if (!PlayerPrefs.HasKey(id)) {
                return default(T);
            }
            string value = PlayerPrefs.GetString(id);
            // Newtonsoft deserializes into the requested type, so a stored shape that doesn't
            // match T throws and is handled by the catch below.
            return JsonConvert.DeserializeObject<T>(value);
        } catch (System.Exception e) {
            Debug.LogException(e);
            return default(T);
        }
    }
    /// <summary>
    /// Unlike Get, a null id throws out to the caller. Nothing here calls PlayerPrefs.Save, so when
    /// the data reaches disk depends on Unity's own flushing.
    /// </summary>
    private static void Set<T>(string id, T value) {
        if (id == null) {
            throw new System.ArgumentException("id");
        }
        // Storing null removes the key, so a later Get returns default(T) and the property
        // rebuilds an empty value.
        if (value == null) {
            PlayerPrefs.DeleteKey(id);
        } else {
            string json = JsonConvert.SerializeObject(value);
            PlayerPrefs.SetString(id, json);
        }
    }
}

#region Supporting class infrastructure

/// <summary>
/// With OptIn serialization only the members marked JsonProperty are written, so a queued session
/// stores just its date.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Session {
    [JsonProperty]
    public DateTime date;

    public Session(DateTime date) {
        this.date = date;
    }
}
/// <summary>
/// Holds session counters and experience, saved under "pfm:sessionInfo" whenever it is marked
/// dirty.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class SessionInfo {
    [JsonProperty]
    public int count;
    [JsonProperty]
    public DateTime firstSession;
    [JsonProperty]
    public DateTime lastSession;
    [JsonProperty]
    public int experiencePoints;
    /// <summary>
    /// Newtonsoft fills an instance built by the field initializers, so stored JSON without this
    /// member still yields level 1.
    /// </summary>
    [JsonProperty]
    public int experienceLevel = 1;
}
/// <summary>
/// Records a store purchase so that it can wait in receiptQueue and be processed later, including
/// after a restart.
/// </summary>
[System.Diagnostics.DebuggerDisplay("productId = {productId}, purchasePrice = {purchasePrice}{currencyCode} TransactionId = {TransactionId}")]
[JsonObject(MemberSerialization.OptIn)]
public class StoreReceipt {
    [JsonProperty]
    public string productId;
    [JsonProperty]
    public decimal purchasePrice;
    [JsonProperty]
    public int playFabPurchasePrice;
    [JsonProperty]
    public string currencyCode;

    [JsonProperty]
    public string signature;

    /// <summary>
    /// Private, but JsonProperty still makes it part of the stored JSON, so a receipt restored from
    /// the queue keeps its transaction id and payload.
    /// </summary>
    [JsonProperty]
    UnityPurchaseReceipt purchaseReceipt;
    /// <summary>
    /// Not marked JsonProperty, so it is not stored and is only set when a receipt is built from a
    /// Product on the Amazon path.
    /// </summary>
    AmazonPayload amazonPayload;

    /// <summary>
    /// Lets Newtonsoft rebuild queued receipts from PlayerPrefs without needing a Product.
    /// </summary>
    [JsonConstructor]
    protected StoreReceipt() {
    }

    /// <summary>
    /// Parses the Unity receipt JSON once, then reads platform-specific fields out of its Payload.
    /// </summary>
    public StoreReceipt(Product product) {
        Debug.Log("StoreReceipt: " + product.receipt);
        purchaseReceipt   = JsonConvert.DeserializeObject<UnityPurchaseReceipt>(product.receipt);
        productId         = product.definition.storeSpecificId;
        purchasePrice     = product.metadata.localizedPrice;
        // Converts the localized price to hundredths and truncates it: 0.99 gives 99, and 1.999
        // gives 199.
        playFabPurchasePrice = (int)(product.metadata.localizedPrice * 100);
        currencyCode      = product.metadata.isoCurrencyCode;
        // On Amazon the Payload is parsed as an AmazonPayload for ReceiptId and UserId. On Google
        // Play it is parsed as string pairs, and its "signature" entry is kept in the stored
        // field.
        if (SystemInfoManager.IsRuntimeAmazon) {
            amazonPayload   = JsonConvert.DeserializeObject<AmazonPayload>(purchaseReceipt.Payload);
        } else if (SystemInfoManager.IsRunTimeGooglePlay) { 
            var payloadHash = JsonConvert.DeserializeObject<Dictionary<string, string>>(purchaseReceipt.Payload);
            signature       = payloadHash["signature"];
        }
    }

    /// <summary>
    /// Parses the payload again on every read instead of caching the result.
    /// </summary>
    Dictionary<string, string> PayloadHash {
        get {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(purchaseReceipt.Payload);
        }
    }
    /// <summary>
    /// On Google Play this is the "json" entry of the payload, on iPhone the payload string itself,
    /// and on any other platform null.
    /// </summary>
    public string Receipt {
        get {
            if (SystemInfoManager.IsRunTimeGooglePlay) {
                return PayloadHash["json"];
            } else if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.IPhonePlayer)) {
                return purchaseReceipt.Payload;
            } else return null;
        }
    }
    public string Signature {
        get {
            return signature;
        }
    }
    public string TransactionId {
        get {
            return purchaseReceipt.TransactionId;
        }
    }

    /// <summary>
    /// Both Amazon values come from amazonPayload, which only the Product constructor fills on the
    /// Amazon path.
    /// </summary>
    public string ReceiptId {
        get {
            return amazonPayload.receiptId;
        }
    }
    public string UserId {
        get {
            return amazonPayload.userId;
        }
    }

    #region Unity receipt structures
        /// <summary>
        /// Matches the Store, TransactionId and Payload members of the receipt string Unity IAP
        /// puts on a Product.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)] 
        class UnityPurchaseReceipt {
            [JsonProperty]
            public string Store;
            [JsonProperty]
            public string TransactionId;
            [JsonProperty]
            public string Payload;
        }
        /// <summary>
        /// Only the three listed members are read from the Amazon payload; other members in the
        /// JSON are ignored.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)] 
        class AmazonPayload {
            [JsonProperty]
            public bool isSandbox;
            [JsonProperty]
            public string userId;
            [JsonProperty]
            public string receiptId;
        }
    #endregion // Unity receipt structures
}

#endregion // Supporting class infrastructure

/// <summary>
/// Tracks which instances need saving: an instance is dirty exactly when it is a key, and every
/// stored value is true.
/// </summary>
class DirtyObjects {
    /// <summary>
    /// Keys use the default equality of their type, which is reference identity for the lists,
    /// dictionaries and SessionInfo stored here.
    /// </summary>
    Dictionary<object, bool> dirtyObjects = new Dictionary<object, bool>();

    public void Mark(object o) {
        dirtyObjects[o] = true;
    }
    public void Clear(object o) {
        dirtyObjects.Remove(o);
    }
    /// <summary>
    /// Setting false removes the key rather than storing false, so Count always equals the number
    /// of dirty objects.
    /// </summary>
    public bool this[object o] {
        get {
            return dirtyObjects.ContainsKey(o);
        }
        set {
            if (value) {
                dirtyObjects[o] = true;
            } else {
                dirtyObjects.Remove(o);
            }
        }
    }
    /// <summary>
    /// Returns the same result as the indexer getter.
    /// </summary>
    public bool Contains(object o) {
        return dirtyObjects.ContainsKey(o);
    }
    /// <summary>
    /// Equivalent to Count &gt; 0; Save checks Count directly.
    /// </summary>
    public bool IsDirty {
        get {
            return dirtyObjects.Count > 0;
        }
    }
    public int Count {
        get {
            return dirtyObjects.Count;
        }
    }
}

}
