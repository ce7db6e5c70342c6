// Stands in for Unity IAP (UnityEngine.Purchasing, .Extension) with a store like Unity's editor "fake store":
// products get its metadata ("$0.01", USD); a purchase ANSWERS UNPAID (PaymentDeclined) unless a test sets
// StandardPurchasingModule.TestPurchasesSucceed = true, then ProcessPurchase is called.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id; this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string isoCurrencyCode { get; }

		public ProductMetadata(string priceString, string currencyCode)
		{
			localizedPriceString = priceString; isoCurrencyCode = currencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }

		public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
		{
			this.definition = definition; this.metadata = metadata; this.availableToPurchase = availableToPurchase;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; }

		public ProductCollection(Product[] products)
		{
			all = products;
		}

		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		// Test switch: when true, a purchase is paid and ProcessPurchase is called; otherwise it fails with PaymentDeclined.
		public static bool TestPurchasesSucceed;

		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The modules passed in are ignored; in Unity IAP they supply the stores the builder
		/// configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Both callbacks run before Initialize returns, whereas Unity IAP reports
			// initialization later, asynchronously.
			if (builder.products.Count == 0)
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else
				listener.OnInitialized(new StoreController(listener, builder.products), new ExtensionProvider());
		}

		class ExtensionProvider : IExtensionProvider { }

		class StoreController : IStoreController
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; }

			public StoreController(IStoreListener listener, List<ProductDefinition> definitions)
			{
				this.listener = listener;
				// Every product gets the same fixed price data and is always available; Unity IAP
				// fetches them from the store.
				products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata("$0.01", "USD"), true)).ToArray());
			}

			public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

			public void InitiatePurchase(Product product)
			{
				// The listener is called before this returns and ProcessPurchase's result is
				// dropped, so Pending does nothing; in Unity IAP a pending purchase stays open
				// until confirmed.
				if (product == null || !products.all.Contains(product) || !product.availableToPurchase)
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				else if (StandardPurchasingModule.TestPurchasesSucceed)
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
