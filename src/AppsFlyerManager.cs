/*
 * Reports app launches, purchases and ad revenue to AppsFlyer from one component that persists
 * across scenes. Unity lifecycle calls (Start, OnApplicationPause) and the static TrackRichEvent
 * are forwarded to a lazily created AppsFlyerImpl, which configures the SDK in its Start and
 * subscribes to store purchases. Start also subscribes to ad-completion notifications from
 * NotificationManager and turns them into revenue events priced from PlayFab title data.
 */
using System.Collections.Generic;
using PlayFab;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerManager : MonoBehaviour {
	const string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	
	// ~~ Lifecycle
	void Awake() {
		// Keeps the object alive across scene loads so its notification observers stay registered.
		DontDestroyOnLoad(gameObject);
	}
	
	static AppsFlyerImpl s_sharedManager = null;
	/// <summary>
	/// Created on the first access from any static or lifecycle method; later calls reuse the same
	/// instance.
	/// </summary>
	private static AppsFlyerImpl sharedManager {
		get {
			// Created on first use; it is always the Android implementation.
			if(s_sharedManager == null) {
				s_sharedManager = new AppsFlyerAndroid();
			}

				return s_sharedManager;
		}
	}
	
	public static void TrackRichEvent(string eventName, Dictionary<string, string> parameters) {
		sharedManager.TrackRichEvent(eventName, parameters);
	}
	
	void Start() {
		sharedManager.Start();
		
		NotificationManager.AddObserver("rewardedVideoCompleted", delegate(Notification n) {
			// The configured value is divided by 1000 to give the revenue for one view, so a value
			// of 15 reports 0.015.
			float revenue = (PlayFabManager.TitleData.configuration.adConfiguration.RewardedVideoValue/1000.0f);
	    	Dictionary<string,string> parameters = new Dictionary<string, string>(){
				{ "af_currency", "USD" },
				{ "af_revenue", revenue.ToString(System.Globalization.CultureInfo.InvariantCulture) },
				{ "af_quantity", "1" }
			};

	    	AppsFlyer.trackRichEvent("ad_rewardedVideo", parameters);
		});

		NotificationManager.AddObserver("interstitialAdCompleted", delegate(Notification n) {
			float revenue = (PlayFabManager.TitleData.configuration.adConfiguration.InterstitialAdValue/1000.0f);
	    	Dictionary<string,string> parameters = new Dictionary<string, string>(){
				{ "af_currency", "USD" },
				{ "af_revenue", revenue.ToString(System.Globalization.CultureInfo.InvariantCulture) },
				{ "af_quantity", "1" }
			};

	    	AppsFlyer.trackRichEvent("ad_interstitial", parameters);
		});
	}
	
	void OnApplicationPause(bool isPaused) {
		sharedManager.OnApplicationPause(isPaused);
	}
	
	// ~~ Implementations
	abstract class AppsFlyerImpl {
		public virtual void Start() {}
		public virtual void OnApplicationPause(bool isPaused) {}
		public virtual void TrackRichEvent(string eventName, Dictionary<string, string> parameters) {}
	}
	
	class AppsFlyerEditor: AppsFlyerImpl {
		
	}
	
	class AppsFlyerAndroid: AppsFlyerImpl {
		public override void Start() {
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
    		AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
    		
    		// SDK debug logging is switched on only in development builds.
    		if(Debug.isDebugBuild) {
    			AppsFlyer.setIsDebug(true);
			}        
			
			AppsFlyer.getConversionData();
						
			AppsFlyer.trackAppLaunch();
			
			AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
			AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");

			NotificationManager.AddObserver("StoreManagerProductPurchased", delegate(Notification n) {
				UnityEngine.Purchasing.PurchaseEventArgs args = n.data as UnityEngine.Purchasing.PurchaseEventArgs;
				StoreReceipt receipt = new StoreReceipt(args.purchasedProduct);
				
				// Google Play purchases go through AppsFlyer receipt validation with the license
				// key. Amazon purchases are sent as a plain af_purchase event with the store's
				// localized price string. On any other store nothing is reported.
				if(SystemInfoManager.IsRunTimeGooglePlay) {
					AppsFlyer.validateReceipt(GoogleLicenseKey, receipt.Receipt, receipt.Signature, receipt.purchasePrice.ToString(), receipt.currencyCode, new Dictionary<string, string>());
				} else if(SystemInfoManager.IsRuntimeAmazon) {
					Dictionary<string,string> eventValue = new Dictionary<string, string>(){
						{"af_currency",args.purchasedProduct.metadata.isoCurrencyCode},
						{"af_revenue",args.purchasedProduct.metadata.localizedPriceString},
						{"af_quantity","1"}
					};
				
      	 			AppsFlyer.trackRichEvent ("af_purchase", eventValue);	
				}
			});
		}
		
			
		public override void OnApplicationPause(bool isPaused) {
			// Only resuming is reported, not pausing, so each return to the foreground counts as
			// another launch.
			if(!isPaused) {
				AppsFlyer.trackAppLaunch();
			}
		}
			
		public override void TrackRichEvent(string eventName, Dictionary<string, string> parameters) {
			AppsFlyer.trackRichEvent(eventName, parameters);
		}
	}
}
