using System;
using System.Collections.Generic;
using Cribbage;
using PlayFab;
using PlayFab.ClientModels;
using Tests.Support;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests.Store
{
	public class StoreTests
	{
		const string OfferItem = "iap.specialoffer.small";

		// Boots the game and runs frames until the player is signed in and the store has its products.
		static void SignIn()
		{
			TestGame.Boot();
			TestGame.RunUntil(() => StoreManager.IsStoreAvailable);
		}

		static void ReloadInventory()
		{
			string error = "pending";
			PlayFabManager.ReloadInventory(e => error = e);
			TestGame.RunUntil(() => error != "pending");
			Assert.Null(error);
		}

		static ItemInstance GrantOffer(string offerId)
		{
			string error = "pending";
			PlayFabManager.GrantOffer(offerId, e => error = e);
			TestGame.RunUntil(() => error != "pending");
			Assert.Null(error);
			return PlayFabManager.Offers.Find(o => o.ItemId == offerId);
		}

		static PurchaseResult Buy(string itemId, int quantity)
		{
			bool done = false;
			PurchaseResult result = PurchaseResult.InProgress;
			PurchaseManager.Purchase(itemId, quantity, "MainMenu", "GameMode", r => { result = r; done = true; });
			TestGame.RunUntil(() => done);
			return result;
		}

		static MainMenuCard MenuCard(GameMode gameMode)
		{
			GameObject go = new GameObject("MainMenuCard");
			go.SetActive(false);
			MainMenuCard card = go.AddComponent<MainMenuCard>();
			card.gameMode = gameMode;
			return card;
		}

		[Fact]
		public void GameModeIsBoughtWithCoinsOnlyWhenTheyCoverThePrice()
		{
			Fresh.Run(() =>
			{
				SignIn();
				Assert.Equal(150, CurrencyManager.CurrentBalance);
				Assert.Equal(MainMenuCard.State.Locked, MenuCard(GameMode.Muggins).currentState);

				// 150 coins do not buy a 500-coin mode: the game refuses, and so does the server.
				Assert.Equal(PurchaseResult.InsufficentFunds.ErrorMessage, Buy("game.Muggins", 1).ErrorMessage);
				string error = null;
				PlayFabManager.PurchaseItem("game.Muggins", 500, (items, e) => error = e ?? "none");
				TestGame.RunUntil(() => error != null);
				Assert.Contains("Insufficient funds", error);

				PlayFabManager.LogCoinReward("Test", 500);
				TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 650);
				Assert.Null(Buy("game.Muggins", 1));
				TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 150);
				Assert.True(AppController.IsMugginsPurchased);
				Assert.Equal(MainMenuCard.State.Active, MenuCard(GameMode.Muggins).currentState);
				// Several of an item go through an order (start, pay, confirm).
				Assert.Null(Buy("difficulty.Coal", 3));
				Assert.Equal(75, CurrencyManager.CurrentBalance);

				// The server holds the same.
				ReloadInventory();
				Assert.Equal(75, CurrencyManager.CurrentBalance);
				Assert.True(AppController.IsMugginsPurchased);
				Assert.False(PurchaseManager.IsPurchased(GameMode.Shotgun));
				Assert.Equal(3, PlayFabDataStore.InventoryItemForId("difficulty.Coal").RemainingUses);
			});
		}

		[Fact]
		public void RealMoneyPurchaseAnswersUnpaid()
		{
			Fresh.Run(() =>
			{
				SignIn();
				Assert.Equal("$0.99", StoreManager.GetStoreProduct(OfferItem).priceString);
				Assert.Equal("$0.99", StoreManager.GetCachedPrice(OfferItem));

				PurchaseResult result = null;
				PurchaseManager.MakeInAppPurchase(OfferItem, "Store", "StoreButton", r => result = r);
				TestGame.RunUntil(() => result != null);
				Assert.False(result.isSuccess);
				Assert.Equal("The payment was declined", result.ErrorMessage);

				ReloadInventory();
				Assert.False(PurchaseManager.IsPurchased(OfferItem));
				Assert.Equal(150, CurrencyManager.CurrentBalance);
				Assert.Equal(0, GoldenHandManager.handsAvailable);
			});
		}

		[Fact]
		public void GoldenHandIsBoughtAndUsedInAGame()
		{
			Fresh.Run(() =>
			{
				SignIn();
				PlayfabStore store = null;
				PlayFabManager.GetStore("GoldenHandStore", s => store = s);
				TestGame.RunUntil(() => store != null);
				StoreItem hand = store.items.Find(i => i.ItemId == "golden.hand");
				for (int i = 0; i < 2; i++)
				{
					ItemInstance[] bought = null;
					PlayFabManager.PurchaseItem(hand.ItemId, (int)hand.VirtualCurrencyPrices["CN"], (items, e) => bought = items);
					TestGame.RunUntil(() => bought != null);
				}
				Assert.Equal(2, GoldenHandManager.handsAvailable);

				// A game at the player's discard.
				GameBoard board = GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Classic));
				while (board.Stage != GameStage.CardDeal)
				{
					board.ApplyMove(board.GetRandomCutMove());
				}
				board.ApplyMove(board.GetDealMove());
				if (board.CurrentPlayer != board.MyPlayerId)
				{
					CardLibrary.CardCollection opponent = board.GetHand(board.CurrentPlayer);
					board.ApplyMove(board.GetDiscardMove(new[] { opponent[0], opponent[1] }));
				}
				Assert.Equal(GameStage.Discard, board.Stage);
				Assert.Equal(board.MyPlayerId, board.CurrentPlayer);

				string error = "pending";
				GoldenHandManager.UseHand(e =>
				{
					error = e;
					board.ApplyMove(board.GetGoldenHandDeal());
				});
				TestGame.RunUntil(() => error != "pending");
				Assert.Null(error);
				Assert.Equal(1, GoldenHandManager.handsAvailable);

				Assert.True(board.IsPlayerHandGolden);
				CardLibrary.CardCollection dealt = board.GetHand(board.MyPlayerId);
				Assert.Equal(6, dealt.Count);
				Assert.All(dealt, card => Assert.True(card.isGolden));
				Assert.True(CountingUtilities.CountHand(null, dealt, board.GoldenHandTopCard, false) > 15);
				Assert.Same(board.GoldenHandTopCard, board.GetCutDeckMove().Card);

				ReloadInventory();
				Assert.Equal(1, GoldenHandManager.handsAvailable);
			});
		}

		[Fact]
		public void SpecialOfferIsBoughtWithItsRealMoneyItem()
		{
			Fresh.Run(() =>
			{
				SignIn();
				ItemInstance created = null;
				NotificationManager.AddObserver(SpecialOfferManager.OfferCreatedNotification, n => created = (ItemInstance)n.data);
				ItemInstance offer = GrantOffer("offer.uc.specialoffer.01");
				TestGame.RunUntil(() => created != null);
				Assert.Equal(offer.ItemInstanceId, created.ItemInstanceId);
				Assert.True(SpecialOfferManager.HasAvailableOffers);
				TimeSpan left = offer.Expiration.Value - DateTime.UtcNow;
				Assert.InRange(left.TotalHours, 71.9, 72);

				// The offer dialog's buy button, with the next purchase paid.
				GameObject go = new GameObject("SpecialOffer");
				go.SetActive(false);
				SpecialOffer button = go.AddComponent<SpecialOffer>();
				button.itemInstance = offer;
				button.location = "MainMenu";
				go.SetActive(true);
				TestGame.RunUntil(() => button.catalogItem != null);
				Billing.PayNextPurchase();
				button.PurchaseProduct();
				TestGame.RunUntil(() => PlayFabManager.Offers.Count == 0 && GoldenHandManager.handsAvailable == 3);
				Assert.Equal(650, CurrencyManager.CurrentBalance);
				Assert.True(SpecialOfferManager.HasPurchased);
				Assert.False(SpecialOfferManager.HasAvailableOffers);

				ReloadInventory();
				Assert.Empty(PlayFabManager.Offers);
				Assert.Equal(3, GoldenHandManager.handsAvailable);
			});
		}

		[Fact]
		public void SpecialOfferLeavesWhenItExpiresOrIsDismissed()
		{
			Fresh.Run(() =>
			{
				SignIn();
				List<string> expired = new List<string>();
				NotificationManager.AddObserver(SpecialOfferManager.OfferExpiredNotification, n => expired.Add((string)n.data));
				GrantOffer("offer.uc.specialoffer.01");
				ItemInstance second = GrantOffer("offer.uc.special.newplayer");
				ItemInstance first = PlayFabManager.Offers.Find(o => o.ItemId == "offer.uc.specialoffer.01");
				Assert.Equal(2, SpecialOfferManager.ActiveOffers.Length);

				// The clock passes the first offer's expiry.
				first.Expiration = DateTime.UtcNow.AddSeconds(-1);
				TestGame.RunUntil(() => expired.Contains(first.ItemInstanceId));
				Assert.Equal(new[] { second.ItemInstanceId }, Array.ConvertAll(SpecialOfferManager.ActiveOffers, o => o.ItemInstanceId));
				Assert.True(SpecialOfferManager.HasAvailableOffers);

				PlayFabManager.DismissOffer(second);
				TestGame.RunUntil(() => expired.Contains(second.ItemInstanceId));
				Assert.False(SpecialOfferManager.HasAvailableOffers);
				ReloadInventory();
				Assert.DoesNotContain(PlayFabManager.Offers, o => o.ItemId == second.ItemId);
			});
		}
	}
}
