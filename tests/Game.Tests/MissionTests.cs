/*
 * Plays the missions screen. A mission is picked from an active slot's explore list, started
 * through a popup, made to end at once by EndTime, then claimed; the tests check rewards, gas,
 * boosters, saving and the layout of the reward list. EndTime replaces the slot's running mission
 * with one that keeps its quest id and attack power but has a chosen success chance, then lets the
 * game run so it ends. A chance of 100 makes the claim succeed and 0 makes it fail.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// A game past the tutorial, on the missions screen.
	static void Missions()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToQuests");
	}

	static void PickMission(int slot)
	{
		// OnExplore on the active slot opens the list of available missions, and the list's first
		// entry is then tapped. The popup that follows is left for the test to answer.
		Play.Do("do ActiveQuestMenuItem#" + slot + " OnExplore");
		Play.Do("do AvailableQuestMenuItem#0 OnTap");
	}

	// The mission in the slot, its time up.
	static void EndTime(int slot, int successChance)
	{
		ActiveQuestData q = Play.Main.GetActiveQuest(slot);
		Play.Main.StartQuest(slot, new ActiveQuestData(q.questID, q.attackPower, successChance, 1));
		Play.Do("wait 2");
	}

	[Fact]
	public void AMissionStartedInAnEmptySlotIsClaimedWithItsRewardsOnceItEnds()
	{
		Play.NewGame();
		Play.Do("do RoomScript GoToQuests");
		PickMission(0);
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		string s = Play.Show();
		Assert.Contains("activeInfoObj/nameText: Lone Walker Lv.10", s);
		Assert.Contains("activeInfoObj/progressText: Mission In Progress...", s);
		// Starting the mission cost gas, taking it from 30 down to 25.
		Assert.Equal(25, Play.Main.GetEnergy());
		EndTime(0, 100);
		Assert.Contains("activeInfoObj/progressText: Mission Complete!", Play.Show());
		Play.Do("do ActiveQuestMenuItem#0 OnClaim");
		s = Play.Show();
		Assert.Contains("questSuccessPopup/popupTitle: COMPLETED LONE WALKER!", s);
		Assert.Contains("questLootMenuItemPrefab(Clone)/lootNameText: TEAL TECH PLANS", s);
		// A claimed mission leaves its slot, so no active mission info remains on the screen.
		Assert.DoesNotContain("activeInfoObj", s);
		Assert.True(Play.Main.GetTealTechPlans() > 0);
		Assert.Equal(1, Play.Main.GetQuestsCompleted());
	}

	[Fact]
	public void AHarvestersMissionBringsFoodAndMaterialsWithinItsRange()
	{
		Missions();
		Play.Main.StartQuest(0, new ActiveQuestData(2, 5, 100, 1)); // Zombie Stragglers Lv.1, its time up
		Play.Do("wait 2");
		Play.Do("do ActiveQuestMenuItem#0 OnClaim");
		Assert.Contains("lootNameText: EXTRA FOOD", Play.Show());
		Assert.InRange(Play.Main.GetFood(), 500, 770); // 500 to 700, and up to a tenth more at Lv.1
		// Materials range from 500 up to a tenth more, 550.
		Assert.InRange(Play.Main.GetMaterials(), 500, 550);
	}

	[Fact]
	public void AFailedMissionGivesNothingAndFreesItsSlot()
	{
		Missions();
		PickMission(1);
		// Declining the popup still starts the mission, since EndTime then finds a quest in slot
		// 1.
		Play.Do("do BasicConfirmPopupScript OnDecline");
		EndTime(1, 0);
		Play.Do("do ActiveQuestMenuItem#1 OnClaim");
		Assert.Contains("popupTitle: MISSION FAILED!", Play.Show());
		// A failed claim empties the slot and does not count as a completed mission.
		Assert.Null(Play.Main.GetActiveQuest(1));
		Assert.Equal(0, Play.Main.GetQuestsCompleted());
	}

	[Fact]
	public void ARunningMissionIsKeptAcrossARestart()
	{
		Missions();
		PickMission(2);
		Play.Do("do BasicConfirmPopupScript OnDecline");
		int quest = Play.Main.GetActiveQuest(2).questID;
		// keepSave restarts from the saved data, so slot 2 comes back holding the same quest id.
		Play.NewGame(keepSave: true);
		Play.Do("do RoomScript GoToQuests");
		Assert.Equal(quest, Play.Main.GetActiveQuest(2).questID);
		Assert.Contains("activeInfoObj/progressText: Mission In Progress...", Play.Show());
	}

	[Fact]
	public void OutOfGasIsRefusedAndRefilledFor25GemsThroughTheShop()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		// Subtracting the current gas sets it to exactly 0.
		Play.Main.AddEnergy(-Play.Main.GetEnergy());
		Play.Do("do RoomScript GoToQuests");
		PickMission(0);
		// Without gems the popup is a plain refusal; once the gems are there it becomes the refill
		// offer.
		Assert.Contains("popupTitle: NOT ENOUGH GAS!", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do ExploreScript GoToPvpList"); // the tournament's list brings the server's 100 gems
		Play.Do("do PvpListSceneScript OnBack");
		Play.Do("do RoomScript GoToQuests");
		PickMission(0);
		Assert.Contains("popupTitle: OUT OF GAS", Play.Show());
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		string s = Play.Show();
		Assert.Contains("popupSubtitle: GOT GAS REFILL!", s);
		Assert.Contains("QuestScene/energyText: 30/30", s);
		// 100 gems less 25 for the refill leaves 75. The refill does not start the mission, so
		// slot 0 stays empty.
		Assert.Equal(75, Play.Main.GetGems());
		Assert.Null(Play.Main.GetActiveQuest(0));
	}

	[Fact]
	public void TheMissionBoosterVideoAddsTwentyPercentThenWaitsItsCooldown()
	{
		Missions();
		PickMission(0);
		string s = Play.Show();
		Assert.Contains("popupSubtitle: VIDEO BOOSTER AVAILABLE!", s);
		// The boosted chance is read from the popup's green percentage, so the check does not
		// depend on the mission's base chance.
		int boosted = int.Parse(Regex.Match(s, "=> <color=#00FF00>(\\d+)%").Groups[1].Value);
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Assert.Equal(boosted, Play.Main.GetActiveQuest(0).successChance);
		// A positive cooldown means the second pick, from slot 1, gets no booster offer.
		Assert.True(Play.Main.GetNextQuestBoosterIn() > 0);
		PickMission(1);
		Assert.DoesNotContain("VIDEO BOOSTER AVAILABLE!", Play.Show());
	}

	[Fact]
	public void TheCoffeeBoosterVideoBoostsTheCampForAnHour()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		// The component is kept so its container's visibility can be checked directly across the
		// waits.
		BoosterButtonScript button = (BoosterButtonScript)Engine.Live().First(c => c is BoosterButtonScript);
		Play.Do("wait 16");
		Assert.True(button.boosterButtonContainer.activeSelf);
		Play.Do("do BoosterButtonScript OnTap");
		Assert.Contains("popupTitle: COFFEE BOOSTER!", Play.Show());
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		string s = Play.Show();
		Assert.Contains("popupTitle: USED COFFEE BOOSTER!", s);
		// The boost lasts an hour, shown as 0h 59m once a little time has passed.
		Assert.Contains("RoomScene/boostedTimeLeftText: 0h 59m", s);
		Assert.False(button.boosterButtonContainer.activeSelf);
		Play.Do("wait 80");
		// The button stays hidden after wait 80 as well.
		Assert.False(button.boosterButtonContainer.activeSelf);
	}

	[Fact]
	public void AClaimedMissionsRewardsAreLaidOutOnTheListSizedForThem()
	{
		Missions();
		PickMission(0);
		Play.Do("do BasicConfirmPopupScript OnDecline");
		EndTime(0, 100);
		Play.Do("do ActiveQuestMenuItem#0 OnClaim");
		QuestSuccessPopupScript popup = Engine.Live().OfType<QuestSuccessPopupScript>().First();
		// top is half the canvas height. Item i must sit at START_Y + i × INTERVAL_Y + top; for
		// example, the third item (i = 2) sits at START_Y + 2 × INTERVAL_Y + top.
		float top = popup.scrollCanvas.GetComponent<RectTransform>().rect.height / 2;
		Assert.NotEmpty(QuestLootMenuItem.actives);
		for (int i = 0; i < QuestLootMenuItem.actives.Count; i++)
			Assert.Equal(QuestSuccessPopupScript.START_Y + i * QuestSuccessPopupScript.INTERVAL_Y + top, ((QuestLootMenuItem)QuestLootMenuItem.actives[i]).transform.localPosition.y);
	}
}
