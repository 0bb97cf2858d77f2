using System.Collections.Generic;
using com.wildcard.core;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Notifications
{
	public class LocalNotificationTests
	{
		[Fact]
		public void RemindersAreSetWhenTheAppGoesAwayAndClearedWhenItComesBack()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				// Setup is taken as finished once a cancellation has been made.
				TestGame.RunUntil(() => LocalNotifications.Cancellations > 0);
				List<ActiveChallenge> charging = new List<ActiveChallenge>();
				ChallengeManager.EnumerateActiveChallenges(c =>
				{
					if (c.state == ChallengeState.Charging)
						charging.Add(c);
				});
				Assert.NotEmpty(charging);

				// Two reminders per charging challenge: when it is ready and 38 hours later.
				GameObject manager = GameObject.Find("LocalNotificationManager");
				manager.SendMessage("OnApplicationPause", true);
				Assert.Equal(2 * charging.Count, LocalNotifications.Scheduled.Count);
				// The first charging challenge's two reminders come first: one at its ready time,
				// within two seconds either way, and one 38 hours after it.
				Assert.InRange((LocalNotifications.Scheduled[0].Due - charging[0].availableTimeStamp).TotalSeconds, -2, 2);
				Assert.InRange((LocalNotifications.Scheduled[1].Due - charging[0].availableTimeStamp).TotalHours, 37.99, 38.01);

				manager.SendMessage("OnApplicationPause", false);
				// Coming back leaves no reminder scheduled.
				Assert.Empty(LocalNotifications.Scheduled);
			});
		}
	}
}
