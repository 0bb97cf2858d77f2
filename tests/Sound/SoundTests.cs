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
			float[] volumes = { 1f, 0f, 0.25f, 0.5f, 1f, 0f };
			foreach (float volume in volumes)
			{
				AppController.ToggleSound();
				Assert.Equal(volume, AudioListener.volume);
			}

			// A sound whose entry has a clip is played on an object of its own, which goes when the clip ends.
			SoundManagerConfig config = GameObject.Find("SoundManager").GetComponent<SoundManager>().config;
			config.AddSound();
			config.soundConfiguration[0].identifier = "deal";
			AudioClip clip = new AudioClip();
			config.soundConfiguration[0].clips[0].audioClip = clip;
			SoundManager.PlaySound("deal");
			AudioSource source = Assert.Single(Object.FindObjectsOfType<AudioSource>());
			Assert.Same(clip, source.clip);
			Assert.True(source.isPlaying);
			TestGame.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Length == 0);

			SoundManager.PlaySound("shuffle");
			Assert.Contains("Sound indentifier: shuffle not found", TestGame.Errors);
		}
	}
}
