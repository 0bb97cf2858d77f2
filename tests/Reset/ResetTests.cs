using System.IO;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Reset
{
	public class ResetTests
	{
		[Fact]
		public void TheServerRecordStartsOverThenTheDeviceIsClearedAndTheAppQuits()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
				string server = Path.Combine(EngineHost.DataPath, "PlayFabServer.json");
				LevelManager.AddExperience(LevelManager.ThresholdForLevel(1));
				// The level-up must reach the server record first, or the reset below would have
				// nothing to clear.
				TestGame.RunUntil(() => File.ReadAllText(server).Contains("Game_LevelUp"));

				// The account stays; what it holds starts over.
				bool done = false;
				PlayFabManager.Reset(() => done = true);
				TestGame.RunUntil(() => done);
				JObject player = (JObject)JObject.Parse(File.ReadAllText(server))["Players"][0];
				Assert.Equal(PlayFabManager.PlayFabId, (string)player["PlayFabId"]);
				Assert.DoesNotContain("Game_LevelUp", player.ToString());
				// Local settings survive the server reset; only the application reset clears them.
				Assert.True(PlayerPrefs.HasKey("localSettings"));

				AppController.ResetApplication();
				Assert.False(PlayerPrefs.HasKey("localSettings"));
				Assert.True(Application.QuitRequested);
			});
		}
	}
}
