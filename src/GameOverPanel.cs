/*
 * Fills the end-of-game score breakdown from the board held by the enclosing GameOverAnimation,
 * with index 0 as the player and index 1 as the opponent. When a best hand exists, it also swaps
 * placeholder card images for real card faces and shows the hand's points and percentage.
 */
using UnityEngine;
using UnityEngine.UI;

using Cribbage;
using CardLibrary;

public class GameOverPanel : MonoBehaviour
{
    [Header("Scores")]
    public Text playerHandScoreLabel;
    public Text opponentHandScoreLabel;
    public Text playerCribScoreLabel;
    public Text opponentCribScoreLabel;
    public Text playerPlayScoreLabel;
    public Text opponentPlayScoreLabel;
    public Text playerTotalScoreLabel;
    public Text opponentTotalScoreLabel;

    [Header("Best Hand")]
    public Text percentageLabel;
    public Image[] cardFaces;
    public Image topCardFace;

    [Header("Manual vs Autocount")]
    public HandPoints manualCountPointsLabel;
    public HandPoints autoCountPointsLabel;

    [HideInInspector]
    public GameBoard board;

    void Start()
    {
        // The board must already be set on the parent GameOverAnimation, which the controller does
        // before this Start runs.
        board = GetComponentInParent<GameOverAnimation>().gameBoard;
        LoadBoard();
    }

    /// <summary>
    /// Returns false and leaves all labels untouched when no board is set.
    /// </summary>
    protected virtual bool LoadBoard()
    {
        if(board == null) { return false; }

        playerHandScoreLabel.text = board.TotalHandScores[0].ToString();
        opponentHandScoreLabel.text = board.TotalHandScores[1].ToString();
        playerCribScoreLabel.text = board.TotalCribScores[0].ToString();
        opponentCribScoreLabel.text = board.TotalCribScores[1].ToString();
        playerPlayScoreLabel.text = board.TotalPlayScores[0].ToString();
        opponentPlayScoreLabel.text = board.TotalPlayScores[1].ToString();
        playerTotalScoreLabel.text = board.CurrentScores[0].ToString();
        opponentTotalScoreLabel.text = board.CurrentScores[1].ToString();

        // A negative best-hand score skips the whole best-hand section, leaving the prefab's
        // placeholders.
        if(board.BestHandScore >= 0)
        {
            //Hide/Show manual count points display
            autoCountPointsLabel.gameObject.SetActive(false);
            manualCountPointsLabel.gameObject.SetActive(false);
            // Exactly one points display ends up visible: the manual one when CountCards is on,
            // otherwise the auto-count one.
            if(board.Configuration.CountCards)
                { manualCountPointsLabel.ShowPoints(board.BestHandScore); }
            else
                { autoCountPointsLabel.ShowPoints(board.BestHandScore); }

            // BestHand needs at least as many cards as there are placeholder faces.
            for(int i = 0; i < cardFaces.Length; i++)
            {
                PlayingCard card = board.BestHand[i];
                ReplaceTransformWithCard(cardFaces[i].transform, card);
            }

            ReplaceTransformWithCard(topCardFace.transform, board.BestHandTopCard);

            float ratio = StatisticsManager.PercentageForHandScore(board.BestHandScore);
            // Two decimals, e.g. 7.5 shows as "7.50%".
            percentageLabel.text = ratio.ToString("F2") + "%";
        }

        return true;
    }

    private void ReplaceTransformWithCard(Transform target, PlayingCard card)
    {
        RectTransform face = CardFactory.FaceForCard(card).transform as RectTransform;
        ReplaceTransform((RectTransform)target, face);
    }

    /// <summary>
    /// Puts replacement where target sits, with the same parent, position and rotation, scaled
    /// uniformly so the widths match. For example, a 50-wide target and a 100-wide face give a
    /// scale of 0.5. The target is then detached from the hierarchy, not destroyed.
    /// </summary>
    private void ReplaceTransform(RectTransform target, RectTransform replacement)
    {
        replacement.SetParent(target.parent, false);
        float scale = target.rect.width / replacement.rect.width;
        replacement.transform.localScale = Vector3.one * scale;
        replacement.transform.localPosition = target.localPosition;
        replacement.transform.localRotation = target.localRotation;

        target.SetParent(null);
    }
}
