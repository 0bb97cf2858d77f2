/*
 * Connects the game's purchase flows to PlayFab catalog data and the platform store. Real-money
 * purchases go through StoreManager, and the caller gets a PurchaseResult. Coin purchases check
 * funds, price the item from its "CN" virtual-currency entry and buy it through PlayFabManager.
 * Both paths post PurchaseCompletedNotification after a successful purchase, with the purchased
 * catalog item as data and the instance set in Awake as sender. Store product data is requested
 * only after the "playfabLogin" notification fires, because the real-money catalog comes from
 * PlayFab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using Newtonsoft.Json;
using Cribbage;

public class PurchaseManager : MonoBehaviour {

    public const string PurchaseCompletedNotification = "purchaseCompleted";

    /// <summary>
    /// Awake sets this to the most recently awakened instance. It is used only as the sender of
    /// purchase notifications, so it is null until an instance has awoken.
    /// </summary>
    static PurchaseManager sharedManager = null;

    public bool debugMode;

    #region - Unity

    void Awake() {
        sharedManager = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Loading waits for the PlayFab login notification so the store request can use the real-money
    /// catalog. The callbacks chain the catalog fetch and then the store product request, and the
    /// code only acts on an error, which it logs.
    /// </summary>
    void Start () {
        Debug.Log("Loading purchases...");
        StoreManager.sharedManager.debugMode = debugMode;
        NotificationManager.AddObserver("playfabLogin", (n) => {
            PlayFabManager.GetRealMoneyCatalogItems((CatalogItem[] items) => {
                StoreManager.sharedManager.requestProductData(items, (string error, List<StoreProduct> products) => {
                    if (error != null) {
                        Debug.LogError("Error loading purchases: " + error);
                    }
                });
            });
        });
    }

    #endregion

    static void DumpProducts(List<StoreProduct> products) {
        Debug.Log(JsonConvert.SerializeObject(products));
    }

    #region - Statics

    /// <summary>
    /// Reads the purchased item ids held by PlayFabManager; IsPurchased and PreviousPurchaseId both
    /// read the list through this property.
    /// </summary>
    public static List<string> PurchasedItems {
        get {
            return PlayFabManager.PurchasedItems;
        }
    }

    #endregion

    #region - Statics (IAP)

    /// <summary>
    /// Builds ids such as "game.Muggins" for GameMode.Muggins. GetPurchaseItem builds the same form
    /// inline but resolves it through a callback-based PlayFabManager lookup instead of
    /// PlayFabDataStore.
    /// </summary>
    static string GetPurchaseIdentifier(Cribbage.GameMode gameMode) {
        return "game." + gameMode.ToString();
    }

    public static void GetPurchaseItem(Cribbage.GameMode gameMode, Action<CatalogItem> handler) {
        var itemId = "game." + gameMode;
        PlayFabManager.GetDefaultCatalogItem(itemId, handler);
    }
    
    #endregion

    #region - Status Checkers

    const string HasLoggedPreviousPurchaseKey = "pm:hasLoggedPreviousPurchase";

    /// <summary>
    /// Used for pre-get
    /// </summary>
    public static bool IsPurchasable(GameMode gameMode) {
        // Only Muggins and Shotgun return true; every other mode returns false.
        return gameMode == GameMode.Muggins || gameMode == GameMode.Shotgun;
    }

    public static bool IsPurchased(GameMode gameMode) {
        var id = GetPurchaseIdentifier(gameMode);
        return IsPurchased(id);
    }

    /// <summary>
    /// An id counts as purchased if either the PlayFab purchased list or StoreManager reports it,
    /// so either source alone is enough.
    /// </summary>
    public static bool IsPurchased(string id) {
        return PurchasedItems.Contains(id) || StoreManager.IsPurchased(id);
    }

    /// <summary>
    /// Returns the last entry of the purchased list only when the list holds two or more ids. For
    /// example, [a, b, c] gives c, while [a] or an empty list gives null.
    /// </summary>
    public static string PreviousPurchaseId() {
        string id = null;
        var items = PurchasedItems;
        if (items.Count > 1) {
            id = items[items.Count -1];
        }
        return id;
    }

    /// <summary>
    /// Defaults to true when the key has never been written. The false state only appears after a
    /// successful in-app purchase in MakeInAppPurchase writes it.
    /// </summary>
    public static bool HasLoggedPreviousPurchase {
        get {
            if (PlayerPrefs.HasKey(HasLoggedPreviousPurchaseKey)) {
                return PlayerPrefs.GetInt(HasLoggedPreviousPurchaseKey) != 0;
            }
            return true;
        }
        set {
            PlayerPrefs.SetInt(HasLoggedPreviousPurchaseKey, value ? 1 : 0);
        }
    }

    #endregion

    #region - Purchase Items

    /// <summary>
    /// When the store is unavailable, the user sees an error canvas and the handler receives null
    /// from the canvas callback. Otherwise, a missing StoreProduct short-circuits to
    /// ItemUnavailable without contacting the store.
    /// </summary>
    public static void MakeInAppPurchase(string purchaseId, string source, string trigger, Action<PurchaseResult> handler) {
        if (StoreManager.IsStoreAvailable) {
            var sp = StoreManager.GetStoreProduct(purchaseId);
            // The store result is checked in a fixed order: cancellation first, then a pending
            // asynchronous result reported as InProgress, then success. Anything else becomes an
            // InvalidIdentifier error carrying the store's message.
            Action<StorePurchaseResult> storeHandler = (result) => {
                if (result.isCancelled) {
                    handler(PurchaseResult.UserCancelled);
                }
                else if (result.isAsynchronous) {
                    handler(PurchaseResult.InProgress);
                }
                else if (result.isSuccess) {
                    HasLoggedPreviousPurchase = false; // require IAP validation
                    AnalyticsManager.LogPurchase(sp, source, trigger);
                    AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "success", "success", purchaseId);
                    // The notification carries the default-catalog CatalogItem for the id, not the
                    // StoreProduct fetched above.
                    var purchasedItem = PlayFabDataStore.GetItemFromDefaultCatalog(purchaseId);
                    NotificationManager.PostNotification(sharedManager, PurchaseCompletedNotification, purchasedItem);
                    handler(PurchaseResult.Success);
                }
                else {
                    AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "failed", "error", result.ErrorMessage);
                    handler(new PurchaseResult(PurchaseResult.Error.InvalidIdentifier, result.ErrorMessage));
                }
            };
            // The store handler is built before this check but reaches the store only when a
            // product exists.
            if (sp == null) handler(PurchaseResult.ItemUnavailable);
            else StoreManager.sharedManager.purchaseConsumableProduct(purchaseId, storeHandler);
        }
        else {
            ErrorCanvas.Show("The store is not currently available. Please check your store settings", () => {
                handler(null);
            });
        }
    }

    #endregion

    #region - Store Interface
    /////////////////////////////////////////////////
    // IN-APP PURCHASES                            //
    /////////////////////////////////////////////////

    #region - Prices & Costs
    
    public static int CostForQuantity(string itemId, int quantity) {
        CatalogItem item = PlayFabDataStore.GetItemFromDefaultCatalog(itemId);
        return CostForQuantity(item, quantity);
    }

    /// <summary>
    /// The cost is the item's "CN" price times the quantity; for example, 50 × 3 = 150. A null
    /// item, or an item with no "CN" price, gives -1, which Purchase reports as NotConnected.
    /// </summary>
    public static int CostForQuantity(CatalogItem item, int quantity) {
        if (item != null) {
            if (item.VirtualCurrencyPrices.ContainsKey("CN")) {
                return (int)item.VirtualCurrencyPrices["CN"] * quantity;
            }
        }
        return -1;
    }
    #endregion

    #region - Purchase Methods
    public static void Purchase(string itemId, string source, string trigger, Action<PurchaseResult> handler) {
        Purchase(itemId, 1, source, trigger, handler);
    }

    /// <summary>
    /// Funds are checked first, then the cost. A negative cost stops with NotConnected before any
    /// PlayFab request is sent.
    /// </summary>
    public static void Purchase(string itemId, int quantity, string source, string trigger, Action<PurchaseResult> handler) {
        CatalogItem item = PlayFabDataStore.GetItemFromDefaultCatalog(itemId);
        if (!CurrencyManager.HasSufficientFunds(item, quantity)) {
            handler(PurchaseResult.InsufficentFunds);
        }
        else {
            var cost = CostForQuantity(itemId, quantity);
            if (cost < 0) {
                handler(PurchaseResult.NotConnected);
            }
            else {
                // On success the handler gets null rather than a PurchaseResult, and it runs
                // before the completion notification is posted. A failed PlayFab purchase is
                // reported as ItemUnavailable.
                PlayFabManager.PurchaseItem(quantity, itemId, cost, (success) => {
                    if (success) {
                        AnalyticsManager.LogSpentCredits(quantity, item, source, trigger);
                        handler(null);
                        NotificationManager.PostNotification(sharedManager, PurchaseCompletedNotification, item);
                    }
                    else {
                        handler(PurchaseResult.ItemUnavailable);
                    }
                });
            }
        }
    }
    #endregion

    #region - Metadata Methods

    /// <summary>
    /// Only items tagged "GameMode" are read. Their CustomData must be a JSON string map with a
    /// "gameMode" key, or the deserialising or the lookup throws. Untagged items give
    /// GameMode.None.
    /// </summary>
    public static GameMode GetGameMode(CatalogItem item) {
        GameMode gameMode = GameMode.None;
        if (item.Tags.Contains("GameMode")) {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(item.CustomData);
            gameMode = Cribbage.Enums.Parse<GameMode>(dict["gameMode"]);
        }
        return gameMode;
    }

    public static LeagueType GetLeagueType(CatalogItem item) {
        LeagueType leagueType = LeagueType.None;
        // For items tagged "Difficulty", the value is everything after the first dot of ItemId, so
        // "difficulty.X" parses "X". An id without a dot passes the whole id, because IndexOf
        // returns -1 and Substring(0) is the full string.
        if (item.Tags.Contains("Difficulty")) {
            int index = item.ItemId.IndexOf('.');
            var value = item.ItemId.Substring(index + 1);
            leagueType = Cribbage.Enums.Parse<LeagueType>(value);
        }
        return leagueType;
    }

    public static CatalogItem GetCatalogItem(string id) {
        return PlayFabDataStore.GetItemFromDefaultCatalog(id);
    }

    public static CatalogItem GetCatalogItem(GameMode gameMode) {
        return GetCatalogItem(GetPurchaseIdentifier(gameMode));
    }

    /// <summary>
    /// Builds ids of the form "difficulty." followed by GameConfiguration's name for the level, the
    /// same prefix GetLeagueType strips.
    /// </summary>
    public static CatalogItem GetCatalogItem(int difficulty) {
        string id = "difficulty." + GameConfiguration.DifficultyToString(difficulty);
        return GetCatalogItem(id);
    }

    public static bool IsDiscountedItem(CatalogItem item) {
        if (item != null && item.Tags != null) {
            return item.Tags.Contains("Discounted");
        }
        return false;
    }

    /// <summary>
    /// Unlike CostForQuantity, this has no null or missing-key check, so the item must be non-null
    /// and have a "CN" price.
    /// </summary>
    public static int GetCoinCost(CatalogItem item) {
        return (int) item.VirtualCurrencyPrices["CN"];
    }

    /// <summary>
    /// Looks up the store product by ItemId and returns its price string. A null product throws
    /// here, so the store product data must already be present.
    /// </summary>
    public static string GetReadMoneyCost(CatalogItem item) {
        var product = StoreManager.GetStoreProduct(item.ItemId);
        return product.priceString;
    }

    /// <summary>
    /// Null CustomData yields null; otherwise the promo field of the parsed custom data is
    /// returned.
    /// </summary>
    public static string GetItemPromoText(CatalogItem item) {
        string promo = null;
        if (item.CustomData != null) {
            var cd = CatalogItemCustomData.Parse(item.CustomData);
            promo = cd.promo;
        }
        return promo;
    }

    #endregion
    #endregion
}

/// <summary>
/// Describes a purchase outcome for handlers. Error.None means no error, and each static property
/// builds a fresh instance on every read, so changing one result never affects later ones.
/// </summary>
public class PurchaseResult
{
    public enum Error : int
    {
        None = 0,
        InvalidIdentifier,
        NotSupported,
        InsuffientFunds,
        Unavailable,
        NotConnected
    }

    public Error ErrorType;
    public string ErrorMessage;
    public bool isCancelled;
    public bool inProgress;

    /// <summary>
    /// Being private, this constructor is used only by the static properties, and it leaves
    /// ErrorType at None.
    /// </summary>
    PurchaseResult() { }
    public PurchaseResult(Error type, string message)
    {
        ErrorType = type;
        ErrorMessage = message;
    }

    public bool isError { get { return ErrorType != Error.None; } }
    /// <summary>
    /// The inProgress flag is not part of this test, so an InProgress result also reads as a
    /// success, and callers check inProgress first.
    /// </summary>
    public bool isSuccess { get { return !isError && !isCancelled; } }

    public static PurchaseResult InvalidIdentifier { get { return new PurchaseResult(Error.InvalidIdentifier, "Product identifier not found"); } }
    public static PurchaseResult NotConnected { get { return new PurchaseResult(Error.NotConnected, "The internet connection appears to be offline. Try again later."); } }
    public static PurchaseResult NotSupported { get { return new PurchaseResult(Error.InvalidIdentifier, "This feature is not not currently supported"); } }
    public static PurchaseResult InsufficentFunds { get { return new PurchaseResult(Error.InvalidIdentifier, "You have insufficient funds"); } }
    public static PurchaseResult ItemUnavailable { get { return new PurchaseResult(Error.Unavailable, "The product you selected is currently unavailable"); } }
    public static PurchaseResult UserCancelled { get { return new PurchaseResult() { isCancelled = true }; } }
    public static PurchaseResult Success { get { return new PurchaseResult(); } }
    public static PurchaseResult InProgress { get { return new PurchaseResult() { inProgress = true }; } }
}

/// <summary>
/// Opt-in member serialization means only store and id go to or from JSON. The Is* properties
/// compare store against short store codes.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class StoreIdentifier
{
    [JsonProperty]
    public string store;

    [JsonProperty]
    public string id;

    public bool IsAmazon { get { return store == "amzn"; } }
    public bool IsGoogle { get { return store == "goog"; } }
    public bool IsIOS { get { return store == "aapl"; } }
    public bool IsMac { get { return store == "aapl"; } }
    public bool IsWindows { get { return store == "wind"; } }
    public bool IsFacebook { get { return store == "face"; } }
}
