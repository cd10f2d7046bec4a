using System.Collections.Generic;
using UnityEngine.Purchasing;

public class PurchaseManager : IStoreListener
{
	public delegate void OnPurchaseSuccess();
	public delegate void OnPurchaseFail(int errorCode, string errorDesc);

	public static PurchaseManager INSTANCE;

	private StoreController controller;
	private OnPurchaseSuccess onSuccess;
	private OnPurchaseFail onFail;

	public PurchaseManager()
	{
		Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();
		foreach (KeyValuePair<int, string> kvp in IapDB.GetInstance().GetProductList())
		{
			products.Add(kvp.Value, IapData.GetProductType(kvp.Key));
		}
		StoreController.Initialize(this, products);
	}

	public static PurchaseManager GetInstance()
	{
		if(PurchaseManager.INSTANCE == null)
		{
			PurchaseManager.INSTANCE = new PurchaseManager();
		}
		
		return INSTANCE;
	}

	public bool IsInitialized()
	{
		return controller != null;
	}

	public string GetLocalizedPriceString(string productID)
	{
		if(controller == null)
		{
			return null;
		}

		Product product = controller.GetProduct(productID);
		return product == null ? null : product.localizedPriceString;
	}

	public void Purchase(int itemID, OnPurchaseSuccess onSuccess, OnPurchaseFail onFail)
	{
		this.onSuccess = onSuccess;
		this.onFail = onFail;
		controller.Purchase(IapDB.GetInstance().GetProductID(itemID));
	}

	public void OnInitialized(StoreController controller)
	{
		this.controller = controller;
	}

	public void OnPurchased(Product product, string receipt)
	{
		IapData.Process(IapDB.GetInstance().GetItemID(product.id), receipt);

		if(onSuccess != null)
		{
			onSuccess();
		}
	}

	// Error code: the store's reason + 1 (2: payment declined); MainThread keeps only 5 silent.
	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if(onFail != null)
		{
			onFail((int)reason + 1, reason.ToString());
		}
	}
}
