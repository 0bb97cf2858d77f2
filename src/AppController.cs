/*
 * Runs the app through one persistent controller. Awake stores it as the shared instance behind
 * every static member and keeps it across scene loads. Start restores the volume and picks the
 * first scene (the intro, the saved first game, or the loading scene) before the login coroutine
 * begins. Login waits for connectivity and for any attempt already running, then signs in through
 * Facebook and PlayFab, or anonymously with PlayFab, and retries after 15 seconds on error. Game
 * starts go through _StartGame, which shows an interstitial ad except before the first game, then
 * loads the mode's scene and keeps the board in activeGame across scene loads.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Cribbage;

public class AppController : MonoBehaviour
{
	public enum ApplicationState
	{
		Loading,
		LoadingFinished,
		MainMenu,
		Login,
		GameInProgress
	}

	/// <summary>
	/// Posted after a user switch, once all PlayerPrefs have been wiped.
	/// </summary>
	public const string							PlayerChangedNotification			= "ac:playerChangedNotification";

	public bool									debugMode							= false;

	/// <summary>
	/// Assigned in Awake; every static member dereferences it, so calling them before Awake throws
	/// NullReferenceException.
	/// </summary>
	private static AppController				sharedController						= null;


	private AppController.ApplicationState		previousState							= AppController.ApplicationState.Loading;

	private AppController.ApplicationState		currentState							= AppController.ApplicationState.Loading;

	/// <summary>
	/// Set while a StartLoginProcess run is signing in; other runs wait on it so only one sign-in
	/// sequence proceeds at a time.
	/// </summary>
	bool isLoggingIn;

	/// <summary>
	/// Scene loaded for a board whose stage is GameNotOver; Classic reuses its game scene as its
	/// intro. A mode missing from either map makes _LoadGameBoard throw KeyNotFoundException.
	/// </summary>
	Dictionary<GameMode, string>				gameSceneIntros							= new Dictionary<GameMode, string>() {
		{ GameMode.Classic,		"GameClassic" },
		{ GameMode.Muggins,			"IntroMuggins" },
		{ GameMode.Shotgun,		"IntroShotgun" }
	};

	Dictionary<GameMode, string>				gameScenes							= new Dictionary<GameMode, string>() {
		{ GameMode.Classic,			"GameClassic" },
		{ GameMode.Muggins,			"GameMuggins" },
		{ GameMode.Shotgun,		"GameShotgun" },
	};



	/*
	 * Used to hold game state in between scene loads
	 */

	private GameBoard							activeGame;

	private GameConfiguration					activeConfiguration;

	/*
	 * Lifecycle methods
	 */

	void Awake()
	{
		sharedController			= this;

		GameObject.DontDestroyOnLoad(this);

		QualitySettings.maxQueuedFrames = 0;
		Application.targetFrameRate = 30;

		DebugListener.Start();

		NotificationManager.AddObserver("UserSwitchedNotification", delegate(Notification n) {
			PlayerPrefs.DeleteAll();

			NotificationManager.PostNotification(PlayerChangedNotification);
		});

		// Logs the cached news stories each time the news server's answer has updated them.
		NotificationManager.AddObserver(NewsManager.NewsManagerUpdated, delegate(Notification n) {
			DumpMessages();
		});
	}

	IEnumerator Start()
	{
		UpdateCurrentState(ApplicationState.Loading);

		AdManager.PrepareInterstitial();

		// A stored level is restored through the VolumeLevel setter, which also writes it back;
		// with none stored, level 2 means half volume.
		object volumeLevel = StorageManager.LocalValue("volumeLevel");
		if (volumeLevel != null)
		{
			VolumeLevel = Convert.ToUInt32(volumeLevel);
		}
		else
		{
			VolumeLevel = 2;		// Default volume setting
		}


		// Waits one frame before choosing the first scene.
		yield return null;

		// The intro runs on a first session, while the intro animation is unfinished, or while
		// FTUEFacebookLoginDisplayed is set; its scene load, analytics and anonymous PlayFab
		// sign-in all wait for the ConnectionRequiredDialog callback.
		if (SessionManager.IsFirstSession || !LocalUserSessings.IntroAnimationCompleted || LocalUserSessings.FTUEFacebookLoginDisplayed)
		{
			// Starts the Intro Animation Scene
			Debug.Log("Loading: Intro");
			ConnectionRequiredDialog.Show(() =>
			{
				AnalyticsManager.Log_Tutorial_StartIntroAnimation();
				SceneManager.LoadScene("Intro");
				PlayFabManager.Signin(null);
			});
		}
		else if (AppManager.InProgressFirstGame)
		{
			if (debugMode)
				Debug.Log("Loading: inprogress first game");

			// Resumes the unfinished first game directly, with login continuing in the background.
			ResumeSavedGame();

			// logging in...
			StartCoroutine(StartLoginProcess(0));
		}
		else
		{
			if (debugMode)
				Debug.Log("Showing main menu");
			
			SceneManager.LoadScene("Loading");	
			StartCoroutine(StartLoginProcess(0));
		}
	}

	IEnumerator StartLoginProcess(float delay)
	{
		// Time.time is scaled game time, so the delay stretches if the time scale is lowered.
		float time = Time.time + delay;
		while (time > Time.time)
		{
			yield return null;
		}

		// wait for internet connection
		while (!SystemInfoManager.IsReachable)
		{
			yield return null;
		}

		// wait for any other attempts to finish...
		while (isLoggingIn)
		{
			yield return null;
		}

		// Just starting login attempt
		isLoggingIn = true;

		// Clear any old values.
		string 	error = null;
		// These locals are written by the sign-in callbacks and polled once per frame by the loops
		// below.
		bool 	done = false;
		bool 	resetApp = false;

		// Have we ever logged into Facebook?
		// Do we have a cached playfab login?
		// We need to authenticate with PlayFab which requires
		// we get a new auth token from Facebook via and do a facebook login
		if (AppManager.HasLoggedInToFacebook || PlayFabManager.HasLoggedInWithFacebook)
		{
			bool hasInvalidToken = false;

			/* Try to Login to Facebook */
			bool isSigningIn = FacebookManager.SignIn(result => {
				hasInvalidToken = result.IsInvalidToken;
				error = result.ErrorMessage;
				done = true;

				if (result.IsInvalidToken)
				{
					Facebook.Unity.FB.LogOut();
				}
			});

			// If we're actually trying to login...
			while (isSigningIn && !done)
			{
				yield return null;
			}

			// if facebook login fails, we need to manually login through the Facebook UI...
			if (hasInvalidToken || !FacebookManager.IsSignedIn)
			{
				// Reached when SignIn reported an invalid token or Facebook is still not signed
				// in, including when SignIn started no request and nothing was awaited.
				done = false;

				FacebookManager.ShowLoginUI(result => {

					// skipped...
					if (result.IsCancelled)
					{
						// Cancelling the login UI offers a reset; accepting sets an error and
						// resetApp so the run ends in ResetApplication instead of a retry, while
						// declining leaves error unchanged.
						ResetDialog.Show(reset => {
							if (reset) {
								error = "Reset App";
								resetApp = true;
							}
							done = true;
						});
					}
					else
					{
						error = result.ErrorMessage;
						done = true;
					}
				});

				// wait for UI...
				while (!done)
				{
					yield return null;
				}
			}

			// PlayFab sign-in with Facebook is attempted only when no Facebook step produced an
			// error.
			if (error == null)
			{
				done = false;
				PlayFabManager.SigninWithFacebook( result => {
					error = result.ErrorMessage;
					done = true;
				});

				while (!done)
				{
					yield return null;
				}
			}
		}

		// if we have no cached playfab login,
		// just login anonymously with playfab
		else
		{
			PlayFabManager.Signin( result => {
				error  = result.ErrorMessage;
				done = true;
			});

			// wait for login call...
			while (!done)
			{
				yield return null;
			}
		}

		// Cleared before any retry, since RestartLoginProcess starts a new run that would
		// otherwise wait on this flag forever.
		isLoggingIn = false;

		if (resetApp)
		{
			ResetApplication();
		}
		else if (error != null)
		{
			Debug.LogError(error);
			RestartLoginProcess();
		}
	}

	/// <summary>
	/// Wipes all PlayerPrefs, flushes them to disk and quits; Application.Quit has no effect in the
	/// editor.
	/// </summary>
	public static void ResetApplication()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		Application.Quit();
	}

	void RestartLoginProcess()
	{
		StartCoroutine(StartLoginProcess(15));
	}

	// Manual Login
	public static void LoginToFacebook(string source, Action<string> handler)
	{
		sharedController.StartCoroutine(sharedController.LoginToFacebookCoroutine(source, handler));
	}

	/// <summary>
	/// A cancelled login leaves error null, so the handler gets null both on success and on cancel;
	/// the PlayFab step runs only after a successful Facebook login.
	/// </summary>
	IEnumerator LoginToFacebookCoroutine(string source, Action<string> handler)
	{
		bool done = false;

		string error 	= null;
		bool cancelled 	= false;

		FacebookManager.ShowLoginUI( loginResult => {
			AnalyticsManager.LogCompletedRegistration(source, loginResult.IsSuccess);

			if (loginResult.IsSuccess)
			{
				AppManager.HasLoggedInToFacebook = true;
			}
			else if (loginResult.IsCancelled)
			{
				cancelled = true;
			}
			else
			{
	  			error = loginResult.ErrorMessage;
	  		}

	  		done = true;
		});

		while (!done)
		{
			yield return null;
		}

		if (!cancelled && error == null)
		{	
			done = false;
			// An existing PlayFab session is linked to Facebook; without one, a new session is
			// opened through Facebook.
			if (PlayFabManager.IsLoggedIn)
			{
				PlayFabManager.ConnectToFacebook( result => {
					error = result.ErrorMessage;
					done  = true;	
				});	
			}
			else
			{
				PlayFabManager.SigninWithFacebook( result => {
					error  = result.ErrorMessage;
					done = true;		
				});
			}

			while (!done)
			{
				yield return null;
			}
		}

		handler(error);
	}

	void DumpMessages()
	{
		List<NewsStory> newsItems 			= NewsManager.getMessages();
		StringBuilder newsMessageBuilder 	= new StringBuilder();

		newsMessageBuilder.AppendLine("News Status");
		newsMessageBuilder.AppendLine("message count: " + newsItems.Count);

		for(int i = 0; i < newsItems.Count; i++)
		{
			NewsStory story =  newsItems[i];
			newsMessageBuilder.AppendLine(story.storyId);
		}

		Debug.Log(newsMessageBuilder.ToString());
	}
		
	/**
	 * AppController State Setters and Getters  
	 */

	/* Gets which state the app was in before
	 * the current state
	 */
	public static ApplicationState PreviousState
	{
		get
		{
			return sharedController.previousState;
		}
	}
		
	/**
		** AppParameter Getters
	  */
	public static bool AllowDisplayAds 
	{
		get
		{
			// Ads are allowed while total spending is at or below the title's
			// DisableAdsSpendThreshold.
			long maxDollars 		= PlayFabManager.TitleData.configuration.settings.DisableAdsSpendThreshold;
			return StatisticsManager.TotalDollarsSpent <= maxDollars;
		}
	}

	public static bool ChallengesEnabled
	{
		get
		{
			return true;
		}
	}

	public static bool TimedXPBonusEnabled
	{
		get
		{
			return true;
		}
	}

	public static int ChallengeRechargeCost
	{
		get
		{
			return 50;
		}
	}

	public static long StartingCoinBalance
	{
		get
		{
			return 150;
		}
	}

	public static int StartingGoldenHandBalance
	{
		get
		{
			return 3;
		}
	}

	public static int LevelUpCoinReward
	{
		get
		{
			return 10;
		}
	}

	public static bool IsPaidUser
	{
		get
		{
			return StorageManager.LocalFlag("PAID_USER");
		}
	}

	public static bool IsFreePlayAllowed
	{
		get
		{
			return false;
		}
	}

	public static string LeagueConfigFilePath
	{
		get
		{
			return "Leagues";
		}
	}

	public static bool IsMugginsPurchased
	{
		get
		{
			if (PlayFabManager.IsPurchased("game.Muggins")) {
				return true;
			}

			return false;
		}
	}

	public static bool IsFTUEDiscardHelpEnabled
	{
		get
		{
			return false;
		}
	}

	public static bool IsOtherCribbageInstalled
	{
		get
		{
			// Checks run only on iPhone: any one of the three URL schemes that can be opened gives
			// true, and each match is logged; every other platform gives false.
			if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.IPhonePlayer))
			{
				bool installed = false;

				if (SystemInfoManager.CanOpenApp("ttcribbage://"))
				{
					Debug.Log("Cribbage Premium is installed");
					installed = true;
				}

				if (SystemInfoManager.CanOpenApp("ttcribbagehd://"))
				{
					Debug.Log("Cribbage HD is installed");
					installed = true;
				}

				if (SystemInfoManager.CanOpenApp("ttcribbagelite://"))
				{
					Debug.Log("Cribbage Lite is installed");
					installed = true;
				}

				return installed;
			}
			else
			{
				return false;
			}
		}
	}

	public static int DefaultChallengeRechargeTime
	{
		get
		{
			// Seconds; 28800 is eight hours.
			return 28800;
		}
	}

	public static bool IsDebug
	{
		get
		{
			return PlayFabManager.HasPlayerTag("title.76F.Debug");
		}
	}

	private void	UpdateCurrentState(ApplicationState state)
	{
		// previousState changes only on a real transition, so repeating the current state keeps
		// the older previous value.
		if (currentState != state)
		{
			previousState	= currentState;
			currentState 	= state;
		}
	}

	private bool ShouldWaitForLoading
	{
		get
		{
			return SessionManager.IsFirstSession ? false : true;
		}
	}
		
	/*
	 * 
	 * Application State Management 
	 *
	 */

	public static void StartGame(GameBoard board)
	{
		sharedController._StartGame(board);
	}

	public static void StartFirstGame(int difficulty = 0)
	{
		GameConfiguration config 	= new GameConfiguration(GameMode.Classic);
		config.Difficulty			= difficulty;

		GameBoard board 			= new FirstGameBoard(config);

		AnalyticsManager.Log_Tutorial_FirstGameStarted();
		sharedController._StartGame(board);
	}

	public void _StartGame(GameBoard board)
	{
		// The first game loads at once; any other board waits for the interstitial ad callback
		// before loading.
		if (board is FirstGameBoard)
		{
			_LoadGameBoard(board);
		}
		else
		{
			AdManager.ShowInterstitialAd(() => {
				_LoadGameBoard(board);
			});
		}
	}

	private void _LoadGameBoard(GameBoard board)
	{
		string sceneName 	= null;

		if (board.Stage == GameStage.GameNotOver)
		{
			sceneName = gameSceneIntros[board.Configuration.GameMode];
		}
		else {
			sceneName = gameScenes[board.Configuration.GameMode];
		}

		// previousState is set directly here, so starting a game while already in GameInProgress
		// records GameInProgress as the previous state, which UpdateCurrentState alone would not
		// do.
		previousState = currentState;
		UpdateCurrentState(ApplicationState.GameInProgress);
		activeGame = board;

		if (debugMode)
		{
			Debug.Log("Loading: " + sceneName);
		}

		SceneManager.LoadScene(sceneName);

		// Saved right after the scene load is requested, through the board's own SaveGame.
		board.SaveGame();
	}

	/*
	 * Application State
	 */

	/* Gets the current state the application is in
	 * Has a lot of states the application can be in,
	 * so should not be accessed outside the controller.
	 * References made here should be for one time use only.
	 */
	public static ApplicationState State
	{
		get
		{
			return sharedController.currentState;
		}
	}

	private static void DebugLog(string message)
	{
		if (sharedController.debugMode)
		{
			Debug.Log(message);
		}
	}


	/*
	 * VolumeLevel
	 */
	
	public static uint VolumeLevel
	{
		get
		{
			// Maps the listener volume back to a level, each step covering the range up to its own
			// value: 0.3 reads as 2 and 0.8 as 3.
			float vol = AudioListener.volume;

			if (vol <= 0.0f)
			{
				return 0;
			}
			else if (vol <= 0.25f)
			{
				return 1;
			}
			else if (vol <= 0.50f)
			{
				return 2;
			}
			else // volume <= 1.0f
			{
				return 3;
			}
		}

		set
		{
			// Levels above 3 wrap to 0, so ToggleSound steps 0, 1, 2, 3 and back to 0 (3
			// incremented to 4 becomes 0).
			if (value > 3)
			{
				value = 0;
			}

			// low...
			float vol = 0.0f;

			if (value == 0)
			{
				vol = 0.0f;
			}
			else if (value == 1)
			{
				vol = 0.25f; 
			}
			else if (value == 2)
			{
				vol = 0.50f;
			}
			else if (value == 3)
			{
				vol = 1.0f;
			}

			AudioListener.volume = vol;

			// Stored so Start can restore the level on the next launch, and SoundUpdated tells
			// listeners it changed.
			StorageManager.SetLocalValue("volumeLevel", value);

			NotificationManager.PostNotification(sharedController, "SoundUpdated");
		}
	}

	public static void ToggleSound()
	{
		++VolumeLevel;	
	}

	public static bool IsLoading()
	{
		return sharedController.currentState == ApplicationState.Loading;
	}

	public static void ShowMainMenu()
	{	
		DebugLog("Loading: Main");
		SceneManager.LoadScene("Main");

		// Dropping the board clears ActiveGame and IsActiveGameFirst for the finished game.
		sharedController.activeGame = null;
		sharedController.UpdateCurrentState(ApplicationState.MainMenu);

		// Precache the next
		AdManager.PrepareInterstitial();
	}

	public static void ShowConfiguration(GameConfiguration config)
	{
		sharedController.activeConfiguration	= config;

		string levelName = "ConfigScene";

		DebugLog("Loading: " + levelName);
		SceneManager.LoadScene(levelName);
	}

	public static void ShowFTUE()
	{
		SceneManager.LoadScene("FTUE-Challenge");
	}

	public static void ShowChallengeFTUE()
	{
		SceneManager.LoadScene("ChallengesFTUE");
	}

	public static void ExitGame()
	{
		// Show the Main Menu
		ShowMainMenu();

		CardFactory.Clear();
	}

	public static void ResumeSavedGame()
	{
		StartGame(AppManager.SavedGame);
	}

	public static GameBoard ActiveGame()
	{
		return sharedController.activeGame;
	}

	public static bool IsActiveGameFirst
	{
		get
		{
			return sharedController.activeGame != null && sharedController.activeGame is FirstGameBoard;
		}
	}

	public static GameConfiguration ActiveConfiguration
	{
		get
		{
			return sharedController.activeConfiguration;
		}
	}

	void _RunAfterDelay(float delay, Action action)
	{
		StartCoroutine(RunAfterDelayCoroutinue(delay, action));
	}

	IEnumerator RunAfterDelayCoroutinue(float delay, Action action)
	{
		// A zero delay still waits one frame; any other value waits scaled seconds before the
		// action runs.
		if (delay == 0)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}

		action();
	}

	public static void RunAfterDelay(float delay, Action action)
	{
		sharedController._RunAfterDelay(delay, action);
	}
}
