/*
 * Counts points the human player scores toward a target, reacting to each move notification while
 * the challenge is Started. The type and target parameters decide which kinds of points count. A
 * singleGame scope wipes the tally at the start or end of each game. Reaching the target marks the
 * challenge Completed, posts the completion notice and drops its observers.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Cribbage
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ChallengeEarnPoints : ActiveChallenge
	{
		/// <summary>
		/// Serialized with the challenge, so partial progress survives a reload.
		/// </summary>
		[JsonProperty]
		public int earnedPoints;
	
		[JsonConstructor]
		public ChallengeEarnPoints() {}

		public ChallengeEarnPoints(Challenge challenge) : base(challenge) {}

		protected override void LoadNotifications() {

			// Only Started challenges listen; in any other state no handlers are registered.
			if (state != ChallengeState.Started)
				return;

			NotificationManager.RemoveObserver(this);

			NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => 
			{
				var notif = notification.data as GameNotificationMove;
				OnGameNotification(notif);

				// Ignore moves made in an incorrect game mode
				ScoredMove move = notif.move as ScoredMove;
				// A gameMode of None accepts moves from any mode.
				if (challenge.gameMode != GameMode.None && notif.gameBoard.Configuration.GameMode != challenge.gameMode)
					return;

				if (move == null) return;
				if (move.Points == 0) return;

				// Is this the Human player?
				if (move.Player != Player.Player1) return;

				var points = 0;

				// Worked case: type "count" with target "crib" enables count and crib points but
				// not hand or play points, so only crib count moves add points.
				if (move is CountMove 
					&& this.countPointsAllowed
					&& this.handPointsAllowed
					&& !((CountMove)move).isCrib)  {
					points = move.Points;
				} else if (move is CountMove 
					&& this.countPointsAllowed
					&& this.cribPointsAllowed
					&& ((CountMove)move).isCrib) {
					points = move.Points;
				} else if (this.playPointsAllowed 
					&& ((move is CardMove || move is EndRoundMove))) {
					points = move.Points;
                } else if (move is MugMove
                    && mugPointsAllowed
					&& handPointsAllowed
                    && ((CountMove)move).isCrib == false) {
                    points = move.Points;
                } else if (move is MugMove 
                    && mugPointsAllowed
                    && cribPointsAllowed
                    && ((MugMove)move).isCrib == true) {
                    points = move.Points;
                }


				if (points > 0) {
					this.earnedPoints += points;
					// Completion is set before the update notice, so observers of the update
					// already see the Completed state.
					if (this.earnedPoints >= this.count) {
						this.state = ChallengeState.Completed;
						NotificationManager.PostNotification(this, ChallengeManager.ChallengeCompletedNotification, this);
						NotificationManager.RemoveObserver(this);
					}

					SendUpdatedNotification();
				}
			});

			if (this.resetOnNewGame) {
				NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => {

                    var notif = notification.data as GameNotificationMove;

                    // Ignore moves made in an incorrect game mode
                    if (challenge.gameMode != GameMode.None && notif.gameBoard.Configuration.GameMode != challenge.gameMode)
                        return;


                    // The tally resets on game over and on the first cut of a game, where
                    // MoveCounter is 1.
                    if (notif.gameBoard.IsGameOver ||
                            (notif.move.Type == MoveType.Cut && notif.gameBoard.MoveCounter == 1)) {
						earnedPoints = 0;
						SendUpdatedNotification();
					}
				});
			}

		}

        /// <summary>
        /// A null type allows count, play and mug points. Play points also need a null or "play"
        /// target, while "hand" and "crib" targets filter count and mug points.
        /// </summary>
        private bool mugPointsAllowed { get { return this.type == null || this.type == "mug";}}
		private bool playPointsAllowed { get { return this.type == null && (this.target == null || this.target == "play"); }}
		private bool countPointsAllowed { get { return this.type == null || this.type == "count"; }}
		private bool handPointsAllowed { get { return (target == null || target == "hand"); }}
		private bool cribPointsAllowed { get { return (target == null || target == "crib"); }}
		private bool resetOnNewGame { get { return this.scope == "singleGame"; } }

		public override float progress
		{
			get { return (float)this.earnedPoints / this.count; }
		}

		public override string progressString
		{
			get { return string.Format("{0}/{1}", this.earnedPoints, this.count); }
		}

		/// <summary>
		/// Fills the tally to the target and posts an update without changing the state itself.
		/// </summary>
		public override void Complete() {
			this.earnedPoints = this.count;
			NotificationManager.PostNotification(this, ChallengeManager.ChallengeUpdatedNotification, this);
		}
	}

}
