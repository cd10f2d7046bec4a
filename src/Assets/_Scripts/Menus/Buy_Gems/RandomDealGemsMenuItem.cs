/*
 * Offers a gem deal outside tutorial mode once a week has passed since the last one was bought,
 * switching daily among three items; an id of -1 means no deal.
 */
using UnityEngine;

public class RandomDealGemsMenuItem : BuyGemsMenuItem
{
	public const double DEAL_COOLDOWN = 604800; // a week between random deals
	public const double DEAL_ROTATION = 86400; // the offer changes daily

	public new void Init()
	{
		itemID = GetRandomDealItemID();

		if(itemID != -1)
		{
			base.Init();
		}
	}

	public void Refresh()
	{
		int dealItemID = GetRandomDealItemID();

		if(dealItemID != -1 && dealItemID != itemID)
		{
			Init();
		}

		gameObject.SetActive(dealItemID != -1);
	}

	public static int GetRandomDealItemID()
	{
		MainThread mainThread = MainThread.GetInstance();
		double now = MathLibrary.GetNowInSeconds();

		if(mainThread.IsTutorialMode() || now - mainThread.GetLastRandomDealBoughtOn() < DEAL_COOLDOWN)
		{
			return -1;
		}

		// The day count mod 3: now 259200 is day 3, giving offset 0, and a day later the offset is
		// 1.
		return IapData.ITEM_GEMS_SALE_1 + (int)(now / DEAL_ROTATION) % 3;
	}
}
