/*
 * Keeps login and saved-game state as a scene-surviving singleton, mostly through static members
 * that read StorageManager. HasLoggedInToFacebook is a stored flag that Login refreshes from
 * FacebookManager after each sign-in attempt. The saved-game properties all read through
 * SavedGame, which hides a stored board whose stage is Ended.
 */
using UnityEngine;
using System;
using Cribbage;

public class AppManager : MonoBehaviour
{
	private static AppManager s_sharedManager 			= null;
	Action<string> 			 loginDelegate;
	bool 					 parseEnabled				= false;

	public static AppManager sharedManager
	{
		get { return s_sharedManager; }
	}

	// Use this for initialization	
	void Awake()
	{		
		DontDestroyOnLoad(gameObject);
		s_sharedManager = this;
	}

	/// <summary>
	/// Public Facebook Login
	/// </summary>
	/// <param name="handler">Will recieve a string representing any facebook errors. Will be null if all is well.</param>
	public static void Login(Action<string> handler = null)
	{
		FacebookManager.SignIn(result => {
			// The stored flag follows FacebookManager.IsSignedIn after every attempt, so a failed
			// sign-in clears it.
			HasLoggedInToFacebook = FacebookManager.IsSignedIn;

			if (handler != null) {
				handler(result.ErrorMessage);
			}
		});
	}

	public static bool HasLoggedInToFacebook
	{
		set
		{
			StorageManager.SetLocalValue("AutoLoginToFacebook", value);
		}

		get
		{
			bool result = false;

			object retrievedValue = StorageManager.LocalValue("AutoLoginToFacebook");

			if (retrievedValue != null)
			{
				result = System.Convert.ToBoolean(retrievedValue);
			}

			return result;
		}
	}

	public static void AutoLoginToFacebook()
	{
		object value = StorageManager.LocalValue("AutoLoginToFacebook");
		
		// Logs in only when the stored flag is true; here the value is unboxed with a cast, where
		// HasLoggedInToFacebook uses Convert.ToBoolean.
		if (value != null && (bool)value)
		{
			Login();
		}
	}
		
	public static bool IsParseEnabled()
	{
		return s_sharedManager.parseEnabled;
	}

	public static bool InProgressSavedGame
	{
		get
		{
			GameBoard saved = SavedGame;

			return saved != null && saved.Stage != GameStage.GameOver;
		}
	}

	public static bool InProgressFirstGame
	{
		get
		{
			GameBoard saved = SavedGame;

			// Unlike InProgressSavedGame, which tests for the GameOver stage, this uses IsGameOver
			// and also requires a FirstGameBoard.
			return saved != null && saved is FirstGameBoard && !saved.IsGameOver;
		}
	}

	public static GameMode InProgressSavedGameMode
	{
		get 
		{
			GameBoard saved = SavedGame;

			if (saved != null && !saved.IsGameOver)
			{
				return saved.Configuration.GameMode;
			}

			return GameMode.None;
		}
	}

	public static void ClearSavedGame()
	{
		if (SavedGame != null)
		{
			StorageManager.SaveGame(null);		
		}
	}
		
	public static GameBoard SavedGame
	{
		get
		{
			GameBoard savedGame = StorageManager.SavedGame;

			if (savedGame != null && savedGame.Stage == GameStage.Ended)
			{
				savedGame = null;
			}

			return savedGame;
		}
	}

	/// <summary>
	/// Save state of current game...
	/// </summary>
	public static void SaveGame(GameBoard board)
	{
		// A board in GameNotOver with initial cut moves recorded is not saved, leaving the
		// previous save in place.
		if (board.Stage == GameStage.GameNotOver && board.InitialCutMoves.Count != 0)
		{
			return;
		}

		StorageManager.SaveGame(board);
	}
}
