/*
 * Resolves one ad unit id string per named ad placement for the current store, platform and device
 * class, and hands out those ids alone or grouped into rewarded and interstitial lists. The static
 * constructor fills one lookup table once, before any property is first read. Each property then
 * goes through GetValue. The group properties re-read AppController.AllowDisplayAds on every call,
 * so only the interstitial part of each list follows that flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

internal class MoPubConfiguration
{
    #region Test

    private const string INTERSTITIAL_GAME = "gameStart";
    private const string OFFER_XP_BONUS = "xpBonusOffer";
    private const string OFFER_COINS = "coinOffer";
    private const string TEST_LOCATION = "testLocation";
    private const string OFFER_LEVELUP_COINS = "levelUpCoins";
    private const string OFFER_GoldenHand = "goldenHand";
    private const string OFFER_RECHARGE = "recharge";

    /// <summary>
    /// Key is one of the placement constants above. It stays null when none of the platform checks
    /// in the static constructor matches.
    /// </summary>
    private static Dictionary<string, string> identifiers;

    /// <summary>
    /// Runs once, before the first access to any static member, so the SystemInfoManager flags are
    /// read only at that moment. Later changes to them are not picked up.
    /// </summary>
    static MoPubConfiguration ()
    {
        // The branches are tried in order and the first true flag wins. Within a branch, IsPhone
        // picks the phone or the tablet id for each placement.
        if (SystemInfoManager.IsAmazonStore) {
            identifiers = new Dictionary<string, string> () {
                { INTERSTITIAL_GAME, SystemInfoManager.IsPhone ? "YOUR_AMAZON_PHONE_GAME_START_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_GAME_START_AD_UNIT_ID" },
                { OFFER_XP_BONUS, SystemInfoManager.IsPhone ? "YOUR_AMAZON_PHONE_XP_BONUS_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_XP_BONUS_AD_UNIT_ID" },
                { OFFER_COINS, SystemInfoManager.IsPhone ? "YOUR_AMAZON_PHONE_COINS_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_COINS_AD_UNIT_ID" },
                { OFFER_GoldenHand, SystemInfoManager.IsPhone ? "YOUR_AMAZON_PHONE_GOLDEN_HAND_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_GOLDEN_HAND_AD_UNIT_ID" },
                { OFFER_LEVELUP_COINS, SystemInfoManager.IsPhone ?  "YOUR_AMAZON_PHONE_LEVELUP_COINS_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_LEVELUP_COINS_AD_UNIT_ID" },
                { OFFER_RECHARGE, SystemInfoManager.IsPhone ? "YOUR_AMAZON_PHONE_RECHARGE_AD_UNIT_ID" : "YOUR_AMAZON_TABLET_RECHARGE_AD_UNIT_ID" }
            };
        } else if (SystemInfoManager.IsGooglePlay) {
            identifiers = new Dictionary<string, string> () {
                { INTERSTITIAL_GAME, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_GAME_START_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_GAME_START_AD_UNIT_ID" },
                { OFFER_XP_BONUS, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_XP_BONUS_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_XP_BONUS_AD_UNIT_ID" },
                { OFFER_COINS, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_COINS_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_COINS_AD_UNIT_ID" },
                { OFFER_GoldenHand, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_GOLDEN_HAND_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_GOLDEN_HAND_AD_UNIT_ID" },
                { OFFER_LEVELUP_COINS, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_LEVELUP_COINS_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_LEVELUP_COINS_AD_UNIT_ID" },
                { OFFER_RECHARGE, SystemInfoManager.IsPhone ? "YOUR_GOOGLE_PHONE_RECHARGE_AD_UNIT_ID" : "YOUR_GOOGLE_TABLET_RECHARGE_AD_UNIT_ID" }
            };
        } else if (SystemInfoManager.IsBuildIOS) {
            identifiers = new Dictionary<string, string>() {
                { INTERSTITIAL_GAME, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_GAME_START_AD_UNIT_ID" : "YOUR_IOS_TABLET_GAME_START_AD_UNIT_ID" },
                { OFFER_XP_BONUS, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_XP_BONUS_AD_UNIT_ID" : "YOUR_IOS_TABLET_XP_BONUS_AD_UNIT_ID" },
                { OFFER_COINS, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_COINS_AD_UNIT_ID" : "YOUR_IOS_TABLET_COINS_AD_UNIT_ID" },
                { OFFER_GoldenHand, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_GOLDEN_HAND_AD_UNIT_ID" : "YOUR_IOS_TABLET_GOLDEN_HAND_AD_UNIT_ID" },
                { OFFER_LEVELUP_COINS, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_LEVELUP_COINS_AD_UNIT_ID" : "YOUR_IOS_TABLET_LEVELUP_COINS_AD_UNIT_ID" },
                { OFFER_RECHARGE, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_RECHARGE_AD_UNIT_ID" : "YOUR_IOS_TABLET_RECHARGE_AD_UNIT_ID" },
                { TEST_LOCATION, "YOUR_IOS_TEST_LOCATION_AD_UNIT_ID" }
            };
        } else if (SystemInfoManager.IsRuntimeEditor) {
            // This branch ignores IsPhone and has no TEST_LOCATION entry, so TestOffer returns
            // null here.
            identifiers = new Dictionary<string, string>() {
                { INTERSTITIAL_GAME, "YOUR_IOS_PHONE_GAME_START_AD_UNIT_ID" },
                    { OFFER_XP_BONUS, "YOUR_IOS_PHONE_XP_BONUS_AD_UNIT_ID" },
                    { OFFER_COINS, "YOUR_IOS_PHONE_COINS_AD_UNIT_ID" },
                    { OFFER_LEVELUP_COINS, "YOUR_IOS_PHONE_COINS_AD_UNIT_ID" },
                    { OFFER_RECHARGE, "YOUR_IOS_PHONE_COINS_AD_UNIT_ID" },
                    { OFFER_GoldenHand, "YOUR_IOS_PHONE_COINS_AD_UNIT_ID" }
            };
        }

        // When no branch matched, this logs the serialized null instead of a table.
        Debug.Log ("MoPubConfiguration: " + JsonConvert.SerializeObject (identifiers));
    }

    /// <summary>
    /// Returns null when the table was never built or the key is absent. TryGetValue leaves val at
    /// the string default, null, on a miss.
    /// </summary>
    static string GetValue (string id)
    {
        string val = null;
        if (identifiers != null) {
            identifiers.TryGetValue (id, out val);
        }
        return val;
    }

    public static string GameInterstitial {
        get {
            return GetValue (INTERSTITIAL_GAME);
        }
    }

    public static string XpBonusOffer {
        get {
            return GetValue (OFFER_XP_BONUS);
        }
    }

    public static string CoinOffer {
        get {
            return GetValue (OFFER_COINS);
        }
    }

    /// <summary>
    /// Only the iOS branch maps TEST_LOCATION, so this is null on every other platform.
    /// </summary>
    public static string TestOffer {
        get {
            return GetValue (TEST_LOCATION);
        }
    }

    public static string LevelUpOffer {
        get {
            return GetValue (OFFER_LEVELUP_COINS);
        }
    }

    public static string RechargeOffer {
        get {
            return GetValue (OFFER_RECHARGE);
        }
    }

    public static string GoldenHandOffer {
        get {
            return GetValue (OFFER_GoldenHand);
        }
    }

    /// <summary>
    /// Builds a new array on every read, so a caller may change it without affecting others.
    /// Entries can be null when a placement has no id. For example, with ads allowed this gives six
    /// entries: five rewarded ids and then the game-start id. With ads disallowed it gives five.
    /// </summary>
    public static string[] AllZones {
        get {
            var zones = new List<string> ();
            zones.Add (XpBonusOffer);
            zones.Add (CoinOffer);
            zones.Add (LevelUpOffer);
            zones.Add (GoldenHandOffer);
            zones.Add (RechargeOffer);

            // Read on each call, so toggling AllowDisplayAds changes the next result without
            // re-running the static constructor.
            if (AppController.AllowDisplayAds) {
                zones.Add (GameInterstitial);
            } else {
                Debug.Log ("Interstitials disabled by PlayerStateManager");
            }
            return zones.ToArray ();
        }
    }

    /// <summary>
    /// Holds zero or one entry: the game-start id, only while AllowDisplayAds is true.
    /// </summary>
    public static string[] AllInterstitialZones {
        get {
            var zones = new List<string> ();
            if (AppController.AllowDisplayAds) {
                zones.Add (GameInterstitial);
            } else {
                Debug.Log ("Interstitials disabled by PlayerStateManager");
            }
            return zones.ToArray ();
        }
    }

    /// <summary>
    /// Uses the same five rewarded ids, in the same order, that begin AllZones. It does not depend
    /// on AllowDisplayAds.
    /// </summary>
    public static string[] AllRewardedZones {
        get {
            var zones = new List<string> { XpBonusOffer, CoinOffer, LevelUpOffer, GoldenHandOffer, RechargeOffer };
            return zones.ToArray ();
        }
    }

    /// <summary>
    /// A two-entry subset of AllRewardedZones covering the XP bonus and coin placements. Either
    /// entry may be null if its id is missing.
    /// </summary>
    public static string[] AutoLoadRewardedZones {
        get {
            var zones = new List<string> { XpBonusOffer, CoinOffer };
            return zones.ToArray ();
        }
    }

    #endregion
}
