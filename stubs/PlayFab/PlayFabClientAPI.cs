// Stand-in for the game server client SDK's API surface (PlayFab): PlayFabClientAPI, errors, settings and
// the push plugin. Each call is answered by the in-process PlayFabServer on a later frame (an error while the
// device has no network).
using System;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	public enum PlayFabErrorCode
	{
		Unknown,
		InvalidTitleId,
		NotAuthenticated,
		InvalidParams,
		AccountNotFound,
		LinkedAccountAlreadyClaimed,
		ItemNotFound,
		StoreNotFound,
		InsufficientFunds,
		WrongPrice,
		WrongVirtualCurrency,
		NoRemainingUses,
		PurchaseDoesNotExist,
		InvalidPurchaseTransactionStatus,
		InvalidPaymentProvider,
		InvalidReceipt,
		ReceiptAlreadyUsed,
		ContentNotFound,
		ServiceUnavailable
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}

	public static class PlayFabClientAPI
	{
		// The session: the player signed in by the last successful login.
		static string session;

		// Runs the request on the server at the start of the next frame, then calls back.
		static void Call<TResult>(bool needsLogin, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<string, TResult> serve)
		{
			// customData is ignored here, and results carry no CustomData or Request as the SDK's
			// results do.
			EngineHost.Post(() =>
			{
				TResult result = default(TResult);
				PlayFabError error = null;
				try
				{
					if (!com.wildcard.core.SystemInfo.IsOnline)
					{
						throw new PlayFabServer.Failure(PlayFabErrorCode.ServiceUnavailable, "Cannot reach the game server: the device has no network");
					}
					if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
					{
						throw new PlayFabServer.Failure(PlayFabErrorCode.InvalidTitleId, "The title id is not set");
					}
					// A call made before login fails here through errorCallback on a later frame;
					// the SDK throws at the call instead.
					if (needsLogin && session == null)
					{
						throw new PlayFabServer.Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
					}
					result = serve(session);
				}
				catch (PlayFabServer.Failure failure)
				{
					error = new PlayFabError { Error = failure.Code, ErrorMessage = failure.Message };
				}
				if (error != null)
				{
					if (errorCallback != null)
					{
						errorCallback(error);
					}
				}
				else if (resultCallback != null)
				{
					resultCallback(result);
				}
			});
		}

		static LoginResult SignIn(LoginResult result)
		{
			session = result.PlayFabId;
			return result;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(false, resultCallback, errorCallback, id => SignIn(PlayFabServer.LoginWithCustomID(request)));
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(false, resultCallback, errorCallback, id => SignIn(PlayFabServer.LoginWithFacebook(request)));
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.LinkFacebookAccount(id, request));
		}

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetPlayerCombinedInfo(id, request));
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetPlayerStatistics(id, request));
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.UpdatePlayerStatistics(id, request));
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.UpdateUserData(id, request));
		}

		public static void GetPlayerTags(GetPlayerTagsRequest request, Action<GetPlayerTagsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetPlayerTags(id, request));
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetUserInventory(id, request));
		}

		public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ConsumeItem(id, request));
		}

		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ModifyCurrency(id, request.VirtualCurrency, request.Amount, false));
		}

		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ModifyCurrency(id, request.VirtualCurrency, request.Amount, true));
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetCatalogItems(request));
		}

		public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetStoreItems(request));
		}

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.PurchaseItem(id, request));
		}

		public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.StartPurchase(id, request));
		}

		public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.PayForPurchase(id, request));
		}

		public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ConfirmPurchase(id, request));
		}

		public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ValidateReceipt(id, request.ReceiptData, new ValidateIOSReceiptResult()));
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ValidateReceipt(id, request.ReceiptJson, new ValidateGooglePlayPurchaseResult()));
		}

		public static void ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest request, Action<ValidateAmazonReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ValidateReceipt(id, request.ReceiptId, new ValidateAmazonReceiptResult()));
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.ExecuteCloudScript(id, request));
		}

		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.WritePlayerEvent(id, request));
		}

		public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call<GetContentDownloadUrlResult>(true, resultCallback, errorCallback, id =>
			{
				// Fails for every key here; the service returns a download URL for content the
				// title holds.
				throw new PlayFabServer.Failure(PlayFabErrorCode.ContentNotFound, "No content for key " + request.Key);
			});
		}

		public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.GetPhotonAuthenticationToken(id));
		}

		public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.RegisterPush(id, "iOS", request.DeviceToken, new RegisterForIOSPushNotificationResult()));
		}

		public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(true, resultCallback, errorCallback, id => PlayFabServer.RegisterPush(id, "Android", request.DeviceToken, new AndroidDevicePushNotificationRegistrationResult()));
		}
	}

	// Stand-in for the Android push plugin: there is no messaging service, so it hands out a local device token.
	public static class PlayFabAndroidPlugin
	{
		public static void Init(string senderId)
		{
			EngineHost.Post(() =>
			{
				if (PlayFabGoogleCloudMessaging._RegistrationReadyCallback != null)
				{
					PlayFabGoogleCloudMessaging._RegistrationReadyCallback(!string.IsNullOrEmpty(senderId));
				}
			});
		}
	}

	public static class PlayFabGoogleCloudMessaging
	{
		public static Action<bool> _RegistrationReadyCallback;
		public static Action<string, string> _RegistrationCallback;

		public static void GetToken()
		{
			var token = Guid.NewGuid().ToString("N");
			EngineHost.Post(() =>
			{
				if (_RegistrationCallback != null)
				{
					_RegistrationCallback(token, null);
				}
			});
		}
	}
}
