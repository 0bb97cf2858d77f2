/// <summary>
/// String constants used as notification names for game events.
/// </summary>
public static class GameNotifications
{
	public const string MugAvoided = "GoNotification";

	public const string Move = "MoveNotification";
}
