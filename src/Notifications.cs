/*
 * Holds notification names as string constants, so code that posts and code that observes can
 * share one spelling for each key.
 */
using Cribbage;

public class Notifications {
	public const string NewGameCreatedNotification = "NewGameCreated";
	public const string GameControllerLoaded = "GameControllerLoaded";
	public const string MainMenuLoaded = "MainMenuLoaded";
	public const string UserProfileUpdated = "UserProfileUpdated";
	public const string SoundUpdated = "SoundUpdated";
	public const string CardSelected = "CardSelected";
}
