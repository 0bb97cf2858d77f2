using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Sound
{
	public class SoundTests
	{
		[Fact]
		public void TheVolumeLevelCyclesAndIsKeptAndAClipPlaysById()
		{
			// Both launches share one data folder, so the second launch sees the volume level the
			// first one left.
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, FirstLaunch);
			Fresh.Run(folder, () =>
			{
				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
				Assert.Equal(0u, AppController.VolumeLevel);
				Assert.Equal(0f, AudioListener.volume);
			});
		}

		static void FirstLaunch()
		{
			TestGame.Boot();
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
			Assert.Equal(0.5f, AudioListener.volume);
			// From 0.5 the toggle cycles 1, 0, 0.25, 0.5 and round again, ending at 0, the level
			// the relaunch expects.
			float[] volumes = { 1f, 0f, 0.25f, 0.5f, 1f, 0f };
			foreach (float volume in volumes)
			{
				AppController.ToggleSound();
				Assert.Equal(volume, AudioListener.volume);
			}

			// A sound of the scene's config is played with its clip on an object of its own, which goes when the clip ends.
			SoundManagerConfig config = GameObject.Find("SoundManager").GetComponent<SoundManager>().config;
			SoundManager.PlaySound("dealInitial");
			AudioSource source = Assert.Single(Object.FindObjectsOfType<AudioSource>());
			Assert.Same(System.Array.Find(config.soundConfiguration, e => e.identifier == "dealInitial").clips[0].audioClip, source.clip);
			Assert.True(source.isPlaying);
			TestGame.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Length == 0);

			SoundManager.PlaySound("shuffle");
			Assert.Contains("Sound indentifier: shuffle not found", TestGame.Errors);
		}
	}
}
