/*
 * Shows the skunk bonus as "+N XP", taking the board from a GameOverAnimation on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using GameExtensions;
using Cribbage;

public class SkunkBonusPanel : MonoBehaviour
{
  public Text xpLabel;
  
  void Start()
  {
    var board = GetComponent<GameOverAnimation>().gameBoard;

    xpLabel.text = string.Format("+{0} XP", board.Statistics.skunkBonus);
  }
}
