/*
 * Write-only Total property that shows the given number in totalLabel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayScoreIndicator : MonoBehaviour {

	public Text totalLabel;

    public int Total {
        set {
            totalLabel.text = value.ToString();
        }
    }
}
