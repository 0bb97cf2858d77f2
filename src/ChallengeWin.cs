/*
 * Counts qualifying wins toward a challenge. On each move notification it waits for a finished
 * game in the required mode (GameMode.None accepts any). It checks the win against the optional
 * parameters minPoints, maxDuration, maxHands, mugCount and target, then adds to winCount. A skunk
 * counts as two wins and a double skunk as three. In a sequential challenge a finished game that
 * does not qualify clears winCount; reaching count completes the challenge and stops listening.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Cribbage;

[JsonObject(MemberSerialization.OptIn)]
public class ChallengeWin : ActiveChallenge {
    [JsonProperty]
    public int winCount;

    [JsonConstructor]
    public ChallengeWin() {
    }

    public ChallengeWin(Challenge challenge) : base(challenge) {
    }

    bool isSequential {
        get {
            return type == "sequential";
        }
    }

    protected override void LoadNotifications()
    {
        if (state != ChallengeState.Started) return;
        NotificationManager.RemoveObserver(this);

        NotificationManager.AddObserver("MoveNotification", (Notification notification) => {
            GameNotificationMove gameNotification = notification.data as GameNotificationMove;
            OnGameNotification(gameNotification);
            GameBoard board = gameNotification.gameBoard;

            if (challenge.gameMode != GameMode.None && board.Configuration.GameMode != challenge.gameMode)
                return;

            if (!board.IsGameOver) return;
            bool isWin = true;

            // The checks short-circuit, so once one fails the later ones, and their int.Parse
            // calls, are skipped.
            isWin = isWin && board.iWon;
            isWin = isWin && IsValidPointThreshold(board);
            isWin = isWin && IsValidDuration(board);
            isWin = isWin && IsValidHandCount(board);
            isWin = isWin && IsValidMugCount(board);
            isWin = isWin && IsValidTarget(board);

            // With count 5, a double skunk followed by a skunk reaches 5 and completes the
            // challenge.
            if (isWin) {
                if (board.IsDoubleSkunk)
                    winCount += 3;
                else if (board.IsSkunk)
                    winCount += 2;
                else
                    winCount++;
                SendUpdatedNotification();
            } else if (isSequential && winCount > 0) {
                winCount = 0;
                SendUpdatedNotification();
            }

            if (winCount >= count) {
                state = ChallengeState.Completed;
                NotificationManager.RemoveObserver(this);
                SendUpdatedNotification();
                NotificationManager.PostNotification(this, "ChallengeCompleted", this);
            }
        });
    }

    bool IsMoveGameStart(Move move) {
        return move.Type == MoveType.Cut;
    }

    /// <summary>
    /// minPoints is a winning margin: 121 to 100 passes with minPoints 21 but fails with 22.
    /// </summary>
    bool IsValidPointThreshold(GameBoard board) {
        string value = null;
        if (challenge.parameters.TryGetValue("minPoints", out value)) {
            int minPoints = int.Parse(value);
            return board.CurrentScores[PlayerIndex.User] - board.CurrentScores[PlayerIndex.App] >= minPoints;
        }
        return true;
    }

    /// <summary>
    /// Compared in the units of board.ElapsedTime; a game exactly at maxDuration still qualifies.
    /// </summary>
    bool IsValidDuration(GameBoard board) {
        string value = null;
        if (challenge.parameters.TryGetValue("maxDuration", out value)) {
            int maxDuration = int.Parse(value);
            return board.ElapsedTime <= maxDuration;
        }
        return true;
    }

    /// <summary>
    /// maxHands is compared with the hands dealt, board.CurrentRound; a game of exactly that many
    /// hands still qualifies.
    /// </summary>
    bool IsValidHandCount(GameBoard board) {
        string value = null;
        if (challenge.parameters.TryGetValue("maxHands", out value)) {
            int maxHands = int.Parse(value);
            return board.CurrentRound <= maxHands;
        }
        return true;
    }

    /// <summary>
    /// With target "skunk", a double skunk also qualifies; "doubleSkunk" requires a double skunk;
    /// any other target value fails every win.
    /// </summary>
    bool IsValidTarget(GameBoard board) {
        string value = null;
        if (challenge.parameters.TryGetValue("target", out value)) {
            if (value == "skunk") {
                if (board.IsSkunk || board.IsDoubleSkunk)
                    return true;
            }
            if (value == "doubleSkunk" && board.IsDoubleSkunk) {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies only in Muggins mode, where the user's PlayerMugCount may equal but not exceed
    /// mugCount; in other modes the parameter is ignored.
    /// </summary>
    bool IsValidMugCount(GameBoard board) {
        string value = null;
        if (board.Configuration.GameMode == GameMode.Muggins && challenge.parameters.TryGetValue("mugCount", out value)) {
            MugginsGameBoard mugBoard = board as MugginsGameBoard;
            int maxMugs = int.Parse(value);
            return mugBoard.PlayerMugCount[PlayerIndex.User] <= maxMugs;
        }
        return true;
    }

    public override float progress {
        get {
            return ((float)winCount) / count;
        }
    }

    public override string progressString {
        get {
            return String.Format("{0}/{1}", winCount, count);
        }
    }

    /// <summary>
    /// Fills the progress and posts ChallengeUpdated without changing state.
    /// </summary>
    public override void Complete() {
        winCount = count;
        NotificationManager.PostNotification(this, "ChallengeUpdated", this);
    }
}
