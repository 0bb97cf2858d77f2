using UnityEngine;
using Cribbage;

/// <summary>
/// The game scene's controller: plays AppController's active game between the user in seat 0 and
/// the computer. Every move, the user's, the computer's or one the board makes itself, is applied
/// to the board, posted, saved and handed to the container, whose completion asks for the next.
/// </summary>
public class GameController : MonoBehaviour, GameContainerDelegate
{
	public GameContainer gameContainer;

	GameBoard board;

	void Start()
	{
		board = AppController.ActiveGame();
		board.ComputerPlayer = ComputerPlayer.PlayerForBoard(board);
		board.ComputerPlayer.Move += (ComputerPlayer sender, Move move) => MakeMove(move);

		if (board.MoveCounter == 0)
		{
			NotificationManager.PostNotification(this, Notifications.NewGameCreatedNotification);
		}

		// A new game opens with the cut for the first crib, which the container lays out on load.
		if (board.Stage == GameStage.Initial)
		{
			board.UpdateStage(GameStage.InitialCut);
		}

		gameContainer.myDelegate = this;
		gameContainer.LoadBoard(board);

		// At these stages the loaded container shows the round summary or the game over itself.
		if (board.Stage != GameStage.CountDone && board.Stage != GameStage.GameOver)
		{
			NextMove();
		}
	}

	void MakeMove(Move move)
	{
		board.ApplyMove(move);
		GameNotificationMove.PostNotification(this, board, move);
		board.SaveGame();
		gameContainer.ApplyMove(move, (Move applied) => NextMove());
	}

	/// <summary>
	/// Asks the computer, the board or the user for the next move. At the user's InitialCut the
	/// container already waits for the cut; at CountDone it shows the round summary, whose end goes
	/// on through GameContainerRoundSummaryFinished.
	/// </summary>
	void NextMove()
	{
		if (board.IsGameOver)
		{
			gameContainer.HandleGameOver();
			return;
		}

		// The user cuts first (currentPlayer starts at 0), then the computer.
		if (board.Stage == GameStage.InitialCut && board.IsComputerTurn)
		{
			board.UpdateStage(GameStage.CutForDealer);
		}

		GameStage stage = board.Stage;
		bool counting = stage == GameStage.CountCards || stage == GameStage.CountCrib;
		if (stage == GameStage.CountDone || stage == GameStage.InitialCut)
		{
			return;
		}
		else if (board.IsComputerTurn)
		{
			board.ComputerPlayer.ComputeMove(board);
		}
		else if (stage == GameStage.CardDeal)
		{
			MakeMove(board.GetDealMove());
		}
		else if (stage == GameStage.CutDeck)
		{
			MakeMove(board.GetCutDeckMove());
		}
		else if (stage == GameStage.NoMoves)
		{
			MakeMove(board.GetCardPlayEndMove());
		}
		else if (counting && !board.Configuration.CountCards)
		{
			MakeMove(board.CountCards());
		}
		else if (counting)
		{
			gameContainer.ShowCountDialog();
		}
		else if (stage == GameStage.MugHand || stage == GameStage.MugCrib)
		{
			gameContainer.ShowMugDialog();
		}
		else
		{
			if (stage == GameStage.Discard)
			{
				gameContainer.ShowDiscardDialog();
			}
			gameContainer.UserInputEnabled = true;
		}
	}

	public void GameContainerMakeMove(Move move)
	{
		MakeMove(move);
	}

	public void GameContainerRoundSummaryFinished()
	{
		board.ClearCountMove();
		board.SaveGame();
		NextMove();
	}

	public void GameContainerExitGame()
	{
		AppController.ExitGame();
	}
}
