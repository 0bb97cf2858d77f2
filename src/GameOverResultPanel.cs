/*
 * Shows the board's earned XP, e.g. 25 as "+25 XP".
 */
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

public class GameOverResultPanel : MonoBehaviour
{
	public Text xpLabel;

	void Start()
	{
		GameBoard board = GetComponent<GameOverAnimation>().gameBoard;

		xpLabel.text = string.Format("+{0} XP", board.Statistics.xp);
	}
}
