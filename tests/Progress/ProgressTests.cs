using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cribbage;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Progress
{
	public class ProgressTests
	{
		// Ends a game with the given scores as the debug console does; the user sits in seat 0.
		static GameBoard FinishedGame(GameMode mode, int difficulty, int userScore, int appScore)
		{
			GameConfiguration config = new GameConfiguration(mode);
			config.Difficulty = difficulty;
			GameBoard board = GameBoard.BoardWithConfiguration(config);
			board.CurrentScores[0] = userScore;
			board.CurrentScores[1] = appScore;
			// The stage goes to GameOver before EndGame is called.
			board.UpdateStage(GameStage.GameOver);
			board.EndGame();
			return board;
		}

		static void Boot()
		{
			TestGame.Boot();
			// Boot counts as finished once challenges are loaded, because the tests index
			// ActiveChallenges straight away.
			TestGame.RunUntil(() => ChallengeManager.ActiveChallenges.Length > 0);
		}

		[Fact]
		public void StartLoadsTheDataFiles() => Fresh.Run(() =>
		{
			Boot();
			Assert.Equal("league.10", LeagueManager.GetLeagueId(LeagueType.Coal));
			Assert.Equal("coal.win", ChallengeManager.ActiveChallenges[0].challengeId);
			Assert.NotNull(PlayFabManager.TitleData.configuration.settings);
			// A failed load would show up as an error starting with "Could not load".
			Assert.DoesNotContain(TestGame.Errors, e => e.StartsWith("Could not load"));
		});

		[Fact]
		public void WonGameAddsPayoutXPAndLevelsUpAtTheThreshold() => Fresh.Run(() =>
		{
			Boot();
			// A 121 to 100 win at difficulty 1 pays 100 XP, exactly what finishes level 1, so
			// level 2 starts at 0.
			GameBoard won = FinishedGame(GameMode.Classic, 1, 121, 100);
			Assert.Equal(100, won.Statistics.totalXp);
			Assert.True(won.Statistics.didLevelUp);
			Assert.Equal(2, LevelManager.level);
			Assert.Equal(0, LevelManager.awardedXP);

			// A loss at difficulty 2 pays 15, which stays within level 2.
			GameBoard lost = FinishedGame(GameMode.Classic, 2, 100, 121);
			Assert.Equal(15, lost.Statistics.totalXp);
			Assert.False(lost.Statistics.didLevelUp);
			Assert.Equal(15, LevelManager.awardedXP);
		});

		static void AssertClassicCoalStatistics()
		{
			Assert.Equal(1, StatisticsManager.GetStatistic("Classic-Coal-Victory"));
			Assert.Equal(1, StatisticsManager.GetStatistic("Classic-Coal-GameCount"));
			Assert.Equal(1, StatisticsManager.CompletedGameCount);
			Assert.Equal(12, PlayFabManager.GetHighScoreStatistic("Classic-Coal-BestHand"));
		}

		// The best hand keeps the higher count; a sync hands the statistics on to the game server, once.
		[Fact]
		public void GameStatisticsAreKeptUnderTheirKeysAndSynced() => Fresh.Run(() =>
		{
			Boot();
			// Difficulty 0 is kept under Coal keys, as in Classic-Coal-Victory.
			FinishedGame(GameMode.Classic, 0, 121, 100);
			StatisticsManager.RecordHandCount(GameMode.Classic, 0, 12);
			// The lower count of 8 leaves the best hand at 12.
			StatisticsManager.RecordHandCount(GameMode.Classic, 0, 8);
			AssertClassicCoalStatistics();

			bool synced = false;
			PlayFabManager.Sync(() => synced = true);
			TestGame.RunUntil(() => synced);
			// Still 1 and 12 after the sync, so the sync does not count the game twice.
			AssertClassicCoalStatistics();
			JToken server = JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.DataPath, "PlayFabServer.json")))["Players"][0]["Statistics"];
			Assert.Equal(1, (int)server["Classic-Coal-Victory"]);
			Assert.Equal(12, (int)server["Classic-Coal-BestHand"]);
		});

		[Fact]
		public void ReachingALevelUnlocksItsItems() => Fresh.Run(() =>
		{
			Boot();
			Assert.False(UnlockManager.IsAvailable("locked.muggins"));
			// Difficulty 7 pays 400 XP: 100 finishes level 1 and 200 finishes level 2, so the
			// player reaches level 3 and the muggins item becomes available.
			GameBoard board = FinishedGame(GameMode.Classic, 7, 121, 100);
			Assert.Equal(3, LevelManager.level);
			Assert.Equal(new[] { "locked.muggins" }, board.Statistics.unlockedItems);
			Assert.True(UnlockManager.IsAvailable("locked.muggins"));
			// Being available only offers the item; the mode stays locked until UnlockItem.
			Assert.False(UnlockManager.IsUnlocked(GameMode.Muggins));

			UnlockManager.UnlockItem("locked.muggins");
			Assert.True(UnlockManager.IsUnlocked(GameMode.Muggins));
			// The shotgun item is still not available at level 3.
			Assert.False(UnlockManager.IsAvailable("locked.shotgun"));
		});

		[Fact]
		public void MedalsRaiseTheLeagueAndUnlockItsDifficulty() => Fresh.Run(() =>
		{
			Boot();
			Assert.False(LeagueManager.IsLeagueUnlocked(LeagueManager.DifficultyToLeagueType(2)));
			// One medal is enough to leave Coal, and LevelUp resets the medal count to 0.
			LeagueManager.AddMedals(1);
			Assert.True(LeagueManager.ReadyToLevelUp);
			LeagueManager.LevelUp();
			Assert.Equal(LeagueType.Bronze, LeagueManager.Info.current.type);
			Assert.Equal(0, LeagueManager.Info.medalCount);
			Assert.True(LeagueManager.IsLeagueUnlocked(LeagueManager.DifficultyToLeagueType(2)));
			// Each league unlocks only its own difficulty: 2 now, 3 not yet.
			Assert.False(LeagueManager.IsLeagueUnlocked(LeagueManager.DifficultyToLeagueType(3)));
		});

		[Fact]
		public void ChallengeFromATemplateAdvancesPerMoveAndIsCollected() => Fresh.Run(() =>
		{
			Boot();
			Challenge template = ChallengeManager.GetChallengeTemplates().First(t => t.id == "score");
			Challenge challenge = ChallengeManager.CreateRandomChallenge(template);
			// The random parameters make the id and title; n = 5 with action 15 gives
			// "score:n=5:scoreAction=15" and "Score 5 15s".
			string action = challenge.parameters["scoreAction"];
			int n = int.Parse(challenge.parameters["n"]);
			Assert.InRange(n, 4, 6);
			Assert.Equal("score:n=" + n + ":scoreAction=" + action, challenge.id);
			Assert.Equal("Score " + n + " " + action + "s", challenge.title);

			ChallengeManager.ActivateGeneratedChallenge(challenge);
			ActiveChallenge active = ChallengeManager.ActiveChallenges.Last();
			Assert.Equal(ChallengeState.Charging, active.state);
			// A new challenge starts out charging; completing the recharge at cost 0 starts it.
			active.CompleteRecharge(0);
			Assert.Equal(ChallengeState.Started, active.state);

			GameBoard board = GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Classic));
			board.UpdateStage(GameStage.PlayCards);
			for (int i = 1; i <= n; i++)
			{
				// Each move scores 2 for the user, explained as the challenge's action: "15"
				// counts as a fifteen, anything else as a pair.
				CardMove move = new CardMove { Player = 0, Points = 2 };
				move.Explanation.Add(new ExplanationMove { Points = 2, scoreAction = action == "15" ? ScoreAction.Fifteen : ScoreAction.Pair });
				GameNotificationMove.PostNotification(null, board, move);
				Assert.Equal(i == n ? ChallengeState.Completed : ChallengeState.Started, active.state);
				// Progress is the moves so far over n, so the first of 4 moves gives 0.25.
				Assert.Equal((float)i / n, active.progress);
			}

			// The state is set by hand before Collect; collecting pays one medal.
			active.state = ChallengeState.Collected;
			ChallengeManager.Collect(active);
			Assert.Contains(challenge.id, ChallengeManager.completedChallenges);
			Assert.Equal(1, LeagueManager.Info.medalCount);
		});

		[Fact]
		public void XPPerkDoublesXPUntilItExpires() => Fresh.Run(() =>
		{
			Boot();
			// A reward of 2 gives a perk with about 2 hours left, which doubles the 100 XP of a
			// difficulty-1 win to 200.
			new XPBonusReward(2).Collect();
			ActivePerk perk = PerkManager.ActivePerkWithId("perk.offer.xp.double");
			Assert.InRange(perk.HoursRemaining, 1.9, 2);
			Assert.Equal(200, FinishedGame(GameMode.Classic, 1, 121, 100).Statistics.totalXp);

			// Backdating the expiry and stepping one frame takes the perk off the active list.
			perk.SetExpiryDate(TimeSpan.FromSeconds(-1));
			EngineHost.Step();
			Assert.Null(PerkManager.ActivePerkWithId("perk.offer.xp.double"));
			PerkManager.UsePerk(perk.Perk, 0);
			PerkManager.ForceExpire(perk.Perk);
			// With the perk gone, the same win pays the base 100 again.
			Assert.Equal(100, FinishedGame(GameMode.Classic, 1, 121, 100).Statistics.totalXp);
		});

		[Fact]
		public void ABTestBucketIsChosenOnceAndKept()
		{
			// Both runs share one data folder, so the second run sees what the first saved.
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, () =>
			{
				Boot();
				string stored;
				Assert.True(ABTestManager.GetOriginalTestBucket("FreeStorePopup", out stored));
				// A fresh install has no stored bucket yet, though the call still returns true.
				Assert.Null(stored);
				char bucket = ABTestManager.GetTestBucket("FreeStorePopup");
				Assert.InRange(bucket, 'a', 'b');
				// Asking again returns the same bucket; Save keeps it for the next run.
				Assert.Equal(bucket, ABTestManager.GetTestBucket("FreeStorePopup"));
				StorageManager.Save();
			});
			Fresh.Run(folder, () =>
			{
				Boot();
				string stored;
				ABTestManager.GetOriginalTestBucket("FreeStorePopup", out stored);
				Assert.NotNull(stored);
				// The first character of the stored string is the bucket in use.
				Assert.Equal(stored[0], ABTestManager.GetTestBucket("FreeStorePopup"));
				// A returning player is kept out of new-user tests; a fixed bucket holds for everyone.
				Assert.False(SessionManager.IsFirstSession);
				Assert.Equal('a', ABTestManager.GetTestBucket("TimedXPOffer"));
				Assert.Equal('b', ABTestManager.GetTestBucket("LevelUpVideo"));
			});
		}

		[Fact]
		public void CoinRewardsAddToTheBalance() => Fresh.Run(() =>
		{
			Boot();
			PlayFabManager.Signin();
			// The balance is polled because it changes after the sign-in; 10 coins on the starting
			// balance give 160, so that balance is 150.
			TestGame.RunUntil(() => CurrencyManager.CurrentBalance == AppController.StartingCoinBalance);
			new CoinReward(10).Collect();
			TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 160);
			new LevelUpCoinReward(10).Collect();
			// A level-up coin reward adds to the balance the same way: 160 + 10 = 170.
			TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 170);
		});

		[Fact]
		public void CoinRewardCollectedSignedOutIsPaidOnceSignedIn() => Fresh.Run(() =>
		{
			TestGame.Boot();
			// This reward is collected while signed out; the 10 coins reach the balance only after
			// the login, a sync and a currency sync.
			new CoinReward(10).Collect();
			PlayFabManager.Signin();
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
			bool synced = false;
			PlayFabManager.Sync(() => synced = true);
			TestGame.RunUntil(() => synced);
			PlayFabManager.SyncCurrency();
			TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 160);
		});

		// An older version's data: a level and a null sessions entry; the login moves the level to the game server.
		[Fact]
		public void LegacyDataIsMigratedAtLogin() => Fresh.Run(() =>
		{
			PlayerPrefs.SetString("localAppState", "{\"sessions\":null}");
			PlayerPrefs.SetString("localSettings", "{\"lmLevel\":3}");
			TestGame.Boot();
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && PlayFabManager.ExperienceLevel == 3);
			// Once the level has moved, no migration is left pending.
			Assert.False(PlayFabMigrator.IsMigrationRequired);
		});

		[Fact]
		public void XPFollowsThePayoutsAndCarriesAcrossLevels() => Fresh.Run(() =>
		{
			Boot();
			// 121 to 89 is a skunk win (+20), 121 to 59 a double skunk (+40), and 59 to 121 a loss
			// worth 10; 120 + 140 + 10 = 270, and less level 1's 100 that leaves 170 in level 2.
			Assert.Equal(100 + 20, FinishedGame(GameMode.Classic, 1, 121, 89).Statistics.totalXp);
			Assert.Equal(100 + 40, FinishedGame(GameMode.Classic, 1, 121, 59).Statistics.totalXp);
			Assert.Equal(10, FinishedGame(GameMode.Classic, 1, 59, 121).Statistics.totalXp);
			Assert.Equal(2, LevelManager.level);
			Assert.Equal(170, LevelManager.awardedXP);

			// 170 of level 2's 200 held, plus 400: 30 finish level 2, 300 finish level 3, 70 are left.
			Assert.Equal(400, FinishedGame(GameMode.Classic, 7, 121, 100).Statistics.totalXp);
			Assert.Equal(4, LevelManager.level);
			Assert.Equal(70, LevelManager.awardedXP);
		});

		[Fact]
		public void EachKindOfResultHasItsOwnStatistic() => Fresh.Run(() =>
		{
			Boot();
			// Difficulty 2 is Bronze, so the keys read Muggins-Bronze-...; the four games are a
			// plain win, a skunk, a double skunk and a double-skunk loss.
			FinishedGame(GameMode.Muggins, 2, 121, 100);
			FinishedGame(GameMode.Muggins, 2, 121, 89);
			FinishedGame(GameMode.Muggins, 2, 121, 59);
			FinishedGame(GameMode.Muggins, 2, 59, 121);
			Assert.Equal(1, StatisticsManager.GetStatistic(GameMode.Muggins, 2, StatisticType.VictorySkunk));
			Assert.Equal(1, StatisticsManager.GetStatistic(GameMode.Muggins, 2, StatisticType.VictoryDoubleSkunk));
			Assert.Equal(1, StatisticsManager.GetStatistic("Muggins-Bronze-LossDoubleSkunk"));
			Assert.Equal(1, StatisticsManager.GetStatistic(StatisticsManager.StatisticKey(GameMode.Muggins, LeagueType.Bronze, StatisticType.VictorySkunk)));
			// The three wins add 1 + 2 + 3 to the win total, and the completed count includes the
			// loss.
			Assert.Equal(1 + 2 + 3, StatisticsManager.GetWinLossStatistic(GameMode.Muggins, 2, true));
			Assert.Equal(4, StatisticsManager.GetCompletedGameCount(GameMode.Muggins));
		});

		[Fact]
		public void AnItemNeedsBothItsLevelAndTheUnlock() => Fresh.Run(() =>
		{
			Boot();
			// Unlocking before the level is reached only records the item.
			UnlockManager.UnlockItem("locked.shotgun");
			Assert.Contains("locked.shotgun", UnlockManager.UnlockedItems);
			Assert.False(UnlockManager.IsUnlocked("locked.shotgun"));
			// Four increments take the player from level 1 to 5, and by then the shotgun counts as
			// unlocked.
			for (int level = 1; level < 5; level++)
			{
				LevelManager.IncrementLevel();
			}
			Assert.True(UnlockManager.IsUnlocked("locked.shotgun"));
			// Muggins has its level but was never unlocked, and an unknown id is never unlocked.
			Assert.False(UnlockManager.IsUnlocked("locked.muggins"));
			Assert.False(UnlockManager.IsUnlocked("unknown"));
		});

		[Fact]
		public void CollectedChallengeWaitsForTheLeagueUpThenTheNextLeagueOffersItsOwn() => Fresh.Run(() =>
		{
			Boot();
			ActiveChallenge first = ChallengeManager.ActiveChallenges[0];
			// The first challenge charges for free; a loss leaves it started and a win completes
			// it.
			Assert.Equal(0, first.costToComplete);
			first.CompleteRecharge(0);
			GameNotificationMove.PostNotification(null, FinishedGame(GameMode.Classic, 1, 100, 121));
			Assert.Equal(ChallengeState.Started, first.state);
			GameNotificationMove.PostNotification(null, FinishedGame(GameMode.Classic, 1, 121, 100));
			Assert.True(ChallengeManager.HasCollectableChallenges);

			first.state = ChallengeState.Collected;
			ChallengeManager.Collect(first);
			// After it is collected, the challenge stays until the league goes up.
			Assert.Same(first, ChallengeManager.ActiveChallenges.Single());
			Assert.True(LeagueManager.ReadyToLevelUp);

			LeagueManager.LevelUp();
			ActiveChallenge next = ChallengeManager.ActiveChallenges.Single();
			Assert.StartsWith("points:n=", next.challengeId);
			Assert.Equal(ChallengeState.Charging, next.state);
			int n = int.Parse(next.challenge.parameters["n"]);
			// The next league offers a points challenge with n a multiple of 5 from 30 to 60,
			// charged at the usual recharge cost.
			Assert.True(n >= 30 && n <= 60 && n % 5 == 0, "n = " + n);
			Assert.Equal(AppController.ChallengeRechargeCost, next.costToComplete);
			// A challenge that is not a template gives no random challenge.
			Assert.Null(ChallengeManager.CreateRandomChallenge(next.challenge));
		});

		[Fact]
		public void AChallengeFromATemplateKeepsItsChargeSettings() => Fresh.Run(() =>
		{
			Boot();
			Challenge template = ChallengeManager.GetChallengeTemplates().First(t => t.id == "win");
			// Both flags carry over, so the full charge time remains and completing costs nothing.
			template.countDownDisabled = true;
			template.isFreeCharge = true;
			ChallengeManager.ActivateGeneratedChallenge(ChallengeManager.CreateRandomChallenge(template));
			ActiveChallenge active = ChallengeManager.ActiveChallenges.Last();
			Assert.Equal(ChallengeState.Charging, active.state);
			Assert.Equal(TimeSpan.FromSeconds(template.chargeTime), active.chargeTimeRemaining);
			Assert.Equal(0, active.costToComplete);
		});

		[Fact]
		public void AHandLimitCountsOnlyGamesPlayedWithinIt() => Fresh.Run(() =>
		{
			Boot();
			foreach (string type in new[] { "WinGames", "FinishGames" })
			{
				Challenge challenge = new Challenge { id = "hands." + type, type = type, parameters = new Dictionary<string, string> { { "n", "1" }, { "maxHands", "6" } } };
				challenge.isGenerated = true;
				ChallengeManager.ActivateGeneratedChallenge(challenge);
			}
			// Skips coal.win, which Boot leaves as the first challenge.
			ActiveChallenge[] limited = ChallengeManager.ActiveChallenges.Skip(1).ToArray();

			GameBoard board = FinishedGame(GameMode.Classic, 1, 121, 100);
			// Seven rounds exceed maxHands 6 and do not count, while six rounds do, so the limit
			// is inclusive.
			board.CurrentRound = 7;
			GameNotificationMove.PostNotification(null, board);
			Assert.All(limited, a => Assert.Equal(ChallengeState.Started, a.state));
			board = FinishedGame(GameMode.Classic, 1, 121, 100);
			board.CurrentRound = 6;
			GameNotificationMove.PostNotification(null, board);
			Assert.All(limited, a => Assert.Equal(ChallengeState.Completed, a.state));
		});

		[Fact]
		public void AnActiveChallengeNoLongerDefinedIsReplacedAtLaunch()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, () =>
			{
				Boot();
				ActiveChallenge active = ChallengeManager.ActiveChallenges.Single();
				active.CompleteRecharge(0);
				// An id that is not in the data files, saved for the next run.
				active.challengeId = "removed";
				active.SetFlag("seen");
			});
			Fresh.Run(folder, () =>
			{
				Boot();
				// The next boot replaces it with coal.win and logs no error.
				Assert.Equal("coal.win", ChallengeManager.ActiveChallenges.Single().challengeId);
				Assert.Empty(TestGame.Errors);
			});
		}

		[Fact]
		public void OfferedPerksFollowTheirFiltersAndInstantPerksActAtOnce() => Fresh.Run(() =>
		{
			Boot();
			string[] offered = PerkManager.AvailablePerks.Select(p => p.id).ToArray();
			// The offered list is compared in order.
			Assert.Equal(new[] { "perk.completeAllTimers", "perk.timersUnder30Free", "perk.instantComplete.discount", "perk.muggins.discount", "perk.xp.double" }, offered);

			// An instant perk acts at once: it finishes the charging, returns null, never becomes
			// active and is no longer offered.
			Assert.Null(PerkManager.ActivatePerk("perk.completeAllTimers"));
			Assert.Equal(ChallengeState.Started, ChallengeManager.ActiveChallenges[0].state);
			Assert.Empty(PerkManager.ActivePerks);
			Assert.DoesNotContain(PerkManager.AvailablePerks, p => p.id == "perk.completeAllTimers");

			LeagueManager.AddMedals(1);
			LeagueManager.LevelUp();
			// After leaving Coal, the discount is no longer offered.
			Assert.DoesNotContain(PerkManager.AvailablePerks, p => p.id == "perk.instantComplete.discount");
		});
	}
}
