using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part at launch: makes the objects that the first scene holds, with the values
/// that the scene sets on them, before the player loop runs.
/// </summary>
public static class Launcher
{
	public const string TitleId = "C5B1";

	// The sound ids that the game plays; the scene's sound config holds an entry for each.
	static readonly string[] SoundIds = { "goldenCardMove", "purchaseWithCoins", "cardMove", "gameOverWin", "gameOverLose", "dealInitial", "cribMoveToPlayerSide", "cribMoveToPlayerHand", "cleanupCutCards" };

	/// <summary>
	/// The first scene's objects. Each is made inactive, given its scene values, then activated, so
	/// that Awake sees the values as it does in the engine. StorageManager is not among them: it
	/// makes its own object on first use.
	/// </summary>
	public static AppController CreateFirstScene()
	{
		SceneManager.sceneLoaded += PlaceSceneObjects;
		Add<PlayFabManager>(m =>
		{
			m.titleId = TitleId;
			m.googleProjectId = "000000000000";
			m.photonApplicationId = "photon-app";
		});
		Add<FacebookManager>();
		Add<SessionManager>();
		Add<AnalyticsManager>();
		Add<AppsFlyerManager>();
		Add<AdManager>();
		Add<StoreManager>();
		Add<PurchaseManager>();
		Add<CurrencyManager>();
		Add<UnlockManager>();
		Add<LeagueManager>();
		Add<ChallengeManager>();
		Add<PerkManager>();
		Add<SpecialOfferManager>();
		Add<GoldenHandManager>();
		Add<LocalNotificationManager>();
		Add<NewsManager>(m =>
		{
			m.iOSApplicationID = "000000000";
			m.androidApplicationID = "com.example.cardgame";
		});
		Add<PhotonManager>();
		Add<SoundManager>(m => m.config = SoundConfig());
		Add<QualityManager>();
		Add<CardFactory>();
		Add<AppManager>();
		Add<ReviewManager>();
		return Add<AppController>();
	}

	/// <summary>
	/// Of the later scenes' contents (art and animation), only the intro's controller is made: its
	/// end, by the next scene or the application's quit, marks the intro as seen.
	/// </summary>
	static void PlaceSceneObjects(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "Intro")
		{
			Add<IntroAnimationController>();
		}
	}

	/// <summary>
	/// The scene's sound config asset: an entry for each sound id, each with one blank clip.
	/// </summary>
	static SoundManagerConfig SoundConfig()
	{
		SoundManagerConfig config = ScriptableObject.CreateInstance<SoundManagerConfig>();
		foreach (string id in SoundIds)
		{
			config.AddSound();
			SoundManagerEntry entry = config.soundConfiguration[config.soundConfiguration.Length - 1];
			entry.identifier = id;
			entry.clips[0].audioClip = new AudioClip();
		}
		return config;
	}

	static T Add<T>(Action<T> setUp = null) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		if (setUp != null)
		{
			setUp(component);
		}
		go.SetActive(true);
		return component;
	}
}
