using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the points of the player's best hand on a summary panel. It stays hidden until ShowPoints
/// is called.
/// </summary>
public class HandPoints : MonoBehaviour
{
	public Text pointsLabel;

	public void ShowPoints(int points)
	{
		gameObject.SetActive(true);
		pointsLabel.text = points.ToString();
	}
}
