/*
 * Fills the end-of-round summary from a GameBoard. ShowSummaryForBoard tallies hand, crib and play
 * points per player into the score labels. It then picks the user's better hand or crib to show,
 * with its cards and the top card, and looks up a percentage for that score. The chosen points
 * feed the share message, and when the dialog finishes it logs the round with the last board
 * passed in.
 */
using UnityEngine;
using UnityEngine.UI;

using Cribbage;
using CardLibrary;

public class RoundSummaryDialog : ShareDialogController {

	[Header("Labels")]
	public Text roundSummaryLabel;

	[Header("Scores")]
	public RoundScoreIndicator[] handScoreLabels;
	public RoundScoreIndicator[] cribScoreLabels;
	public RoundScoreIndicator[] playScoreLabels;
	public RoundScoreIndicator[] totalScoreLabels;

    [Header("Player Hand")]
    public Text outScoredTitleLabel;

    public Text percentageLabel;
    public Image[] cardFaces;
    public Image topCardFace;

    [Header("Manual vs Autocount")]
    public HandPoints manualCountPointsLabel;
	public HandPoints autoCountPointsLabel;

    private int bestHandPoints;
    private GameBoard board;

    protected override void Start() {
        base.Start();

        this.DialogFinished += () => {
			AnalyticsManager.Log_Game_RoundOver(board);
        };
    }

	public void ShowSummaryForBoard(GameBoard board) {
		this.board = board;

		int[] totalPoints = new int[2];
		int[] playPoints = new int[2];

		roundSummaryLabel.text = "Round " + board.CurrentRound + " Results";

        CountMove playerHand = null;
        
		foreach (CountMove move in board.CountMoves) {
            if (move.Player == PlayerIndex.User) {
                // Keeps the user's count move with the most points; its PossiblePoints feed the
                // manual-count label below.
                if (playerHand == null || playerHand.Points < move.Points) {
                    playerHand = move;
                }
            }
            
			if (move.isCrib) {
				// For a crib move, only the owner's crib label is made active and given the score;
				// every other player's crib label shows X.
				for (int n = 0; n < board.Configuration.PlayerCount; n ++){
					if (n == move.Player) {
						cribScoreLabels[n].Active = true;
						cribScoreLabels[n].Score = move.Points;
                        // totalPoints collects the running total: hand, crib and play points.
                        totalPoints[ n ] += move.Points;
					} else {
						cribScoreLabels[n].Active = false;
					}
				}
			} else {
				handScoreLabels[move.Player].Score = move.Points;
                totalPoints[ move.Player ] += move.Points;
			}
		}
		
		foreach (ScoredMove move in board.PlayMoves) {
			totalPoints[move.Player] += move.Points;

            playPoints[move.Player] += move.Points;
		}

		for (int i = 0; i < totalPoints.Length; i++) {
			playScoreLabels[i].Score = playPoints[i];
			totalScoreLabels[i].Score = totalPoints[i];
		}

        int bestHandPoints = 0;
        CardCollection winningCards;

        // The crib is shown only when the user owns it and it scores more than the hand; ties and
        // all other cases show the hand. Index 0 is taken as the user.
        if (!(board.CribPlayer == PlayerIndex.User && cribScoreLabels.Length > 0 && cribScoreLabels[0].Score > handScoreLabels[0].Score)) {
            outScoredTitleLabel.text = "Your hand outscored";
            bestHandPoints = handScoreLabels[ 0 ].Score;
            winningCards = board.PlayerHands[ 0 ];
        } else {
            outScoredTitleLabel.text = "Your crib outscored";
            bestHandPoints = cribScoreLabels[ 0 ].Score;
            winningCards = board.CribCards;
        }

        this.bestHandPoints = bestHandPoints;

		autoCountPointsLabel.gameObject.SetActive (false);
		manualCountPointsLabel.gameObject.SetActive (false);
		
		// With manual counting the label shows the best possible points of the user's counted
		// hand; otherwise it shows the chosen hand or crib score.
		if (board.Configuration.CountCards == true) {
			manualCountPointsLabel.ShowPoints (playerHand.PossiblePoints);
		} else {
			autoCountPointsLabel.ShowPoints (bestHandPoints);
		}

        float percentage = StatisticsManager.PercentageForHandScore( bestHandPoints );

        percentageLabel.text = percentage.ToString("F2") + "%";

        // winningCards is read by index up to cardFaces.Length, so it must hold at least that many
        // cards.
        for (int i = 0; i < cardFaces.Length; i++) {
            PlayingCard card = winningCards[i];

            ReplaceTransformWithCard(cardFaces[ i ].transform, card);
        }

        ReplaceTransformWithCard(topCardFace.transform, board.TopCard);
	}

    private void ReplaceTransformWithCard(Transform target, PlayingCard card) {
		RectTransform face = CardFactory.FaceForCard(card).transform as RectTransform;
		
		ReplaceTransform(target as RectTransform, face);
	}

	private void ReplaceTransform(RectTransform target, RectTransform replacement) {
        replacement.SetParent( target.parent, false );

		// Scaling by the width ratio makes the new face as wide as the placeholder; for example, a
		// 60-wide slot and a 120-wide face give a scale of 0.5.
		var scale = target.rect.width / replacement.rect.width;

        replacement.transform.localScale = Vector3.one * scale;

		replacement.transform.localPosition = target.localPosition;
		replacement.transform.localRotation = target.localRotation;

        DestroyObject( target.gameObject );
    }

    protected override string ShareMessage() {
        return string.Format("I just scored a {0} point hand in Ultimate Cribbage!", bestHandPoints);
    }
}
