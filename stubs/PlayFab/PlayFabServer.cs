// Stand-in for the game server behind the client SDK: players, inventory, purchases and the cloud script
// functions, kept in EngineHost.DataPath/PlayFabServer.json (read at each call, written after each change).
// The catalogs and stores come from PlayFab/Catalog.json next to the stand-in assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

#pragma warning disable 0649 // the catalog file's classes are filled by Newtonsoft.Json

namespace PlayFab
{
	public static class PlayFabServer
	{
		// Stand-in only: the billing stand-in (UnityEngine.Purchasing.Billing) sets this to tell the purchase data it
		// issued as paid (it issues no real-money order ids, so those stay refused).
		public static Func<string, bool> IsPaidReceipt = receipt => false;

		// Coins paid for each level gained (the amount the level-up dialog shows, AppController.LevelUpCoinReward).
		const int LevelUpCoins = 10;
		const string Coins = "CN";
		const string RealMoney = "RM";

		internal class Failure : Exception
		{
			public readonly PlayFabErrorCode Code;

			public Failure(PlayFabErrorCode code, string message) : base(message)
			{
				Code = code;
			}
		}

		class Player
		{
			public string PlayFabId;
			public string CustomId;
			public string FacebookToken;
			public string PhotonToken;
			public int LevelRewarded = 1;
			public Dictionary<string, string> UserData = new Dictionary<string, string>();
			public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public Dictionary<string, int> Currencies = new Dictionary<string, int>();
			public List<ItemInstance> Inventory = new List<ItemInstance>();
			public List<string> Tags = new List<string>();
			public List<string> Flags = new List<string>();
			public Dictionary<string, JToken> Settings = new Dictionary<string, JToken>();
			public Dictionary<string, string> PushRegistrations = new Dictionary<string, string>();
			public List<JObject> Events = new List<JObject>();
		}

		class Order
		{
			public string OrderId;
			public string PlayFabId;
			public string CatalogVersion;
			public string Status;
			public List<ItemPurchaseRequest> Items;
			public Dictionary<string, uint> Prices;
		}

		class Store
		{
			public List<Player> Players = new List<Player>();
			public List<Order> Orders = new List<Order>();
			public List<string> UsedReceipts = new List<string>();
		}

		class CatalogEntry : CatalogItem
		{
			public ConsumableInfo Consumable;
			public BundleInfo Bundle;
		}

		class ConsumableInfo
		{
			public int UsageCount;
			public int UsagePeriod;
		}

		class BundleInfo
		{
			public List<string> Items = new List<string>();
			public Dictionary<string, int> Currencies = new Dictionary<string, int>();
		}

		class StoreDefinition
		{
			public string CatalogVersion;
			public List<string> Items;
		}

		class CatalogFile
		{
			public string PrimaryCatalogVersion;
			public Dictionary<string, int> VirtualCurrencies;
			public Dictionary<string, List<CatalogEntry>> Catalogs;
			public Dictionary<string, StoreDefinition> Stores;
		}

		static CatalogFile s_catalog;

		static CatalogFile Catalog
		{
			get
			{
				if (s_catalog == null)
				{
					var path = Path.Combine(Path.GetDirectoryName(typeof(PlayFabServer).Assembly.Location), "PlayFab", "Catalog.json");
					s_catalog = JsonConvert.DeserializeObject<CatalogFile>(File.ReadAllText(path));
					foreach (var pair in s_catalog.Catalogs)
					{
						foreach (var item in pair.Value)
						{
							item.CatalogVersion = pair.Key;
							item.Tags = item.Tags ?? new List<string>();
							item.VirtualCurrencyPrices = item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
							item.RealCurrencyPrices = item.RealCurrencyPrices ?? new Dictionary<string, uint>();
						}
					}
				}
				return s_catalog;
			}
		}

		// ---- store file and helpers

		static string StorePath
		{
			get { return Path.Combine(EngineHost.DataPath, "PlayFabServer.json"); }
		}

		static Store Load()
		{
			return File.Exists(StorePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(StorePath)) : new Store();
		}

		static void Save(Store store)
		{
			File.WriteAllText(StorePath, JsonConvert.SerializeObject(store, Formatting.Indented));
		}

		static Failure Fail(PlayFabErrorCode code, string message)
		{
			return new Failure(code, message);
		}

		static T Copy<T>(object value)
		{
			return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
		}

		static string NewId(int length)
		{
			return Guid.NewGuid().ToString("N").Substring(0, length).ToUpperInvariant();
		}

