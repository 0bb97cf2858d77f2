using System.Collections.Generic;
using Cribbage;
using PlayFab;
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

		// The debug console's counting buttons post a move in the stage of its hand or crib, and its
		// log, once cleared, has room for new entries again.
		static void DebugConsoleEventsAndLog()
		{
			List<GameStage> stages = new List<GameStage>();
			NotificationManager.AddObserver("MoveNotification", n => stages.Add(((GameNotificationMove)n.data).gameBoard.Stage));
			DebugConsole console = new GameObject("DebugConsole").AddComponent<DebugConsole>();
			console.SendEventHandPointsClassic();
			console.SendEventCribPointsClassic();
			console.SendEventMugPointsMuggins();
			console.SendEventMugCribPointsMuggins();
			Assert.Equal(new[] { GameStage.CountCards, GameStage.CountCrib, GameStage.MugHand, GameStage.MugCrib }, stages);

			PlayFabDataStore.PlayerTags = new[] { "title.76F.Debug" };
			DebugListener.Start();
			for (int i = 0; i < 3; i++)
				Debug.Log(new string('x', 3300));
			DebugListener.Clear();
			Debug.Log("after clearing");
			Assert.Contains("after clearing", DebugListener.Console);
		}

		[Fact]
		public void DebugConsolePostsMatchingStagesAndItsLogRefills() => Fresh.Run(DebugConsoleEventsAndLog);

		// A right-aligned row ends its right padding from the edge; hidden pingers wake and stay hidden.
		static void LayoutAndPingers()
		{
			GameObject row = new GameObject("Row", typeof(RectTransform));
			row.SetActive(false);
			((RectTransform)row.transform).sizeDelta = new Vector2(500, 100);
			HorizontalFlowLayout layout = row.AddComponent<HorizontalFlowLayout>();
			layout.padding.left = 10;
			layout.padding.right = 20;
			layout.spacing = 5;
			layout.alignment = FlowLayout.AlignmentType.MiddleRight;
			Transform first = new GameObject("First", typeof(RectTransform)).transform;
			Transform second = new GameObject("Second", typeof(RectTransform)).transform;
			first.SetParent(row.transform);
			second.SetParent(row.transform);
			row.SetActive(true);
			// Children 100 wide with their pivots in the middle: the second's right edge is at 250 - 20.
			Assert.Equal(180f, second.localPosition.x);
			Assert.Equal(75f, first.localPosition.x);

			GameObject pings = new GameObject("Pings");
			pings.SetActive(false);
			GameObject child = new GameObject("Ping");
			child.transform.SetParent(pings.transform);
			child.SetActive(false);
			Pinger ping = child.AddComponent<Pinger>();
			pings.AddComponent<PingManager>();
			pings.SetActive(true);
			Assert.True(ping.hasInitialized);
			Assert.False(child.activeSelf);
		}

		[Fact]
		public void RightAlignedRowKeepsItsPaddingAndPingersStayHidden() => Fresh.Run(LayoutAndPingers);
	}
}
