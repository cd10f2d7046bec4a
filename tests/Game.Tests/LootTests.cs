/*
 * Checks loot through Play. OpenLoot starts a new game holding a chosen number of the first listed
 * loot item, recalculates production and opens the loot list. The tests then read the loot panels,
 * the room totals, the colony reset and LootDB's bonus math.
 */
using Xunit;

public class LootTests
{
	// The list's first item is the first loot of the leader class (Work Gloves, +2 food per tap each),
	// added as a mission's rewards add loot.
	static void OpenLoot(double gloves)
	{
		Play.NewGame();
		// Both recalculations follow AddLoot so the production totals include the gloves before
		// any screen shows them.
		Play.Main.AddLoot(Play.Main.GetLootDB().GetAllLootIDs()[0], gloves, false);
		Play.Main.RecalculateRooms();
		Play.Main.Recalculate();
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowLoot");
	}

	[Fact]
	public void LootListCountsTheFoundItemsAndShowsAFoundItemsDetails()
	{
		OpenLoot(2);
		// Tapping entry 1 shows the collection title in the panel; entry 0 shows the gloves' own
		// details.
		Play.Do("do LootMenuItem#1 OnTap");
		Assert.Contains("lootPanel/lootName: TOOLS & TRINKETS FOUND", Play.Show());
		Play.Do("do LootMenuItem#0 OnTap");
		string screen = Play.Show();
		Assert.Contains("lootPanel/lootFoundText: 1/116", screen);
		Assert.Contains("lootPanel/lootName: WORK GLOVES", screen);
		Assert.Contains("lootPanel/descriptionQtyText: x2", screen);
		Assert.Contains("lootPanel/powerText: +2/min each", screen);
		// No new-loot mark remains once the gloves' details have been opened.
		Assert.False(Play.Main.HasNewLoot());
	}

	[Fact]
	public void LootRaisesItsClassesProduction()
	{
		OpenLoot(3);
		Play.Do("do LootPanel OnBack");
		Play.Do("do MoreOptionsPanel OnBack");
		// Three gloves at +2 each add 6, so the total of 7 leaves 1 per tap coming from the rest
		// of the camp.
		Assert.Contains("RoomScene/totalFoodPerTap: 7", Play.Show());
	}

	[Fact]
	public void FlatLootAddsItsBonusAndPercentLootAShareOfTheBase()
	{
		LootDB db = new LootDB();
		// Flat bonuses ignore the base: 2 × 25 = 50 whatever the base of 1000 is. A percent bonus
		// takes a share of the base, 2 × 0.02 × 1000 = 40, compared to 3 decimal places.
		Assert.Equal(2 * 25, db.GetLootData(1029).ComputeSpyPowerBonus(2, 1000)); // Wire Tap, a tool: +25 spy power each
		Assert.Equal(2 * 25, db.GetLootData(1017).ComputeAttackPowerBonus(2, 1000)); // Steel Sickle, a tool: +25 attack power each
		Assert.Equal(2 * 0.02 * 1000, db.GetLootData(2017).ComputeAttackPowerBonus(2, 1000), 3); // Firecrackers, a trinket: +2% each
	}

	[Fact]
	public void NewColonyIsLockedBelowThreeCampsThenGrantsChemicalXAndResetsTheCamps()
	{
		OpenLoot(1);
		Play.Do("do LootPanel OnBack");
		Play.Do("do MoreOptionsPanel OnShowSoftReset");
		Play.Do("do SoftResetPanel OnTapLock");
		Assert.Contains("popupTitle: BUILD MORE CAMPS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do SoftResetPanel OnBack");
		Play.Do("do MoreOptionsPanel OnBack");
		Play.Main.UnlockRoom(1);
		Play.Main.UnlockRoom(2);
		Play.Main.AddMaterials(5000);
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowSoftReset");
		// With three camps unlocked, the reset is offered at 6 Chemical X.
		Assert.Contains("softResetPanel/totalValueOnClaimText: 6", Play.Show());
		Play.Do("do SoftResetPanel OnTapNormalSoftReset");
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		string screen = Play.Show();
		Assert.Contains("popupSubtitle: GOT 6 CHEMICAL X", screen);
		Assert.Contains("RoomScene/totalMaterialsText: 5,000", screen);
		Assert.Equal(6, Play.Main.GetChemicals());
		Assert.Equal(1, Play.Main.GetTotalRooms());
		Assert.Equal(1, Play.Main.GetTotalSurvivors());
		Assert.Equal(1, Play.Main.GetTotalSoftResets());
		// After the reset one camp and one survivor remain, while the 5,000 materials and the
		// single glove are kept.
		Assert.Equal(1, Play.Main.GetLootQuantity(Play.Main.GetLootDB().GetAllLootIDs()[0]));
	}
}
