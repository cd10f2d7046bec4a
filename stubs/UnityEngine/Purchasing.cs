// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid.
// Every purchase fails as declined; only StandInStore.PayNext(), called by a test, lets the next one through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public class Product
	{
		public string id;
		public ProductType type;
		public string localizedPriceString;
	}

	public interface IStoreListener
	{
		void OnInitialized(StoreController controller);
		void OnPurchased(Product product, string receipt);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StoreController
	{
		private IStoreListener listener;
		private Dictionary<string, Product> products = new Dictionary<string, Product>();

		// Answers on the call: the store is ready at once.
		public static void Initialize(IStoreListener listener, Dictionary<string, ProductType> productTypes)
		{
			StoreController controller = new StoreController();
			controller.listener = listener;
			foreach (KeyValuePair<string, ProductType> kvp in productTypes)
				controller.products[kvp.Key] = new Product { id = kvp.Key, type = kvp.Value, localizedPriceString = "N/A" };
			listener.OnInitialized(controller);
		}

		public Product GetProduct(string id)
		{
			Product product;
			products.TryGetValue(id, out product);
			return product;
		}

		public void Purchase(string id)
		{
			Product product = GetProduct(id);
			string receipt = product == null ? null : StandInStore.TakePaid(id);
			if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
			else if (receipt == null) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			else listener.OnPurchased(product, receipt);
		}
	}

	public static class StandInStore
	{
		private static readonly object sync = new object();
		private static readonly HashSet<string> issued = new HashSet<string>();
		private static bool payNext;

		// Tests only: the next purchase succeeds.
		public static void PayNext() { lock (sync) payNext = true; }

		// True only for a receipt this store issued on a paid purchase.
		public static bool Issued(string receipt) { lock (sync) return receipt != null && issued.Contains(receipt); }

		internal static string TakePaid(string productId)
		{
			lock (sync)
			{
				if (!payNext) return null;
				payNext = false;
				string receipt = "receipt:" + productId + ":" + Guid.NewGuid().ToString("N");
				issued.Add(receipt);
				return receipt;
			}
		}
	}
}
