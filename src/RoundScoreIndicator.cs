/*
 * Shows a round score; setting Active to false replaces the text with X but keeps the stored
 * score, and setting it to true shows the score again.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundScoreIndicator : MonoBehaviour {

	public Image backgroundImage;
	public Text scoreLabel;

	private int score;

	public int Score {
		get {
			return score;
		}
		set {
			score = value;
			scoreLabel.text = value.ToString ();
		}
	}

	public bool Active {
		set {
			if (value == true) {
				scoreLabel.text = score.ToString();
			} else {
				scoreLabel.text = "X";
			}
		}
	}
}
