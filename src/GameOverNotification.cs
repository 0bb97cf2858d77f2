/*
 * Shows a win or lose message and plays a matching sound at start, based on the board's iWon flag;
 * Board must be set before Start, since it is read without a check.
 */
using UnityEngine;
using UnityEngine.UI;
using CardLibrary;
using Cribbage;

public class GameOverNotification : MonoBehaviour {

    public Text messageLabel;

    private GameBoard board;

	public GameBoard Board {
		get { return board; }
		set { board = value; }
	}

    void Start() {
        string message;
		
        if (board.iWon) {
			SoundManager.PlaySound("gameOverWin");
            message = "You Won!";
        } else {
			SoundManager.PlaySound("gameOverLose");
            message = "Try Again!";
        }

        messageLabel.text = message;
    }
}
