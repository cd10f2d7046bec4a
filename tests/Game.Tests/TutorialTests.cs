/*
 * Plays the tutorial from a new game to its end and checks each step's reward and the popup queue.
 * Also checks that a restart partway through pays no step twice, and that Don't show is stored for
 * one kind of popup only. The helpers find menu items on screen by their name text, end
 * constructions by forcing their end time, and recruit a survivor. Restart compares the radio
 * count before and after a keepSave restart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	// The shown menu item of that type whose name text holds the text, as the player picks it from `show`.
	static string Item<T>(System.Func<T, Text> nameText, string name) where T : Component
	{
		// Only components active in the hierarchy are counted, in Engine.Live() order; if none
		// matches, FindIndex returns -1 and the name ends in #-1.
		return typeof(T).Name + "#" + Engine.Live().OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToList().FindIndex(c => nameText(c).text.Contains(name));
	}
	static string Leader() { return Item<UpgradeSurvivorMenuItem>(i => i.survivorNameText, "1. "); }
	static string Building(string name) { return Item<UpgradeBuildingMenuItem>(i => i.buildingNameText, name); }

	// A construction's time is up.
	static void Finish()
	{
		// Only tiles with a positive end time count as building; tiles at zero are left alone.
		foreach (Tile t in Play.Main.GetRoomData(0).GetTiles().Values)
			if (t.GetBuildingEndTime() > 0) t.SetBuildingEndTime(1);
	}

	static void Recruit()
	{
		Play.Do("do SummonSurvivorMenuItem OnSummon");
		// 101 is the item ID whose quantity the tests track as radios.
		Play.Do("do SummonSurvivorPopup OnSummon 101");
	}

	[Fact]
	public void TheTutorialRunsFromANewGameToItsEndGivingEachStepsReward()
	{
		Play.NewGame();
		// Thirty taps are enough to finish the tapping step and reach the narrator's praise.
		for (int i = 0; i < 30; i++) Play.Do("do RoomScript OnRoomTap");
		Assert.Contains("narratorTalk/narratorText: <color=#177533>CALYSTA THE SURVIVOR</color>\\n	Good job!", Play.Show());
		Play.Do("do RoomScript GoToHeroes");
		Assert.Contains("RoomScene/roomNameText", Play.Show());
		Play.Main.AddFood(20000);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		// Four single leader upgrades move the tutorial to its population step, as the
		// STATE_UPGRADE_POPULATION check in the next test shows.
		for (int i = 0; i < 4; i++) Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Recruit();
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do " + Leader() + " PurchaseUpgrade");
		Play.Do("do " + Leader() + " PurchaseUpgrade");
		Play.Main.AddFood(20000);
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Recruit();
		Recruit();
		Play.Do("do UpgradeBuildingMenuPanel Show");
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Finish();
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		// Building() finds the row by name, because the order of the rows changes as buildings are
		// added.
		Play.Do("do " + Building("RUIN") + " PurchaseUpgrade");
		Play.Do("do ConstructMenuItem#0 PurchaseUpgrade");
		Finish();
		Play.Do("do " + Building("STORAGE YARD") + " PurchaseUpgrade");
		Assert.Equal(1, Play.Main.GetHeroXp(1));
		Play.Do("do RoomScript GoToHeroes");
		Play.Do("do HeroSelectItem OnTap");
		Play.Do("do HeroAssignPopup OnAssign");
		Play.Do("do HeroSceneScript SetToTeamLeader");
		Play.Do("do HeroSceneScript OnBack");
		Play.Do("do RoomScript GoToQuests");
		Play.Do("do ExploreScript ShowAvailableQuests 0");
		Play.Do("do AvailableQuestMenuItem OnTap");
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Play.Do("do ExploreScript OnBack");
		string screen = Play.Show();
		Assert.Contains("objectiveStrip/miniNarratorText: <color=#177533>CALYSTA THE SURVIVOR</color>\\n	Now you know the basics!", screen);
		Assert.False(Play.Main.IsTutorialMode());
		// the rewards' popups, one at a time: the first on screen, the others waiting
		Assert.Contains("popupSubtitle: YOU GOT 2,500 FOOD!!", screen);
		// Only subtitles that start with YOU GOT are compared, so other queued notices do not
		// upset the order check.
		Assert.Equal(new[] { "YOU GOT 5 BASIC RADIOS!!", "YOU GOT 2,500 FOOD!!", "YOU GOT 5,000 FOOD!!", "YOU GOT 7,500 MATERIALS!!", "YOU GOT 10,000 MATERIALS!!" },
			Play.Main.notifications.Select(n => n.subtitle).Where(s => s.StartsWith("YOU GOT")));
		Assert.Equal(2, Play.Main.GetItemQty(101));
		// The leader plus three recruits gives 4.
		Assert.Equal(4, Play.Main.GetTotalSurvivors());
	}

	// The game closed and started again at the step just reached: no step's reward comes a second time.
	static void Restart(int state)
	{
		// The tutorial must be at exactly this step before the restart, so each call also checks
		// that the steps before it advanced.
		Assert.Equal(state, Play.Main.GetTutorialState());
		double radios = Play.Main.GetItemQty(101);
		// Time passes before the restart so the step just reached is in the save that keepSave
		// reads back.
		Play.Do("wait 3");
		Play.NewGame(keepSave: true);
		Assert.DoesNotContain("popupTitle: HERE'S A REWARD!", Play.Show());
		Assert.Equal(radios, Play.Main.GetItemQty(101));
	}

	[Fact]
	public void ARestartDuringTheTutorialGivesNoStepsRewardAgain()
	{
		Play.NewGame();
		Play.Main.AddFood(20000);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		for (int i = 0; i < 4; i++) Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		// Each Restart comes right after a rewarded step, so a second payout would change the
		// radio count or bring back the reward popup.
		Restart(TutorialScript.STATE_UPGRADE_POPULATION);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Restart(TutorialScript.STATE_RECRUIT_SURVIVOR);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Recruit();
		Restart(TutorialScript.STATE_UPGRADE_LEADER_TO_LEVEL_20);
		Play.Main.AddFood(20000);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do " + Leader() + " PurchaseUpgrade");
		Play.Do("do " + Leader() + " PurchaseUpgrade");
		Restart(TutorialScript.STATE_RECRUIT_SURVIVOR_2);
		Play.Main.AddFood(20000);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Play.Do("do UpgradePopulationMenuItem PurchaseUpgrade");
		Recruit();
		Play.Main.AddMaterials(5000); // so the step gives none, and the headquarters' upgrade leaves less than 5,000
		Recruit();
		Play.Do("do UpgradeBuildingMenuPanel Show");
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Assert.True(Play.Main.GetMaterials() < 5000);
		Restart(TutorialScript.STATE_UPGRADE_HQ);
		Play.Do("do UpgradeBuildingMenuPanel Show");
		Finish();
		Play.Do("do UpgradeBuildingMenuItem PurchaseUpgrade");
		Restart(TutorialScript.STATE_BUY_STORAGE_YARD);
	}

	[Fact]
	public void NotificationsShowOneAtATime()
	{
		Play.NewGame();
		// Type 2 is queued before type 0; the first one added is shown first and the second waits.
		Play.Main.AddNotification(new NotificationData(2, "HERE'S A REWARD!", null, null, "FIRST", ""));
		Play.Main.AddNotification(new NotificationData(0, "ERROR", null, null, "SECOND", ""));
		Play.Do("wait 1");
		string screen = Play.Show();
		Assert.Contains("popupSubtitle: FIRST", screen);
		Assert.DoesNotContain("SECOND", screen);
		Assert.DoesNotContain("Don't show", screen);
		// Closing the popup brings up the next one in the queue in its place.
		Play.Do("do BasicPopupScript OnClose");
		screen = Play.Show();
		Assert.Contains("popupSubtitle: SECOND", screen);
		Assert.DoesNotContain("FIRST", screen);
	}

	[Fact]
	public void DontShowTurnsOffThatKindOfPopupOnly()
	{
		Play.NewGame();
		Play.Main.AddFood(20000);
		Play.Do("do UpgradeSurvivorMenuPanel Show");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuPanel ToggleMultiplier");
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		string screen = Play.Show();
		Assert.Contains("popupTitle: PERK UNLOCKED!", screen);
		Assert.Contains("dontShowButton/dontShowButtonText: Don't show\\nagain", screen);
		// Only the perk popup is turned off: new-survivor popups stay on, and the choice must
		// still hold after a keepSave restart.
		Play.Do("do NewSurvivorPopup OnDontShow");
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		// After the second purchase the leader is at level 21, and no TYPE_PERK notification was
		// queued.
		Assert.Equal(21, Play.Main.GetSurvivorLevel("0:0"));
		Assert.DoesNotContain(Play.Main.notifications, n => n.type == NotificationData.TYPE_PERK);
		Assert.True(Play.Main.IsNewSurvivorNotificationsEnabled());
		Play.NewGame(keepSave: true);
		Assert.False(Play.Main.IsPerksUnlockedNotificationsEnabled());
	}
}
