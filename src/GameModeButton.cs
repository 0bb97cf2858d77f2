using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using Cribbage;

/// <summary>
/// The button of a main-menu game-mode card. On an active card it starts a new game of its mode
/// (through the game-in-progress check and the configuration); on a purchasable card it offers the
/// mode for coins. On a locked card it does nothing.
/// </summary>
[RequireComponent(typeof(Button))]
public class GameModeButton : MonoBehaviour
{
	[HideInInspector]
	public GameMode gameMode;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(HandleClick);
	}

	void HandleClick()
	{
		MainMenuCard card = GetComponentInParent<MainMenuCard>();
		MainMenuCard.State state = card == null ? MainMenuCard.State.Active : card.currentState;

		if (state == MainMenuCard.State.Active)
		{
			MainMenuController.SafeLoadNewGameWithGameType(gameMode, (bool started, GameConfiguration configuration) =>
			{
				if (started)
				{
					AnalyticsManager.Log_Nav_MainMenuNewGame(configuration);
				}
			});
		}
		else if (state == MainMenuCard.State.Purchasable)
		{
			Purchase();
		}
	}

	/// <summary>
	/// After the player confirms, a shortfall of coins opens the coin store; a purchase reports
	/// success as null, and the card then reloads itself on the purchase notification.
	/// </summary>
	void Purchase()
	{
		CatalogItem item = PurchaseManager.GetCatalogItem(gameMode);
		if (item == null)
		{
			InfoDialog.ShowFeatureOffline();
			return;
		}

		PurchaseConfirmationDialog.Show(item, (bool confirmed) =>
		{
			if (!confirmed)
			{
				return;
			}

			int additionalCoinsRequired = CurrencyManager.GetAdditionalCoinsRequired(item);
			if (additionalCoinsRequired > 0)
			{
				QuickStoreCanvas.Show("GameMode", "You need " + additionalCoinsRequired + " more coins");
				return;
			}

			PurchaseManager.Purchase(item.ItemId, "MainMenu", "GameMode", (PurchaseResult result) =>
			{
				if (result != null && result.isError)
				{
					ErrorCanvas.Show(result.ErrorMessage);
				}
			});
		});
	}
}
