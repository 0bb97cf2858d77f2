// Stand-in for the game server client SDK's request, result and model types (PlayFab.ClientModels):
// plain classes with the members the game uses, serialisable with Newtonsoft.Json.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	/// <summary>
	/// No Consumable or Bundle members here, unlike the SDK's CatalogItem, so catalog results built
	/// from this class leave them out.
	/// </summary>
	public class CatalogItem
	{
		public string ItemId;
		public string CatalogVersion;
		public string ItemClass;
		public string DisplayName;
		public string Description;
		public List<string> Tags;
		public string CustomData;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public Dictionary<string, uint> RealCurrencyPrices;
	}

	/// <summary>
	/// Fewer members than the SDK's ItemInstance: no DisplayName, PurchaseDate or
	/// UsesIncrementedBy.
	/// </summary>
	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public string CatalogVersion;
		public DateTime? Expiration;
		public int? RemainingUses;
	}

	public class StoreItem
	{
		public string ItemId;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public uint? DisplayPosition;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class ItemPurchaseRequest
	{
		public string ItemId;
		public uint Quantity;
	}

	public class PaymentOption
	{
		public string Currency;
		public string ProviderName;
	}

	public class UserFacebookInfo
	{
		public string FacebookId;
	}

	public class UserAccountInfo
	{
		public UserFacebookInfo FacebookInfo;
	}

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo;
		public bool GetUserInventory;
		public bool GetUserReadOnlyData;
		public bool GetUserData;
		public bool GetUserVirtualCurrency;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public List<ItemInstance> UserInventory;
		public Dictionary<string, UserDataRecord> UserData;
		public Dictionary<string, UserDataRecord> UserReadOnlyData;
		public Dictionary<string, int> UserVirtualCurrency;
	}

	public class LogStatement { }

	public class ScriptExecutionError
	{
		public string Error;
		public string Message;
		public string StackTrace;
	}

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithFacebookRequest
	{
		public string TitleId;
		public string AccessToken;
		public bool CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	/// <summary>
	/// No SessionTicket here, unlike the SDK's LoginResult; PlayFabClientAPI keeps the session
	/// itself.
	/// </summary>
	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
	}

	public class LinkFacebookAccountResult { }

	public class GetPlayerCombinedInfoRequest
	{
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class GetPlayerCombinedInfoResult
	{
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class GetPlayerStatisticsRequest { }

	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult { }

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult { }

	public class GetPlayerTagsRequest
	{
		public string PlayFabId;
	}

	public class GetPlayerTagsResult
	{
		public List<string> Tags;
	}

	public class GetUserInventoryRequest { }

	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	public class ConsumeItemRequest
	{
		public string ItemInstanceId;
		public int ConsumeCount;
	}

	public class ConsumeItemResult
	{
		public string ItemInstanceId;
		public int RemainingUses;
	}

	public class AddUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class SubtractUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class ModifyUserVirtualCurrencyResult
	{
		public string VirtualCurrency;
		public int BalanceChange;
		public int Balance;
	}

	public class GetCatalogItemsRequest
	{
		public string CatalogVersion;
	}

	public class GetCatalogItemsResult
	{
		public List<CatalogItem> Catalog;
	}

	public class GetStoreItemsRequest
	{
		public string StoreId;
	}

	public class GetStoreItemsResult
	{
		public string StoreId;
		public string CatalogVersion;
		public List<StoreItem> Store;
	}

	public class PurchaseItemRequest
	{
		public string ItemId;
		public int Price;
		public string VirtualCurrency;
	}

	public class PurchaseItemResult
	{
		public List<ItemInstance> Items;
	}

	public class StartPurchaseRequest
	{
		public string CatalogVersion;
		public List<ItemPurchaseRequest> Items;
	}

	public class StartPurchaseResult
	{
		public string OrderId;
		public List<PaymentOption> PaymentOptions;
	}

	public class PayForPurchaseRequest
	{
		public string OrderId;
		public string ProviderName;
		public string Currency;
	}

	public class PayForPurchaseResult { }

	public class ConfirmPurchaseRequest
	{
		public string OrderId;
	}

	public class ConfirmPurchaseResult { }

	public class ValidateIOSReceiptRequest
	{
		public string ReceiptData;
		public string CurrencyCode;
		public int PurchasePrice;
	}

	public class ValidateIOSReceiptResult { }

	public class ValidateGooglePlayPurchaseRequest
	{
		public string ReceiptJson;
		public string Signature;
		public string CurrencyCode;
		public uint PurchasePrice;
	}

	public class ValidateGooglePlayPurchaseResult { }

	public class ValidateAmazonReceiptRequest
	{
		public string ReceiptId;
		public string UserId;
		public string CurrencyCode;
		public int PurchasePrice;
	}

	public class ValidateAmazonReceiptResult { }

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
		public bool? GeneratePlayStreamEvent;
	}

	public class ExecuteCloudScriptResult
	{
		public object FunctionResult;
		public List<LogStatement> Logs;
		public ScriptExecutionError Error;
	}

	public class WriteClientPlayerEventRequest
	{
		public string EventName;
		public Dictionary<string, object> Body;
	}

	public class WriteEventResponse { }

	public class GetContentDownloadUrlRequest
	{
		public string Key;
	}

	public class GetContentDownloadUrlResult
	{
		public string URL;
	}

	public class GetPhotonAuthenticationTokenRequest
	{
		public string PhotonApplicationId;
	}

	public class GetPhotonAuthenticationTokenResult
	{
		public string PhotonCustomAuthenticationToken;
	}

	public class RegisterForIOSPushNotificationRequest
	{
		public string DeviceToken;
	}

	public class RegisterForIOSPushNotificationResult { }

	public class AndroidDevicePushNotificationRegistrationRequest
	{
		public string DeviceToken;
	}

	public class AndroidDevicePushNotificationRegistrationResult { }
}
