/*
 * Bundles a board and an optional move into one object and posts it through NotificationManager,
 * so listeners get both together. A null move means only the board is sent.
 */
using UnityEngine;
using Cribbage;

public class GameNotificationMove
{
    public const string Name = GameNotifications.Move;

    public GameBoard gameBoard;
    public Move move;

    public GameNotificationMove()
    {
    }

    public static void PostNotification(object sender, GameBoard gameBoard, Move move = null)
    {
        GameNotificationMove notification = new GameNotificationMove();
        notification.gameBoard = gameBoard;
        notification.move = move;

        // Post
        NotificationManager.PostNotification(sender, "MoveNotification", notification);
    }
}
