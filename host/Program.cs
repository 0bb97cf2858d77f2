using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game: `dotnet run --project host [seconds]` runs until the game quits, or for the
/// seconds given.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
		Debug.Log("Data folder: " + EngineHost.DataPath);
		Launcher.CreateFirstScene();
		EngineHost.Run(seconds);
	}
}
