/*
 * Announces who won the initial cut for the crib by comparing CribPlayer with the local player id,
 * naming the other player through the board configuration; without a Board it shows a fixed
 * fallback text.
 */
using UnityEngine;
using UnityEngine.UI;

using CardLibrary;
using Cribbage;

public class InitialCutNotification : MonoBehaviour {
    public Text messageLabel;

    public GameBoard Board;

    protected virtual void Start() {
        string message;

        if (this.Board != null) {
			if (Board.CribPlayer == Board.MyPlayerId) {
                message = "You win the crib!!";
			} else {
                message = Board.Configuration.NameForPlayer(Board.CribPlayer) + " won the crib!!";
			}
        } else {
            message = "This is the default message!";
        }

        messageLabel.text = message;
    }
}
