/*
 * Debug tab that redraws ReviewManager's declined count and a status every frame, and offers
 * buttons that reset the count or all review state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleReviewTab : MonoBehaviour {

	public Text laterCountLabel;
	public Text timeSinceLastReviewLabel;
	public Text statusLabel;

	void Update() {
		var hasReviewed = ReviewManager.hasReviewed;
		var laterCount = ReviewManager.DeclinedCount;

		laterCountLabel.text = "Later count: " + ReviewManager.DeclinedCount;

		if (hasReviewed) {
			statusLabel.text = "Status: Reviewed";
		} else {
			// The count must exceed 3, so a count of 3 still reads ready and 4 reads exceeded.
			if (laterCount > 3) {
				statusLabel.text = "Status: later count exceeded";
			} else {
				statusLabel.text = "Status: ready to display";
			}
		}

	}

	public void ResetLaterCount() {
		ReviewManager.DeclinedCount = 0;
	}

	public void ResetReviews () {
		ReviewManager.Reset();
	}
}
