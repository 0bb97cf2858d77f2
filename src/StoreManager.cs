using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab.ClientModels;

/// <summary>
/// The app's store for real-money products, over the engine's in-app purchasing. The products are
/// the game server's real-money catalog items; a paid purchase counts once the game server has
/// validated its receipt (and so granted the item).
/// </summary>
public class StoreManager : MonoBehaviour, IStoreListener
{
	public const string ProductPurchasedNotification = "StoreManagerProductPurchased";

	public static StoreManager sharedManager;

	public bool debugMode;

	private static IStoreController controller;
	private static Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();

	private Action<string, List<StoreProduct>> productDataHandler;
	private Action<StorePurchaseResult> purchaseHandler;

	void Awake()
	{
		sharedManager = this;
		DontDestroyOnLoad(gameObject);
	}

	void Log(string message)
	{
		if (debugMode)
		{
			Debug.Log("StoreManager: " + message);
		}
	}

	/// <summary>
	/// True once the platform store has answered with the products.
	/// </summary>
	public static bool IsStoreAvailable
	{
		get { return controller != null; }
	}

	/// <summary>
	/// True when the store can take a purchase now: it is available and no purchase is under way.
	/// </summary>
	public static bool IsReady
	{
		get { return IsStoreAvailable && sharedManager.purchaseHandler == null; }
	}

	/// <summary>
	/// The store holds a receipt for the product (it was bought in this run).
	/// </summary>
	public static bool IsPurchased(string productId)
	{
		Product product = controller == null ? null : controller.products.WithID(productId);
		return product != null && product.hasReceipt;
	}

	public static StoreProduct GetStoreProduct(string productId)
	{
		StoreProduct product;
		products.TryGetValue(productId, out product);
		return product;
	}

	/// <summary>
	/// The price the store last gave, kept for when it has not answered yet.
	/// </summary>
	public static string GetCachedPrice(string productId)
	{
		return PlayerPrefs.GetString("sm:price:" + productId, "");
	}

	/// <summary>
	/// Sets the platform store up with the catalog items as consumable products; the handler gets
	/// the products the store sells, with its prices, or an error.
	/// </summary>
	public void requestProductData(CatalogItem[] items, Action<string, List<StoreProduct>> handler)
	{
		if (controller != null)
		{
			handler(null, new List<StoreProduct>(products.Values));
			return;
		}
		bool started = productDataHandler != null;
		productDataHandler += handler;
		if (!started)
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (CatalogItem item in items)
			{
				builder.AddProduct(item.ItemId, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}
	}

	public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
	{
		controller = storeController;
		products.Clear();
		foreach (Product product in controller.products.all)
		{
			if (product.availableToPurchase)
			{
				StoreProduct sp = new StoreProduct();
				sp.storeId = product.definition.storeSpecificId;
				sp.priceString = product.metadata.localizedPriceString;
				sp.currencyCode = product.metadata.isoCurrencyCode;
				sp.price = product.metadata.localizedPrice;
				products[product.definition.id] = sp;
				PlayerPrefs.SetString("sm:price:" + product.definition.id, sp.priceString);
				Log(sp.storeId + ": " + sp.priceString);
			}
		}
		AnswerProductData(null);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		AnswerProductData("The store could not be set up: " + error);
	}

	void AnswerProductData(string error)
	{
		Action<string, List<StoreProduct>> handler = productDataHandler;
		productDataHandler = null;
		if (handler != null)
		{
			handler(error, error == null ? new List<StoreProduct>(products.Values) : null);
		}
	}

	/// <summary>
	/// The handler gets the outcome once the store has answered and, for a paid purchase, once the
	/// game server has validated the receipt.
	/// </summary>
	public void purchaseConsumableProduct(string productId, Action<StorePurchaseResult> handler)
	{
		Product product = controller == null ? null : controller.products.WithID(productId);
		if (product == null || !product.availableToPurchase)
		{
			handler(new StorePurchaseResult { ErrorMessage = "The product you selected is currently unavailable" });
		}
		else if (purchaseHandler != null)
		{
			handler(new StorePurchaseResult { ErrorMessage = "Another purchase is under way" });
		}
		else
		{
			Log("purchasing " + productId);
			purchaseHandler = handler;
			AnalyticsManager.InitiatedCheckout(products[productId]);
			controller.InitiatePurchase(product);
		}
	}

	/// <summary>
	/// A paid purchase stays pending at the store until the game server has validated its receipt.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Product product = e.purchasedProduct;
		Log("purchased " + product.definition.id);
		NotificationManager.PostNotification(this, ProductPurchasedNotification, e);
		PlayFabManager.ValidateReceipt(product, (bool valid) =>
		{
			if (valid)
			{
				controller.ConfirmPendingPurchase(product);
				AnswerPurchase(new StorePurchaseResult { isSuccess = true });
			}
			else
			{
				AnswerPurchase(new StorePurchaseResult { ErrorMessage = "The purchase could not be verified" });
			}
		});
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Log("purchase of " + product.definition.id + " failed: " + reason);
		StorePurchaseResult result = new StorePurchaseResult();
		result.isCancelled = reason == PurchaseFailureReason.UserCancelled;
		switch (reason)
		{
			case PurchaseFailureReason.PaymentDeclined:
				result.ErrorMessage = "The payment was declined";
				break;
			case PurchaseFailureReason.ProductUnavailable:
				result.ErrorMessage = "The product you selected is currently unavailable";
				break;
			default:
				result.ErrorMessage = "The purchase failed (" + reason + ")";
				break;
		}
		AnswerPurchase(result);
	}

	void AnswerPurchase(StorePurchaseResult result)
	{
		Action<StorePurchaseResult> handler = purchaseHandler;
		purchaseHandler = null;
		if (handler != null)
		{
			handler(result);
		}
	}
}

public class StoreProduct
{
	public string storeId;
	public string priceString;
	public string currencyCode;
	public decimal price;
}

public class StorePurchaseResult
{
	public bool isSuccess;
	public bool isCancelled;
	public bool isAsynchronous;
	public string ErrorMessage;
}
