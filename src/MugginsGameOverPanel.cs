/*
 * After the base board loads, fills each player's possible hand and crib labels with points scored
 * plus points missed.
 */
using UnityEngine;
using UnityEngine.UI;
using Cribbage;
using GameExtensions;

public class MugginsGameOverPanel : GameOverPanel
{
  public Text[] possibleHandScoreLabels;
  public Text[] possibleCribScoreLabel;

  protected override bool LoadBoard()
  {
    var loaded = base.LoadBoard();

    if (loaded)
    {
      // Assumes the board is a MugginsGameBoard, and that both label arrays have at least
      // PlayerCount entries. Example: hand 40 plus 6 missed shows 46.
      var mBoard = board as MugginsGameBoard;

      for (var i = 0; i < mBoard.Configuration.PlayerCount; i++)
      {
        possibleHandScoreLabels[i].text = (mBoard.TotalHandScores[i] + mBoard.TotalMissedHandPoints[i]).ToString();
        possibleCribScoreLabel[i].text = (mBoard.TotalCribScores[i] + mBoard.TotalMissedCribPoints[i]).ToString();
      }
    }

    return loaded;
  }
}
