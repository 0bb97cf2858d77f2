/*
 * Counts Go moves made by Player2 in the challenge's game mode until the target is reached. An
 * optional maxDuration parameter, in seconds, starts a countdown at the first counted Go, and
 * Update resets the tally once it runs out. expiryDate is serialized, so the deadline holds across
 * reloads.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Cribbage
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ChallengeGo : ActiveChallenge
	{
		[JsonProperty]
		public int goCount;

		[JsonProperty]
		public DateTime expiryDate;
	
		[JsonConstructor]
		public ChallengeGo() {}

		public ChallengeGo(Challenge challenge) : base(challenge) {}

		protected override void LoadNotifications() {

			if (state != ChallengeState.Started)
				return;

			NotificationManager.RemoveObserver(this);

			NotificationManager.AddObserver(GameNotificationMove.Name, (notification) => 
			{
				var notif = notification.data as GameNotificationMove;
				OnGameNotification(notif);

				// Ignore moves made in an incorrect game mode
				if (challenge.gameMode != GameMode.None && notif.gameBoard.Configuration.GameMode != challenge.gameMode)
					return;

				
				// Always count "Go" for the computer
				if (notif.move == null) return;
				if (notif.move.Type != MoveType.Go) return;
				if (notif.move.Player != Player.Player2) return;

				this.goCount++;
				// With maxDuration 30, the first Go sets the expiry 30 seconds ahead. The timer is
				// not started when that first Go already meets the count.
				if (this.goCount >= this.count)
				{
					this.state = ChallengeState.Completed;

					NotificationManager.PostNotification(this, ChallengeManager.ChallengeCompletedNotification, this);
					NotificationManager.RemoveObserver(this);
				}
				else if (maxDuration > 0 && this.goCount == 1)
				{
					// Start countdown at first go...
					this.expiryDate = DateTime.UtcNow + new TimeSpan(0, 0, maxDuration);
				}

				this.SendUpdatedNotification();
			});
		}

		private int maxDuration {
			get {
				string value = null;
				challenge.parameters.TryGetValue("maxDuration", out value);
				// Returns -1 when the parameter is absent, which disables the timer.
				if (value == null) return -1;
				return Convert.ToInt32(value);
			}
		}

		public override float progress
		{
			get { return (float)this.goCount / this.count; }
		}

		public override string progressString
		{
			get { return string.Format("{0}/{1}", this.goCount, this.count); }
		}

		public override void Update() {
			base.Update();

			// If we're over our timelimit AND we haven't made enough Go's...
			if (state == ChallengeState.Started && goCount > 0 &&
				maxDuration > 0 && DateTime.UtcNow > expiryDate) {

				// Only the tally is reset; the next first Go sets a new expiry.
				goCount = 0;
				NotificationManager.PostNotification(this, ChallengeManager.ChallengeUpdatedNotification, this);

			}
		}

		public override void Complete() {
			this.goCount = this.count;
			NotificationManager.PostNotification(this, ChallengeManager.ChallengeUpdatedNotification, this);
		}
	}

}