		static Player Find(Store store, string playFabId)
		{
			var player = store.Players.Find(p => p.PlayFabId == playFabId);
			if (player == null)
			{
				throw Fail(PlayFabErrorCode.NotAuthenticated, "The session's player does not exist");
			}
			// Items past their expiration are gone.
			player.Inventory.RemoveAll(i => i.Expiration.HasValue && i.Expiration.Value < DateTime.UtcNow);
			return player;
		}

		static Player NewPlayer(Store store)
		{
			var player = new Player { PlayFabId = NewId(16), Currencies = new Dictionary<string, int>(Catalog.VirtualCurrencies) };
			store.Players.Add(player);
			return player;
		}

		static List<CatalogEntry> CatalogVersion(string version)
		{
			List<CatalogEntry> items;
			if (!Catalog.Catalogs.TryGetValue(version ?? Catalog.PrimaryCatalogVersion, out items))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Unknown catalog version " + version);
			}
			return items;
		}

		static CatalogEntry Item(string version, string itemId)
		{
			var item = CatalogVersion(version).Find(i => i.ItemId == itemId);
			if (item == null)
			{
				throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found: " + itemId);
			}
			return item;
		}

		static Dictionary<string, int> Balances(Player player)
		{
			var balances = new Dictionary<string, int>(player.Currencies);
			foreach (var code in Catalog.VirtualCurrencies.Keys)
			{
				if (!balances.ContainsKey(code))
				{
					balances[code] = 0;
				}
			}
			return balances;
		}

		static int Balance(Player player, string code)
		{
			int balance;
			player.Currencies.TryGetValue(code, out balance);
			return balance;
		}

