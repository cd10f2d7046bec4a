/*
 * Walks the tech and invention menus through Play commands, checking their refusal popups, the
 * plan and Chemical X costs and recycling for gems. It also checks that tech and invention levels
 * survive SaveData and a keepSave restart. Each menu is reached the same way: GoToMoreOptions,
 * then an entry on MoreOptionsPanel.
 */
using Xunit;

public class TechTests
{
	[Fact]
	public void ATechIsUpgradedWithItsClassPlansOnceUnlocked()
	{
		Play.NewGame();
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowTechs");
		Play.Do("do TechMenuPanelScript SetClassTypeGuardian");
		// Item #1 is locked, while item #0 can be upgraded once there are enough red plans.
		Play.Do("do TechMenuItemScript#1 OnShowDetails");
		Play.Do("do TechMenuPanelScript OnUpgrade");
		string s = Play.Show();
		Assert.Contains("TechScene/showDetailsObj/detailsTechNameText: UNITED ASSAULT I", s);
		Assert.Contains("popupTitle: TECH UPGRADE LOCKED!", s);
		Play.Do("do TechMenuItemScript#0 OnShowDetails");
		Play.Do("do TechMenuPanelScript OnUpgrade");
		Assert.Contains("popupTitle: NEED MORE TECH PLANS", Play.Show());
		// 60 plans added and 10 left afterward, so the first level costs 50.
		Play.Main.AddRedTechPlans(60);
		Play.Do("do TechMenuPanelScript OnUpgrade");
		s = Play.Show();
		Assert.Contains("popupTitle: NEW TECH UNLOCKED!", s);
		Assert.Contains("TechScene/showDetailsObj/detailsLevelText: Lv.1", s);
		Assert.Contains("TechScene/totalRedPlansText: 10", s);
		Assert.Equal(1, Play.Main.GetTechLevel(3001));
	}

	[Fact]
	public void AnInventionIsMadeWithChemicalXUpgradedAndRecycledForGems()
	{
		Play.NewGame();
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowTrophies");
		Play.Do("do TrophyPanel OnAddNewTrophy");
		Assert.Contains("popupTitle: NEED MORE CHEMICAL X", Play.Show());
		Play.Main.AddChemicals(20);
		Play.Do("do TrophyPanel OnAddNewTrophy");
		// The make and the upgrade each wait for a confirm; together they use all 20 Chemical X,
		// leaving 0.
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Play.Do("do TrophyMenuItem OnPurchase");
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		string s = Play.Show();
		Assert.Contains("popupTitle: GOT NEW INVENTION", s);
		Assert.Contains("trophyPanel/totalTrophiesText: 1/29 OBTAINED", s);
		Assert.Contains("scrollCanvas/trophyMenuItemPrefab(Clone)/levelText: Lv.2", s);
		Assert.DoesNotContain("levelText: Lv.1", s);
		Assert.DoesNotContain(UnityEngine.Engine.Roots(), g => g.name == "trophyMenuItemPrefab(Clone)"); // the list's old items went back to the pool
		Assert.Equal(0, Play.Main.GetChemicals());
		Play.Do("do TrophyPanel OnToggleRecycle");
		Play.Do("do TrophyMenuItem OnPurchase");
		// At 0 gems, recycling is refused.
		Assert.Contains("popupTitle: NOT ENOUGH GEMS", Play.Show());
		Play.Do("do TrophyPanel OnBack");
		Play.Do("do MoreOptionsPanel OnShowUnclaimedRewards"); // the inbox brings the server's 100 gems
		Play.Do("do UnclaimedRewardPanel OnBack");
		Play.Do("do MoreOptionsPanel OnShowTrophies");
		Play.Do("do TrophyPanel OnToggleRecycle");
		// Recycling the Lv.2 invention returns the 20 Chemical X and costs 25 of the 100 gems from
		// the inbox, leaving 75.
		Play.Do("do TrophyMenuItem OnPurchase");
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Assert.Contains("trophyPanel/totalTrophiesText: 0/29 OBTAINED", Play.Show());
		Assert.Equal(20, Play.Main.GetChemicals());
		Assert.Equal(75, Play.Main.GetGems());
	}

	[Fact]
	public void TechsAndInventionsAreKeptAcrossARestart()
	{
		Play.NewGame();
		Play.Main.UpgradeTech(3001);
		Play.Main.UpgradeTrophy(5);
		Play.Main.UpgradeTrophy(5);
		// Saved explicitly, with no wait, so the three upgrades are written before the restart.
		Play.Main.SaveData();
		Play.NewGame(keepSave: true);
		Assert.Equal(1, Play.Main.GetTechLevel(3001));
		Assert.Equal(2, Play.Main.GetTrophyLevel(5));
	}
}
