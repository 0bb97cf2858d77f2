/*
 * Copies rewards from the parent GameOverAnimation's board statistics into whichever reward labels
 * are assigned: the currency amount and the first unlocked item id.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelUpAnimation : MonoBehaviour {
	public CoinRewardLabel coinReward;
	public UnlockedReward unlockReward;

	GameOverAnimation gameOverAnimation;

	void Awake() {
		// Resolved in Awake so the parent reference is ready when Start reads the statistics.
		gameOverAnimation = GetComponentInParent<GameOverAnimation> ();
	}

	void Start() {
		var stats = gameOverAnimation.gameBoard.Statistics;

		if (coinReward != null) {
			coinReward.amount = stats.currency;
		}
		if (unlockReward != null) {
			// Only the first unlocked item is shown, even if the list holds several.
			unlockReward.unlockId = stats.unlockedItems [0]; 
		}
	}
}
