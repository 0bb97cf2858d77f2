using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Cribbage
{
	/// <summary>
	/// Counts finished games in which the human player was never mugged. It only works with game
	/// scope.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ChallengeAvoidMug : ActiveChallenge
	{
		[JsonProperty]
		public int mugsAvoided;
	
		[JsonConstructor]
		public ChallengeAvoidMug() {}

		public ChallengeAvoidMug(Challenge challenge) : base(challenge) {}

		private bool isSequential { get { return type == "sequential"; } }

		/// <summary>
		/// Observers are removed first, so loading again does not count each move twice.
		/// </summary>
		protected override void LoadNotifications() {

			if (state != ChallengeState.Started)
				return;

			NotificationManager.RemoveObserver(this);

			if (isGameScope) {
				NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => {

					var notif = notification.data as GameNotificationMove;
					// The base handler runs before the mode filter, so it sees every move.
					OnGameNotification(notif);

					// Ignore moves made in an incorrect game mode
					if (notif.gameBoard.Configuration.GameMode != challenge.gameMode)
						return;

					if (!notif.gameBoard.IsGameOver) return;

					// Checked only once the game is over, so each game counts at most once.
					var playerAvoidedMug = HasPlayerAvoidedMug(notif.gameBoard);
					// Did the player finish the game without being mugged?
					if (!playerAvoidedMug) return;

					mugsAvoided++;

					SendUpdatedNotification();

					if (mugsAvoided >= this.count)
					{
						this.state = ChallengeState.Completed;
						NotificationManager.PostNotification(this, ChallengeManager.ChallengeCompletedNotification, this);
						NotificationManager.RemoveObserver(this);
					}
				});
			} else {
				// Returns before the sequential observer is added, so a challenge with the wrong
				// scope never tracks anything.
				Debug.LogError("Invalid scope for AvoidMug challenge");
				return;
			}

			// for sequential challenges we'll need to listen for player moves and cancel progress
			// there we can reset mugCount based on mug move, player & sequential flag
			if (isSequential) {

				NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => 
				{
					var notif = notification.data as GameNotificationMove;

					// Ignore moves made in an incorrect game mode
					if (notif.gameBoard.Configuration.GameMode != challenge.gameMode)
						return;

					if (notif.move == null) return;

					if (notif.move.Type != MoveType.Mug) return;
					// Only a mug made by the computer against the human breaks the streak.
					if (notif.move.Player != Player.Player2) return;

					// A mug against the player breaks the streak
					mugsAvoided = 0;
					SendUpdatedNotification();
				});

			} 
		}

		/// <summary>
		/// Assumes the board is a Muggins board. Slot 1 is read as the human's count of mugs taken
		/// against them.
		/// </summary>
		private bool HasPlayerAvoidedMug(GameBoard board) {
			var muggins = board as MugginsGameBoard;	
			var mugCount = muggins.PlayerMugCount[PlayerIndex.App];
			return mugCount == 0;
		}

		private bool isGameScope { get { return scope == "game"; } }
						
		public override float progress
		{
			get { return (float)this.mugsAvoided / this.count; }
		}

		public override string progressString
		{
			get { return string.Format("{0}/{1}", this.mugsAvoided, this.count); }
		}

		/// <summary>
		/// Forces the counter to the target, so progress reads 1.
		/// </summary>
		public override void Complete() {
			this.mugsAvoided = this.count;
			NotificationManager.PostNotification(this, ChallengeManager.ChallengeUpdatedNotification, this);
		}
	}

}
