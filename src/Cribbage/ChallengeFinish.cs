/*
 * Counts finished games that satisfy every optional condition in the challenge parameters, checked
 * once the board reports game over. Each matcher returns true when its parameter is absent, so a
 * challenge with no parameters counts every finished game in its mode. A sequential type drops the
 * tally to zero after a finish that fails, and reaching the count marks the challenge Completed.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Cribbage
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ChallengeFinish : ActiveChallenge
	{
		[JsonProperty]
		public int finishCount;

		[JsonConstructor]
		public ChallengeFinish() {}

		public ChallengeFinish(Challenge challenge) : base(challenge) {}

		private bool isSequential { get { return type == "sequential"; } }

		protected override void LoadNotifications() {

			if (state != ChallengeState.Started)
				return;

			NotificationManager.RemoveObserver(this);

			NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => 
			{
				var notif = notification.data as GameNotificationMove;
				var board = notif.gameBoard;
				OnGameNotification(notif);

				// Ignore moves made in an incorrect game mode
				if (challenge.gameMode != GameMode.None && board.Configuration.GameMode != challenge.gameMode)
					return;

				// Notifications before game over are ignored; only boards that report the game
				// over are judged.
				if (!board.IsGameOver) return;

				bool isValidFinish = true;

				// What parameters are passed to the game board?
				isValidFinish = isValidFinish && IsValidPointThreshold(board);
				isValidFinish = isValidFinish && IsValidDuration(board);
				isValidFinish = isValidFinish && IsValidHandCount(board);
				isValidFinish = isValidFinish && IsValidMugCount(board);
				isValidFinish = isValidFinish && IsValidTarget(board);

				if (isValidFinish) {
					finishCount++;
					SendUpdatedNotification();
				}
				else if (isSequential && finishCount > 0)
				{
					// reset our tally with no penalty if the user has lost their streak
					finishCount = 0;
					SendUpdatedNotification();
				}

				// Checked after every finished game, including ones that did not count.
				if (finishCount >= this.count)
				{
					this.state = ChallengeState.Completed;

					NotificationManager.RemoveObserver(this);
					SendUpdatedNotification();
					NotificationManager.PostNotification(this, ChallengeManager.ChallengeCompletedNotification, this);
				}
			});
		}

		// Helper Methods for Matcher Methods

		private bool IsMoveGameStart(Move move) {
			return move.Type == MoveType.Cut;
		}

		// Matcher Methods for Game Board Parameters

		private bool IsValidPointThreshold(GameBoard board) {

			string value = null;
			if (challenge.parameters.TryGetValue("minPoints", out value)) {
				int threshold = int.Parse(value);
				// Uses the score lead, so 121 to 100 gives 21 and passes a minPoints of 20.
				return (board.CurrentScores[PlayerIndex.User] - board.CurrentScores[PlayerIndex.App] >= threshold);
			}

			return true;
		}

		private bool IsValidDuration(GameBoard board) {

			string value = null;
			if (challenge.parameters.TryGetValue("maxDuration", out value)) {
				int threshold = int.Parse(value);
				return (board.ElapsedTime <= threshold);
			}

			return true;
		}

		private bool IsValidHandCount(GameBoard board) {

			string value = null;
			if (challenge.parameters.TryGetValue("maxHands", out value)) {
				int threshold = int.Parse(value);
				// maxHands is an inclusive limit on CurrentRound, just as maxDuration is on
				// ElapsedTime.
				return (board.CurrentRound <= threshold);
			}
			return true;
		}

		private bool IsValidTarget(GameBoard board) {
			string value = null;
			if (challenge.parameters.TryGetValue("target", out value)) {
				// "skunk" also accepts a double skunk; any other target value fails the game.
				if (value == "skunk") {
					if (board.IsSkunk || board.IsDoubleSkunk)
						return true;
				} else if (value == "doubleSkunk") {
					if (board.IsDoubleSkunk)
						return true;
				}
				return false;
			}

			return true;
		}

		private bool IsValidMugCount(GameBoard board) {
			string value = null;
			// The mug limit applies only in Muggins mode; in other modes the parameter is ignored.
			if (board.Configuration.GameMode == GameMode.Muggins &&
					challenge.parameters.TryGetValue("mugCount", out value))  {

				var muggins = board as MugginsGameBoard;	
				var maxCount = int.Parse(value);
				return (muggins.PlayerMugCount[PlayerIndex.User] <= maxCount);
			}
			return true;
		}

		// Mechanism for Reporting Progress Towards Completion

		public override float progress
		{
			get { return (float)this.finishCount / this.count; }
		}

		public override string progressString
		{
			get { return string.Format("{0}/{1}", this.finishCount, this.count); }
		}

		/// <summary>
		/// Sets the tally to the target and posts an update without changing the state.
		/// </summary>
		public override void Complete() {
			this.finishCount = this.count;
			NotificationManager.PostNotification(this, ChallengeManager.ChallengeUpdatedNotification, this);
		}
	}

}
