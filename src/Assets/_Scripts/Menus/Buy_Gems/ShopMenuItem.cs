/*
 * Gem shop row. OnBuy hands its configured shopItemID to the buy panel. Static tables give each
 * item's SKU, gem cost and display name. Credit grants the item, saves, and shows a reward popup
 * inside the given container.
 */
using UnityEngine;

public class ShopMenuItem : MonoBehaviour
{
	// shop item ids 1..7: gas refill, basic / blue / golden / super radio call, coffee booster, battle token refill
	private static string[] SKUS = { null, "gas_refill", "basic_radio", "blue_radio", "golden_radio", "super_radio", "coffee_booster", "token_refill" };
	/// <summary>
	/// All three tables are indexed by shopItemID with slot 0 empty, so valid ids run from 1 to 7.
	/// </summary>
	private static double[] COSTS = { 0, 25, 25, 60, 150, 400, 50, 25 };
	private static string[] NAMES = { null, "Gas Refill", "Basic Radio Call", "Blue Radio Call", "Golden Radio Call", "Super Radio Call", "Coffee Booster", "Battle Token Refill" };

	public BuyGemsPanel buyGemsPanel;
	public int shopItemID = 1;

	public void OnBuy()
	{
		buyGemsPanel.Redeem(shopItemID);
	}

	public static string GetSKU(int shopItemID)
	{
		return SKUS[shopItemID];
	}

	public static double GetCost(int shopItemID)
	{
		return COSTS[shopItemID];
	}

	// grants the item once the server has taken the gems
	public static void Credit(int shopItemID, GameObject container)
	{
		MainThread mainThread = MainThread.GetInstance();
		AssetManager assetManager = AssetManager.GetInstance();
		Sprite photo = assetManager.gasPhoto;

		switch(shopItemID)
		{
			case 1:
				// Adds the gap to the maximum, so energy ends exactly full.
				mainThread.AddEnergy(mainThread.GetMaxEnergy() - mainThread.GetEnergy());
				break;
			case 2: case 3: case 4: case 5:
				// Ids 2 to 5 map onto consecutive radio ids starting at basic. Example: id 4
				// grants basic + 2 and shows the golden radio photo.
				mainThread.AddItem(ItemDB.ITEM_ID_BASIC_RADIO_CALL + shopItemID - 2, 1);
				photo = new Sprite[] { assetManager.basicRadioPhoto, assetManager.blueRadioPhoto, assetManager.goldenRadioPhoto, assetManager.superRadioPhoto }[shopItemID - 2];
				break;
			case 6:
				mainThread.AddBooster(3600);
				photo = assetManager.coffeeBoosterPhoto;
				break;
			case 7:
				// Sets the tokens to a fixed amount rather than adding to them.
				mainThread.SetBattleTokens(200);
				photo = assetManager.battleTokenPhoto;
				break;
		}
		mainThread.SaveData();

		// Any id without its own case keeps the gas photo chosen above.
		BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_REWARD, "PURCHASE SUCCESSFUL", assetManager.iconGem, photo, "GOT " + NAMES[shopItemID].ToUpper() + "!", "Spent " + COSTS[shopItemID] + " gems.");
		popup.transform.SetParent(container.transform);
		popup.gameObject.SetActive(true);
		popup.Show();
	}
}
