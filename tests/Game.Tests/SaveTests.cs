/*
 * Drives whole game sessions through Play to check that progress comes back after a restart and
 * from a cloud sync, that a higher server release stops the game at an update popup, and that an
 * unclaimed-rewards reply whose r list is an empty array still pays its gems. Each test starts
 * with Play.NewGame, sends text commands through Play.Do and asserts on the text that Play.Show
 * returns.
 */
using System;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void SavedGameIsReadBackOnTheNextStart()
	{
		Play.NewGame();
		Play.Do("do RoomScript OnRoomTap");
		Play.Do("do RoomScript OnRoomTap");
		Play.Main.AddMaterials(500);
		Play.Do("wait 4");
		// With keepSave the restart reads back the saved state, so the food from the two taps and
		// the 500 materials must reappear.
		Play.NewGame(keepSave: true);
		string screen = Play.Show();
		Assert.Contains("RoomScene/totalFoodText: 2", screen);
		Assert.Contains("RoomScene/totalMaterialsText: 500", screen);
	}

	[Fact]
	public void ANewInstallIsOfferedTheCloudSaveAndRestoresIt()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Main.AddFood(10);
		Play.Do("wait 4");
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowSettings");
		Play.Do("do SettingsPanel SyncToCloudSave");
		// No keepSave here, but the current handler is passed on, so the synced save is still
		// reachable and offered.
		Play.NewGame(server: WWW.handler);
		Assert.Contains("popupTitle: EXISTING SAVE FOUND!", Play.Show());
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Play.Do("wait 5");
		Assert.Contains("RoomScene/totalFoodText: 10", Play.Show());
	}

	[Fact]
	public void ANewerReleaseAsksForAnUpdateAndGoesNoFurther()
	{
		Environment.SetEnvironmentVariable("GAMESERVER_RELEASE", "7");
		try
		{
			Play.NewGame();
			Play.Do("wait 20");
			string screen = Play.Show();
			Assert.Contains("popupTitle: NEW VERSION REQUIRED!", screen);
			Assert.DoesNotContain("RoomScene", screen);
		}
		finally { Environment.SetEnvironmentVariable("GAMESERVER_RELEASE", null); }
	}

	[Fact]
	public void UnclaimedListNotAnObjectShowsNoRewards()
	{
		Play.NewGame();
		Play.Main.SetHasUnclaimedRewards(true);
		var server = WWW.handler;
		// Only /unclaimed.php gets this reply, with 5 gems and r as an empty array; other URLs go
		// to the saved handler.
		WWW.handler = (url, form) => url.EndsWith("/unclaimed.php")
			? "{\"g\":\"5\",\"et\":\"0\",\"st\":\"0\",\"fp\":\"0\",\"syt\":\"0\",\"r\":\"[]\"}" : server(url, form);
		Play.Do("do RoomScript GoToMoreOptions");
		Play.Do("do MoreOptionsPanel OnShowUnclaimedRewards");
		string screen = Play.Show();
		Assert.Contains("unclaimedRewardPanel/gemsText: 5", screen);
		Assert.DoesNotContain("itemName", screen);
		// The flag is cleared even though no item was listed.
		Assert.False(Play.Main.HasUnclaimedRewards());
	}
}
