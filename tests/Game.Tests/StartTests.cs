/*
 * Checks that a fresh game opens on Base Camp with one survivor, and that a check.php reply the
 * game cannot read still lets the room load.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameReachesTheFirstCampWithItsLeader()
	{
		Play.NewGame();
		string screen = Play.Show();
		Assert.Contains("RoomScene/roomNameText: Base Camp", screen);
		Assert.Contains("RoomScene/totalPopulationText: 1/1", screen);
		Assert.Equal(0, Play.Main.GetCurrentRoomID());
		Assert.NotNull(Play.Main.GetSurvivorData("0:0"));
	}

	[Fact]
	public void AnUnreadableCheckReplyStillLoadsTheRoom()
	{
		Play.NewGame();
		var server = WWW.handler;
		Play.NewGame(server: (url, form) => url.EndsWith("/check.php") ? "SERVER BUSY, TRY AGAIN LATER" : server(url, form));
		Assert.Contains("RoomScene/roomNameText: Base Camp", Play.Show());
	}
}
