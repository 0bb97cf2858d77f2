/*
 * Reports golden-hand state from PlayFab: the current balance, whether the feature is available
 * after two completed games, and whether it has been unlocked. It also wraps consuming a hand and
 * unlocking the feature.
 */
using System.Linq;
using UnityEngine;

public class GoldenHandManager : MonoBehaviour {
	public const string HandsIncreasedNotification = "goldenHandsIncreased";
	public const string HandsUpdatedNotification = "goldenHandsUpdated";
	public const string HandsExhaustedNotification = "goldenHandsExhausted";
	
	// ~~ Lifecycle
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	void Start() {
		
	}	
	
	// ~~ Static
	static int legacyHandsAvailable {
		get {
			object handsAvailable = StorageManager.LocalValue("goldenHandBalance");
			
			// The first read seeds local storage with the starting balance, so later reads return
			// a stored value.
			if(handsAvailable == null) {
				StorageManager.SetLocalValue("goldenHandBalance", AppController.StartingGoldenHandBalance);
				handsAvailable = StorageManager.LocalValue("goldenHandBalance");
			}
			
			return System.Convert.ToInt32(handsAvailable);
		}
	}
		
	public static int handsAvailable {
		get {
			return PlayFabManager.GoldenHandBalance;
		}
	}
	
	public static bool IsAvailable {
		get {
			return StatisticsManager.CompletedGameCount >= 2;
		}
	}

	public static bool IsUnlocked {
		get {
			return PlayFabManager.UnlockedItems.Contains("locked.goldenhand");
		}
	}
	
	public static void UseHand(System.Action<string> handler) {
		PlayFabManager.ConsumeGoldenHand(delegate(string error) {
			// The update notification carries the new balance and is posted only on success. The
			// handler is called either way, with null meaning success.
			if(error == null) {
				NotificationManager.PostNotification(null, GoldenHandManager.HandsUpdatedNotification, handsAvailable);
			}
			handler(error);
		});
	}
	
	public static void Unlock() {
		PlayFabManager.UnlockItem("locked.goldenhand", delegate(bool success) {
			
		});
	}
	
	public static bool ShouldRunFirstTime {
		get {
			return (IsAvailable && !IsUnlocked && PlayFabManager.IsSafeToMakeRequest);
		}
	}
}
