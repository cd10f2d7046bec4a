using Xunit;

public class EventTests
{
	// A saved game past its tutorial, started again: the start asks the server for the running events, and
	// the room shows their bosses once the player comes back to it.
	static void StartAfterTutorial()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.NewGame(keepSave: true);
		Play.Do("do DailyRewardPopup OnClose");
		Play.Do("do RoomScript GoToQuests");
		Play.Do("do ExploreScript GoToRooms");
	}

	static void JoinGatherEvent()
	{
		StartAfterTutorial();
		Play.Do("do GatherEventBoss OnTap");
		Play.Do("do GatherEventTitleScript OnJoin");
		// The set command writes Tester into the popup's input field; the leaderboards show the
		// name in capitals.
		Play.Do("set NewUsernamePopupScript usernameInput Tester");
		Play.Do("do NewUsernamePopupScript OnValidateUsername");
	}

	[Fact]
	public void TheGatherEventExchangesAllFireworksForPoints()
	{
		JoinGatherEvent();
		Play.Do("do GatherEventExchangePanelScript OnExchangeItems");
		Assert.Contains("popupSubtitle: NOT ENOUGH EVENT ITEMS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		// Twelve of item 10000 give 120 points, 10 per item, and the exchange uses all of them.
		Play.Main.AddItem(10000, 12);
		Play.Do("do GatherEventExchangePanelScript OnExchangeItems");
		Assert.Contains("popupSubtitle: EARNED 120 EVENT POINTS!", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Assert.Contains("GatherEventScene/totalEventPointsText: 120", Play.Show());
		Assert.Equal(0, Play.Main.GetItemQty(10000));
	}

	[Fact]
	public void TheGatherEventListsShowItsRewardsAndRanks()
	{
		JoinGatherEvent();
		Play.Do("do GatherEventSceneScript OnShowProgressionRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>100 POINTS</color> NEEDED", Play.Show());
		Play.Do("do GatherEventRewardsListScript OnShowRankRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>RANK #1</color> AT SEASON END", Play.Show());
		Play.Do("do GatherEventRewardsListScript OnShowLeaderboards");
		// A regular expression is used because the player's rank number can vary.
		Assert.Matches(@"usernameText: #\d+\. TESTER", Play.Show());
	}

	[Fact]
	public void TheGatherEventListsShowABlankReplyAsAnErrorAndAskAgain()
	{
		JoinGatherEvent();
		// A reply of only whitespace and a newline, for both scripts.
		var undo = Play.Answer(" \n", "ge_rewards.php", "ge_ranks.php");
		Play.Do("do GatherEventSceneScript OnShowProgressionRewards");
		Assert.Contains("popupSubtitle: SERVER IS UNAVAILABLE", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do GatherEventRewardsListScript OnShowLeaderboards");
		Assert.Contains("popupSubtitle: SERVER IS UNAVAILABLE", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		// After the normal replies are back, the lists load on the next request; the failure is
		// not kept.
		undo();
		Play.Do("do GatherEventRewardsListScript OnShowRankRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>RANK #1</color> AT SEASON END", Play.Show());
		Play.Do("do GatherEventRewardsListScript OnShowLeaderboards");
		Assert.Matches(@"usernameText: #\d+\. TESTER", Play.Show());
	}

	[Fact]
	public void TheQuestMapAdvancesForMoveTokensUntilTooFewAreLeft()
	{
		StartAfterTutorial();
		Play.Do("do QuestMapEventBoss OnTap");
		Assert.Contains("totalEventTokensText: 20", Play.Show());
		Play.Do("do QuestMapEventSceneScript OnAdvance");
		Play.Do("do QuestMapEventSceneScript OnAdvance");
		string screen = Play.Show();
		Assert.Contains("totalNodesClearedText: 2", screen);
		// Each move costs 5 more than the one before, so the third move's cost of 15 is over the 5
		// tokens left.
		Assert.Contains("totalEventTokensText: 5", screen); // 20 - 5 - 10
		Assert.Contains("moveTokenCostText: 15", screen);
		Play.Do("do QuestMapEventSceneScript OnAdvance");
		screen = Play.Show();
		Assert.Contains("popupSubtitle: NOT ENOUGH MOVE TOKENS", screen);
		Assert.Contains("totalNodesClearedText: 2", screen);
	}

	[Fact]
	public void TheQuestMapListsShowItsRewardsAndRanks()
	{
		StartAfterTutorial();
		Play.Do("do QuestMapEventBoss OnTap");
		Play.Do("do QuestMapEventSceneScript OnShowProgressionRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>50 POINTS</color> NEEDED", Play.Show());
		Play.Do("do QuestMapEventRewardsListScript OnShowRankRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>RANK #1</color> AT SEASON END", Play.Show());
		Play.Do("do QuestMapEventRewardsListScript OnShowLeaderboards");
		Assert.Contains("usernameText: #1. ", Play.Show());
	}

	// A blue node (every fifth) gives what its notice names: golden radio calls when the roll is 2.
	[Fact]
	public void TheQuestMapsBlueNodeGivesTheRewardItNames()
	{
		StartAfterTutorial();
		Play.Do("do QuestMapEventBoss OnTap");
		// A fixed reply for the move script, so the node reached is a blue one.
		Play.Answer("{\"ur\":\"0\",\"pe\":\"10\",\"p\":\"60\",\"n\":\"5\",\"t\":\"0\"}", "qme_move.php");
		// Only the parameterless Next is overridden, so every roll made through it gives 2;
		// randGen is not put back after this test.
		MathLibrary.randGen = new Roll(2);
		Play.Do("do QuestMapEventSceneScript OnAdvance");
		// The reward popup appears after some time passes.
		Play.Do("wait 5");
		Assert.Contains("popupSubtitle: 3 GOLDEN RADIO CALLS", Play.Show());
		Assert.Equal(3, Play.Main.GetItemQty(103));
	}

	class Roll : System.Random
	{
		readonly int value;
		public Roll(int value) { this.value = value; }
		public override int Next() { return value; }
	}

	// A mini event with no gather or quest-map event: once the tournament is over, the room's notice counts
	// down the mini event.
	[Fact]
	public void TheRoomsNoticeCountsDownTheMiniEventWhenItRunsAlone()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		var server = UnityEngine.WWW.handler;
		// The status scripts for the gather event and the quest map get a reply with no running
		// events; every other URL goes to the handler saved just above, which the wrapper needs in
		// order to forward requests.
		Play.NewGame(keepSave: true, server: (url, form) => url.EndsWith("ge_status.php") || url.EndsWith("qme_status.php") ? "{\"st\":\"0\",\"geid\":\"0\",\"qmeid\":\"0\"}" : server(url, form));
		Play.Do("do DailyRewardPopup OnClose");
		Play.Do("do RoomScript GoToQuests");
		Play.Do("do ExploreScript GoToRooms");
		Play.Main.SetPvpDateStart(0, 0);
		// Two seconds let the room's notice update.
		Play.Do("wait 2");
		// The expected text is built from the time left read after the wait, so both sides use the
		// same moment.
		Assert.Contains("Mini-Event ending in <color=#25C254>" + MainThread.formatBigTime(Play.Main.GetMiniEventTimeLeft()) + "</color>!", Play.Show());
	}

	[Fact]
	public void AMissionWonFindsMoveTokens()
	{
		StartAfterTutorial();
		// The claim gives 15 move tokens, so the quest map's 20 tokens become 35.
		Play.Main.StartQuest(0, new ActiveQuestData(1, 10, 100, 0)); // a sure mission, its time over
		Play.Do("do RoomScript GoToQuests");
		Play.Do("do ActiveQuestMenuItem#0 OnClaim");
		Assert.Contains("popupSubtitle: FOUND 15 MOVE TOKENS", Play.Show());
		Play.Do("do ExploreScript GoToRooms");
		Play.Do("do QuestMapEventBoss OnTap");
		Assert.Contains("totalEventTokensText: 35", Play.Show());
	}

	[Fact]
	public void TheMiniEventExchangesItsItemsForPoints()
	{
		StartAfterTutorial();
		Play.Do("do MiniEventNoticeButtonScript OnTap");
		Play.Do("do MiniEventSceneScript OnExchangeItems");
		Assert.Contains("popupSubtitle: NOT ENOUGH EVENT ITEMS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		int item = MiniEventSceneScript.GetEventItemID(Play.Main.GetMiniEventType());
		// Five of the current mini event's item give 5 points, one per item, and the exchange uses
		// all of them.
		Play.Main.AddItem(item, 5);
		Play.Do("do MiniEventSceneScript OnExchangeItems");
		Assert.Contains("popupSubtitle: EARNED 5 REWARD POINTS!", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Assert.Contains("MiniEventScene/totalEventPointsText: 5", Play.Show());
		Assert.Equal(0, Play.Main.GetItemQty(item));
	}
}
