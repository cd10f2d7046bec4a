// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid.
// Every purchase fails as declined; only StandInStore.PayNext(), called by a test, lets the next one through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	// numbered as Unity IAP numbers them
	public enum PurchaseFailureReason { ProductUnavailable = 2, PaymentDeclined = 5 }

	// the stand-in's store never fails to start
	public enum InitializationFailureReason { }

	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public string receipt;
	}

	public class ProductCollection
	{
		internal readonly Dictionary<string, Product> byID = new Dictionary<string, Product>();

		public Product WithID(string id)
		{
			Product product;
			byID.TryGetValue(id, out product);
			return product;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly Dictionary<string, ProductType> productTypes = new Dictionary<string, ProductType>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			productTypes[id] = type;
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Answers on the call: the store is ready at once.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener);
			// Each product's price string is the fixed text N/A here, while Unity IAP fills it
			// from the store's listing.
			foreach (KeyValuePair<string, ProductType> kvp in builder.productTypes)
				store.products.byID[kvp.Key] = new Product { definition = new ProductDefinition { id = kvp.Key, type = kvp.Value }, metadata = new ProductMetadata { localizedPriceString = "N/A" } };
			listener.OnInitialized(store, store);
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider
	{
		private static readonly object sync = new object();
		private static readonly HashSet<string> issued = new HashSet<string>();
		private static bool payNext;

		private readonly IStoreListener listener;
		private readonly ProductCollection collection = new ProductCollection();

		internal StandInStore(IStoreListener listener) { this.listener = listener; }

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(string productId)
		{
			Product product = collection.WithID(productId);
			string receipt = product == null ? null : TakePaid(productId);
			if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
			else if (receipt == null) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			else
			{
				product.receipt = receipt;
				// The Complete or Pending result is ignored here, so a Pending purchase is never
				// delivered again; Unity IAP delivers pending purchases again until they are
				// confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
		}

		// Tests only: the next purchase succeeds.
		public static void PayNext() { lock (sync) payNext = true; }

		// True only for a receipt this store issued on a paid purchase.
		public static bool Issued(string receipt) { lock (sync) return receipt != null && issued.Contains(receipt); }

		private static string TakePaid(string productId)
		{
			lock (sync)
			{
				if (!payNext) return null;
				payNext = false;
				// Receipts here are plain strings made of the product id and a random hex id,
				// while Unity IAP receipts are JSON carrying the store, transaction id and
				// payload.
				string receipt = "receipt:" + productId + ":" + Guid.NewGuid().ToString("N");
				issued.Add(receipt);
				return receipt;
			}
		}
	}
}
