/*
 * Variant of the cut announcement that compares CribPlayer with the configuration's player id and
 * refers to the other side only as Opponent.
 */
using UnityEngine;
using UnityEngine.UI;

using CardLibrary;
using Cribbage;

public class ShotgunInitialCutNotification : InitialCutNotification {

    protected override void Start() {
        string message;

        if (this.Board != null) {
			if (Board.CribPlayer == Board.Configuration.PlayerId) {
                message = "You win the cut!!";
			} else {
                message = "Opponent wins the cut!!";
			}
        } else {
            message = "This is the default message!";
        }

        messageLabel.text = message;
    }
}
