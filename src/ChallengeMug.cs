/*
 * Counts the user's scoring mugs toward a challenge goal by listening to move notifications while
 * the challenge is started. Only games in the challenge's mode count. A target of "hand" or "crib"
 * limits which mugs count, and a single-game scope clears the count at each cut. Reaching count
 * completes the challenge and stops listening; mugCount is the serialized progress.
 */
using System;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ChallengeMug : ActiveChallenge
{
    [JsonProperty]
    public int mugCount;

    [JsonConstructor]
    public ChallengeMug() {
    }

    public ChallengeMug(Challenge challenge) : base(challenge) {
    }

    protected override void LoadNotifications()
    {
        // Only started challenges listen; an existing registration for this object is removed
        // first so reloading does not add a second observer.
        if (state != ChallengeState.Started) return;
        NotificationManager.RemoveObserver(this);

        NotificationManager.AddObserver("MoveNotification", (Notification notification) => {
            GameNotificationMove gameNotification =  notification.data as GameNotificationMove;
            // Every move is passed to OnGameNotification before the mode and mug filters run.
            OnGameNotification(gameNotification);
            Cribbage.MugMove move = gameNotification.move as Cribbage.MugMove;

            if (gameNotification.gameBoard.Configuration.GameMode != challenge.gameMode)
                return;

            // In a single-game scope the count goes back to zero at the cut that starts a game, so
            // every mug must come within one game, the one that ends it included.
            if (gameNotification.move is Cribbage.CutMove && singleGameOnly) {
                mugCount = 0;
                SendUpdatedNotification();
            } else {

                // Counts only mug moves by the user that scored points and whose hand or crib kind
                // the target allows.
                if (move == null) return;
                if (move.Player != Cribbage.PlayerIndex.User) return;
                if (move.Points == 0) return;
                if (move.isCrib && !cribMugAllowed) return;
                if (!move.isCrib && !handMugAllowed) return;
                mugCount++;
                if (mugCount >= count) {
                    state = ChallengeState.Completed;
                    NotificationManager.PostNotification(this, "ChallengeCompleted", this);
                    NotificationManager.RemoveObserver(this);
                }
                SendUpdatedNotification();
            }
        });
    }

    /// <summary>
    /// A null target allows hand mugs; "hand" allows them, and any other target refuses them.
    /// </summary>
    bool handMugAllowed {
        get {
            if (target != null && target != "hand") return false;
            return true;
        }
    }
    /// <summary>
    /// A null target allows crib mugs; "crib" allows them, and any other target refuses them. A
    /// target such as "play" therefore allows neither kind.
    /// </summary>
    bool cribMugAllowed {
        get {
            if (target != null && target != "crib") return false;
            return true;
        }
    }
    bool singleGameOnly {
        get {
            return scope == "singleGame";
        }
    }

    public override float progress => ((float)mugCount) / count;
    public override string progressString => String.Format("{0}/{1}", mugCount, count);
    /// <summary>
    /// Fills the progress and posts ChallengeUpdated without changing state.
    /// </summary>
    public override void Complete() {
        mugCount = count;
        NotificationManager.PostNotification(this, "ChallengeUpdated", this);
    }
}
