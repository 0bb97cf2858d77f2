// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing) and the billing service behind it, a
// Google Play store for the game's products: it knows their prices (the game server catalog's real-money
// prices, in US cents) and answers every purchase as not paid, unless a test has called Billing.PayNextPurchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ExistingPurchasePending,
		ProductUnavailable,
		UserCancelled,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public class ProductCollection
	{
		readonly List<Product> list;

		internal ProductCollection(List<Product> products)
		{
			list = products;
		}

		public Product[] all
		{
			get { return list.ToArray(); }
		}

		public Product WithID(string id)
		{
			return list.Find(p => p.definition.id == id);
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, id));
			return this;
		}
	}

	public abstract class UnityPurchasing
	{
		// The store answers on a later frame: OnInitialized with the products it knows, or
		// OnInitializeFailed when it knows none of them.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var definitions = new List<ProductDefinition>(builder.products);
			EngineHost.Post(() =>
			{
				var products = definitions.ConvertAll(Billing.Look);
				if (products.Exists(p => p.availableToPurchase))
				{
					listener.OnInitialized(new Billing.Controller(listener, products), new Billing.Extensions());
				}
				else
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
			});
		}
	}

	// Stand-in only: the billing service. A paid purchase gets a Google Play receipt whose purchase data
	// ("json") it records as paid; the game server stand-in accepts only such purchase data.
	public static class Billing
	{
		static bool payNext;
		static readonly HashSet<string> paidPurchases = new HashSet<string>();

		static Billing()
		{
			PlayFabServer.IsPaidReceipt = purchaseData => paidPurchases.Contains(purchaseData);
		}

		// Stand-in only, for tests: the next purchase is paid.
		public static void PayNextPurchase()
		{
			payNext = true;
		}

		internal static Product Look(ProductDefinition definition)
		{
			CatalogItem item = PlayFabServer.RealMoneyItem(definition.storeSpecificId);
			if (item == null)
			{
				return new Product(definition, new ProductMetadata("", "", "", "", 0m), null);
			}
			decimal price = item.VirtualCurrencyPrices["RM"] / 100m;
			var metadata = new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), item.DisplayName, item.Description, "USD", price);
			return new Product(definition, metadata, null) { availableToPurchase = true };
		}

		static string Receipt(Product product)
		{
			string orderId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20);
			string purchaseData = JsonConvert.SerializeObject(new
			{
				orderId = orderId,
				productId = product.definition.storeSpecificId,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = 0,
				purchaseToken = Guid.NewGuid().ToString("N")
			});
			paidPurchases.Add(purchaseData);
			string payload = JsonConvert.SerializeObject(new { json = purchaseData, signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) });
			return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = orderId, Payload = payload });
		}

		internal class Extensions : IExtensionProvider
		{
		}

		internal class Controller : IStoreController
		{
			readonly IStoreListener listener;
			readonly ProductCollection collection;
			// Products bought whose purchase the app has not confirmed yet; the store sells them again only after.
			readonly HashSet<Product> pending = new HashSet<Product>();

			public Controller(IStoreListener listener, List<Product> products)
			{
				this.listener = listener;
				collection = new ProductCollection(products);
			}

			public ProductCollection products
			{
				get { return collection; }
			}

			public void InitiatePurchase(Product product)
			{
				EngineHost.Post(() =>
				{
					if (!product.availableToPurchase)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					}
					else if (pending.Contains(product))
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
					}
					else if (!payNext)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
					else
					{
						payNext = false;
						product.receipt = Receipt(product);
						pending.Add(product);
						if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
						{
							pending.Remove(product);
						}
					}
				});
			}

			public void ConfirmPendingPurchase(Product product)
			{
				pending.Remove(product);
			}
		}
	}
}
