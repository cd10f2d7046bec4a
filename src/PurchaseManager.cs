using System.Collections.Generic;
using UnityEngine.Purchasing;

public class PurchaseManager : IStoreListener
{
	public delegate void OnPurchaseSuccess();
	public delegate void OnPurchaseFail(int errorCode, string errorDesc);

	public static PurchaseManager INSTANCE;

	private IStoreController controller;
	private OnPurchaseSuccess onSuccess;
	private OnPurchaseFail onFail;

	public PurchaseManager()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (KeyValuePair<int, string> kvp in IapDB.GetInstance().GetProductList())
		{
			builder.AddProduct(kvp.Value, IapData.GetProductType(kvp.Key));
		}
		UnityPurchasing.Initialize(this, builder);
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

		Product product = controller.products.WithID(productID);
		return product == null ? null : product.metadata.localizedPriceString;
	}

	public void Purchase(int itemID, OnPurchaseSuccess onSuccess, OnPurchaseFail onFail)
	{
		this.onSuccess = onSuccess;
		this.onFail = onFail;
		controller.InitiatePurchase(IapDB.GetInstance().GetProductID(itemID));
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
	}

	// The store stays unready: IsInitialized() is false and prices are not shown.
	public void OnInitializeFailed(InitializationFailureReason error)
	{
	}

	// The receipt goes to the game's server (MainThread keeps it until the server answers), so the store's part is complete.
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		IapData.Process(IapDB.GetInstance().GetItemID(args.purchasedProduct.definition.id), args.purchasedProduct.receipt);

		if(onSuccess != null)
		{
			onSuccess();
		}
		return PurchaseProcessingResult.Complete;
	}

	// Error code: the store's reason + 1 (5: the user cancelled, which MainThread keeps silent).
	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if(onFail != null)
		{
			onFail((int)reason + 1, reason.ToString());
		}
	}
}
