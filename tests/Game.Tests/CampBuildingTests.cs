/*
 * Tests the camp's building menu the way a player uses it: each test starts from a saved game past
 * the tutorial, loaded again, drives the panels with Play.Do commands, and checks the screen text
 * from Play.Show against the game's own data read through Play.Main. Camp builds that starting
 * state and opens the buildings panel. Item turns a building name into the indexed command target
 * a player would type, and Ruin finds a ruin tile in camp 0. Expanding comes first, because
 * expanding is what adds the ruin; ConstructMenuItem commands then choose what replaces it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CampBuildingTests
{
	// A saved game past the tutorial, started again, with the buildings panel open.
	static void Camp(double materials)
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Main.SaveData();
		// The save made just above is what this new game loads, so it starts past the tutorial.
		Play.NewGame(keepSave: true);
		// The materials are added after the reload, so they are not in the save; with 20,000 they
		// cover an expansion (2,500) plus one construction (3,500).
		Play.Main.AddMaterials(materials);
		Play.Do("do UpgradeBuildingMenuPanel Show");
	}

	// The shown building item whose name holds the text, as the player picks it from `show`.
	static string Item(string name)
	{
		// The index counts only items that are active in the hierarchy, in Engine.Live order,
		// which matches the "#n" a player reads from `show`; if no item's name matches, FindIndex
		// gives -1 and the command names UpgradeBuildingMenuItem#-1.
		return "UpgradeBuildingMenuItem#" + Engine.Live().Where(c => c is UpgradeBuildingMenuItem && c.gameObject.activeInHierarchy)
			.ToList().FindIndex(c => ((UpgradeBuildingMenuItem)c).buildingNameText.text.Contains(name));
	}

	/// <summary>
	/// A ruin is a claimed tile whose building ID is from 1 to 3; First throws if camp 0 has none,
	/// so call this only after an expansion.
	/// </summary>
	static Tile Ruin() { return Play.Main.GetRoomData(0).GetTiles().Values.First(t => t.IsClaimed() && t.GetBuildingID() <= 3 && t.GetBuildingID() > 0); }

	[Fact]
	public void ExpandingAddsARuinAndIsRefusedWhileItStands()
	{
		Camp(20000);
		// The expansion costs 2,500: 20,000 becomes 17,500.
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		Assert.Contains("2. DESOLATE RUIN", Play.Show());
		Assert.Equal(17500, Play.Main.GetMaterials(), 0);
		// The second expansion is refused while the ruin from the first still stands, so the level
		// stays 2 and no materials are spent.
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		Assert.Contains("You have <color=#FF0000>RUINED BUILDINGS</color>", Play.Show());
		Assert.Equal(2, Play.Main.GetRoomData(0).expansionLevel);
		Assert.Equal(17500, Play.Main.GetMaterials(), 0);
	}

	[Fact]
	public void ReplacingARuinBuildsTheChosenBuildingWhenItsTimeIsUp()
	{
		Camp(20000);
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		Play.Do("do " + Item("RUIN") + " PurchaseUpgrade");
		// The storage yard costs 3,500: 17,500 becomes 14,000.
		Play.Do("do ConstructMenuItem#0 PurchaseUpgrade");
		Assert.Contains("2. STORAGE YARD", Play.Show());
		Assert.Contains("Building in progress...", Play.Show());
		Assert.Equal(14000, Play.Main.GetMaterials(), 0);
		Tile tile = Play.Main.GetRoomData(0).GetTiles().Values.First(t => t.GetBuildingIDReplace() == BuildingDB.BUILDING_ID_STORAGE_YARD);
		// An end time of 1 lies long past, so pressing the item next finishes the construction.
		tile.SetBuildingEndTime(1);
		Play.Do("do " + Item("STORAGE YARD") + " PurchaseUpgrade");
		Assert.Equal(BuildingDB.BUILDING_ID_STORAGE_YARD, tile.GetBuildingID());
		Assert.Contains("RoomScene/totalStorageText: 70,000", Play.Show());
	}

	[Fact]
	public void ConstructingIsRefusedWithoutMaterialsOrTheColoniesItNeeds()
	{
		Camp(20000);
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		Play.Do("do " + Item("RUIN") + " PurchaseUpgrade");
		// Neither choice is accepted: the ruin keeps no replacement ID and the 17,500 materials
		// stay.
		Play.Do("do ConstructMenuItem#1 PurchaseUpgrade");
		Play.Do("do ConstructMenuItem#7 PurchaseUpgrade");
		Assert.Equal(0, Ruin().GetBuildingIDReplace());
		Assert.Equal(17500, Play.Main.GetMaterials(), 0);
		Assert.Contains("Unlocked after founding Survivor Colony #2.", Play.Show());
	}

	[Fact]
	public void UnlockingANewCampGoesThereAndTheCampsCanBeSwitchedAndZoomed()
	{
		Camp(0);
		// Eleven direct expansions, with no materials spent.
		for (int i = 1; i < 12; i++) Play.Main.UpgradeExpansion(0);
		Play.Do("do UpgradeBuildingMenuPanel Show");
		Tile yard = Ruin();
		yard.SetBuildingID(BuildingDB.BUILDING_ID_STORAGE_YARD);
		// A storage yard at level 1300 raises the storage enough to hold the 60M that the next
		// camp costs, once both recalculations have run.
		yard.SetBuildingLevel(1300);
		Play.Main.RecalculateRoom(0);
		Play.Main.Recalculate(true);
		// 59M is short of the 60M cost, so the first purchase is refused and the cost stays on
		// screen.
		Play.Main.AddMaterials(59000000);
		Play.Do("do UnlockNewRoomMenuItem PurchaseUpgrade");
		Assert.Contains("unlockNewRoomMenuItemPrefab(Clone)/costText: 60M", Play.Show());
		Assert.False(Play.Main.IsRoomUnlocked(1));
		// This brings the total to exactly 60M, and the unlock spends all of it.
		Play.Main.AddMaterials(1000000);
		Play.Do("do UnlockNewRoomMenuItem PurchaseUpgrade");
		string screen = Play.Show();
		Assert.Contains("RoomScene/roomNameText: #1. Pioneer Camp", screen);
		Assert.Contains("popupTitle: NEW CAMP UNLOCKED!!", screen);
		Assert.Equal(0, Play.Main.GetMaterials(), 0);
		Play.Do("do RoomScript GoToPreviousRoom");
		Assert.Contains("RoomScene/roomNameText: #0. Base Camp", Play.Show());
		Play.Do("do RoomScript GoToNextRoom");
		// Camp 1 is the last unlocked camp, so the second GoToNextRoom leaves the view on it.
		Play.Do("do RoomScript GoToNextRoom");
		Assert.Equal(1, Play.Main.GetCurrentRoomID());
		// One ZoomIn reaches level 3 at scale 1.5.
		Play.Do("do RoomScript ZoomIn");
		Assert.Equal(3, Play.Main.GetZoomLevel());
		Assert.Equal(1.5f, Play.Main.GetCurrentRoom().scrollCanvas.transform.localScale.x, 2);
		// Eight ZoomOuts end at level 0 and scale 0.75, so the level stops at 0 and does not go
		// below it.
		for (int i = 0; i < 8; i++) Play.Do("do RoomScript ZoomOut");
		Assert.Equal(0, Play.Main.GetZoomLevel());
		Assert.Equal(0.75f, Play.Main.GetCurrentRoom().scrollCanvas.transform.localScale.x, 2);
	}
}
