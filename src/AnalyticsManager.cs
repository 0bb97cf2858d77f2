/*
 * Sends the game's analytics events, mostly as Facebook app events through FacebookManager, with
 * some also going to PlayFab and AppsFlyer. Logging methods turn a game occurrence into an event
 * name plus a parameter dictionary, usually built by Parameters from alternating key/value
 * arguments. Most calls run inside SafeInvoke, so an exception while building or sending an event
 * goes to the Unity console instead of reaching game code. Persistent flags limit some events to
 * one send: local StorageManager flags for tutorial steps, and PlayFabManager flags for offers.
 * The MonoBehaviour instance itself only records launch events and forwards challenge-completed
 * notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using Cribbage;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Pairs alternating arguments into a dictionary, so ("Result", "Won", "Score", 12) becomes
	/// {Result: "Won", Score: 12}. An odd count logs an error and returns null, and callers pass
	/// that null on to the logging call. Keys are cast to string, so a non-string key throws
	/// InvalidCastException. A repeated key makes Dictionary.Add throw ArgumentException. A null
	/// key makes it throw ArgumentNullException.
	/// </summary>
	public static Dictionary<string,object> Parameters(params object[] args)
	{
		Dictionary<string,object> dict = new Dictionary<string,object>();
		if(args.Length % 2 != 0)
		{
			Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
			return null;
		}
		
		// With an even length the bound Length-1 still reaches the last pair. For example, length
		// 4 visits i = 0 and i = 2.
		for(int i=0;i<args.Length-1;i+=2)
		{
			dict.Add((string)args[i],args[i+1]);
		}
		
		return dict;
	}
	
	/// <summary>
	/// Works the same way as Parameters, but for AppsFlyer's string-only dictionaries. With no
	/// arguments it returns an empty dictionary.
	/// </summary>
	public static Dictionary<string,string> StringParameters(params string[] args)
	{
		Dictionary<string,string> dict = new Dictionary<string,string>();
		if(args.Length % 2 != 0)
		{
			Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
			return null;
		}
		
		for(int i=0;i<args.Length-1;i+=2)
		{
			dict.Add(args[i],args[i+1]);
		}
		
		return dict;
	}
	
	void Awake()
	{
		// Keeps this object alive across scene loads, so the notification observer registered in
		// Start stays attached and the launch coroutine can finish.
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
		NotificationManager.AddObserver("ChallengeCompleted",n => {
			// The "as" cast yields null when the sender is not an ActiveChallenge. Reading its id
			// then throws inside SafeInvoke, and the exception is only written to the console.
			var challenge = n.sender as ActiveChallenge;
			Log_Challenges_Completed(challenge);
		});
		
		RecordLaunchEvent();
		StartCoroutine(RecordLaunchConnection());
	}
	
	/// <summary>
	/// Uses the first platform check that matches, in the order written. If none match, the name
	/// stays "Launch_Editor".
	/// </summary>
	static void RecordLaunchEvent()
	{
		string name = "Launch_Editor";
		if(SystemInfoManager.IsRuntimeIOS)
			name = "Launch_iOS";
		else if(SystemInfoManager.IsRunTimeGooglePlay)
			name = "Launch_GooglePlay";
		else if(SystemInfoManager.IsRuntimeAmazon)
			name = "Launch_Amazon";
		else if(SystemInfoManager.IsFacebook)
			name = "Launch_FacebookArcade";
		
		FacebookManager.LogAppEvent(name);
	}
	
	/// <summary>
	/// Waits for the first reachability report before logging App_Launch, so the Connectivity
	/// value reflects a real network state.
	/// </summary>
	IEnumerator RecordLaunchConnection()
	{
		// Before the session is initialized, there's no reachability
		// so let's wait for that!
		while(SystemInfoManager.CurrentReachability == SystemInfoManager.Reachability.Unknown)
			yield return null;
		
		// Runs once the reachability poll above ends, so Connectivity reports the first known
		// state, not Unknown.
		FacebookManager.LogAppEvent("App_Launch",1f,Parameters("Connectivity", SystemInfoManager.IsReachable ? "Online" : "Offline"));
	}
	
	// -- Analytics -- //
	
	public static void Log_ScoreActions(Dictionary<ScoreAction,Cribbage.ScoreActionStat> actions,
	                                    Cribbage.GameBoard gameBoard)
	{
		// Only Solitaire games report scoring. Every other mode returns without logging.
		if(gameBoard.Configuration.GameMode != Cribbage.GameMode.Solitaire)
			return;
		
		SafeInvoke(() => {
			// Sends three events for each score action, one per phase (play, hand, crib). The
			// event's value is that phase's count.
			foreach(var action in actions.Keys)
			{
				var stat = actions[action];
				FacebookManager.LogAppEvent("Game_Scoring",stat.playCount,Parameters("scoreAction",action.ToString(),"phase","play"));
				FacebookManager.LogAppEvent("Game_Scoring",stat.handCount,Parameters("scoreAction",action.ToString(),"phase","hand"));
				FacebookManager.LogAppEvent("Game_Scoring",stat.cribCount,Parameters("scoreAction",action.ToString(),"phase","crib"));
			}
		});
	}

	// -- FB Challenges -- //
	
	static string CleanChallengeId(string challengeId)
	{
		// Keeps only the text before the first colon, so "abc:2" becomes "abc". Ids without a
		// colon pass through unchanged. A null id throws NullReferenceException, which the calling
		// SafeInvoke catches.
		if(challengeId.IndexOf(':') != -1)
		{
			var split = challengeId.Split(':');
			return split[0];
		}
		
		return challengeId;
	}
	
	public static void Log_Challenges_Dialog(string trigger, string action)
	{
		var dict = Parameters("trigger",trigger,"action",action);
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("Challenge_Dialog", 1f, dict);
		});
	}
	
	public static void Log_Challenges_Completed(ActiveChallenge challenge)
	{
		SafeInvoke(() => {
			var cleanId = CleanChallengeId(challenge.challengeId);
			
			var parameters = Parameters("id",cleanId);
			FacebookManager.LogAppEvent("Challenge_Complete",challenge.gameCount,parameters);
		});
	}
	
	public static void Log_Challenges_Recharge_Complete(string method)
	{
		// Passing TimeSpan.Zero makes the other overload leave out the timeRemaining parameter.
		Log_Challenges_Recharge_Complete(method,TimeSpan.Zero);
	}
	
	public static void Log_Challenges_Recharge_Complete(string method, TimeSpan timeRemaining)
	{
		SafeInvoke(() => {
			var dictionary = Parameters("method",method);
			// Remaining time is rounded up to whole minutes. For example, 90 seconds is 1.5
			// minutes, which logs as 2. Zero or negative time adds nothing.
			if(timeRemaining.TotalSeconds > 0)
				dictionary["timeRemaining"] = (int)Mathf.Ceil((float)timeRemaining.TotalMinutes);
			
			FacebookManager.LogAppEvent("Challenge_Dialog",1f,dictionary);
		});
	}
	
	public static void Log_Challenge_Feedback(string challengeId, ChallengeFeedbackDialogAction action)
	{
		// The Feedback event, with the action's integer value as its value, is skipped for
		// Dismiss. The Feedback_Action event below is sent for every action, Dismiss included.
		if(action != ChallengeFeedbackDialogAction.Dismiss)
		{
			SafeInvoke(() => {
				FacebookManager.LogAppEvent("Challenge_Feedback", (int)action, Parameters("id",challengeId));
			});
		}
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("Challenge_Feedback_Action", 1f, Parameters("Action",action.ToString()));
		});
	}
	
	// -- FB Upsell Analytics -- //
	
	public static void Log_GoldenHand_Selected(bool used)
	{
		SafeInvoke(() => {
			var parameters = Parameters("Action", used ? "used" : "dismissed");
			FacebookManager.LogAppEvent("GoldenHand_Selected", 1f, parameters);
		});
	}
	
	public static void Log_GoldenHand_Used(int handScore, int previousHandScore)
	{
		SafeInvoke(() => {
			var parameters = Parameters("GoldenHandScore",handScore,"PrevHandScore",previousHandScore);
			FacebookManager.LogAppEvent("GoldenHand_Used", 1f, parameters);
		});
	}
	
	public static void Log_GoldenHand_StoreResult(int purchaseCount)
	{
		// Any purchaseCount of zero or less keeps "Dismiss". A count of 3 sends "Bought_3".
		var result = "Dismiss";
		SafeInvoke(() => {
			if(purchaseCount > 0)
				result = "Bought_" + purchaseCount;

			var parameters = Parameters("Result", result);
			FacebookManager.LogAppEvent("Store_GoldenHand", 1f, parameters);
		});
	}
	
	public static void Log_QuickStore_Result(string identifier)
	{
		SafeInvoke(() => {
			var parameters = new Dictionary<string,object>();
			// A null identifier means nothing was bought.
			if(identifier != null)
				parameters["Result"] = "Bought_"+identifier;
			else 
				parameters["Result"] = "Dismiss";
			
			FacebookManager.LogAppEvent("Store_QuickStore", 1f, parameters);
		});
	}
	
	public static void Log_FreeStore_Dismissed(int viewCount)
	{
		SafeInvoke(() => {
			var parameters = Parameters("AdsViewed",viewCount);
			FacebookManager.LogAppEvent("Store_Free", 1f, parameters);
		});
	}
	
	public static void Log_VideoWatched(Reward reward, bool completed)
	{
		SafeInvoke(() => {
			var name = "Unknown";
			// Reward types not listed keep the name "Unknown". The Coins and XPBonus casts need
			// reward to be the matching subclass: 100 coins gives "Coins_100", and 2 hours gives
			// "XP_2_hours".
			switch(reward.type)
			{
			case Reward.RewardType.Coins:
				name = "Coins_" + ((CoinReward)reward).amount;
				break;
			
			case Reward.RewardType.XPBonus:
				name = "XP_" + ((XPBonusReward)reward).amount + "_hours";
				break;
			
			case Reward.RewardType.LevelUpDoubleCoins:
				name = "LevelUpDoubleCoins";
				break;
			
			case Reward.RewardType.GameDoubleXP:
				name = "GameDoubleXP";
				break;
			
			case Reward.RewardType.GoldenHand:
				name = "GoldenHand";
				break;
			
			case Reward.RewardType.InstantComplete:
				name = "InstantComplete";
				break;
			}
			
			var parameters = Parameters("Reward",name,"Result",completed ? "watched" : "dismissed");
			FacebookManager.LogAppEvent("VideoWatched",1f,parameters);
		});
	}
	
	// -- Monetization F2P -- //
	
	public static void CVA_GoldenHand_Offered(string result)
	{
		// The PlayFab flag splits the first-ever offer into its own event name. Every later offer
		// logs CVA_GoldenHand_Offered. This method does not use SafeInvoke, so exceptions reach
		// the caller.
		if(!PlayFabManager.GetFlag("am:goldenHandOffered"))
		{
			PlayFabManager.SetFlag("am:goldenHandOffered");
			FacebookManager.LogAppEvent("CVA_GoldenHand_FirstOffer",1f,Parameters("Result", result));
		}
		else
		{
			FacebookManager.LogAppEvent("CVA_GoldenHand_Offered",1f,Parameters("Result", result));
		}
	}
	
	public static void CVA_DoubleXP_Offered(string result)
	{
		FacebookManager.LogAppEvent("CVA_DoubleXP_Offered", 1f,Parameters("Result", result));
	}
	
	public static void CVA_LevelUp_Offered(string result)
	{
		FacebookManager.LogAppEvent("CVA_LevelUp_Offered", 1f, Parameters("Result", result));
	}
	
	public static void CVA_InstantRecharge_Offered(string challengeId, string result)
	{
		// The flag is kept per challenge id. The first offer for a challenge logs its result as
		// given. Later offers log only when the result is "Accepted", relabelled "AcceptedLater",
		// and any other later result sends nothing.
		if(!PlayFabManager.GetFlag("cva:"+challengeId))
		{
			PlayFabManager.SetFlag("cva:"+challengeId);
			FacebookManager.LogAppEvent("CVA_InstantRecharge_Offered",1f,Parameters("Result",result));
		}
		else if(result == "Accepted")
		{
			FacebookManager.LogAppEvent("CVA_InstantRecharge_Offered",1f,Parameters("Result","AcceptedLater"));
		}
	}
	
	// -- F2P Conversion -- //
	
	public static void Log_PurchaseConfirmation_Result(string purchaseId, string result)
	{
		// purchaseId itself is used as a parameter key whose value is the result, next to the
		// fixed "Result" key.
		var dict = Parameters(purchaseId,result,"Result",result);
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("PurchaseConfirm_Result", 1f, dict);
		});
	}

	// Game Events	
	public static void Log_Game_RoundOver(GameBoard board)
	{
		Dictionary<string,object> parameters = new Dictionary<string,object>();
		// Player 0's non-crib count sets Hand, and any crib count sets Crib. A later entry
		// overwrites an earlier one with the same key.
		foreach(var cm in board.CountMoves)
		{
			if(cm.Player == 0 && !cm.isCrib)
				parameters["Hand"] = cm.TotalPoints;
			else if(cm.isCrib)
				parameters["Crib"] = cm.TotalPoints;
		}
		
		SafeInvoke(() => {			
			FacebookManager.LogAppEvent("Game_RoundOver",1f,parameters);
		});
	}
	
	public static void Log_Game_GameOver(GameBoard board, bool didShare, int sharedScore)
	{
		// The first tutorial game is left out of game-over analytics.
		if(board is FirstGameBoard)
			return;
		
		SafeInvoke(() => {
			// Builds labels such as "<difficulty> Won" and "<mode> Lost". The same outcome is sent
			// to Facebook and, with separate parameters, to PlayFab.
			var AIString = board.Configuration.DifficultyString + " " + (board.iWon ? "Won" : "Lost");
			var TypeString = board.Configuration.GameMode.ToString() + " " + (board.iWon ? "Won" : "Lost");
			var paramsAI = Parameters("GameType_Result",TypeString,"AI_Result",AIString);
			var sessionParams = PlayFabManager.Parameters("GameMode",board.Configuration.GameMode.ToString(),"Difficulty",board.Configuration.DifficultyString,"PlayerWon",board.iWon);
			
			// Duration is added only when SessionCount is 1, and it is truncated to whole seconds,
			// so 125.9 becomes 125.
			if(board.SessionCount == 1)
			{
				// This is a new game
				paramsAI["GameDuration"] = (int)board.ElapsedTime;
				sessionParams["GameDuration"] = (int)board.ElapsedTime;
			}
			
			FacebookManager.LogAppEvent("Game_GameOver",1f,paramsAI);
			PlayFabManager.LogEvent("Game_GameOver",sessionParams);
		});
	}
	
	// -- Offers -- //
	
	public static void Log_Offer_TimedXPBoostResult(bool accepted)
	{
		var parameters = Parameters("Action", accepted ? "Accepted" : "Declined");
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("Offer_TimedXPBoost",1f,parameters);
		});
	}

	/// <summary>
	/// Has an empty body, so calling it records nothing. The same holds for the Facebook, Ads and
	/// Nav methods below.
	/// </summary>
	public static void Log_Game_NewConfig(GameConfiguration config)
	{}
	
	// Store Events

	public static void Log_Store_PurchaseResult(string storeId, params object[] parameters)
	{
		// Produces events named "Health_StorePurchase_<storeId>". The extra arguments must be
		// alternating key/value pairs.
		LogHealthEvent("StorePurchase_"+storeId, parameters);
	}
	
	public static void LogHealthEvent(string eventName, params object[] parameters)
	{
		SafeInvoke(() => {
			// Hands the params array straight to Parameters, so the same even-count and key rules
			// apply.
			FacebookManager.LogAppEvent("Health_"+eventName,1f,Parameters(parameters));
		});
	}

	// Facebook

	public static void Log_Facebook_LoginAccepted()
	{
	}
	
	public static void Log_Facebook_LoginRejected()
	{
	}
	
	public static void Log_Facebook_LoginError()
	{
	}
	
	public static void Log_Ads_RequestAd(bool filled)
	{
	}
	
	public static void Log_Ads_DisplayAttempt(bool success)
	{
	}
	
	public static void Log_Nav_MainMenu()
	{
	}
	
	public static void Log_Nav_GameMenu(GameBoard board)
	{
	}
	
	public static void Log_Nav_MainMenuRules(GameMode gameType)
	{
	}
	
	public static void Log_Nav_MainMenuResume(GameBoard board)
	{
	}
	
	public static void Log_Nav_MainMenuNewGame(GameConfiguration config)
	{
	}

	public static void Log_Notification_Offer(bool accepted)
	{
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("NotificationOffer",1f,
				Parameters("Result",accepted ? "Notify_Me" : "Not_Now"));
		});
	}

	// -- Internal -- //

	static void SafeInvokeOnce(string name, Action log)
	{
		// The "log_" prefix keeps these keys apart from other local flags. The flag is set before
		// the log runs, so a log that throws still counts as sent and is never retried.
		var flagName = "log_" + name;
		if(!StorageManager.LocalFlag(flagName))
		{
			StorageManager.SetLocalFlag(flagName, true);
			SafeInvoke(log);
		}
	}
	
	/// <summary>
	/// Catches every exception from method and writes it with Debug.LogException. Execution then
	/// continues as though logging succeeded.
	/// </summary>
	static void SafeInvoke(Action method)
	{
		try
		{
			method();
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	public static void LogLevelUp(int level)
	{
		SafeInvoke(() => {
			// Sends the level to Facebook, AppsFlyer and PlayFab. AppsFlyer needs the level as a
			// string.
			var dict = Parameters("fb_level",level);
			// Browse facebook events for more information on the below event:
			//    https://developers.facebook.com/docs/analytics/FB-provided-events/FB-mobile-events#achieved-level
			FacebookManager.LogAppEvent("fb_mobile_level_achieved", parameters: dict);
			AppsFlyerManager.TrackRichEvent("af_level_achieved", StringParameters("af_level",level.ToString()));
			
			PlayFabManager.LogEvent("Game_LevelUp",PlayFabManager.Parameters("Level",level));
		});
	}
	
	public static void LogCompletedRegistration(string source, bool success)
	{
		SafeInvoke(() => {
			// fb_success is sent as 1 or 0, not as a bool.
			var dict = Parameters(
				"fb_registration_method", "Facebook",
				"fb_success", success ? 1 : 0,
				"source", source
			);
			FacebookManager.LogAppEvent("fb_mobile_complete_registration", parameters: dict);
			AppsFlyerManager.TrackRichEvent("af_complete_registration", StringParameters("af_registration_method","fb_mobile_complete_registration"));
		});
	}
	
	public static void InitiatedCheckout(StoreProduct sp)
	{
		SafeInvoke(() => {
			var dict = Parameters("PurchaseName", sp.storeId);
			// Browse facebook events for more information on the below event:
			//    https://developers.facebook.com/docs/analytics/FB-provided-events/FB-mobile-events#initiated-checkout
			FacebookManager.LogAppEvent("fb_mobile_initiated_checkout", null, dict);
		});
	}
	
	public static void LogPurchase(StoreProduct sp, string source, string trigger)
	{
		// The dictionary is built outside SafeInvoke. The price is cast to float because
		// FB.LogPurchase takes a float amount.
		var dict = Parameters(
			"PurchaseName", sp.storeId,
			"Location", source,
			"Trigger", trigger
		);
		
		SafeInvoke(() => {
			var val = (float)sp.price;
			// https://developers.facebook.com/docs/unity/reference/current/FB.LogPurchase
			Facebook.Unity.FB.LogPurchase(val, sp.currencyCode, parameters: dict);
		});
	}
	
	public static void LogSpecialOfferPurchased(ItemInstance item)
	{
		SafeInvoke(() => {
			// Expiration.Value throws if the item has no expiration, and SafeInvoke catches it.
			// Here the Timer is sent as fractional minutes, not rounded.
			var timeLeft = item.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
			var dict = Parameters(
				"Player Level", LevelManager.level,
				"Player Challenges Completed", ChallengeManager.completedChallenges.Length,
				"Timer", timeLeft.TotalMinutes
			);
			FacebookManager.LogAppEvent("SpecialOfferPurchased",null,dict);
		});
	}
	
	public static void LogOfferPurchased(string location, ItemInstance item)
	{
		SafeInvoke(() => {
			// Sends four Facebook events and one PlayFab event for one purchase. Only the
			// time-left event rounds the minutes, so 12.4 becomes 12.
			var timeLeft = item.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
			
			FacebookManager.LogAppEvent("OfferPurchased",null,Parameters(
				"Result",item.ItemId
			));
			
			PlayFabManager.LogEvent("OfferPurchased",Parameters(
				"Result",item.ItemId,
				"Location",location
			));
			
			FacebookManager.LogAppEvent("OfferPurchased_PurchaseLocation",null,Parameters(
				"Location",location
			));
			
			FacebookManager.LogAppEvent("OfferPurchased_TimeLeft",null,Parameters(
				"Timer", Mathf.RoundToInt((float)timeLeft.TotalMinutes)
			));
			
			FacebookManager.LogAppEvent("OfferPurchased_TimesSeen",null,Parameters(
				"Times_Seen", PlayFabUserSettings.GetSpecialOfferViews(item)
			));
		});
	}
	
	public static void LogSpecialOfferExpired(ItemInstance offer)
	{
		SafeInvoke(() => {
			var dict = Parameters(
				"Player Level", LevelManager.level,
				"Player Challenges Completed", ChallengeManager.completedChallenges.Length);
			
			FacebookManager.LogAppEvent("SpecialOfferExpired",null,dict);
			// The same dictionary goes to both Facebook and PlayFab.
			PlayFabManager.LogEvent("SpecialOfferExpired",dict);
		});
	}
	
	public static void LogSpecialOfferPresented()
	{
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("SpecialOfferPresented",null,null);
		});
	}
	
	public static void LogSpentCredits(CatalogItem item, string source, string trigger)
	{
		// Counts a single unit. It goes through the overload that may attach the previous
		// real-money purchase.
		LogSpentCredits(1,item,source,trigger);
	}

	/// <summary>
	/// The event value is quantity times the item's coin cost, so 3 items at 50 coins log 150.
	/// PaidContentType is added only for paid users, and PostPurchasedContentType only when a
	/// previous purchase id survives the lookup in the public overload.
	/// </summary>
	static void LogSpentCredits(int quantity, CatalogItem item, string prevPurchaseId, string source, string trigger)
	{
		SafeInvoke(() => {
			var dict = Parameters("fb_content_type",item.ItemId,
			                      "fb_description",item.DisplayName,
			              		  "Location", source,
			              		  "Trigger", trigger);
			
			if(AppController.IsPaidUser)
				dict["PaidContentType"] = item.ItemId;
			
			if(prevPurchaseId != null)
				dict["PostPurchasedContentType"] = prevPurchaseId;
			
			int price = PurchaseManager.GetCoinCost(item);

			FacebookManager.LogAppEvent("fb_mobile_spent_credits",quantity * price,dict);
		});
	}
	
	public static void LogSpentCredits(int quantity, CatalogItem item, string source, string trigger)
	{
		// A previous purchase id is looked up only while PurchaseManager reports it as not yet
		// logged. The event is sent from the lookup's callback, not synchronously.
		var prevPurchaseId = null as string;
		if(!PurchaseManager.HasLoggedPreviousPurchase)
			prevPurchaseId = PurchaseManager.PreviousPurchaseId();
		
		PlayFabManager.GetRealMoneyCatalogItem(prevPurchaseId,
			delegate(CatalogItem prevItem) {
				// If no real-money catalog item matches, the id is dropped, so the event carries
				// no PostPurchasedContentType.
				if(prevItem == null)
					prevPurchaseId = null;

				LogSpentCredits(quantity,item,prevPurchaseId,source,trigger);
			}
		);
	}
	
	public static void LogPerkSelected(Perk selectedPerk, Perk rejectedPerk)
	{
		SafeInvoke(() => {
			var dict = Parameters("Selected", selectedPerk.id, "Rejected", rejectedPerk.id);
			FacebookManager.LogAppEvent("PerkSelected",null,dict);
		});
	}
	
	public static void LogPerkExpired(ActivePerk activePerk)
	{
		SafeInvoke(() => {
			// The perk's id is used as a key whose value is the coins spent on it.
			var dict = Parameters(activePerk.Perk.id, activePerk.coinsSpent,
				                  "Uses", activePerk.uses);
			
			FacebookManager.LogAppEvent("PerkExpired",null,dict);
		});
	}
	
	public static void Log_PlayerStateMachine_State(string state)
	{
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("PlayerState_" + state, null, null);
		});
	}
	
	public static void Log_PlayerStateMachine_Transition(string startState, string endState, int transitionCount, bool isPurchase)
	{
		SafeInvoke(() => {
			// The type joins the two states with an underscore, so "Free" to "Payer" gives
			// "Free_Payer". The end state is then also logged as its own PlayerState_ event.
			FacebookManager.LogAppEvent("PlayerState_Transition", null, Parameters(
				"type", startState+"_"+endState,
				"Number", transitionCount,
				"WasPurchase", isPurchase
			));
		});
		
		Log_PlayerStateMachine_State(endState);
	}
	
	// -- FTUE -- //
	
	static bool IsRunningFTUE
	{
		// The flag lives in local storage, so it persists between sessions. Tutorial events after
		// the intro are sent only once it is set.
		get {return StorageManager.LocalFlag("IsRunningFTUE");}
		// The setter stores true whatever value is assigned. The flag can be set through this
		// property but never cleared.
		set { StorageManager.SetLocalFlag("IsRunningFTUE",true); }
	}

	public static void Log_Tutorial_StartIntroAnimation()
	{
		// Sets the flag that enables the other FTUE events.
		IsRunningFTUE = true;
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("FTUE_StartIntroAnimation");
		});
	}
	
	public static void Log_Tutorial_ConnectionRequired()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("FTUE_ConnectionRequired");
		});
	}
	
	public static void Log_Tutorial_LoginDisplayed()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("FTUE_LoginDisplayed");
		});
	}
	
	public static void Log_Tutorial_FirstGameStarted()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("FTUE_FirstGameStarted");
		});
	}
	
	public static void Log_Tutorial_LoginResult(string result)
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("FTUE_LoginResult",1f,Parameters("Result", result));
		});
	}
	
	public static void Log_Tutorial_CompletedFirstDiscard()
	{
		if(!IsRunningFTUE)
			return;
		
		// SafeInvokeOnce limits this and the following milestone events to one send per local
		// storage, even if the tutorial step repeats.
		SafeInvokeOnce("FTUE_CompletedFirstDiscard",() => {
			FacebookManager.LogAppEvent("FTUE_CompletedFirstDiscard");
		});
	}
	
	public static void Log_Tutorial_CompletedFirstRound()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_CompletedFirstRound",() => {
			FacebookManager.LogAppEvent("FTUE_CompletedFirstRound");
		});
	}
	
	public static void Log_Tutorial_CompletedFirstGame(FirstGameBoard board)
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_CompletedFirstGame",() => {
			FacebookManager.LogAppEvent("FTUE_CompletedFirstGame",parameters: Parameters(
				"win", board.iWon,
				"experienced", board.IsExperienced
			));
		});
	}
	
	public static void Log_Tutorial_MainMenu()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_MainMenu",() => {
			FacebookManager.LogAppEvent("FTUE_MainMenu");
		});
	}
	
	public static void Log_Tutorial_CollectedMedal()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_CollectedMedal", () => {
			FacebookManager.LogAppEvent("FTUE_CollectedMedal");
		});
	}
	
	public static void Log_Tutorial_InstantComplete()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_InstantComplete", () => {
			FacebookManager.LogAppEvent("FTUE_InstantComplete");
		});
	}

	public static void Log_Tutorial_ReachedConfig()
	{
		if(!IsRunningFTUE)
			return;
		
		SafeInvokeOnce("FTUE_ReachedConfig", () => {
			FacebookManager.LogAppEvent("FTUE_ReachedConfig");
		});
	}
	
	public static void Log_Tutorial_StartedNewGame(GameConfiguration config)
	{
		if(!IsRunningFTUE)
			return;
		
		// Parameters are built on every call while the tutorial flag is set, but the events send
		// only once. The AppsFlyer tutorial-completion event carries an empty dictionary.
		var parameters = Parameters("difficulty",config.DifficultyString);
		SafeInvokeOnce("FTUE_NewGame", () => {
			FacebookManager.LogAppEvent("FTUE_NewGame",parameters: parameters);
			AppsFlyerManager.TrackRichEvent("af_tutorial_completion",StringParameters());
		});
	}
	
	// Game Settings

	public static void Log_CreatedGame(GameConfiguration configuration)
	{
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("CreatedGame",parameters: Parameters(
				"GameType", configuration.GameMode,
				"Difficulty", configuration.DifficultyString,
				"CountType", configuration.CountCards ? "Manual" : "Auto"
			));
		});
	}
	
	// ABTest
	
	public static void Log_ReviewResult(string trigger, string result)
	{
		SafeInvoke(() => {
			FacebookManager.LogAppEvent("ReviewMe", parameters: Parameters(
				"Trigger", trigger,
				"Result", result
			));
		});
	}

	public static void Log_ABTestStart(string testName, string cohort)
	{
		// Tags the cohort with whether this is the player's first session. The event name is
		// "AB_Test_" plus the test name.
		var dict = Parameters("cohort",cohort,
		                      "IsNew",SessionManager.IsFirstSession ? "NewPlayer" : "ReturnPlayer");
		
		FacebookManager.LogAppEvent("AB_Test_"+testName, 1f, dict);
	}
	
	// -- Health Monitor -- //
	
	public static void Health_FB_Login_Attempt(string result)
	{
		// These health events are sent directly, without SafeInvoke, so exceptions reach the
		// caller.
		FacebookManager.LogAppEvent("Health_FB_Login_Attempt", 1f, Parameters("Result", result));
	}
	
	public static void Health_PF_Login_Attempt(string result)
	{
		FacebookManager.LogAppEvent("Health_PF_Login_Attempt", 1f, Parameters("Result", result));
	}
	
	public static void Health_FB_Login_InvalidTokenDialog(string result)
	{
		FacebookManager.LogAppEvent("Health_FB_Login_InvalidTokenDialog", 1f, Parameters("Result", result));
	}
	
	public static void Health_FB_Login_InvalidTokenDialog_Retry(string result)
	{
		FacebookManager.LogAppEvent("Health_FB_Login_InvalidTokenDialog_Retry", 1f, Parameters("Result", result));
	}
}
