using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Dialogs
{
	public class DialogTests
	{
		// The challenges dialog asks to be shown only for a challenge the player can start or collect.
		static void ShouldShowFollowsTheChallenge()
		{
			TestGame.Boot();
			TestGame.RunUntil(() => ChallengeManager.ActiveChallenges.Length > 0);
			ActiveChallenge challenge = ChallengeManager.ActiveChallenges[0];
			Assert.Equal(ChallengeState.Charging, challenge.state);
			Assert.False(ChallengesDialog.ShouldShow);

			challenge.availableTimeStamp = System.DateTime.UtcNow;
			TestGame.RunUntil(() => challenge.state == ChallengeState.Available, 10);
			Assert.True(ChallengesDialog.ShouldShow);

			challenge.Start();
			Assert.False(ChallengesDialog.ShouldShow);
		}

		[Fact]
		public void ChallengesDialogShowsOnlyWhatThePlayerCanActOn() => Fresh.Run(ShouldShowFollowsTheChallenge);

		// Canvases and dialogs share one sorting order, so whatever is shown last draws on top.
		static void LaterDialogsDrawAbove()
		{
			Canvas first = new GameObject("first").AddComponent<ErrorCanvas>().GetComponent<Canvas>();
			int dialogOrder = DialogController.NextSortingId();
			Canvas second = new GameObject("second").AddComponent<ErrorCanvas>().GetComponent<Canvas>();
			Assert.True(first.sortingOrder < dialogOrder);
			Assert.True(dialogOrder < second.sortingOrder);
		}

		[Fact]
		public void LaterDialogsDrawAboveEarlierOnes() => Fresh.Run(LaterDialogsDrawAbove);
	}
}