		static void AddCurrency(Player player, string code, int amount)
		{
			if (code == null || !Catalog.VirtualCurrencies.ContainsKey(code))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Unknown virtual currency " + code);
			}
			if (Balance(player, code) + amount < 0)
			{
				throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds in " + code);
			}
			player.Currencies[code] = Balance(player, code) + amount;
		}

		static ItemInstance NewInstance(Player player, CatalogEntry item)
		{
			var instance = new ItemInstance { ItemId = item.ItemId, ItemInstanceId = NewId(16), CatalogVersion = item.CatalogVersion };
			player.Inventory.Add(instance);
			return instance;
		}

		// Grants one unit: a consumable adds its uses to the instance the player holds (or a new one), a bundle
		// also grants its items (from the primary catalog) and currencies. Touched instances go to granted.
		static void GrantOne(Player player, CatalogEntry item, List<ItemInstance> granted)
		{
			ItemInstance instance = null;
			if (item.Consumable != null && item.Consumable.UsageCount > 0)
			{
				instance = player.Inventory.Find(i => i.ItemId == item.ItemId && i.CatalogVersion == item.CatalogVersion && i.RemainingUses.HasValue);
				if (instance == null)
				{
					instance = NewInstance(player, item);
					instance.RemainingUses = 0;
				}
				instance.RemainingUses += item.Consumable.UsageCount;
				if (item.Consumable.UsagePeriod > 0)
				{
					instance.Expiration = DateTime.UtcNow.AddSeconds(item.Consumable.UsagePeriod);
				}
			}
			else
			{
				instance = NewInstance(player, item);
			}
			if (!granted.Contains(instance))
			{
				granted.Add(instance);
			}
			if (item.Bundle != null)
			{
				foreach (var itemId in item.Bundle.Items)
				{
					GrantOne(player, Item(null, itemId), granted);
				}
				foreach (var currency in item.Bundle.Currencies)
				{
					AddCurrency(player, currency.Key, currency.Value);
				}
			}
		}

		static List<ItemInstance> Grant(Player player, string version, string itemId, int count)
		{
			var item = Item(version, itemId);
			var granted = new List<ItemInstance>();
			for (int i = 0; i < count; i++)
			{
				GrantOne(player, item, granted);
			}
			return Copy<List<ItemInstance>>(granted);
		}

		static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data)
		{
			return data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value });
		}

		static GetPlayerCombinedInfoResultPayload Payload(Player player, GetPlayerCombinedInfoRequestParams parameters)
		{
			if (parameters == null)
			{
				return null;
			}
			var payload = new GetPlayerCombinedInfoResultPayload();
			if (parameters.GetUserAccountInfo)
			{
				payload.AccountInfo = new UserAccountInfo();
				if (player.FacebookToken != null)
				{
					// FacebookId holds the stored access token here, not the Facebook user id the
					// service returns.
					payload.AccountInfo.FacebookInfo = new UserFacebookInfo { FacebookId = player.FacebookToken };
				}
			}
			if (parameters.GetUserInventory)
			{
				payload.UserInventory = Copy<List<ItemInstance>>(player.Inventory);
			}
			if (parameters.GetUserData)
			{
				payload.UserData = Records(player.UserData);
			}
			if (parameters.GetUserReadOnlyData)
			{
				payload.UserReadOnlyData = Records(player.ReadOnlyData);
			}
			if (parameters.GetUserVirtualCurrency)
			{
				payload.UserVirtualCurrency = Balances(player);
			}
			return payload;
		}

		// ---- accounts

		static LoginResult Login(Func<Player, bool> match, bool createAccount, GetPlayerCombinedInfoRequestParams parameters, Action<Player> setUp)
		{
			var store = Load();
			var player = store.Players.FirstOrDefault(match);
			var created = player == null;
			if (created)
			{
				if (!createAccount)
				{
					throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				}
				player = NewPlayer(store);
				setUp(player);
				Save(store);
			}
			player = Find(store, player.PlayFabId);
			return new LoginResult { PlayFabId = player.PlayFabId, NewlyCreated = created, InfoResultPayload = Payload(player, parameters) };
		}

		internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
			}
			return Login(p => p.CustomId == request.CustomId, request.CreateAccount, request.InfoRequestParameters, p => p.CustomId = request.CustomId);
		}

		internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
		{
			if (string.IsNullOrEmpty(request.AccessToken))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "AccessToken is required");
			}
			// Players are matched on the access token itself, so a new token for the same person
			// finds or makes another player; the service resolves the token to a Facebook account.
			return Login(p => p.FacebookToken == request.AccessToken, request.CreateAccount, request.InfoRequestParameters, p => p.FacebookToken = request.AccessToken);
		}

		internal static LinkFacebookAccountResult LinkFacebookAccount(string playFabId, LinkFacebookAccountRequest request)
		{
			if (string.IsNullOrEmpty(request.AccessToken))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "AccessToken is required");
			}
			var store = Load();
			var player = Find(store, playFabId);
			if (store.Players.Exists(p => p != player && p.FacebookToken == request.AccessToken))
			{
				throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is linked to another player");
			}
			player.FacebookToken = request.AccessToken;
			Save(store);
			return new LinkFacebookAccountResult();
		}

		internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(string playFabId, GetPlayerCombinedInfoRequest request)
		{
			if (request.InfoRequestParameters == null)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "InfoRequestParameters is required");
			}
			return new GetPlayerCombinedInfoResult { InfoResultPayload = Payload(Find(Load(), playFabId), request.InfoRequestParameters) };
		}

		internal static GetPlayerTagsResult GetPlayerTags(string playFabId, GetPlayerTagsRequest request)
		{
			var store = Load();
			// A null PlayFabId falls back to the session's player here; the service requires
			// PlayFabId.
			var player = store.Players.Find(p => p.PlayFabId == (request.PlayFabId ?? playFabId));
			if (player == null)
			{
				throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			}
			return new GetPlayerTagsResult { Tags = new List<string>(player.Tags) };
		}

		internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(string playFabId)
		{
			var store = Load();
			var player = Find(store, playFabId);
			if (player.PhotonToken == null)
			{
				player.PhotonToken = Guid.NewGuid().ToString("N");
				Save(store);
			}
			return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = player.PhotonToken };
		}

		// Stand-in only: lets the Photon stand-in check a custom authentication token this server issued.
		internal static bool VerifyPhotonToken(string playFabId, string token)
		{
			var player = Load().Players.Find(p => p.PlayFabId == playFabId);
			return player != null && player.PhotonToken != null && player.PhotonToken == token;
		}

		internal static T RegisterPush<T>(string playFabId, string platform, string deviceToken, T result)
		{
			if (string.IsNullOrEmpty(deviceToken))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "DeviceToken is required");
			}
			var store = Load();
			Find(store, playFabId).PushRegistrations[platform] = deviceToken;
			Save(store);
			return result;
		}

		internal static WriteEventResponse WritePlayerEvent(string playFabId, WriteClientPlayerEventRequest request)
		{
			if (string.IsNullOrEmpty(request.EventName))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "EventName is required");
			}
			var store = Load();
			// Kept with the player in the store file here; the service posts the event to
			// PlayStream.
			Find(store, playFabId).Events.Add(new JObject
			{
				{ "EventName", request.EventName },
				{ "Timestamp", DateTime.UtcNow },
				{ "Body", request.Body == null ? null : JToken.FromObject(request.Body) }
			});
			Save(store);
			return new WriteEventResponse();
		}

		// ---- data, statistics, currency, inventory

		internal static UpdateUserDataResult UpdateUserData(string playFabId, UpdateUserDataRequest request)
		{
			if (request.Data == null)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Data is required");
			}
			var store = Load();
			var player = Find(store, playFabId);
			foreach (var pair in request.Data)
			{
				if (pair.Value == null)
				{
					player.UserData.Remove(pair.Key);
				}
				else
				{
					player.UserData[pair.Key] = pair.Value;
				}
			}
			Save(store);
			return new UpdateUserDataResult();
		}

		internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(string playFabId, UpdatePlayerStatisticsRequest request)
		{
			if (request.Statistics == null || request.Statistics.Exists(s => string.IsNullOrEmpty(s.StatisticName)))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Statistics need names");
			}
			var store = Load();
			var player = Find(store, playFabId);
			foreach (var update in request.Statistics)
			{
				// Always overwrites here; the service applies each statistic's aggregation method,
				// such as last, min, max or sum.
				player.Statistics[update.StatisticName] = update.Value;
			}
			Save(store);
			return new UpdatePlayerStatisticsResult();
		}

		internal static GetPlayerStatisticsResult GetPlayerStatistics(string playFabId, GetPlayerStatisticsRequest request)
		{
			var player = Find(Load(), playFabId);
			return new GetPlayerStatisticsResult { Statistics = player.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList() };
		}

		internal static ModifyUserVirtualCurrencyResult ModifyCurrency(string playFabId, string code, int amount, bool subtract)
		{
			if (amount <= 0)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Amount must be positive");
			}
			var store = Load();
			var player = Find(store, playFabId);
			AddCurrency(player, code, subtract ? -amount : amount);
			Save(store);
			return new ModifyUserVirtualCurrencyResult { VirtualCurrency = code, BalanceChange = subtract ? -amount : amount, Balance = Balance(player, code) };
		}

		internal static GetUserInventoryResult GetUserInventory(string playFabId, GetUserInventoryRequest request)
		{
			var player = Find(Load(), playFabId);
			return new GetUserInventoryResult { Inventory = Copy<List<ItemInstance>>(player.Inventory), VirtualCurrency = Balances(player) };
		}

		internal static ConsumeItemResult ConsumeItem(string playFabId, ConsumeItemRequest request)
		{
			var store = Load();
			var player = Find(store, playFabId);
			var instance = player.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
			if (instance == null)
			{
				throw Fail(PlayFabErrorCode.ItemNotFound, "No item instance " + request.ItemInstanceId);
			}
			if (request.ConsumeCount <= 0)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "ConsumeCount must be positive");
			}
			if (!instance.RemainingUses.HasValue || instance.RemainingUses.Value < request.ConsumeCount)
			{
				throw Fail(PlayFabErrorCode.NoRemainingUses, "Not enough uses left on " + instance.ItemId);
			}
			instance.RemainingUses -= request.ConsumeCount;
			if (instance.RemainingUses == 0)
			{
				player.Inventory.Remove(instance);
			}
			Save(store);
			return new ConsumeItemResult { ItemInstanceId = instance.ItemInstanceId, RemainingUses = instance.RemainingUses.Value };
		}

		// ---- catalogs, stores and purchases

		// Stand-in only: the billing stand-in's price list, the primary catalog's items with a real-money price.
		internal static CatalogItem RealMoneyItem(string itemId)
		{
			var item = CatalogVersion(null).Find(i => i.ItemId == itemId);
			return item != null && item.VirtualCurrencyPrices.ContainsKey(RealMoney) ? item : null;
		}

		internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
		{
			// Copying to CatalogItem drops Consumable and Bundle, which the service's catalog
			// items carry.
			return new GetCatalogItemsResult { Catalog = Copy<List<CatalogItem>>(CatalogVersion(request.CatalogVersion)) };
		}

		internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest request)
		{
			StoreDefinition definition;
			if (request.StoreId == null || !Catalog.Stores.TryGetValue(request.StoreId, out definition))
			{
				throw Fail(PlayFabErrorCode.StoreNotFound, "Store not found: " + request.StoreId);
			}
			var items = definition.Items.Select((itemId, index) => new StoreItem
			{
				ItemId = itemId,
				VirtualCurrencyPrices = new Dictionary<string, uint>(Item(definition.CatalogVersion, itemId).VirtualCurrencyPrices),
				DisplayPosition = (uint)index
			}).ToList();
			return new GetStoreItemsResult { StoreId = request.StoreId, CatalogVersion = definition.CatalogVersion ?? Catalog.PrimaryCatalogVersion, Store = items };
		}

		internal static PurchaseItemResult PurchaseItem(string playFabId, PurchaseItemRequest request)
		{
			var store = Load();
			var player = Find(store, playFabId);
			// Always the primary catalog here, since this request has no CatalogVersion or
			// StoreId; the service's request can name both, and a store's prices then apply.
			var item = Item(null, request.ItemId);
			uint price;
			if (request.VirtualCurrency == RealMoney || request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
			{
				throw Fail(PlayFabErrorCode.WrongVirtualCurrency, request.ItemId + " is not sold for " + request.VirtualCurrency);
			}
			if (price != request.Price)
			{
				throw Fail(PlayFabErrorCode.WrongPrice, request.ItemId + " costs " + price + " " + request.VirtualCurrency);
			}
			if (price > 0)
			{
				AddCurrency(player, request.VirtualCurrency, -(int)price);
			}
			var items = Grant(player, null, request.ItemId, 1);
			Save(store);
			return new PurchaseItemResult { Items = items };
		}

		internal static StartPurchaseResult StartPurchase(string playFabId, StartPurchaseRequest request)
		{
			if (request.Items == null || request.Items.Count == 0 || request.Items.Exists(i => i.Quantity == 0))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Items are required");
			}
			var store = Load();
			Find(store, playFabId);
			// The order can be paid in each currency that every item is priced in.
			Dictionary<string, uint> prices = null;
			foreach (var line in request.Items)
			{
				var itemPrices = Item(request.CatalogVersion, line.ItemId).VirtualCurrencyPrices;
				var lineTotals = itemPrices.ToDictionary(p => p.Key, p => p.Value * line.Quantity);
				prices = prices == null ? lineTotals : prices.Where(p => lineTotals.ContainsKey(p.Key)).ToDictionary(p => p.Key, p => p.Value + lineTotals[p.Key]);
			}
			if (prices.Count == 0)
			{
				throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "The items share no currency");
			}
			var order = new Order { OrderId = NewId(16), PlayFabId = playFabId, CatalogVersion = request.CatalogVersion, Status = "Init", Items = request.Items, Prices = prices };
			store.Orders.Add(order);
			Save(store);
			var options = prices.Keys.Select(c => new PaymentOption { Currency = c, ProviderName = Provider(c) }).ToList();
			return new StartPurchaseResult { OrderId = order.OrderId, PaymentOptions = options };
		}

		static string Provider(string currency)
		{
			return currency == RealMoney ? "RealMoney" : "TitleVirtualCurrency";
		}

		static Order FindOrder(Store store, string playFabId, string orderId, string status)
		{
			var order = store.Orders.Find(o => o.OrderId == orderId && o.PlayFabId == playFabId);
			if (order == null)
			{
				throw Fail(PlayFabErrorCode.PurchaseDoesNotExist, "No order " + orderId);
			}
			if (order.Status != status)
			{
				throw Fail(PlayFabErrorCode.InvalidPurchaseTransactionStatus, "Order " + orderId + " is " + order.Status);
			}
			return order;
		}

		internal static PayForPurchaseResult PayForPurchase(string playFabId, PayForPurchaseRequest request)
		{
			var store = Load();
			var player = Find(store, playFabId);
			var order = FindOrder(store, playFabId, request.OrderId, "Init");
			uint price;
			if (request.Currency == null || !order.Prices.TryGetValue(request.Currency, out price))
			{
				throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "The order cannot be paid in " + request.Currency);
			}
			if (request.ProviderName != Provider(request.Currency))
			{
				throw Fail(PlayFabErrorCode.InvalidPaymentProvider, "Unknown payment provider " + request.ProviderName);
			}
			if (request.Currency == RealMoney)
			{
				if (!IsPaidReceipt(order.OrderId))
				{
					throw Fail(PlayFabErrorCode.InvalidReceipt, "The payment for order " + order.OrderId + " is not confirmed");
				}
			}
			else
			{
				AddCurrency(player, request.Currency, -(int)price);
			}
			order.Status = "Paid";
			Save(store);
			return new PayForPurchaseResult();
		}

		internal static ConfirmPurchaseResult ConfirmPurchase(string playFabId, ConfirmPurchaseRequest request)
		{
			var store = Load();
			var player = Find(store, playFabId);
			var order = FindOrder(store, playFabId, request.OrderId, "Paid");
			foreach (var line in order.Items)
			{
				Grant(player, order.CatalogVersion, line.ItemId, (int)line.Quantity);
			}
			order.Status = "Completed";
			Save(store);
			return new ConfirmPurchaseResult();
		}

		// A receipt is accepted once, when the billing stand-in issued it as paid; the item granted is the
		// primary catalog item named by the receipt's "productId" (the receipt text being JSON).
		internal static T ValidateReceipt<T>(string playFabId, string receipt, T result)
		{
			var store = Load();
			var player = Find(store, playFabId);
			if (string.IsNullOrEmpty(receipt) || !IsPaidReceipt(receipt))
			{
				throw Fail(PlayFabErrorCode.InvalidReceipt, "The receipt is not valid");
			}
			if (store.UsedReceipts.Contains(receipt))
			{
				throw Fail(PlayFabErrorCode.ReceiptAlreadyUsed, "The receipt was already used");
			}
			string productId = null;
			try
			{
				productId = (string)JObject.Parse(receipt)["productId"];
			}
			catch (JsonException)
			{
			}
			if (productId == null || !CatalogVersion(null).Exists(i => i.ItemId == productId))
			{
				throw Fail(PlayFabErrorCode.InvalidReceipt, "The receipt names no catalog item");
			}
			Grant(player, null, productId, 1);
			store.UsedReceipts.Add(receipt);
			Save(store);
			return result;
		}

		// ---- cloud script

		internal static ExecuteCloudScriptResult ExecuteCloudScript(string playFabId, ExecuteCloudScriptRequest request)
		{
			var store = Load();
			var player = Find(store, playFabId);
			// Logs stay empty here; the service returns the script's log statements.
			var result = new ExecuteCloudScriptResult { Logs = new List<LogStatement>() };
			try
			{
				var parameters = request.FunctionParameter == null ? new JObject() : JToken.FromObject(request.FunctionParameter) as JObject;
				var answer = Run(store, player, request.FunctionName, parameters ?? new JObject());
				result.FunctionResult = answer == null ? null : JToken.FromObject(answer);
				// Changes are saved only when the function returns, so one that throws leaves the
				// store as it was; on the service, calls a failing script already made still
				// stand.
				Save(store);
			}
			catch (Exception e)
			{
				var missing = e is MissingMethodException;
				result.Error = new ScriptExecutionError { Error = missing ? "CloudScriptNotFound" : "JavascriptException", Message = e.Message, StackTrace = missing ? null : e.StackTrace };
			}
			return result;
		}

		static object Run(Store store, Player player, string name, JObject parameters)
		{
			switch (name)
			{
				case "onClientLogin":
					return OnClientLogin(player, parameters);
				case "onSyncClient":
					return OnSyncClient(player, parameters);
				case "getEventsToRecord":
					// This server has no rules that raise events for the client to record.
					return new { events = new object[0] };
				case "onUnlockItems":
					foreach (var itemId in parameters["unlockIds"].Values<string>().Distinct().ToList())
					{
						var item = Item("Unlockables", itemId);
						if (!player.Inventory.Exists(i => i.ItemId == itemId && i.CatalogVersion == item.CatalogVersion))
						{
							Grant(player, item.CatalogVersion, itemId, 1);
						}
					}
					return null;
				case "onConsumeOffer":
					var offerId = (string)parameters["ItemInstanceId"];
					if (player.Inventory.RemoveAll(i => i.ItemInstanceId == offerId && i.CatalogVersion == "Offers") == 0)
					{
						throw Fail(PlayFabErrorCode.ItemNotFound, "No offer " + offerId);
					}
					return new { Inventory = player.Inventory, VirtualCurrency = Balances(player) };
				case "onLogLevelUp":
					var level = (int)parameters["level"];
					var reward = Math.Max(0, level - player.LevelRewarded) * LevelUpCoins;
					player.LevelRewarded = Math.Max(level, player.LevelRewarded);
					return CoinAnswer(player, reward);
				case "onLogCoinReward":
				case "onCollectCoinReward":
					var amount = (int)parameters["amount"];
					if (amount <= 0)
					{
						throw Fail(PlayFabErrorCode.InvalidParams, "amount must be positive");
					}
					return CoinAnswer(player, amount);
				case "onResetUser":
					// Everything but the account itself starts over.
					store.Players[store.Players.IndexOf(player)] = new Player
					{
						PlayFabId = player.PlayFabId,
						CustomId = player.CustomId,
						FacebookToken = player.FacebookToken,
						PhotonToken = player.PhotonToken,
						PushRegistrations = player.PushRegistrations,
						Currencies = new Dictionary<string, int>(Catalog.VirtualCurrencies)
					};
					return null;
				case "onSendTestNotification":
					if (player.PushRegistrations.Count == 0)
					{
						throw Fail(PlayFabErrorCode.InvalidParams, "The player has no push registration");
					}
					return null;
				case "onGrantDebugOffer":
					Grant(player, "Offers", (string)parameters["offerId"], 1);
					return null;
			}
			throw new MissingMethodException("No cloud script function " + name);
		}

		static object CoinAnswer(Player player, int amount)
		{
			AddCurrency(player, Coins, amount);
			return new { VirtualCurrency = Coins, BalanceChange = amount, Balance = Balance(player, Coins) };
		}

		static int DataInt(Player player, string key)
		{
			string value;
			return player.ReadOnlyData.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
		}

		static List<string> Collected(Player player)
		{
			string value;
			return player.ReadOnlyData.TryGetValue("collectedChallenges", out value) ? JsonConvert.DeserializeObject<List<string>>(value) : new List<string>();
		}

		// The higher league wins; in the same league the higher medal count. Collected challenges are joined.
		static void MergeProgress(Player player, JToken league, JToken medals, JToken challenges)
		{
			if (league != null && league.Type != JTokenType.Null)
			{
				int type = (int)league, count = medals == null ? 0 : (int)medals;
				int storedType = DataInt(player, "leagueType"), storedCount = DataInt(player, "leagueMedals");
				if (type > storedType || (type == storedType && count > storedCount))
				{
					player.ReadOnlyData["leagueType"] = type.ToString(CultureInfo.InvariantCulture);
					player.ReadOnlyData["leagueMedals"] = count.ToString(CultureInfo.InvariantCulture);
				}
			}
			if (challenges != null && challenges.Type == JTokenType.Array)
			{
				var collected = Collected(player).Union(challenges.Values<string>()).ToList();
				player.ReadOnlyData["collectedChallenges"] = JsonConvert.SerializeObject(collected);
			}
		}

		static DateTime Date(JToken token)
		{
			return token.Type == JTokenType.Date ? ((DateTime)token).ToUniversalTime()
				: DateTime.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}

		static void AddSessions(Player player, JToken sessions)
		{
			foreach (var session in sessions)
			{
				var date = Date(session["date"]);
				player.ReadOnlyData["sessionCount"] = (DataInt(player, "sessionCount") + (int)session["count"]).ToString(CultureInfo.InvariantCulture);
				string first, last;
				if (!player.ReadOnlyData.TryGetValue("firstSession", out first) || Date(first) > date)
				{
					player.ReadOnlyData["firstSession"] = date.ToString("o");
				}
				if (!player.ReadOnlyData.TryGetValue("lastSession", out last) || Date(last) < date)
				{
					player.ReadOnlyData["lastSession"] = date.ToString("o");
				}
			}
		}

		// Statistics come as a list of key and value pairs (the migration) or as one object (the sync).
		static void AddStatistics(Player player, JToken statistics, bool highScore)
		{
			foreach (var statistic in statistics)
			{
				var pair = statistic as JProperty;
				var key = pair != null ? pair.Name : (string)statistic["key"];
				int value = (int)(pair != null ? pair.Value : statistic["value"]), stored;
				player.Statistics.TryGetValue(key, out stored);
				player.Statistics[key] = highScore ? Math.Max(stored, value) : stored + value;
			}
		}

		// The progress saved on the phone before accounts moved to the server.
		static void Migrate(Player player, JObject legacy)
		{
			if (legacy["statistics"] != null)
			{
				AddStatistics(player, legacy["statistics"], false);
			}
			if (legacy["highScores"] != null)
			{
				AddStatistics(player, legacy["highScores"], true);
			}
			if (legacy["sessions"] != null)
			{
				AddSessions(player, legacy["sessions"]);
			}
			if (legacy["league"] != null)
			{
				MergeProgress(player, legacy["league"]["leagueIndex"], legacy["league"]["medals"], null);
			}
			MergeProgress(player, null, null, legacy["challenges"]);
			var level = legacy["level"];
			if (level != null)
			{
				int stored;
				player.Statistics.TryGetValue("experienceLevel", out stored);
				if ((int)level["level"] > stored)
				{
					player.Statistics["experienceLevel"] = (int)level["level"];
					player.Statistics["experiencePoints"] = (int)level["xp"];
				}
				player.LevelRewarded = Math.Max(player.LevelRewarded, (int)level["level"]);
			}
			// Unlocks and purchases come back as the items alone: what they once paid out is already
			// in the legacy coin and golden hand balances. Ids the catalogs do not know are dropped.
			MigrateItems(player, "Unlockables", legacy["unlocks"]);
			MigrateItems(player, Catalog.PrimaryCatalogVersion, legacy["purchases"]);
			if (legacy["coins"] != null && (int)legacy["coins"] > 0)
			{
				AddCurrency(player, Coins, (int)legacy["coins"]);
			}
			if (legacy["goldenHands"] != null && (int)legacy["goldenHands"] > 0)
			{
				Grant(player, null, "golden.hand", (int)legacy["goldenHands"]);
			}
		}

		static void MigrateItems(Player player, string version, JToken itemIds)
		{
			if (itemIds == null)
			{
				return;
			}
			foreach (var itemId in itemIds.Values<string>())
			{
				var item = CatalogVersion(version).Find(i => i.ItemId == itemId);
				if (item != null && !player.Inventory.Exists(i => i.ItemId == itemId && i.CatalogVersion == version))
				{
					NewInstance(player, item);
				}
			}
		}

		static object OnClientLogin(Player player, JObject parameters)
		{
			var challenges = parameters["challenges"];
			if (challenges != null)
			{
				MergeProgress(player, challenges["leagueType"], challenges["leagueMedals"], challenges["challenges"]);
			}
			if (parameters["parseMigration"] is JObject)
			{
				Migrate(player, (JObject)parameters["parseMigration"]);
			}
			var userData = new Dictionary<string, string>(player.UserData);
			foreach (var pair in player.ReadOnlyData)
			{
				userData[pair.Key] = pair.Value;
			}
			return new
			{
				titleData = (object)null,
				Statistics = player.Statistics,
				UserData = Records(userData),
				UserInventory = player.Inventory,
				OffersCatalog = Copy<List<CatalogItem>>(CatalogVersion("Offers")),
				UserVirtualCurrency = Balances(player)
			};
		}

		// Answers only the sections the client sent, plus the statistics with the queued ones added.
		static object OnSyncClient(Player player, JObject parameters)
		{
			var answer = new Dictionary<string, object>();
			if (parameters["flags"] != null)
			{
				player.Flags = player.Flags.Union(parameters["flags"].Values<string>()).ToList();
				answer["flags"] = player.Flags;
			}
			if (parameters["settings"] is JObject)
			{
				foreach (var setting in ((JObject)parameters["settings"]).Properties())
				{
					player.Settings[setting.Name] = setting.Value;
				}
				answer["settings"] = player.Settings;
			}
			var progress = parameters["progress"];
			if (progress != null)
			{
				MergeProgress(player, progress["leagueType"], progress["leagueMedals"], progress["challenges"]);
				int level, experience;
				player.Statistics.TryGetValue("experienceLevel", out level);
				player.Statistics.TryGetValue("experiencePoints", out experience);
				answer["progress"] = new
				{
					level = level,
					experiencePoints = experience,
					leagueType = DataInt(player, "leagueType"),
					leagueMedals = DataInt(player, "leagueMedals"),
					challenges = Collected(player)
				};
			}
			if (parameters["sessions"] != null)
			{
				AddSessions(player, parameters["sessions"]);
				answer["sessions"] = new
				{
					sessionCount = DataInt(player, "sessionCount"),
					firstSession = Date(player.ReadOnlyData["firstSession"]),
					lastSession = Date(player.ReadOnlyData["lastSession"])
				};
			}
			if (parameters["statistics"] != null)
			{
				AddStatistics(player, parameters["statistics"], false);
			}
			if (parameters["highScores"] != null)
			{
				AddStatistics(player, parameters["highScores"], true);
			}
			answer["Statistics"] = player.Statistics;
			return answer;
		}
	}
}
