/*
 * Write-only Score property that shows the given number in scoreLabel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScoreIndicator : MonoBehaviour {

	public Text scoreLabel;

	public int Score {
		set {
			scoreLabel.text = value.ToString ();
		}
	}
}
