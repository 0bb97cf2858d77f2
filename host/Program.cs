using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game: `dotnet run --project host [seconds]` runs until the game quits, or for the
/// seconds given, then tells how the start ended and quits the player.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
		Debug.Log("Data folder: " + EngineHost.DataPath);
		Launcher.CreateFirstScene();
		EngineHost.Run(seconds);
		Debug.Log(string.Format("Start: scene {0}, first session {1}, signed in {2}, PlayFabId {3}, new account {4}, coins {5}, level {6}",
			SceneManager.GetActiveScene().name, SessionManager.IsFirstSession, PlayFabManager.IsLoggedIn, PlayFabManager.PlayFabId,
			PlayFabManager.IsNewAccount, PlayFabManager.CoinBalance, PlayFabManager.ExperienceLevel));
		EngineHost.Shutdown();
	}
}
