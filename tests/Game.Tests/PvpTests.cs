using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PvpTests
{
	// A new game past its tutorial, on the PvP list with the join button.
	static void OpenPvpList()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToPvpList");
		Play.Do("do PvpTitleScript OnJoin");
	}

	static void Join()
	{
		OpenPvpList();
		Play.Do("set NewUsernamePopupScript usernameInput Tester");
		Play.Do("do NewUsernamePopupScript OnValidateUsername");
	}

	/// <summary>
	/// Regex.Escape makes the parentheses in prefab names match literally.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void JoiningTakesANicknameOfFourToTwelveLettersAndShowsTheTargets()
	{
		OpenPvpList();
		// abc has three letters, one too few; ThirteenChars has 13, one too many. The accepted
		// name is shown upper-cased.
		Play.Do("set NewUsernamePopupScript usernameInput abc");
		Play.Do("do NewUsernamePopupScript OnValidateUsername");
		Assert.Contains("The nickname is too short.", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("set NewUsernamePopupScript usernameInput ThirteenChars");
		Play.Do("do NewUsernamePopupScript OnValidateUsername");
		Assert.Contains("The nickname is too long.", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("set NewUsernamePopupScript usernameInput Tester");
		Play.Do("do NewUsernamePopupScript OnValidateUsername");
		string screen = Play.Show();
		Assert.Contains("playerRankInfoUsernameText: TESTER", screen);
		Assert.Equal(5, Count(screen, "pvpTargetItemPrefab(Clone)/usernameText"));
	}

	[Fact]
	public void PointsPastTheLastThresholdShowTheTopTierWithAFullBar()
	{
		Join();
		var server = UnityEngine.WWW.handler;
		UnityEngine.WWW.handler = (url, form) =>
		{
			// Every reply is fetched from the previous handler, and only the pvp_status.php reply
			// is edited.
			string answer = server(url, form);
			if (!url.EndsWith("/pvp_status.php")) return answer;
			// The t field is itself a JSON string, parsed a second time to get one colon-separated
			// row per target.
			SimpleJSON.JSONClass o = SimpleJSON.JSON.Parse(answer).AsObject, targets = SimpleJSON.JSON.Parse(o["t"].Value).AsObject;
			for (int i = 0; i < targets.Count; i++)
			{
				string[] row = targets[i].Value.Split(':');
				// Field 11 of each target row is raised to 25000, past the last threshold, like
				// the player's bp.
				row[11] = "25000";
				targets[i] = string.Join(":", row);
			}
			o["t"] = targets.ToString();
			o["bp"] = "25000"; // the last threshold is 20,000
			return o.ToString();
		};
		Play.Do("do PvpListSceneScript Reload");
		string screen = Play.Show();
		Assert.Contains("playerRankInfoTierText: Sage Tier", screen);
		Assert.Equal(5, Count(screen, "pvpTargetItemPrefab(Clone)/tierText: Sage Tier"));
		// Past the top threshold the player's bar is exactly full, and no target bar goes beyond
		// full.
		Assert.Equal(1f, UnityEngine.Engine.Live().OfType<PvpTargetListScript>().First().playerRankInfoFillBar.fillAmount);
		Assert.All(UnityEngine.Engine.Live().OfType<PvpTargetItem>(), t => Assert.True(t.pointsFillBar.fillAmount <= 1f));
	}

	[Fact]
	public void TheFirstRefreshIsFreeTheNextCostsGems()
	{
		Join();
		Assert.Contains("refreshCounterText: AVAILABLE NOW", Play.Show());
		Play.Do("do PvpTargetListScript OnRefresh");
		// The free refresh starts a countdown of an hour.
		Assert.Contains("refreshCounterText: FREE IN 0h 59m", Play.Show());
		double gems = Play.Main.GetGems();
		Play.Do("do PvpTargetListScript OnRefresh");
		// While the countdown runs, a refresh costs 10 gems and still brings five targets.
		Assert.Equal(gems - 10, Play.Main.GetGems());
		Assert.Equal(5, Count(Play.Show(), "pvpTargetItemPrefab(Clone)/usernameText"));
	}

	[Fact]
	public void ARefreshCanBeTriedAgainAfterAnErrorReply()
	{
		Join();
		// undo is kept so the server can be put back after the failed try.
		var undo = Play.Answer("{\"error\":\"SERVER BUSY\"}", "/pvp_refresh.php");
		Play.Do("do PvpTargetListScript OnRefresh");
		Assert.Contains("popupSubtitle: FAILED TO REFRESH TARGETS", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		undo();
		// With the handler restored, the same refresh succeeds and starts the countdown.
		Play.Do("do PvpTargetListScript OnRefresh");
		Assert.Contains("refreshCounterText: FREE IN 0h 59m", Play.Show());
	}

	// A tap on the recon button of the target with that name.
	static void Recon(string name)
	{
		// Names are read in screen order, so the index found is the PvpTargetItem entry number.
		// Names are shown upper-cased, so the searched name is upper-cased too.
		List<string> names = Regex.Matches(Play.Show(), @"pvpTargetItemPrefab\(Clone\)/usernameText: (.*)").Select(m => m.Groups[1].Value).ToList();
		Play.Do("do PvpTargetItem#" + names.IndexOf(name.ToUpper()) + " OnRecon");
	}

	[Fact]
	public void CripplingAndAttackingSpendTokensAndThreeWinsAreAVictory()
	{
		Join();
		Play.Do("do PvpTargetItem#0 OnRecon");
		// The loop reads duel's counters after each command, so it relies on this object being
		// updated in place.
		PvpBattleData duel = DuelSceneScript.PVP_BATTLE_DATA;
		string target = duel.targetUsername;
		Play.Do("do DuelSceneScript OnCripple");
		// Tokens start at 200. The cripple costs 5, leaving 195, and the attack costs 10 more,
		// leaving 185.
		Assert.Contains("PvpDuelScene/tokensText: 195/200", Play.Show());
		Play.Do("do DuelSceneScript OnContinue");
		Play.Do("do DuelSceneScript OnAttack");
		Assert.Contains("PvpDuelScene/tokensText: 185/200", Play.Show());
		// The loop runs at most 60 rounds. Each round continues, reopens the target if the player
		// has lost three times, buys a refill when fewer than 10 tokens remain, then attacks
		// again.
		for (int i = 0; i < 60 && duel.winsAgainstTarget < 3; i++)
		{
			Play.Do("do DuelSceneScript OnContinue");
			if (duel.winsAgainstPlayer >= 3) Recon(target); // beaten, back on the list: the wins scored on the target stay
			if (Play.Main.GetBattleTokens() < 10) Play.Do("do DuelSceneScript OnAttack"); // the refill offer
			// The token check is repeated because the offer appears only when tokens were below
			// 10; confirming it refills before the attack below.
			if (Play.Main.GetBattleTokens() < 10) Play.Do("do BasicConfirmPopupScript OnConfirm");
			Play.Do("do DuelSceneScript OnAttack");
		}
		Assert.Equal(3, duel.winsAgainstTarget);
		Play.Do("do DuelSceneScript OnContinue");
		// each attack won earns 10 points, the victory 30; a cripple against a spy power of 0 never wins
		Assert.Contains("playerRankInfoPointsText: 50 POINTS", Play.Show());
	}

	[Fact]
	public void OutOfTokensTheRefillBuysThemForGems()
	{
		Join();
		Play.Do("do PvpTargetItem#0 OnRecon");
		// 5 tokens is below an attack's 10, so the attack opens the refill offer instead.
		Play.Main.SetBattleTokens(5);
		double gems = Play.Main.GetGems();
		Play.Do("do DuelSceneScript OnAttack");
		Assert.Contains("popupSubtitle: PURCHASE A TOKEN REFILL?", Play.Show());
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Assert.Contains("popupSubtitle: GOT BATTLE TOKEN REFILL!", Play.Show());
		Assert.Equal(200, Play.Main.GetBattleTokens());
		// The refill sets tokens to the full 200 for 25 gems.
		Assert.Equal(gems - 25, Play.Main.GetGems());
	}

	[Fact]
	public void TheRewardsAndLeaderboardListsShowTheSeason()
	{
		Join();
		Play.Do("do PvpListSceneScript OnShowRanksAndRewards");
		// The points rewards list opens first, and its first row needs 100 points.
		Assert.Contains("pointsReqText: <color=#00FF4C>100 POINTS</color> NEEDED", Play.Show());
		Play.Do("do PvpRewardsListScript OnShowRankRewards");
		Assert.Contains("pointsReqText: <color=#00FF4C>RANK #1</color> AT SEASON END", Play.Show());
		Play.Do("do PvpRewardsListScript OnShowLeaderboards");
		string screen = Play.Show();
		Assert.Matches(@"usernameText: #\d+\. TESTER", screen);
		// Leaderboard rows put a rank number before the name and carry none of the rank rewards'
		// text.
		Assert.DoesNotContain("AT SEASON END", screen);
	}

	[Fact]
	public void TheRewardsAndLeaderboardListsAskAgainAfterAnErrorReply()
	{
		Join();
		// Both list endpoints fail until undo is called.
		var undo = Play.Answer("{\"error\":\"SERVER BUSY\"}", "/pvp_rewards.php", "/pvp_ranks.php");
		Play.Do("do PvpListSceneScript OnShowRanksAndRewards");
		Assert.Contains("popupSubtitle: REWARD LIST NOT FOUND", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do PvpRewardsListScript OnShowLeaderboards");
		Assert.Contains("popupSubtitle: LEADERBOARDS NOT FOUND", Play.Show());
		Play.Do("do BasicPopupScript OnClose");
		undo();
		Play.Do("do PvpRewardsListScript OnShowRankRewards");
		// After undo each list is requested again, so an earlier failed load is not kept.
		Assert.Contains("pointsReqText: <color=#00FF4C>RANK #1</color> AT SEASON END", Play.Show());
		Play.Do("do PvpRewardsListScript OnShowLeaderboards");
		Assert.Matches(@"usernameText: #\d+\. TESTER", Play.Show());
	}
}
