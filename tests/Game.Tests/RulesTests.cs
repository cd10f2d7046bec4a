/*
 * Checks the numbers the game is built on, partly through the screens and partly by calling the
 * data classes directly. It covers survivor cost and output, perks, mission success chance and
 * monster rolls, the camp map's expansion order and walls, and duel outcomes.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The game rules the jobs rest on: survivors, missions, camp maps, duels.
public class RulesTests
{
	[Fact]
	public void SurvivorCostAndProductionGrowWithLevelAndCamp()
	{
		Play.NewGame();
		Play.Main.AddFood(100);
		Play.Do("do UpgradeSurvivorMenuItem PurchaseUpgrade");
		string screen = Play.Show();
		// 100 food less the level 1 upgrade's 10 leaves 90, and the leader at level 2 taps for 2.
		Assert.Contains("totalFoodText: 90", screen);
		Assert.Contains("totalFoodPerTap: 2", screen);
		SurvivorData leader = Play.Main.GetSurvivorData("0:0");
		// Two levels bought from level 2 cost 15 + 20; each level costs 5 more than the one
		// before, after the 10 paid for level 1 above.
		Assert.Equal(15 + 20, leader.GetCost(2, 0, 2));
		// Only the second argument changes here, and 15 becomes 30, 1000 × 15 and 20^5 × 15.
		Assert.Equal(new[] { 30.0, 1000 * 15, Math.Pow(20, 5) * 15 }, new[] { leader.GetCost(2, 1, 1), leader.GetCost(2, 3, 1), leader.GetCost(2, 5, 1) });
		SurvivorData harvester = new SurvivorData("0:1", 1, 0, 1, 0, 0, 0), scavenger = new SurvivorData("0:2", 4, 1, 1, 0, 0, 0);
		Assert.Equal(50, harvester.GetCost(1, 0, 1));
		// The type 1 survivor makes nothing per tap. At level 3 it gives 18 food and 3 materials a
		// minute and 6 attack power.
		Assert.Equal(0, harvester.GetFoodPerTap(3, 0));
		Assert.Equal(new[] { 18.0, 3, 6, 0 }, new[] { harvester.GetFoodPerMinute(3, 0), harvester.GetMaterialsPerMinute(3, 0), harvester.GetAttackPower(3, 0), harvester.GetSpyPower(3, 0) });
		// Spy power doubles from 7.5 to 15 when the first argument goes from 1 to 2, and is four
		// times as high, 30, with the second argument at 2.
		Assert.Equal(new[] { 7.5, 15, 30 }, new[] { scavenger.GetSpyPower(1, 0), scavenger.GetSpyPower(2, 0), scavenger.GetSpyPower(1, 2) });
	}

	[Fact]
	public void PerksUnlockAtTheirLevelsAndMultiplyProduction()
	{
		Play.NewGame();
		Play.Do("do MainThread UpgradeSurvivor 0:0 8");
		SurvivorData leader = Play.Main.GetSurvivorData("0:0");
		// After eight upgrades the leader, now at level 9, has no perk yet: its bonus is 1, the
		// next perk comes at 10, and it taps for 9.
		Assert.Equal(new[] { 1.0, 0, 10 }, new[] { leader.GetPerkBonus(), leader.GetLastPerkLevelReq(), leader.GetNextPerkLevelReq() });
		Assert.Equal(9, Play.Main.GetLeaderFoodPerTap("0:0"));
		Play.Do("do MainThread UpgradeSurvivor 0:0 1");
		Assert.Equal(new[] { 1.5, 10, 20 }, new[] { leader.GetPerkBonus(), leader.GetLastPerkLevelReq(), leader.GetNextPerkLevelReq() });
		// The tenth level unlocks the first perk: 10 × 1.5 = 15 per tap.
		Assert.Equal(15, Play.Main.GetLeaderFoodPerTap("0:0"));
		Assert.Contains("popupDesc: Lv.10: +50% Food per tap.", Play.Show());
		leader.level = 300;
		// With no perk above the current level, the next requirement reads int.MaxValue.
		Assert.Equal(int.MaxValue, leader.GetNextPerkLevelReq());
		SurvivorData guardian = new SurvivorData("0:1", 3, 0, 24, 0, 0, 0);
		Assert.Equal(1.5, guardian.GetPerkBonus());
		guardian.level = 25;
		// For type 3, level 24 has a bonus of 1.5, and level 25 raises it to 2.5.
		Assert.Equal(2.5, guardian.GetPerkBonus());
	}

	[Fact]
	public void MissionChanceAndMonsterRollFollowAttackPower()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToQuests");
		AvailableQuestMenuItem item = (AvailableQuestMenuItem)Engine.Live().Find(c => c is AvailableQuestMenuItem);
		QuestDB db = Play.Main.GetQuestDB();
		// The third argument, 50, against the shown requirement of 150 gives 50/150, printed as
		// 33%.
		item.SetData(db.GetQuestData(8), 175, 50);
		Assert.Equal("Zombie Horde Lv.3", item.nameText.text);
		Assert.Equal("150", item.attackPowerText.text);
		Assert.Equal("33% Success", item.successChanceText.text);
		// The chance is not capped at 100: 300 against 100 gives 300.
		Assert.Equal(300, QuestData.GetSuccessChance(300, 100));
		// At 25, one sixth of 150, the tap is refused as too weak.
		item.SetData(db.GetQuestData(8), 175, 25);
		item.OnTap();
		Assert.Contains("SURVIVORS TOO WEAK", Play.Show());
		for (int i = 0; i < 100; i++)
		{
			QuestData q = db.RollForMonster(60);
			// A level index of 60 rolls only monsters at or below it, never quest 1 and never a
			// rarity of 2 or more. A level index of 4 gets none at all.
			Assert.True(q.questID != 1 && q.levelIndex <= 60 && q.rarity < 2);
		}
		Assert.Null(db.RollForMonster(4));
	}

	[Fact]
	public void CampExpandsCellByCellWithWallsOnItsBorder()
	{
		Play.NewGame();
		RoomData room = Play.Main.GetRoomData(0);
		int[] cells = MapDB.GetInstance().GetMapData(room.mapID).GetExpansionIDs();
		Dictionary<int, Tile> tiles = room.GetTiles();
		// cells is the map's expansion order; its first cell is the claimed headquarters tile,
		// holding building 4.
		Tile hq = tiles[cells[0]], next = tiles[cells[1]];
		AssetManager a = AssetManager.GetInstance();
		Assert.Equal(4, hq.GetBuildingID());
		Assert.Single(tiles.Values, t => t.IsClaimed());
		Assert.True(next.IsVisible() && !next.IsClaimed());
		Assert.Same(a.wallNW, hq.wallTop.sprite);
		Assert.Same(a.wallSE, hq.wallBot.sprite);
		Play.Main.AddMaterials(2500);
		// 2500 materials buy the first expansion, which claims the next cell with a building from
		// 1 to 3.
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		Assert.Equal(2, room.expansionLevel);
		Assert.True(next.IsClaimed() && next.GetBuildingID() >= 1 && next.GetBuildingID() <= 3);
		// The next cell lies east when its id is one more. The pair of wall sprites on the shared
		// edge depends on which side it lies.
		bool east = cells[1] == cells[0] + 1;
		Assert.Same(east ? a.wallS : a.wallE, hq.wallBot.sprite);
		Assert.Same(east ? a.wallN : a.wallW, next.wallTop.sprite);
		Play.Main.AddMaterials(20000);
		Play.Do("do UpgradeExpansionMenuItem PurchaseUpgrade");
		// Even with 20000 more materials, the second purchase leaves the level at 2.
		Assert.Equal(2, room.expansionLevel);
		for (int id = 1; id <= 3; id++)
		{
			int[] map = MapDB.GetInstance().GetMapData(id).GetExpansionIDs();
			Assert.Equal(map.Length, new HashSet<int>(map).Count);
			for (int i = 1; i < map.Length; i++)
				Assert.Contains(new ArraySegment<int>(map, 0, i), c => Math.Abs(c - map[i]) == 7 || Math.Abs(c - map[i]) == 1 && c / 7 == map[i] / 7);
		}
	}

	[Fact]
	public void DuelIsWonAgainstNoPowerAndLostAgainstOverwhelmingPower()
	{
		Play.NewGame();
		// The type 4 survivor brings spy power (7.5 at level 1, per the first test's survivor of
		// that type) for the cripple below.
		Play.Main.AddSurvivor(new SurvivorData("0:1", 4, 0, 1, 0, 0, 0));
		JSONClass ranks = (JSONClass)JSON.Parse("{\"r0\":\"100\",\"r1\":\"500\"}");
		PvpBattleData duel = new PvpBattleData();
		duel.SetData("10:0:3:5:0:0:0:0:0:0:Rex:600:1:42", 7, ranks);
		// Fields 2, 12 and 13 give heroID1 3, the 1 win and user id 42. With thresholds 100 and
		// 500, 600 points give target tier 3, and the second argument, 7, gives player tier 1.
		Assert.Equal(new[] { 3, 1, 1, 42, 3 }, new[] { duel.heroID1, duel.playerTier, duel.winsAgainstTarget, duel.targetUserID, duel.targetTier });
		Assert.True(duel.Cripple());
		Assert.Equal("AP 5\nSP 0\nCRIPPLED", duel.targetStatus);
		duel.SetData("0:0:3:5:0:0:0:0:0:0:Rex:600:1:42", 7, ranks);
		Assert.True(duel.Attack());
		// With 1E+15 in the first two fields, both the attack and the cripple fail, and 50 points
		// put the target in tier 1.
		duel.SetData("1E+15:1E+15:3:5:0:0:0:0:0:0:Rex:50:0:42", 7, ranks);
		Assert.Equal(1, duel.targetTier);
		Assert.False(duel.Attack());
		Assert.False(duel.Cripple());
		Assert.DoesNotContain("CRIPPLED", duel.targetStatus);
	}
}
