/*
 * Counts scoring events of the kind named by scoreAction while the challenge is started, and
 * completes the challenge once actionCount reaches count. Each scored move is filtered by game
 * mode (GameMode.None accepts any mode) and by target. ValidActionCount then counts the matching
 * entries in the move's explanation, so a single move can add several. In a single-game scope,
 * each NewGameCreated notification clears the count.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Cribbage;

[JsonObject(MemberSerialization.OptIn)]
public class ChallengeScoreAction : ActiveChallenge
{
    [JsonProperty]
    public int actionCount;

    [JsonConstructor]
    public ChallengeScoreAction() {
    }

    public ChallengeScoreAction(Challenge challenge) : base(challenge) {
    }

    bool isSequential {
        get {
            return type == "sequential";
        }
    }

    bool isSingleGame {
        get {
            return scope == "singleGame";
        }
    }

    protected override void LoadNotifications()
    {
        if (state != ChallengeState.Started) return;
        NotificationManager.RemoveObserver(this);

        // OnGameNotification runs for every move notification before any scoring filter.
        NotificationManager.AddObserver("MoveNotification", (Notification notification) => {
            GameNotificationMove gameNotification = notification.data as GameNotificationMove;
            GameBoard board = gameNotification.gameBoard;
            ScoredMove move = gameNotification.move as ScoredMove;
            OnGameNotification(gameNotification);
            if (move == null) return; // Not a move for scoring

            if (challenge.gameMode != GameMode.None && board.Configuration.GameMode != challenge.gameMode)
                return;

            if (!IsValidTarget(move))
                return; // Not a valid target move

            int actions = ValidActionCount(move);
            if (actions > 0) {
                actionCount += actions;
                SendUpdatedNotification();
            }

            // The completion check runs for every scored move that passes the filters, even one
            // that added nothing.
            if (actionCount >= count) {
                state = ChallengeState.Completed;
                NotificationManager.RemoveObserver(this);
                SendUpdatedNotification();
                NotificationManager.PostNotification(this, "ChallengeCompleted", this);
            }
        });

        // The reset listener is added only for the single-game scope; in other scopes the count
        // carries over across games.
        if (isSingleGame) {
            NotificationManager.AddObserver("NewGameCreated", (Notification notification) => {
                actionCount = 0; 
                SendUpdatedNotification();
            });
        }
    }

    /// <summary>
    /// A null or unrecognized target accepts any move. "hand" and "crib" split count moves by
    /// isCrib, and "play" takes card plays.
    /// </summary>
    bool IsValidTarget(Move move) {
        switch( target ) {
            case "hand":
                return move.Type == MoveType.Count && !((CountMove)move).isCrib;
            case "play":
                return move.Type == MoveType.CardPlay;
            case "crib":
                return move.Type == MoveType.Count && ((CountMove)move).isCrib;
            default:
                return true;
        }
    }

    /// <summary>
    /// Runs of 3 to 7 cards each count as one Straight.
    /// </summary>
    bool IsStraight(ExplanationMove explanation) {
        switch (explanation.scoreAction) {
            case ScoreAction.SeriesOf3:
            case ScoreAction.SeriesOf4:
            case ScoreAction.SeriesOf5:
            case ScoreAction.SeriesOf6:
            case ScoreAction.SeriesOf7:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A "Go" goal counts Go moves made by the App player, one per move. Every other goal counts
    /// the matching explanation entries in the user's moves: a hand scored with three fifteens adds
    /// 3 toward a "15" goal. An unrecognized scoreAction throws when the first explanation entry of
    /// a user move is checked.
    /// </summary>
    int ValidActionCount(ScoredMove move) {
        int actions = 0;
        if (scoreAction == "Go") {
            if (move.Type == MoveType.Go && move.Player == Cribbage.PlayerIndex.App)
                actions++;
        } else {
            if (move.Player == Cribbage.PlayerIndex.User) {
              for (int i = 0; i < move.Explanation.Count; i++) {
                  ExplanationMove explanation = move.Explanation[i] as ExplanationMove;
                  switch (scoreAction) {
                      case "15":
                          if (explanation.scoreAction == ScoreAction.Fifteen)
                              actions++;
                          break;
                      case "31":
                          if (explanation.scoreAction == ScoreAction.ThirtyOne)
                              actions++;
                          break;
                      case "Straight":
                          if (IsStraight(explanation))
                              actions++;
                          break;
                      case "Pair":
                          if (explanation.scoreAction == ScoreAction.Pair)
                              actions++;
                          break;
                      case "Triple":
                          if (explanation.scoreAction == ScoreAction.Triple)
                              actions++;
                          break;
                      case "Go":
                          if (explanation.scoreAction == ScoreAction.Go)
                              actions++;
                          break;
                      default:
                          throw new ArgumentException(scoreAction);
                  }
              }
            }
        }
        return actions;
    }

    bool IsMoveGameStart(Move move) {
        return move.Type == MoveType.Cut;
    }

    public override float progress => ((float)actionCount) / count;
    public override string progressString => String.Format("{0}/{1}", actionCount, count);
    /// <summary>
    /// Fills the progress and posts ChallengeUpdated without changing state.
    /// </summary>
    public override void Complete() {
        actionCount = count;
        NotificationManager.PostNotification(this, "ChallengeUpdated", this);
    }
}
