/*
 * Shows one gem pack's localized store price and starts its purchase, passing the panel's Refresh
 * as the purchase callback; a null price leaves the label unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyGemsMenuItem : MonoBehaviour
{
	public BuyGemsPanel buyGemsPanel;
	public Text costText;
	public int itemID = 1;

	public void Init()
	{
		string costString = PurchaseManager.GetInstance().GetLocalizedPriceString(IapDB.GetInstance().GetProductID(itemID));
		
		if(costString != null)
		{
			costText.text = costString;
		}
	}

	public void OnBuy()
	{
		MainThread.GetInstance().Purchase(itemID, this.buyGemsPanel.gameObject, buyGemsPanel.Refresh);
		AssetManager.PlayClickSFX();
	}
}
