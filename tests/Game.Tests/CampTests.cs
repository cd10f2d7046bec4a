/*
 * Plays a new game's first camp through the same commands a player types, checking the screen text
 * and the game's data after each step. Each test begins with Play.NewGame, and the production
 * tests reload the save to check what is earned while the game is closed. LeaderToLevel6 spends
 * food through the survivor panel. AddHarvester raises camp 0's population level before it adds a
 * survivor, so the camp has room for it; that survivor takes the next ID, "0:1", after the leader
 * "0:0".
 */
using Xunit;

// The camp's jobs as the player does them in the room: tap, production, survivors, recruits, buildings.
public class CampTests
{
	// The leader to Lv.6 (x5) as the tutorial asks; it then shows the population row and gives 2,500 food.
	static void LeaderToLevel6()
	{
		Play.Main.AddFood(100);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
	}

	static void AddHarvester()
	{
		Play.Main.UpgradePopulation(0);
		// The new survivor's ID comes from GetNextSurvivorID, which is why later steps can name it
		// "0:1".
		Play.Main.AddSurvivor(SurvivorDB.GetInstance().MakeSurvivor(Play.Main.GetNextSurvivorID(0), 1, 0));
	}

	[Fact]
	public void TapAddsFoodPerTapUpToTheStorage()
	{
		Play.NewGame();
		Play.Do("do RoomScript OnRoomTap");
		// On a new game, one tap gives 1 food.
		Assert.Contains("totalFoodText: 1\n", Play.Show());
		// Food becomes storage - 0.5; the next tap would add 1 and overshoot, but the result is
		// capped at the storage.
		Play.Main.AddFood(Play.Main.GetTotalFoodStorage() - 1.5);
		Play.Do("do RoomScript OnRoomTap");
		Assert.Equal(Play.Main.GetTotalFoodStorage(), Play.Main.GetFood());
		Assert.Contains("foodMaxText: MAXED OUT", Play.Show());
	}

	[Fact]
	public void SurvivorsProduceEachTickAndWhileTheGameIsClosed()
	{
		Play.NewGame();
		AddHarvester();
		// Raising the harvester to level 9 gives it output, so the ticks below add food.
		Play.Main.UpgradeSurvivor("0:1", 9);
		double food = Play.Main.GetFood();
		Play.Do("wait 15");
		// 15 seconds give 5 ticks, one every 3 seconds.
		Assert.Equal(food + 5 * Play.Main.GetFoodPerTick(), Play.Main.GetFood(), 6);
		Assert.True(Play.Main.GetMaterials() > 0);
		food = Play.Main.GetFood();
		// Setting "lo" to an hour ago makes the reload count 3,600 seconds offline, which is 1,200
		// ticks at 3 seconds each.
		GameDataScript.GetInstance().SetPData("lo", "" + (MathLibrary.GetNowInSeconds() - 3600));
		GameDataScript.GetInstance().Save();
		Play.NewGame(keepSave: true);
		string screen = Play.Show();
		Assert.Contains("popupTitle: RESOURCES COLLECTED!", screen);
		Assert.Contains("popupSubtitle: OFFLINE FOR 1h 0m", screen);
		Assert.True(Play.Main.GetFood() >= food + 1200 * Play.Main.GetFoodPerTick());
	}

	[Fact]
	public void ABoosterThatEndedWhileTheGameWasClosedPaysItsBoostOnce()
	{
		Play.NewGame();
		AddHarvester();
		Play.Main.UpgradeSurvivor("0:1", 9);
		Play.Main.UpgradeTech(4009); // Espresso Maker: the booster makes x2.25
		Play.Do("wait 3");
		double food = Play.Main.GetFood(), perTick = Play.Main.GetFoodPerTick(), now = MathLibrary.GetNowInSeconds();
		GameDataScript.GetInstance().SetPData("lo", "" + (now - 600));
		// 600 seconds offline, of which the first 300 are boosted: 100 ticks at x2.25 plus 100
		// plain ticks make 325 ticks' worth.
		GameDataScript.GetInstance().SetPData("bte", "" + (now - 300)); // boosted for the first 5 of the 10 minutes
		GameDataScript.GetInstance().Save();
		Play.NewGame(keepSave: true);
		// The range allows up to 4 extra ticks for elapsed time; paying the boost twice would go
		// far past the upper bound.
		Assert.InRange((Play.Main.GetFood() - food) / perTick, 100 * 2.25 + 100, 100 * 2.25 + 104);
	}

	[Fact]
	public void UpgradeTheLeaderByTheMultiplierAsFoodAllows()
	{
		Play.NewGame();
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		// At x1 a single purchase raises the leader from level 0 to Lv.1.
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		Assert.Equal(1, Play.Main.GetSurvivorLevel("0:0"));
		LeaderToLevel6();
		Assert.Contains("levelText: Lv.6", Play.Show());
		// Five more toggles from x5 end on the PERK setting, which raises the leader from Lv.6 to
		// Lv.10 in one purchase.
		for (int i = 0; i < 5; i++) Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		string screen = Play.Show();
		Assert.Contains("multiplierText: PERK", screen);
		Assert.Contains("levelText: Lv.10", screen);
	}

