using System;
using System.Collections.Generic;
using System.Reflection;
using Cribbage;
using PlayFab;
using PlayFab.ClientModels;
using Tests.Support;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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

		/// <summary>
		/// The callback gets null on success, so the "pending" sentinel tells a call that has not
		/// answered yet from one that succeeded.
		/// </summary>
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

		/// <summary>
		/// A null result means success, so a separate flag marks that the callback ran.
		/// </summary>
		static PurchaseResult Buy(string itemId, int quantity)
		{
			bool done = false;
			PurchaseResult result = PurchaseResult.InProgress;
			PurchaseManager.Purchase(itemId, quantity, "MainMenu", "GameMode", r => { result = r; done = true; });
			TestGame.RunUntil(() => done);
			return result;
		}

		// Sets a field as the engine's inspector does.
		static void Inspect(object target, string field, object value)
		{
			// NonPublic is included because the fields set this way may be private.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		// The golden hand quick store as its prefab holds it: a card template (a button with its three
		// labels, kept out of the scene) and the container that the store's cards go in.
		static GoldenHandQuickStore QuickStore()
		{
			GameObject templates = new GameObject("Templates");
			// Inactive, the parent keeps the card template out of the live scene.
			templates.SetActive(false);
			GameObject card = new GameObject("PurchaseCard", typeof(RectTransform), typeof(Button));
			card.transform.SetParent(templates.transform);
			GoldenHandPurchaseButton purchaseButton = card.AddComponent<GoldenHandPurchaseButton>();
			foreach (string label in new[] { "titleLabel", "descriptionLabel", "costLabel" })
			{
				GameObject text = new GameObject(label, typeof(RectTransform), typeof(Text));
				text.transform.SetParent(card.transform);
				Inspect(purchaseButton, label, text.GetComponent<Text>());
			}

			GameObject go = new GameObject("GoldenHandQuickStore", typeof(Canvas));
			// The store stays inactive until its fields are set, so its start-up code sees them
			// when it is activated.
			go.SetActive(false);
			GoldenHandQuickStore store = go.AddComponent<GoldenHandQuickStore>();
			GameObject container = new GameObject("Container", typeof(RectTransform), typeof(VerticalFlowLayout));
			container.transform.SetParent(go.transform);
			Inspect(store, "container", container.GetComponent<RectTransform>());
			Inspect(store, "storeIdentifier", "GoldenHandStore");
			Inspect(store, "purchaseCardPrefab", card.GetComponent<RectTransform>());
			go.SetActive(true);
			return store;
		}

		// The game scene's container as the HUD's golden hand button sees it: input is on, and the
		// move it is handed is kept.
		class HudContainer : GameContainer, GameContainerDelegate
		{
			public Move made;

			void Awake()
			{
				// The container sends its moves to itself, so the test can read the move the
				// button makes.
				myDelegate = this;
			}

			public override bool UserInputEnabled
			{
				get { return true; }
			}

			public void GameContainerMakeMove(Move move)
			{
				made = move;
			}

			public void GameContainerRoundSummaryFinished()
			{
			}

			public void GameContainerExitGame()
			{
			}
		}

		static MainMenuCard MenuCard(GameMode gameMode)
		{
			GameObject go = new GameObject("MainMenuCard");
			go.SetActive(false);
			MainMenuCard card = go.AddComponent<MainMenuCard>();
			card.gameMode = gameMode;
			return card;
		}

		// A card's face as its prefab is: a game mode button (kept out of the scene).
		static RectTransform CardFace(string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform), typeof(Button), typeof(GameModeButton));
			go.SetActive(false);
			return go.GetComponent<RectTransform>();
		}

		// The store canvas loading its special offers alone: its items' cards are engine assets.
		class OfferStore : StoreCanvas
		{
			public void LoadOffers(Action handler)
			{
				LoadSpecialOffers(SpecialOfferManager.ActiveOffers, handler);
			}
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
				// A successful purchase passes a null error, so it becomes "none" to still end the
				// wait.
				PlayFabManager.PurchaseItem("game.Muggins", 500, (items, e) => error = e ?? "none");
				TestGame.RunUntil(() => error != null);
				Assert.Contains("Insufficient funds", error);

				PlayFabManager.LogCoinReward("Test", 500);
				// 150 + 500 = 650 coins; the 500-coin mode then brings the balance back to 150.
				TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 650);
				Assert.Null(Buy("game.Muggins", 1));
				TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 150);
				Assert.True(AppController.IsMugginsPurchased);
				Assert.Equal(MainMenuCard.State.Active, MenuCard(GameMode.Muggins).currentState);
				// Several of an item go through an order (start, pay, confirm).
				Assert.Null(Buy("difficulty.Coal", 3));
				// Three Coal at 25 coins each: 150 - 75 = 75.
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
		public void MenuCardShowsOneFaceForTheModesState()
		{
			Fresh.Run(() =>
			{
				SignIn();
				PlayFabManager.UpdateExperience(3, 0);
				MainMenuCard card = MenuCard(GameMode.Muggins);
				card.lockedPrefab = CardFace("Locked");
				card.purchasePrefabs = new[] { new GameModePrefab { gameMode = GameMode.Muggins, prefab = CardFace("Purchase") } };
				card.gameObject.SetActive(true);
				TestGame.RunUntil(() => card.transform.childCount == 1);
				Assert.Equal("Locked(Clone)", card.transform.GetChild(0).name);

				// Unlocked, the card swaps its locked face for the purchase one.
				UnlockManager.UnlockItem("locked.muggins");
				TestGame.RunUntil(() => card.transform.GetChild(card.transform.childCount - 1).name == "Purchase(Clone)");
				// Destroying an object takes effect at the end of a frame, so two more frames pass
				// before the single face is counted.
				EngineHost.RunUntil(() => false, 2);
				Assert.Equal(1, card.transform.childCount);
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
				// Bought one at a time in the quick store, which each purchase closes.
				for (int i = 1; i <= 3; i++)
				{
					GoldenHandQuickStore store = QuickStore();
					GoldenHandPurchaseButton card = null;
					TestGame.RunUntil(() => (card = Array.Find(store.GetComponentsInChildren<GoldenHandPurchaseButton>(), b => b.storeItem.ItemId == "golden.hand")) != null
						&& card.GetComponentInChildren<Text>().text == "Golden Hand");
					card.GetComponent<Button>().onClick.Invoke();
					// A destroyed engine object tests false, so this waits for the purchase to
					// close the store.
					TestGame.RunUntil(() => !store);
					Assert.Equal(i, GoldenHandManager.handsAvailable);
				}
				// Three hands spend all 150 starting coins, 50 each.
				TestGame.RunUntil(() => CurrencyManager.CurrentBalance == 0);
				Assert.DoesNotContain(TestGame.Errors, e => e.Contains("not found"));

				// A game at the player's discard.
				GameBoard board = GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Classic));
				while (board.Stage != GameStage.CardDeal)
				{
					board.ApplyMove(board.GetRandomCutMove());
				}
				board.ApplyMove(board.GetDealMove());
				// If the opponent discards first, their discard is made so that the turn reaches
				// the player.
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
					// The golden deal is applied in the callback, after the server has answered.
					board.ApplyMove(board.GetGoldenHandDeal());
				});
				TestGame.RunUntil(() => error != "pending");
				Assert.Null(error);
				Assert.Equal(2, GoldenHandManager.handsAvailable);

				Assert.True(board.IsPlayerHandGolden);
				CardLibrary.CardCollection dealt = board.GetHand(board.MyPlayerId);
				Assert.Equal(6, dealt.Count);
				Assert.All(dealt, card => Assert.True(card.isGolden));
				// Every dealt card is golden, and with the reserved top card the hand scores over
				// 15.
				Assert.True(CountingUtilities.CountHand(null, dealt, board.GoldenHandTopCard, false) > 15);
				Assert.Same(board.GoldenHandTopCard, board.GetCutDeckMove().Card);

				// In play, the HUD's button swaps the cards still in hand, but only before the user's first card.
				board = Tests.Game.RulesTests.Round(GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Classic)), "4C,6D,9C,10S,AH,AD", "5S,7C,8H,JD,AC,AS", "2C");
				AppController.StartGame(board);
				TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "GameClassic");
				HudContainer container = new GameObject("Game").AddComponent<HudContainer>();
				GameObject go = new GameObject("GoldenHandButton", typeof(Button));
				GoldenHandButton button = go.AddComponent<GoldenHandButton>();
				button.gameContainer = container;
				button.HandleClick();
				TestGame.RunUntil(() => container.made != null);
				// Six dealt, less the two discarded, leaves four cards to swap.
				Assert.Equal(4, ((GoldenHandPlayMove)container.made).newHand.Count);
				Assert.Equal(1, GoldenHandManager.handsAvailable);
				container.made = null;
				// Once a card has been played, a click must make no move over the next 30 frames.
				Tests.Game.RulesTests.Peg(board, "4C 5S");
				button.HandleClick();
				EngineHost.RunUntil(() => false, 30);
				Assert.Null(container.made);

				ReloadInventory();
				// The server agrees: one of the three bought hands is left after two uses.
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
				// The offer lasts 72 hours; the lower bound allows for the time since it was
				// granted.
				Assert.InRange(left.TotalHours, 71.9, 72);

				// The offer dialog's buy button, with the next purchase paid.
				GameObject go = new GameObject("SpecialOffer");
				go.SetActive(false);
				SpecialOffer button = go.AddComponent<SpecialOffer>();
				button.itemInstance = offer;
				button.location = "MainMenu";
				// Activated only after the offer is set, so the button loads the catalog item for
				// that offer.
				go.SetActive(true);
				TestGame.RunUntil(() => button.catalogItem != null);
				// Without this, the store answers that the payment was declined.
				Billing.PayNextPurchase();
				button.PurchaseProduct();
				// The offer brings 500 coins and three golden hands: 150 + 500 = 650.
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
		public void StoreFinishesLoadingOffersWithoutTheirCard()
		{
			Fresh.Run(() =>
			{
				SignIn();
				GrantOffer("offer.uc.specialoffer.01");
				// The offer's asset bundle does not load, so there is no card for it.
				GameObject go = new GameObject("StoreCanvas", typeof(Canvas));
				go.SetActive(false);
				bool loaded = false;
				// The canvas stays inactive; loading must still call the handler though the offer
				// has no card.
				go.AddComponent<OfferStore>().LoadOffers(() => loaded = true);
				TestGame.RunUntil(() => loaded);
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

				// A dismissed offer is reported through the same expiry notification.
				PlayFabManager.DismissOffer(second);
				TestGame.RunUntil(() => expired.Contains(second.ItemInstanceId));
				Assert.False(SpecialOfferManager.HasAvailableOffers);
				ReloadInventory();
				Assert.DoesNotContain(PlayFabManager.Offers, o => o.ItemId == second.ItemId);
			});
		}
	}
}
