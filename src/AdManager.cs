/*
 * Runs interstitial and rewarded video ads through the MoPub plugin from one persistent
 * MonoBehaviour, which the static API reaches through sharedManager. Interstitials follow a small
 * state machine. A request sets RequestingAd, the loaded or failed callback sets AdAvailable or
 * AdFailed, and a dismissal sets AdComplete; Update requests again once nextCheckTime has passed.
 * Rewarded videos are tracked per ad unit in loadedIncentivizedAds, which the plugin callbacks set
 * and clear. At startup the auto-load units are requested one at a time, each load or failure
 * callback starting the next. Show calls keep the caller's completion handler until the matching
 * plugin event fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Notification names posted through NotificationManager so other objects can react to ad
    /// events.
    /// </summary>
    public const string InterstitialAdCompleted = "interstitialAdCompleted";
    public const string RewardedVideoDisplayed = "rewardedVideoDisplayed";
    public const string RewardedVideoCompleted = "rewardedVideoCompleted";
    public const string RewardedVideoDismissed = "rewardedVideoDismissed";
    public const string RewardedVideoLoadedNotification = "rewardedVideoLoaded";

    /// <summary>
    /// Each value except Unknown maps to an ad unit id through AdIdentifierForLocation;
    /// LocationForAdIdentifier maps ids back.
    /// </summary>
    public enum RewardedAdLocation {
        Unknown,
        XPBonusOffer,
        Coins,
        GoldenHand,
        LevelUp,
        CompleteRecharge,
        Test,
    }

    public bool debugMode;
    public bool skipSessionCheck;
    /// <summary>
    /// Used as the minimum gap measured from lastDisplayTime in CanShowNewInterstitial, and as the
    /// delay before a new request after a dismissal.
    /// </summary>
    public float minSecondsBetweenInterstitials = 15f;

	/// <summary>
	/// Set in Awake; the static methods assume it is not null, except ShowInterstitialAd and
	/// DebugLog, which check.
	/// </summary>
	static AdManager sharedManager;
	
	/// <summary>
	/// UTC time of the last show call; MinValue lets the first interstitial pass the time check.
	/// </summary>
	DateTime lastDisplayTime = DateTime.MinValue;
	
	/// <summary>
	/// Tracks only the interstitial flow and starts as Initializing, the enum default.
	/// </summary>
	State currentState;
	/// <summary>
	/// Time.time after which Update may request again; it is read only in the AdFailed and
	/// AdComplete states.
	/// </summary>
	float nextCheckTime;
	
	/// <summary>
	/// Held from a show call until dismissal, then called once and cleared.
	/// </summary>
	Action interstitialCompletionHandler;
    /// <summary>
    /// Set by ShowIncentivizedAd and called with the reward amount by the reward event, then
    /// cleared.
    /// </summary>
    Action<bool, int> incentivizedCompletionHandler;

    /// <summary>
    /// Auto-load units still waiting to be requested; null means the queue has not been built yet.
    /// </summary>
    List<string> rewardedVideosToPrepare;
    /// <summary>
    /// A unit reads true only between its load callback and a show, close, expire or failure
    /// callback; a missing key reads as not loaded.
    /// </summary>
    Dictionary<string, bool> loadedIncentivizedAds = new Dictionary<string, bool>();

    enum State {
        Initializing,
        RequestingAd,
        AdAvailable,
        AdComplete,
        AdFailed
    }

    /// <summary>
    /// The last instance to wake becomes the shared one; DontDestroyOnLoad keeps it across scene
    /// loads.
    /// </summary>
    void Awake() {
        sharedManager = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        DebugLog("Starting");

        MoPubManager.onInterstitialClickedEvent += InterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;
        MoPubManager.onInterstitialExpiredEvent += InterstitialExpired;
        MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
        MoPubManager.onInterstitialLoadedEvent += InterstitialLoaded;
        MoPubManager.onInterstitialShownEvent += InterstitialShown;

        // On close, an auto-load unit is requested again (it is also requested when shown), so
        // another video can be ready.
        MoPubManager.onRewardedVideoClosedEvent += (string adUnitId) => {
            DebugLog("RewardedVideoClosedEvent");
            NotificationManager.PostNotification(RewardedVideoDismissed);

            if (IsAutoLoadRewardedAd(adUnitId))
                MoPub.requestRewardedVideo(adUnitId, getMediationSettings());
            loadedIncentivizedAds[adUnitId] = false;
        };
        MoPubManager.onRewardedVideoExpiredEvent += (string adUnitId) => {
            DebugLog("RewardedVideoExpiredEvent");
            loadedIncentivizedAds[adUnitId] = false;
        };
        // A failed load still advances the startup queue, so one failing unit does not stop the
        // rest from being requested.
        MoPubManager.onRewardedVideoFailedEvent += (string adUnitId) => {
            DebugLog("RewardedVideoFailedEvent: " + adUnitId);
            loadedIncentivizedAds[adUnitId] = false;
            PrepareRewardedVideos();
        };
        MoPubManager.onRewardedVideoFailedToPlayEvent += (string adUnitId) => {
            DebugLog("RewardedVideoFailedToPlayEvent");
            loadedIncentivizedAds[adUnitId] = false;
        };
        MoPubManager.onRewardedVideoLeavingApplicationEvent += (string adUnitId) => {
            DebugLog("RewardedVideoLeavingApplicationEvent");
            loadedIncentivizedAds[adUnitId] = false;
        };
        // Advancing the queue here keeps the startup requests in sequence: the next unit is
        // requested only after this one loads or fails.
        MoPubManager.onRewardedVideoLoadedEvent += (string adUnitId) => {
			DebugLog("RewardedVideoLoadedEvent: " + adUnitId);
			loadedIncentivizedAds[adUnitId] = true;
            PrepareRewardedVideos();

            NotificationManager.PostNotification(this, RewardedVideoLoadedNotification, LocationForAdIdentifier(adUnitId)); 
        };
        // The amount from the plugin is cast to int and passed with success true to the handler
        // stored by ShowIncentivizedAd.
        MoPubManager.onRewardedVideoReceivedRewardEvent += (MoPubManager.RewardedVideoData rewardData) => {
            DebugLog("RewardedVideoReceivedRewardEvent");

            NotificationManager.PostNotification(RewardedVideoCompleted);

            incentivizedCompletionHandler(true, (int)rewardData.amount);
            incentivizedCompletionHandler = null;
        };
        // The unit is marked spent as soon as it is shown, so HasRewardedVideo reports false until
        // it loads again.
        MoPubManager.onRewardedVideoShownEvent += (string adUnitId) => {
            DebugLog("RewardedVideoShownEvent");
            NotificationManager.PostNotification(RewardedVideoDisplayed);

            loadedIncentivizedAds[adUnitId] = false;
            if (IsAutoLoadRewardedAd(adUnitId))
                MoPub.requestRewardedVideo(adUnitId, getMediationSettings());
            Time.timeScale = 1f;
        };

        Initialize();
    }

    /// <summary>
    /// Builds a new list from the configured zones on every call just to test membership.
    /// </summary>
    static bool IsAutoLoadRewardedAd(string adUnitId) {
        List<string> autoLoadedAds = new List<string>(MoPubConfiguration.AutoLoadRewardedZones);
        return autoLoadedAds.Contains(adUnitId);
    }
    
    /// <summary>
    /// AdAvailable is the state that HasInterstitial and _ShowInterstitialAd require.
    /// </summary>
    public void InterstitialLoaded(string adUnitId) {
        currentState = State.AdAvailable;
        AnalyticsManager.Log_Ads_RequestAd(true);
        DebugLog("Interstitial loaded");
    }
    public void InterstitialExpired(string adUnitId) {
        DebugLog("Interstitial expired");
    }
    /// <summary>
    /// After a failed request, Update waits 10 seconds before requesting again.
    /// </summary>
    public void InterstitialFailed(string adUnitId) {
        nextCheckTime = Time.time + 10f;
        currentState = State.AdFailed;
        AnalyticsManager.Log_Ads_RequestAd(false);
        DebugLog("Interstitial failed");
    }
    public void InterstitialShown(string adUnitId) {
        DebugLog("Interstitial shown");
    }
    public void InterstitialClicked(string adUnitId) {
        DebugLog("Interstitial clicked");
    }

    /// <summary>
    /// The next request waits minSecondsBetweenInterstitials through Update. The stored handler
    /// runs before InterstitialAdCompleted is posted.
    /// </summary>
    public void InterstitialDismissed(string adUnitId) {
        DebugLog("Interstitial dismissed");
        nextCheckTime = Time.time + this.minSecondsBetweenInterstitials;
        currentState = State.AdComplete;
        
        if(this.interstitialCompletionHandler != null) {
            this.interstitialCompletionHandler();
            this.interstitialCompletionHandler = null;
        }
        NotificationManager.PostNotification(InterstitialAdCompleted);
    }

	/// <summary>
	/// Stays silent until sharedManager exists and debugMode is on, so messages logged before Awake
	/// are dropped.
	/// </summary>
	static void DebugLog(string s) {
        if(sharedManager != null && sharedManager.debugMode) 
    		Debug.Log(s);
	}

	/// <summary>
	/// Whenever no ad is shown, the handler runs before this returns, so the caller can continue in
	/// it; when an ad is shown, it runs on dismissal instead.
	/// </summary>
	public static void ShowInterstitialAd(Action completionHandler) {
		if(sharedManager != null)
		{
			
			if(CanShowNewInterstitial()) {
                AnalyticsManager.Log_Ads_DisplayAttempt(true);
				DebugLog("Showing Interstitial Ads");
				sharedManager._ShowInterstitialAd(completionHandler);
			} else {
                AnalyticsManager.Log_Ads_DisplayAttempt(false);
                completionHandler();
			}
		} else {
			DebugLog("Interstitial Ads not enabled");
            completionHandler();
		}
	}

    static string AdIdentifierForLocation(RewardedAdLocation location) {
        switch(location) {
            case RewardedAdLocation.XPBonusOffer:
                return MoPubConfiguration.XpBonusOffer;
            case RewardedAdLocation.Coins:
                return MoPubConfiguration.CoinOffer;
            case RewardedAdLocation.Test:
                return MoPubConfiguration.TestOffer;
            case RewardedAdLocation.CompleteRecharge:
                return MoPubConfiguration.RechargeOffer;
            case RewardedAdLocation.GoldenHand:
                return MoPubConfiguration.GoldenHandOffer;
            case RewardedAdLocation.LevelUp:
                return MoPubConfiguration.LevelUpOffer;
            default:
                return null;
        }
    }

    /// <summary>
    /// Compares the id against each configured unit in turn. The first match wins, and an id that
    /// matches none gives Unknown.
    /// </summary>
    static RewardedAdLocation LocationForAdIdentifier(string adIdentifier) {
        if(adIdentifier == MoPubConfiguration.XpBonusOffer) {
            return RewardedAdLocation.XPBonusOffer;
        } else if(adIdentifier == MoPubConfiguration.CoinOffer) {
            return RewardedAdLocation.Coins;
        } else if(adIdentifier == MoPubConfiguration.TestOffer) {
            return RewardedAdLocation.Test;
        } else if(adIdentifier == MoPubConfiguration.RechargeOffer) {
            return RewardedAdLocation.CompleteRecharge;
        } else if(adIdentifier == MoPubConfiguration.GoldenHandOffer) {
            return RewardedAdLocation.GoldenHand;
        } else if(adIdentifier == MoPubConfiguration.LevelUpOffer) {
            return RewardedAdLocation.LevelUp;
        }
        return RewardedAdLocation.Unknown;
    }
	
	/// <summary>
	/// In the editor the handler gets success with amount 1 and no ad is shown. Otherwise it gets
	/// (false, 0) when the location has no unit or no loaded video, and is stored for the reward
	/// event when a video is shown.
	/// </summary>
	public static void ShowIncentivizedAd(RewardedAdLocation location, Action<bool,int> completionHandler) 
	{
        if(SystemInfoManager.IsRuntimeEditor) {
            // pretend it worked
            completionHandler(true, 1);
            return;
        }

        string identifier = AdIdentifierForLocation(location);
        if(identifier == null) {
            Debug.LogError("Invalid ad location found");
            completionHandler(false, 0);
            return;
        }

		if(!AdManager.HasIncentivizedAd(identifier))
		{
			DebugLog("No incentivizied ad available");
            if(completionHandler != null)
    			completionHandler(false, 0);
		} else {
			sharedManager.incentivizedCompletionHandler = completionHandler;
			DebugLog("Showing Incentivized");
            sharedManager.ShowRewardedVideo(identifier);
		}
	}

    /// <summary>
    /// A location without a unit maps to null, which HasRewardedVideo reports as not loaded.
    /// </summary>
    public static bool HasIncentivizedAd(RewardedAdLocation location) {
        string identifier = AdIdentifierForLocation(location);
        return sharedManager.HasRewardedVideo(identifier);
    }

    static bool HasIncentivizedAd(string identifier) {
        return sharedManager.HasRewardedVideo(identifier);
    }
    
    public static bool HasInterstitial() {
        return sharedManager.currentState == State.AdAvailable;
    }
    
    void Initialize() {
        _initialize();
    }

    /// <summary>
    /// Nothing is requested when AllowDisplayAds is off, or during the first session unless
    /// skipSessionCheck is set. With SessionCount 1 the request is skipped; with 2 it goes ahead.
    /// </summary>
    public static void PrepareInterstitial() {
        if(!AppController.AllowDisplayAds) {
            DebugLog("PrepareInterstitial: Interstitials disabled by PlayerStateManager");
            return;
        }
        DebugLog("PrepareInterstitial");
        if(sharedManager.skipSessionCheck || SessionManager.SessionCount > 1) {
            sharedManager._requestInterstitialAd();
        } else {
            DebugLog("Skipping interstitial in session: " + SessionManager.SessionCount);
        }
	}

    
    /// <summary>
    /// Passes only when display ads are allowed, more than minSecondsBetweenInterstitials seconds
    /// have passed since the last show, and an interstitial is loaded. With the default of 15,
    /// exactly 15 seconds still fails.
    /// </summary>
    static bool CanShowNewInterstitial() {
        if(AppController.AllowDisplayAds) {
            var timeSinceDisplay = (DateTime.UtcNow - sharedManager.lastDisplayTime);
                                    
            float secondsSinceLastAd = (float)timeSinceDisplay.TotalSeconds;
            
            if(secondsSinceLastAd <= sharedManager.minSecondsBetweenInterstitials) {
                DebugLog("Too soon to show new ad");
                return false;
            }
            
            if(!HasInterstitial()) {
                DebugLog("No display ads available");
                return false;
            }
            return true;
            
        }
        
        DebugLog("Display ads disallowed");
        return false;
    }

    /// <summary>
    /// The first call initializes rewarded video, fills the queue from AutoLoadRewardedZones and
    /// recurses once to request the first unit. Each later call removes and requests the next unit.
    /// With three zones, the first is requested here, its load or failure callback requests the
    /// second, and so on until the queue is empty.
    /// </summary>
    void PrepareRewardedVideos() {
        if(rewardedVideosToPrepare == null) {
            MoPub.initializeRewardedVideo();
            rewardedVideosToPrepare = new List<string>(MoPubConfiguration.AutoLoadRewardedZones);
            PrepareRewardedVideos();
        } else if(rewardedVideosToPrepare.Count > 0) {
            string nextAdUnit = rewardedVideosToPrepare[0];
            rewardedVideosToPrepare.RemoveAt(0);
            DebugLog("PrepareRewardedVideos: " + nextAdUnit);
            loadedIncentivizedAds[nextAdUnit] = false;
            MoPub.requestRewardedVideo(nextAdUnit, getMediationSettings());
        } else {
            DebugLog("All rewarded videos finished initialization");
        }
    }

    public static void LoadRewardedVideo(RewardedAdLocation location) {
        LoadRewardedVideos(location);
    }

    /// <summary>
    /// Requests each location directly, outside the startup queue. A location with no unit, such as
    /// Unknown, is logged and skipped.
    /// </summary>
    public static void LoadRewardedVideos(params RewardedAdLocation[] locations) {
        for(int i = 0; i < locations.Length; i++) {
            string identifier = AdIdentifierForLocation(locations[i]);
            if(identifier == null) {
                Debug.LogErrorFormat("Could not find rewarded video identifier for location: {0}", locations[i].ToString());
            } else {
                MoPub.requestRewardedVideo(identifier, getMediationSettings());
            }
        }
    }

    /// <summary>
    /// A null identifier or an unknown unit reports false.
    /// </summary>
    bool HasRewardedVideo(string identifier) {
        bool isLoaded = false;
        if(identifier != null)
            loadedIncentivizedAds.TryGetValue(identifier, out isLoaded);
        return isLoaded;
	}
	
	void ShowRewardedVideo(string identifier) {
        MoPub.showRewardedVideo(identifier);
	}
	
	/// <summary>
	/// A new settings list is built for each request. On iPhone and Android it holds one network
	/// entry that turns off that network's dialogs; on other platforms the list is empty.
	/// </summary>
	static List<MoPubMediationSetting> getMediationSettings() {
        MoPubMediationSetting adColonySettings = new MoPubMediationSetting( "AdColony" ); // or "Unity Ads" or "Vungle"
        var settings = new List<MoPubMediationSetting>();
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            adColonySettings.Add( "showPrePopup", false );
		    adColonySettings.Add( "showPostPopup", false );
            
		    settings.Add( adColonySettings );
        } else if(Application.platform == RuntimePlatform.Android) {
            adColonySettings.Add( "withConfirmationDialog", false );
            adColonySettings.Add( "withResultsDialog", false );

            settings.Add(adColonySettings);
        }
                    
        return settings;
    }

    /// <summary>
    /// Retries only on device, and only after a failure or a completed ad; Initializing and
    /// RequestingAd do not trigger a request here.
    /// </summary>
    void Update() {
        if(!SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) return;

        if(currentState == State.AdFailed || currentState == State.AdComplete) {
            if(Time.time > nextCheckTime) {
                DebugLog("Update: reloading ad");
                PrepareInterstitial();
            }
        }
    }

    /// <summary>
    /// Does nothing off device, so in the editor no ad ever loads and the interstitial state stays
    /// Initializing.
    /// </summary>
    void _initialize() {
        if(SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {
            MoPub.loadInterstitialPluginsForAdUnits(MoPubConfiguration.AllInterstitialZones);
            MoPub.loadRewardedVideoPluginsForAdUnits(MoPubConfiguration.AllRewardedZones);
            MoPub.initializeRewardedVideo();
            PrepareInterstitial();
            PrepareRewardedVideos();
        }
    }
    
    /// <summary>
    /// Prevents double requests: no new request is made while one is pending or an ad is already
    /// loaded.
    /// </summary>
    void _requestInterstitialAd() {
        if(currentState == State.AdAvailable || currentState == State.RequestingAd) {
            return;
        }
        DebugLog("Requesting Interstitial: " + MoPubConfiguration.GameInterstitial);
        currentState = State.RequestingAd;
        MoPub.requestInterstitialAd(MoPubConfiguration.GameInterstitial);
    }
    
    
    /// <summary>
    /// The state stays AdAvailable until the dismissal callback sets AdComplete. lastDisplayTime is
    /// taken when the show call is made, not from the shown callback.
    /// </summary>
    void _ShowInterstitialAd(Action completionHandler) {
        if(currentState != State.AdAvailable || !SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {
            DebugLog("Skipping show: " + currentState.ToString());
            if(completionHandler != null)
                completionHandler();
            return;
        }

        this.interstitialCompletionHandler = completionHandler;

        MoPub.showInterstitialAd(MoPubConfiguration.GameInterstitial);
        DebugLog("Setting lastDisplayTime");
        lastDisplayTime = DateTime.UtcNow;
    }
}
