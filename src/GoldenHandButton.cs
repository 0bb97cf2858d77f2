using UnityEngine;
using UnityEngine.UI;
using Cribbage;

/// <summary>
/// The golden hand button of the game HUD. On the player's turn to discard or to play, a click
/// spends a golden hand and swaps the player's hand for a golden one; with no golden hands left it
/// opens the golden hand store. Its label shows how many golden hands the player has.
/// </summary>
[RequireComponent(typeof(Button))]
public class GoldenHandButton : MonoBehaviour
{
	public GameContainer gameContainer;
	public Text countLabel;

	bool usingHand;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(HandleClick);
		UpdateCount();
		NotificationManager.AddObserver(GoldenHandManager.HandsUpdatedNotification, (n) =>
		{
			UpdateCount();
		});
		NotificationManager.AddObserver(GoldenHandManager.HandsIncreasedNotification, (n) =>
		{
			UpdateCount();
		});
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}

	void UpdateCount()
	{
		if (countLabel != null)
		{
			countLabel.text = GoldenHandManager.handsAvailable.ToString();
		}
	}

	/// <summary>
	/// Only one golden hand per round: a hand that is already golden, a move being shown or a hand
	/// still being spent makes the click do nothing.
	/// </summary>
	public void HandleClick()
	{
		GameBoard board = AppController.ActiveGame();
		if (board == null || usingHand || board.IsPlayerHandGolden || board.CurrentPlayer != board.MyPlayerId)
		{
			return;
		}

		if (board.Stage != GameStage.Discard && board.Stage != GameStage.PlayCards)
		{
			return;
		}

		// During play the swap replaces the whole hand, so it is offered only before the user's first card.
		if (board.Stage == GameStage.PlayCards && board.HasPlayedCards(board.MyPlayerId))
		{
			return;
		}

		if (gameContainer == null || gameContainer.IsApplyingMove || !gameContainer.UserInputEnabled)
		{
			return;
		}

		if (GoldenHandManager.handsAvailable <= 0)
		{
			GoldenHandQuickStore.Show();
			return;
		}

		usingHand = true;
		GoldenHandManager.UseHand((string error) =>
		{
			usingHand = false;
			if (error != null)
			{
				ErrorCanvas.Show(error);
				return;
			}

			AnalyticsManager.Log_GoldenHand_Selected(true);

			// Before the cut the whole deal is replaced; during play only the cards still in hand.
			Move move;
			if (board.Stage == GameStage.Discard)
			{
				move = board.GetGoldenHandDeal();
			}
			else
			{
				move = board.GetGoldenHandPlay();
			}
			gameContainer.myDelegate.GameContainerMakeMove(move);
		});
	}
}
