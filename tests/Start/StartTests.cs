using System.Collections.Generic;
using Cribbage;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Device = com.wildcard.core.SystemInfo;

namespace Tests.Start
{
	public class StartTests
	{
		static bool s_Dropped;

		static string Scene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		// A first launch: the intro, a new account signed in; the server then keeps 25 coins and level 2.
		static void FirstLaunch()
		{
			TestGame.Boot();
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && PlayFabManager.CoinBalance > 0);
			Assert.Equal("Intro", Scene);
			Assert.True(SessionManager.IsFirstSession);
			Assert.True(PlayFabManager.IsNewAccount);
			PlayFabManager.CollectCoinReward(25);
			PlayFabManager.UpdateExperience(2, 40);
			EngineHost.RunUntil(() => false, 10);
			EngineHost.Shutdown();
		}

		// A returning launch: the Loading scene, the same account signed in, the server's data loaded.
		static void ReturningLaunch()
		{
			TestGame.Boot();
			int cachedCoins = PlayFabManager.CoinBalance;
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && PlayFabManager.CoinBalance != cachedCoins);
			Assert.Equal("Loading", Scene);
			Assert.False(SessionManager.IsFirstSession);
			Assert.False(PlayFabManager.IsNewAccount);
			Assert.Equal(cachedCoins + 25, PlayFabManager.CoinBalance);
			Assert.Equal(2, PlayFabManager.ExperienceLevel);
			Assert.Empty(TestGame.Errors.FindAll(e => e.Contains("logging in") || e.Contains("onClientLogin")));

			// Classic is started at difficulty 1, then 2, through the configuration dialog; the next
			// launch offers the last choice.
			for (int difficulty = 1; difficulty <= 2; difficulty++)
			{
				GameConfiguration classic = GameConfiguration.DefaultForGameType(GameMode.Classic);
				classic.Difficulty = difficulty;
				ConfigurationDialog.Show(classic, true, configuration => { });
			}
			EngineHost.Shutdown();
		}

		[Fact]
		public void FirstLaunchThenReturningPlayer()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, FirstLaunch);
			Fresh.Run(folder, ReturningLaunch);
			Fresh.Run(folder, () => Assert.Equal(2, GameConfiguration.DefaultForGameType(GameMode.Classic).Difficulty));
		}

		// An earlier version's data: statistics and pending session events, of which one is dropped
		// before the next launch. The login migrates them once.
		[Fact]
		public void EarlierVersionsDataIsMigratedOnce()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, () =>
			{
				var statistics = new Dictionary<string, object> { { "Classic-Coal-Victory", 3 } };
				PlayerPrefs.SetString("localAppState", StorageManager.ObjectToJson(new Dictionary<string, object> { { "statistics", statistics } }));
				StorageManager.AddAppEvent(new SessionEvent());
				StorageManager.AddAppEvent(new SessionEvent { count = 2 });
				StorageManager.RemoveAppEvents(e => ((SessionEvent)e).count == 2);
			});
			Fresh.Run(folder, () =>
			{
				Assert.Single(StorageManager.PendingAppEvents);
				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && !PlayFabMigrator.IsMigrationRequired);
			});
			Fresh.Run(folder, () => Assert.False(PlayFabMigrator.IsMigrationRequired));
		}

		// Without a network the first launch waits: no intro, no account, until the network returns.
		static void OfflineFirstLaunch()
		{
			Device.ReachabilityOverride = "NotReachable";
			TestGame.Boot();
			EngineHost.RunUntil(() => false, 300);
			Assert.False(SystemInfoManager.IsReachable);
			Assert.NotEqual("Intro", Scene);
			Assert.False(PlayFabManager.IsLoggedIn);
			Device.ReachabilityOverride = "ReachableViaWWAN";
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
			Assert.Equal("Intro", Scene);
			EngineHost.Shutdown();
		}

		// The network drops while a returning player's login is on its way: the refusal is logged and
		// the login is tried again once the network is back.
		static void LoginRefusedThenRetried()
		{
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				if (!s_Dropped && message.StartsWith("PlayFabManager: titleId"))
				{
					s_Dropped = true;
					Device.ReachabilityOverride = "NotReachable";
				}
			};
			TestGame.Boot();
			TestGame.RunUntil(() => TestGame.Errors.Exists(e => e.StartsWith("Error logging in player")));
			Assert.False(PlayFabManager.IsLoggedIn);
			Device.ReachabilityOverride = "ReachableViaWiFi";
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
			Assert.Equal("Loading", Scene);
		}

		// The network drops while a new account's data is on its way: the refusal is logged, the
		// login completes, and the store's catalog, refused too, is read as empty.
		static void UserDataRefused()
		{
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				if (message == "PlayFabManager: (new account)")
				{
					Device.ReachabilityOverride = "NotReachable";
				}
			};
			bool loggedIn = false;
			TestGame.Boot();
			NotificationManager.AddObserver(PlayFabManager.LoginNotification, n => loggedIn = true);
			TestGame.RunUntil(() => loggedIn);
			EngineHost.RunUntil(() => false, 10);
			Assert.Contains(TestGame.Errors, e => e.StartsWith("Error executing onClientLogin"));
			Assert.DoesNotContain(TestGame.Errors, e => e.StartsWith("NullReferenceException"));
		}

		[Fact]
		public void WithoutNetworkTheStartWaitsAndRetries()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, OfflineFirstLaunch);
			Fresh.Run(folder, LoginRefusedThenRetried);
			Fresh.Run(UserDataRefused);
		}
	}
}
