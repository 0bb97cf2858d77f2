using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Analytics
{
	public class AnalyticsTests
	{
		[Fact]
		public void LaunchAndLevelUpReachEachAnalyticsService()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				// Waits for both the login and the App_Launch event, because the checks below read
				// what each leaves behind.
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && StandInLog.LoggedEvents.Exists(e => e.Name == "App_Launch"));
				Assert.Contains("trackAppLaunch", AppsFlyerStandIn.Calls);
				Assert.Contains(StandInLog.LoggedEvents, e => e.Name == "Launch_GooglePlay");
				Assert.Equal("Online", StandInLog.LoggedEvents.Find(e => e.Name == "App_Launch").Parameters["Connectivity"]);

				// A level gained is told to Facebook, AppsFlyer and the game server.
				LevelManager.AddExperience(LevelManager.ThresholdForLevel(1));
				Assert.Equal(2, LevelManager.level);
				// Facebook gets the level as a number, AppsFlyer as the string "2".
				Assert.Equal(2, StandInLog.LoggedEvents.Find(e => e.Name == "fb_mobile_level_achieved").Parameters["fb_level"]);
				Assert.Equal("2", AppsFlyerStandIn.TrackedEvents.Find(e => e.Key == "af_level_achieved").Value["af_level"]);
				string server = Path.Combine(EngineHost.DataPath, "PlayFabServer.json");
				// The server record is written later, so the file is polled before it is parsed.
				TestGame.RunUntil(() => File.ReadAllText(server).Contains("Game_LevelUp"));
				JToken levelUp = JObject.Parse(File.ReadAllText(server))["Players"][0]["Events"].First(e => (string)e["EventName"] == "Game_LevelUp");
				Assert.Equal(2, (int)levelUp["Body"]["Level"]);
			});
		}
	}
}
