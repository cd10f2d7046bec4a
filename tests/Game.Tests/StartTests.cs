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
}
