/*
 * Level-up screen. Show instantiates the prefab and sets the handler, board and level after Awake
 * has run but before Start. Awake hooks the GameOverAnimation's completion to run the handler and
 * destroy the dialog. It also shows the watch-video button only when a level-up rewarded ad
 * exists, and in that case marks the ad result Rejected as the default that a watch attempt
 * overwrites. Start fills in the level and coin payout. OnDestroy sends the level-up to PlayFab
 * and, when an ad was offered, logs the ad result.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(GameOverAnimation))]
public class LevelUpDialog : PresentableCanvas {
	public Text levelLabel;
	public CoinRewardLabel coinReward;
	[SerializeField]
	private Button watchVideoButton;

	private Action completionHandler;
	private long level;
	private VideoAdResult videoAdResult;
	private Cribbage.GameBoard m_gameBoard;

	/// <summary>
	/// Assigning the board also passes it on to the GameOverAnimation component.
	/// </summary>
	private Cribbage.GameBoard gameBoard {
		get {
			return m_gameBoard;
		}
		set {
			m_gameBoard = value;
			GameBoardUpdated();
		}
	}

	public static void Show(long level, Cribbage.GameBoard gameBoard, System.Action completionHandler) {
		var dialogResource = "Prefabs/LevelUpDialog";
		var dialog = Resources.Load<GameObject>(dialogResource);
		var dialogObject = Instantiate(dialog);
		var dialogController = dialogObject.GetComponent<LevelUpDialog>();
		dialogController.completionHandler = completionHandler;
		dialogController.gameBoard = gameBoard;
		dialogController.level = level;
	}

	protected override void Awake() {
		base.Awake();
		GetComponent<GameOverAnimation>().onCompleted = () => {
			if (completionHandler != null) {
				completionHandler();
			}
			Destroy(gameObject);
		};

		watchVideoButton.gameObject.SetActive(AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.LevelUp));
		if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.LevelUp)) {
			// Rejected stays if the player never taps the button, so an offered but ignored ad is
			// still logged.
			videoAdResult = VideoAdResult.Rejected;
		}
	}

	void Start() {
		// Start reads level, which Show has set by the time Start runs.
		var payout = PayoutManager.LevelPayout((int)level);
		levelLabel.text = level.ToString();
		coinReward.amount = payout.currency;
	}

	public void WatchVideoAdForCoins() {
		AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.LevelUp, (bool success, int amount) => {
			var reward = new LevelUpCoinReward(amount);
			AnalyticsManager.Log_VideoWatched(reward, success);
			// The button is disabled after any attempt, successful or not, so only one ad can be
			// watched per dialog.
			watchVideoButton.interactable = false;
			if (success) {
				reward.Collect();
				videoAdResult = VideoAdResult.Accepted;
			} else {
				videoAdResult = VideoAdResult.Failed;
			}
		});
	}

	void OnDestroy() {
		// Logs LevelManager's current level and XP, not the level field passed to Show.
		PlayFabManager.LogLevelUp(LevelManager.level, LevelManager.awardedXP);
		// Skipped while the result is NotOffered.
		if (videoAdResult != VideoAdResult.NotOffered) {
			AnalyticsManager.CVA_LevelUp_Offered(videoAdResult.ToString());
		}
	}

	private void GameBoardUpdated() {
		GetComponent<GameOverAnimation>().gameBoard = gameBoard;
	}
}