	[Fact]
	public void SurvivorDetailsAndExileButNotTheLeader()
	{
		Play.NewGame();
		AddHarvester();
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradeSurvivorMenuItem#0 OnShowDetails");
		Assert.Contains("statsBreakdownText: Perk Bonuses:", Play.Show());
		// Item #0 is the leader, whose popup hides its exile button; actives[0] is the popup that
		// is open.
		Assert.False(((SurvivorDataPopup)SurvivorDataPopup.actives[0]).exileButton.activeSelf);
		Play.Do("do SurvivorDataPopup OnClose");
		Play.Do("do UpgradeSurvivorMenuItem#1 OnShowDetails");
		Play.Do("do SurvivorDataPopup OnExile");
		// Exiling takes a confirmation; only after it is the survivor gone, with the population
		// back to 1/2.
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Assert.Contains("totalPopulationText: 1/2", Play.Show());
		Assert.Null(Play.Main.GetSurvivorData("0:1"));
	}

	[Fact]
	public void RaiseThePopulationAndRecruitWithARadioCall()
	{
		Play.NewGame();
		LeaderToLevel6();
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		double radios = Play.Main.GetItemQty(ItemDB.ITEM_ID_BASIC_RADIO_CALL);
		Play.Do("do SummonSurvivorMenuItem OnSummon");
		// The summon with argument 101 takes one basic radio call and fills the second place made
		// by the population upgrade.
		Play.Do("do SummonSurvivorPopup OnSummon 101");
		Assert.Contains("totalPopulationText: 2/2", Play.Show());
		Assert.Equal(radios - 1, Play.Main.GetItemQty(ItemDB.ITEM_ID_BASIC_RADIO_CALL));
		Play.Do("do BasicPopupScript OnClose");
		// Two popups are closed before the new survivor's popup is shown.
		Play.Do("do BasicPopupScript OnClose");
		Assert.Contains("popupTitle: NEW SURVIVOR!", Play.Show());
	}

	[Fact]
	public void RecruitRefusedWithoutARadioCallAndPopulationWithoutFood()
	{
		Play.NewGame();
		LeaderToLevel6();
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Assert.Equal(2, Play.Main.GetRoomData(0).populationLevel);
		Play.Do("do SummonSurvivorMenuItem OnSummon");
		// The summon with argument 102 is refused for lack of its radio call, and the population
		// stays 1.
		Play.Do("do SummonSurvivorPopup OnSummon 102");
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do BasicPopupScript OnClose");
		Assert.Contains("popupTitle: NO RADIO CALL", Play.Show());
		Assert.Equal(1, Play.Main.GetPopulation(0));
	}

	[Fact]
	public void UpgradeABuildingAndFinishItWhenItsTimeIsUp()
	{
		Play.NewGame();
		Play.Do("do UpgradeBuildingMenuPanel Show");
		// Without materials the purchase is refused, and the item shows its 1.5k cost.
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Assert.Contains("costText: 1.5k", Play.Show());
		Play.Main.AddMaterials(1500);
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Assert.Contains("buildingDescText: Upgrading building...", Play.Show());
		foreach (Tile tile in Play.Main.GetRoomData(0).GetTiles().Values)
			if (tile.GetBuildingEndTime() > 0) tile.SetBuildingEndTime(MathLibrary.GetNowInSeconds() - 1);
		Play.Do("wait 3");
		Assert.Contains("costText: COMPLETE", Play.Show());
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Assert.Contains("levelText: Lv.2", Play.Show());
		// Materials end at 0: starting cost the full 1,500, and finishing cost nothing.
		Assert.Equal(0, Play.Main.GetMaterials());
	}

	[Fact]
	public void AtMostFiveConstructionsAtOnce()
	{
		Play.NewGame();
		for (int i = 0; i < 5; i++) Play.Main.UpgradeExpansion(0);
		Play.Do("do UpgradeBuildingMenuPanel Show");
		// With their end times an hour ahead, the five ruins count as constructions under way.
		foreach (Tile tile in Play.Main.GetRoomData(0).GetTiles().Values)
			if (tile.IsClaimed() && tile.GetBuildingID() is >= 1 and <= 3) tile.SetBuildingEndTime(MathLibrary.GetNowInSeconds() + 3600); // the 5 ruins
		Play.Main.AddMaterials(1500);
		Play.Do("wait 3");
		// Six purchases are tried, and the materials stay at 1,500, so none of them is accepted
		// while five constructions run.
		for (int i = 0; i < 6; i++) Play.Do("do UpgradeBuildingMenuItem#" + i + " PurchaseUpgrade");
		Assert.Contains("popupTitle: MAX 5 CONSTRUCTIONS", Play.Show());
		Assert.Equal(1500, Play.Main.GetMaterials());
	}
}
