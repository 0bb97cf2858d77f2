/*
 * Shows the saved game's mode and scores, with index 0 for the player and 1 for the opponent, or
 * hides the button when no game is in progress; without an AppManager instance it leaves
 * everything as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResumeGameMenuButton : MonoBehaviour {
    public Text gameModeLabel;
    public Text playerScoreLabel;
    public Text opponentScoreLabel;
    
	private void Awake() {
		if (AppManager.sharedManager == null) return;

        var board = AppManager.SavedGame;

        if (!AppManager.InProgressSavedGame) {
            gameObject.SetActive(false);
        } else {
            gameModeLabel.text = board.Configuration.GameMode.ToString();
            
			playerScoreLabel.text = "You: " + board.CurrentScores[0];
			opponentScoreLabel.text = "Opp: " + board.CurrentScores[1];
        }
    }
}
