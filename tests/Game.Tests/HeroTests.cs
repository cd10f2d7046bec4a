using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

public class HeroTests
{
	static void NewGameAfterTutorial()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
	}

	/// <summary>
	/// The hero tap has to come before OnAssign, and OnAssign before the place command. That
	/// command names a HeroSceneScript method such as SetToTeamLeader.
	/// </summary>
	static void Assign(int item, string place)
	{
		Play.Do("do HeroSelectItem#" + item + " OnTap");
		Play.Do("do HeroAssignPopup OnAssign");
		Play.Do("do HeroSceneScript " + place);
	}

	/// <summary>
	/// Sums the xp of every hero id in HeroDB, so a grant to whichever hero a pack draws still
	/// shows as a rise in the total.
	/// </summary>
	static double AllHeroXp()
	{
		return HeroDB.GetInstance().GetAllHeroIDs().Sum(h => Play.Main.GetHeroXp(h));
	}

	[Fact]
	public void TeamTakesHeroesInItsPlacesAndCountsTheirPowers()
	{
		Play.NewGame();
		Play.Main.AddHeroXp(2, 1); // Horace: +500 food/min
		Play.Main.AddHeroXp(5, 1); // Alyona: +5 max gas
		Play.Do("do RoomScript GoToHeroes");
		// While the tutorial is unfinished, GoToHeroes leaves the player in the room named Base
		// Camp.
		Assert.Contains("RoomScene/roomNameText: Base Camp", Play.Show());
		Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToHeroes");
		Play.Do("do HeroSceneScript OnBack");
		// Max gas is 30 while no hero is placed; Alyona's +5 counts only once she is on the team.
		Assert.Contains("HeroesScene/energyText: 30/30", Play.Show());
		Assign(0, "SetToTeamLeader");
		Assign(1, "SetToLtCaptain");
		Assign(1, "SetToRearGuard");
		TeamData team = Play.Main.GetTeamData();
		// Ids are read in team order, leader first. Alyona (5) comes from list entry 0 as leader
		// and Horace (2) is lieutenant captain. The later tap of entry 1 for the rear guard leaves
		// the last two places at 0, empty.
		Assert.Equal(new[] { 5, 2, 0, 0 }, new[] { team.heroID1, team.heroID2, team.heroID3, team.heroID4 });
		Play.Do("do HeroSceneScript OnBack");
		Play.Do("do RoomScript GoToHeroes"); // a second visit, with the pooled hero items
		Assign(1, "SetToTeamLeader");
		// team is not fetched again, so the TeamData object read earlier reflects the change.
		// Putting entry 1 in the leader's place swaps the two ids.
		Assert.Equal(new[] { 2, 5 }, new[] { team.heroID1, team.heroID2 });
		Play.Do("do HeroSceneScript OnBack");
		string room = Play.Show();
		Assert.Contains("RoomScene/totalFoodPerMinute: 500", room);
		// Only the first digit of the current gas is fixed, but the cap must be exactly 35, which
		// is 30 plus Alyona's 5.
		Assert.Matches("RoomScene/energyText: 3./35", room);
	}

	[Fact]
	public void AHeroTakenOffTheTeamTakesItsPowerAlong()
	{
		NewGameAfterTutorial();
		Play.Main.AddHeroXp(5, 1); // Alyona
		Play.Main.AddHeroXp(8, 1); // Sensei Chen: heroes' attack power +5%
		Play.Main.AddHeroXp(2, 1); // Horace
		Play.Do("do RoomScript GoToHeroes");
		Assign(0, "SetToTeamLeader");
		Assign(1, "SetToLtCaptain");
		Assign(1, "SetToPointMan"); // Chen leaves his place empty
		Assign(2, "SetToPointMan"); // Horace takes Chen's
		TeamData team = Play.Main.GetTeamData();
		Assert.Equal(new[] { 5, 0, 2, 0 }, new[] { team.heroID1, team.heroID2, team.heroID3, team.heroID4 });
		// HasPower reads the final team, on which Chen no longer holds a place.
		Assert.False(team.HasPower(6));
	}

	[Fact]
	public void HeroPacksAreBoughtWithFriendPointsTokensOrGemsAndShowTheirHeroes()
	{
		NewGameAfterTutorial();
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowUnclaimedRewards");
		// Claiming every unclaimed reward first supplies the friend points, tokens and gems the
		// packs below are paid with.
		Play.Do("do UnclaimedRewardPanel ClaimAll");
		Play.Do("do MoreOptionsPanel OnBack");
		Play.Do("do RoomScript GoToTokens");
		Play.Do("do HeroPackButton#2 OnTap");
		Play.Do("do TokenSceneScript OnRedeemSuper1");
		// The super pack, entry 2, is refused with a popup, and the popup must be closed before
		// the next command.
		Assert.Contains("popupSubtitle: NOT ENOUGH SUPER TOKENS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do TokenSceneScript OnBack");
		Play.Do("do HeroPackButton#0 OnTap");
		Play.Do("do TokenSceneScript OnRedeemFP1");
		string screen = Play.Show();
		Assert.Contains("newHeroPopupPrefab(Clone)/heroNameText: ", screen);
		// The friend-point pack uses up the whole balance, leaving 0.
		Assert.Contains("TokenScene/fpText: 0", screen);
		Play.Do("do TokenSceneScript OnBack");
		Play.Do("do HeroPackButton#1 OnTap");
		// The total is taken before two elite opens, one paid with elite tokens and one with gems.
		// It must grow by exactly one xp per open.
		double xp = AllHeroXp();
		Play.Do("do TokenSceneScript OnRedeemElite1");
		Play.Do("do TokenSceneScript OnPurchaseElite1");
		screen = Play.Show();
		Assert.Contains("TokenScene/eliteTokensText: 0", screen);
		Assert.Contains("TokenScene/gemsText: 100", screen);
		Assert.Equal(xp + 2, AllHeroXp());
	}

	[Fact]
	public void FreeResourcesFromAPackAreCreditedAsTheirNamesSay()
	{
		NewGameAfterTutorial();
		// The handler in place is kept, so every other endpoint, and the unedited tokens.php
		// reply, still come from it.
		var server = UnityEngine.WWW.handler;
		UnityEngine.WWW.handler = (url, form) => // the pack gives free food and materials
		{
			if (!url.EndsWith("/tokens.php")) return server(url, form);
			SimpleJSON.JSONNode a = SimpleJSON.JSON.Parse(server(url, form));
			// The reward ids become the two negative ids, shown in this order as food and then
			// materials, and the hid and xp fields are emptied.
			a["rid"] = "-1:-2"; a["hid"] = ""; a["xp"] = "";
			return a.ToString();
		};
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowUnclaimedRewards");
		Play.Do("do UnclaimedRewardPanel ClaimAll");
		Play.Do("do MoreOptionsPanel OnBack");
		Play.Do("do RoomScript GoToTokens");
		Play.Do("do HeroPackButton#0 OnTap");
		Play.Do("do TokenSceneScript OnRedeemFP1");
		Assert.Contains("newHeroPopupPrefab(Clone)/heroNameText: 5,000 FOOD", Play.Show());
		// OnNext steps from the pack's first reward to its second.
		Play.Do("do NewHeroPopup OnNext");
		Assert.Contains("newHeroPopupPrefab(Clone)/heroNameText: 2,500 MATERIALS", Play.Show());
		Assert.Equal(new[] { 5000.0, 2500 }, new[] { Play.Main.GetFood(), Play.Main.GetMaterials() });
	}

	[Fact]
	public void HeroForHireIsHiredForGemsAndFriendPointsAreCollectedOnce()
	{
		NewGameAfterTutorial();
		Play.Do("do RoomScript GoToTokens");
		Play.Do("do TokenSceneScript OnPurchaseHeroForHire");
		// A new game just past the tutorial has too few gems to hire.
		Assert.Contains("popupSubtitle: NOT ENOUGH GEMS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do TokenSceneScript OnFPCollect");
		Assert.Contains("popupSubtitle: GOT 10 FRIEND POINTS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do TokenSceneScript OnFPCollect");
		string screen = Play.Show();
		Assert.Contains("popupSubtitle: FP COLLECT UNAVAILABLE", screen);
		// The second collect is refused, and the balance reads 110: the 10 just collected on top
		// of 100.
		Assert.Contains("TokenScene/fpText: 110", screen);
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do TokenSceneScript OnBack");
		Play.Do("do RoomScript GoToShop");
		// PayNext is called before the buy tap so the gem purchase it starts goes through; the
		// hire below needs those gems.
		StandInStore.PayNext();
		Play.Do("do BuyGemsMenuItem#2 OnBuy");
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do BuyGemsPanel OnBack");
		Play.Do("do RoomScript GoToTokens");
		Play.Do("do TokenSceneScript OnPurchaseHeroForHire");
		screen = Play.Show();
		// One hire takes one of the seven copies and gives that hero 1 xp.
		Assert.Contains("TokenScene/copiesLeftText: 6/7 COPIES LEFT", screen);
		Assert.Contains("TokenScene/gemsText: 140", screen);
		Assert.Contains("newHeroPopupPrefab(Clone)/levelUpTextLabel: NEW HERO UNLOCKED!", screen);
		Assert.Equal(1, Play.Main.GetHeroXp(Play.Main.GetHeroForHireID()));
	}

	[Fact]
	public void TheTokensSceneOpensWhenTheServerAnswersItsViewWithAnError()
	{
		NewGameAfterTutorial();
		// Only hero_for_hire.php answers with the error; the scene's other requests keep the
		// normal handler.
		Play.Answer("{\"error\":\"SERVER BUSY\"}", "/hero_for_hire.php");
		Play.Do("do RoomScript GoToTokens");
		string screen = Play.Show();
		Assert.Contains("popupDesc: SERVER BUSY", screen);
		Assert.Contains("TokenScene/copiesLeftText: 0/7 COPIES LEFT", screen); // the list shows, with no hero for hire known
		// The loading screen must be hidden again even though the request failed.
		Assert.False(Play.Main.loadingScreen.activeSelf);
	}
}
