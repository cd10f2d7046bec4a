/*
 * Opens the shop on a fresh game with the tutorial marked complete, then buys gems from the store
 * and items with gems. A store purchase succeeds only after StandInStore.PayNext. A paid purchase
 * is expected to post its receipt to send_receipt.php and credit gems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Shared setup: every test here starts from this open shop.
	/// </summary>
	static void OpenShop()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToShop");
	}

	[Fact]
	public void GemPurchaseFailsUnpaidAndAddsNoGems()
	{
		OpenShop();
		Play.Do("do BuyGemsMenuItem OnBuy");
		Assert.Contains("popupTitle: PURCHASE FAILED", Play.Show());
		Assert.Equal(0, Play.Main.GetGems());
	}

	[Fact]
	public void PaidGemPurchaseSendsTheReceiptAndCreditsTheGems()
	{
		OpenShop();
		List<string> urls = new List<string>();
		var server = WWW.handler;
		// Records each URL and forwards to the previous handler, so the replies stay the same.
		WWW.handler = (url, form) => { urls.Add(url); return server(url, form); };
		StandInStore.PayNext();
		Play.Do("do BuyGemsMenuItem OnBuy");
		Assert.Contains(urls, u => u.EndsWith("/send_receipt.php"));
		Assert.Contains("popupTitle: PURCHASE IN PROGRESS...", Play.Show());
		Assert.Equal(170, Play.Main.GetGems()); // the server's 100 and the 70 bought
	}

	[Fact]
	public void TodaysDealsShowAndABoughtRandomDealIsGone()
	{
		OpenShop();
		string screen = Play.Show();
		Assert.DoesNotContain("specialDealButton", screen); // the special deals ended in 2018
		Assert.Contains("randomDealButton/costText", screen);
		StandInStore.PayNext();
		Play.Do("do RandomDealGemsMenuItem OnBuy");
		Assert.DoesNotContain("randomDealButton/costText", Play.Show());
	}

	[Fact]
	public void GemItemIsBoughtAndRefusedWithoutGems()
	{
		OpenShop();
		Play.Do("do BuyGemsPanel ShowBuyItemsUI");
		// #1 is the second shown ShopMenuItem, counted among active items only.
		Play.Do("do ShopMenuItem#1 OnBuy");
		Assert.Contains("popupTitle: NOT ENOUGH GEMS", Play.Show());
		Play.Main.AddGems(100);
		Play.Do("do ShopMenuItem#1 OnBuy");
		Assert.Contains("popupSubtitle: GOT BASIC RADIO CALL!", Play.Show());
		Assert.Equal(1, Play.Main.GetItemQty(ItemDB.ITEM_ID_BASIC_RADIO_CALL));
		// The basic radio call costs 25 of the 100 gems added: 100 - 25 = 75.
		Assert.Equal(75, Play.Main.GetGems());
	}
}
