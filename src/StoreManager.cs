using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

/// <summary>
/// The app's store for real-money products.
/// </summary>
public class StoreManager : MonoBehaviour
{
	public static StoreManager sharedManager;

	public bool debugMode;

	private static Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();

	void Awake()
	{
		sharedManager = this;
		DontDestroyOnLoad(gameObject);
	}

	public static bool IsStoreAvailable
	{
		get { return false; }
	}

	public static bool IsReady
	{
		get { return false; }
	}

	public static bool IsPurchased(string productId)
	{
		return false;
	}

	public static StoreProduct GetStoreProduct(string productId)
	{
		StoreProduct product;
		products.TryGetValue(productId, out product);
		return product;
	}

	public static string GetCachedPrice(string productId)
	{
		return PlayerPrefs.GetString("sm:price:" + productId, "");
	}

	public void requestProductData(CatalogItem[] items, Action<string, List<StoreProduct>> handler)
	{
		handler("The store is not available", null);
	}

	public void purchaseConsumableProduct(string productId, Action<StorePurchaseResult> handler)
	{
		handler(new StorePurchaseResult { ErrorMessage = "The store is not available" });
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
