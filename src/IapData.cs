/*
 * Holds the gem item IDs and the steps run around a purchase. Every item is reported as a
 * consumable product, and prices come from PurchaseManager once it is initialized. Process records
 * deal state on MainThread before submitting the receipt.
 */
using System;
using UnityEngine.Purchasing;

public class IapData
{
	public const int ITEM_GEMS_70 = 1;
	public const int ITEM_GEMS_200 = 2;
	public const int ITEM_GEMS_440 = 3;
	public const int ITEM_GEMS_1000 = 4;
	public const int ITEM_GEMS_2700 = 5;
	public const int ITEM_GEMS_6000 = 6;
	public const int ITEM_GEMS_SALE_1 = 7;
	public const int ITEM_GEMS_SALE_2 = 8;
	public const int ITEM_GEMS_SALE_3 = 9;

    public IapData()
    {
    }

    public static ProductType GetProductType(int itemID)
    {
        return UnityEngine.Purchasing.ProductType.Consumable;
    }

    /// <summary>
    /// Returns null until PurchaseManager reports it is initialized, so callers must handle a
    /// missing price.
    /// </summary>
    public static String GetLocalizedPrice(int itemID)
    {
        PurchaseManager pManager = PurchaseManager.GetInstance();

        if(!pManager.IsInitialized())
        {
            return null;
        }

        return pManager.GetLocalizedPriceString(IapDB.GetInstance().GetProductID(itemID));
    }

    public static void Process(int itemID, string receipt)
    {
        MainThread MAIN = MainThread.GetInstance();

        if(itemID >= 100)
        {
            // Records the product ID of the deal that SpecialDealDB reports as current, not the
            // purchased itemID.
            MAIN.SetLastSpecialDealBought(SpecialDealDB.GetInstance().GetCurrentSpecialDeal().productID);
        }

        if(itemID == IapData.ITEM_GEMS_SALE_1 ||
           itemID == IapData.ITEM_GEMS_SALE_2 ||
           itemID == IapData.ITEM_GEMS_SALE_3)
        {
            MAIN.SetLastRandomDealBoughtOn(MathLibrary.GetNowInSeconds());
        }

        // Runs for every item ID, after any deal bookkeeping above.
        MAIN.SubmitReceipt(receipt);
    }
}
