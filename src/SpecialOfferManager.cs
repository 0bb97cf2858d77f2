/*
 * Tracks special offers in the player's PlayFab inventory and loads their asset-bundle visuals. A
 * persistent component waits for login. It then compares the active offers with its known IDs on
 * each inventory-update notification and every 31 frames, and posts a created or expired
 * notification for each change. Static helpers pick the timed offer that expires soonest and
 * download its asset bundle. They pass the loaded prefab to a callback after the download
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using Newtonsoft.Json;

public class SpecialOfferManager : MonoBehaviour {

    public const string OfferCreatedNotification = "OfferCreatedNotification";
    public const string OfferExpiredNotification = "SpecialOfferExpired";

    /// <summary>
    /// Frame counter for Update's throttle; it counts up to 30 and then resets.
    /// </summary>
    private int accumulator;
    /// <summary>
    /// Instance IDs already announced as created; after each UpdateKnownOffers pass it matches the
    /// active set.
    /// </summary>
    private List<string> knownOffers = new List<string>();

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Coroutine that checks the login flag once per frame, so the first comparison and the
    /// inventory observer start only after login.
    /// </summary>
    IEnumerator Start() {
        while(!PlayFabManager.IsLoggedIn) {
            yield return null;
        }
        Initialize();
    }

    private void Initialize() {
        UpdateKnownOffers();
        NotificationManager.AddObserver("pfm:inventoryUpdated", (n) => {
            UpdateKnownOffers();
        });
    }

    void Update() {
        // Trace: calls 1–30 see 0–29 and return; call 31 sees 30, fails the test and falls
        // through, so the comparison runs once every 31 frames.
        if(accumulator++ < 30) {
            return;
        }
        accumulator = 0;
        UpdateKnownOffers();
    }

    /// <summary>
    /// Each unseen active ID is added and announced with its ItemInstance. Any known ID missing
    /// from the active set is then dropped and announced with its ID string.
    /// </summary>
    private void UpdateKnownOffers() {
        ItemInstance[] offers = ActiveOffers;
        Dictionary<string, bool> activeIds = new Dictionary<string, bool>();
        foreach(ItemInstance offer in offers) {
            if(!knownOffers.Contains(offer.ItemInstanceId)) {
                knownOffers.Add(offer.ItemInstanceId);
                NotificationManager.PostNotification(this, OfferCreatedNotification, offer);
            }
            activeIds[offer.ItemInstanceId] = true;
        }

        // Every active ID is in knownOffers by now, so equal counts mean nothing expired. Example:
        // known {a,b} and active {b,c} adds c, giving 3 known against 2 active, so a expires.
        if(offers.Length != knownOffers.Count) {
            // Expired IDs are collected first because removing from knownOffers inside the foreach
            // over it would throw.
            List<string> expiredIds = new List<string>();
            foreach(string offerId in knownOffers) {
                if(!activeIds.ContainsKey(offerId)) {
                    expiredIds.Add(offerId);
                }
            }
            foreach(string offerId in expiredIds) {
                knownOffers.Remove(offerId);
                NotificationManager.PostNotification(this, OfferExpiredNotification, offerId);
            }
        }
    }

    public static bool HasPurchased {
        get {
            return PurchaseManager.IsPurchased("iap.specialoffer.small");
        }
    }

    /// <summary>
    /// True when either game's unlock is present but its purchase is not.
    /// </summary>
    private bool IsPurchasableContentAvailable {
        get {
            bool result = false;                
            if(UnlockManager.IsUnlocked("locked.muggins") && !PurchaseManager.IsPurchased("game.Muggins")) {
                result = true;
            }

            if(UnlockManager.IsUnlocked("locked.shotgun") && !PurchaseManager.IsPurchased("game.Shotgun")) {
                result = true;
            }
            return result;
        }
    }

    /// <summary>
    /// Among timed-offer catalog items whose expiration is still in the future, returns the one
    /// that expires first. Ties keep the earlier list entry, and null means none qualify.
    /// </summary>
    private static ItemInstance EarliestTimedOffer {
        get {
            ItemInstance result = null;
            for(int i = 0; i < PlayFabManager.Offers.Count; i++) {
                ItemInstance offer = PlayFabManager.Offers[i];
                CatalogItem catalogItem = PlayFabManager.CatalogItemForOffer(offer);
                if(catalogItem.ItemClass == "TimedSpecialOffer" && offer.Expiration.HasValue && offer.Expiration.Value > DateTime.UtcNow) {
                    if(result == null || result.Expiration.Value > offer.Expiration.Value) {
                        result = offer;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Instantiates the loaded prefab and sets its button's item to the soonest-expiring timed
    /// offer; the button is null when no prefab loaded.
    /// </summary>
    public static void GetMainMenuCard(Action<string, StoreSpecialOfferButton> handler) {
        GetMainMenuCardPrefab((offerId, prefab) => {
            StoreSpecialOfferButton button = null;
            if(prefab) {
                GameObject card = Instantiate<GameObject>(prefab);
                button = card.GetComponent<StoreSpecialOfferButton>();
                button.itemInstance = EarliestTimedOffer;
            }
            handler(offerId, button);
        });
    }

    /// <summary>
    /// With no timed offer the handler gets (null, null) at once. Otherwise it runs after the
    /// bundle download with the catalog ItemId and a prefab, which stays null if the bundle or path
    /// is missing.
    /// </summary>
    public static void GetMainMenuCardPrefab(Action<string, GameObject> handler) {
        ItemInstance offer = EarliestTimedOffer;
        if(offer != null) {
            GameObject cardPrefab = null;
            CatalogItem offerItem = PlayFabManager.CatalogItemForOffer(offer);
            PlayFab.OfferCustomData customData = JsonConvert.DeserializeObject<PlayFab.OfferCustomData>(offerItem.CustomData);
            PlayFabManager.GetAssetBundle(customData.assetBundleKey, (assetBundle) => {
                Debug.Log("TimedSpecialOfferDialog.Start: Download Finished");
                if(assetBundle != null) {
                    string assetPath = AssetBundleExtensions.FindAssetPath(assetBundle, customData.mainMenuPrefabPath);
                    if(assetPath != null) {
                        cardPrefab = assetBundle.LoadAsset<GameObject>(assetPath);
                    }
                    else {
                        Debug.LogError("Could not load special offer prefab");
                    }
                }
                if(handler != null) {
                    handler(offerItem.ItemId, cardPrefab);
                }
            });
        }
        else if(handler != null) {
            handler(null, null);
        }
    }

    /// <summary>
    /// If the configured popper path is not found, the Poppers/DefaultPopper path is tried. The
    /// handler still runs with a null prefab on failure.
    /// </summary>
    public static void GetPopperPrefab(ItemInstance itemInstance, Action<string, GameObject> handler) {
        GameObject prefab = null;
        CatalogItem offerItem = PlayFabManager.CatalogItemForOffer(itemInstance);
        PlayFab.OfferCustomData customData = PlayFab.OfferCustomData.Parse(offerItem.CustomData);
        PlayFabManager.GetAssetBundle(customData.assetBundleKey, (assetBundle) => {
            Debug.Log("TimedSpecialOfferDialog.Start: Download Finished");
            if(assetBundle != null) {
                string assetPath = AssetBundleExtensions.FindAssetPath(assetBundle, customData.popperPrefabPath);
                if(assetPath == null) {
                    assetPath = AssetBundleExtensions.FindAssetPath(assetBundle, "Poppers/DefaultPopper");
                }
                if(assetPath != null) {
                    prefab = assetBundle.LoadAsset<GameObject>(assetPath);
                }
                if(prefab == null) {
                    Debug.LogErrorFormat("Could not load popper prefab: {0}", itemInstance.ItemId);
                }
            }
            if(handler != null) {
                handler(offerItem.ItemId, prefab);
            }
        });
    }

    public static bool HasAvailableOffers {
        get {
            return EarliestTimedOffer != null;
        }
    }

    /// <summary>
    /// Offers with no expiration count as active; otherwise the expiration, converted to UTC, must
    /// be later than now.
    /// </summary>
    public static ItemInstance[] ActiveOffers {
        get {
            List<ItemInstance> offers = PlayFabManager.Offers.FindAll((item) => {
                if(!item.Expiration.HasValue) {
                    return true;
                }
                if(item.Expiration.Value.ToUniversalTime() > DateTime.UtcNow) {
                    return true;
                }
                return false;
            });
            return offers.ToArray();
        }
    }
}
