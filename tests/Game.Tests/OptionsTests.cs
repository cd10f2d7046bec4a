using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	static void OpenMoreOptions(bool tutorialDone = false)
	{
		Play.NewGame();
		if (tutorialDone) Play.Main.MarkTutorialComplete();
		Play.Do("do RoomScript GoToMoreOptions");
	}

	[Fact]
	public void DailyRewardShowsOnANewDayAndFromMoreOptions()
	{
		Play.NewGame();
		Play.Main.MarkTutorialComplete();
		// The daily reward appears on a restart with the save kept after the tutorial; the first
		// such start shows day 1.
		Play.NewGame(keepSave: true);
		Assert.Contains("rewardDescText: DAY 1 REWARD: 100 FRIEND POINTS", Play.Show());
		Play.Do("do DailyRewardPopup OnClose");
		Play.NewGame(keepSave: true);
		Assert.DoesNotContain("rewardDescText", Play.Show()); // the same day again
		Play.Do("do RoomScript GoToMoreOptions");
		// The reward already shown today can still be viewed from the menu.
		Play.Do("do MoreOptionsPanel OnShowDailyRewards");
		Assert.Contains("rewardDescText: DAY 1 REWARD: 100 FRIEND POINTS", Play.Show());
	}

	[Fact]
	public void UnclaimedRewardsAreClaimedOneAndAll()
	{
		OpenMoreOptions();
		Play.Do("do MoreOptionsPanel OnShowUnclaimedRewards");
		Assert.Contains("itemName: BLUE GEMS", Play.Show());
		// Claiming the single gems item brings the balance to 150. ClaimAll then takes the rest,
		// including 100 elite tokens.
		Play.Do("do UnclaimedRewardItem OnClaim");
		Assert.Equal(150, Play.Main.GetGems());
		Play.Do("do UnclaimedRewardPanel ClaimAll");
		Assert.Equal(100, Play.Main.GetEliteTokens());
		Assert.DoesNotContain("itemName", Play.Show());
		Assert.False(Play.Main.HasUnclaimedRewards());
	}

	[Fact]
	public void SettingsSwitchOffAndUploadTheSave()
	{
		OpenMoreOptions(true);
		Play.Do("do MoreOptionsPanel OnShowSettings");
		// Each toggle is tapped once from its default on state, so all four end off.
		foreach (string m in new[] { "OnToggleMusic", "OnToggleSFX", "OnTogglePerksUnlockedNotifications", "OnToggleNewSurvivorNotifications" })
			Play.Do("do SettingsPanel " + m);
		Assert.False(GameDataScript.BGM_ENABLED || GameDataScript.SFX_ENABLED);
		// The music setting is also stored in player data, as "0".
		Assert.Equal("0", GameDataScript.GetInstance().GetPData("_bgm"));
		Assert.False(Play.Main.IsPerksUnlockedNotificationsEnabled() || Play.Main.IsNewSurvivorNotificationsEnabled());
		Play.Do("do SettingsPanel SyncToCloudSave");
		Assert.Contains("popupSubtitle: UPLOADING SAVE SUCCESSFUL", Play.Show());
	}

	[Fact]
	public void RestoreReloadsTheCloudSave()
	{
		OpenMoreOptions(true);
		Play.Main.AddFood(10);
		Play.Do("wait 4");
		Play.Do("do MoreOptionsPanel OnShowSettings");
		Play.Do("do SettingsPanel SyncToCloudSave");
		Play.Main.AddFood(50);
		Play.Do("do SettingsPanel OnBack");
		Play.Do("do MoreOptionsPanel OnRestore");
		Assert.Contains("popupTitle: RESTORE AUTOSAVE?", Play.Show());
		Play.Do("do BasicConfirmPopupScript OnConfirm");
		Play.Do("wait 5");
		// Food was 10 when the save was uploaded. The 50 added afterward is lost on restore, which
		// reloads the uploaded state.
		Assert.Contains("RoomScene/totalFoodText: 10", Play.Show());
	}

	[Fact]
	public void FriendIsAddedByCodeAndListed()
	{
		OpenMoreOptions();
		// The server handler is called directly to register a second player and then fetch its
		// friend code. The first two fields of the first reply are sent as id and t.
		string[] friend = WWW.handler("https://braleren.com/cotd/check.php", new Dictionary<string, string> { { "uid", "friend-phone" } }).Split(';');
		string code = SimpleJSON.JSON.Parse(WWW.handler("https://game-server.example/cotd/friends.php",
			new Dictionary<string, string> { { "id", friend[0] }, { "t", friend[1] } }))["fc"].Value;
		Play.Do("do MoreOptionsPanel OnShowInviteFriends");
		Play.Do("set InviteFriendsPanel enterFriendCodeInput abc1234");
		Play.Do("do InviteFriendsPanel OnAddFriend");
		// A made-up code is refused before the real one is tried.
		Assert.Contains("popupSubtitle: INVALID FRIEND CODE", Play.Show());
		// The code is typed in upper case and is still accepted.
		Play.Do("set InviteFriendsPanel enterFriendCodeInput " + code.ToUpper());
		Play.Do("do InviteFriendsPanel OnAddFriend");
		Assert.Contains("popupSubtitle: BEFRIENDED PLAYER" + friend[0], Play.Show());
		Play.Do("do InviteFriendsPanel OnGoToFriendsList");
		string screen = Play.Show();
		Assert.Contains("friendUsernamesText: PLAYER" + friend[0], screen);
		Assert.Contains("totalFriendsText: 1/50 TOTAL FRIENDS", screen);
	}

	[Fact]
	public void FriendPanelsAnsweredWithAnErrorLeaveNoLoadingScreen()
	{
		OpenMoreOptions();
		// Both friend endpoints answer with an error. Each panel must still show the message and
		// hide the loading screen.
		Play.Answer("{\"error\":\"SERVER BUSY\"}", "/friends.php", "/friends_list.php");
		Play.Do("do MoreOptionsPanel OnShowInviteFriends");
		Assert.Contains("popupDesc: SERVER BUSY", Play.Show());
		Assert.False(Play.Main.loadingScreen.activeSelf);
		Play.Do("do BasicPopupScript OnClose");
		Play.Do("do MoreOptionsPanel OnShowFriendsList");
		Assert.Contains("popupDesc: SERVER BUSY", Play.Show());
		Assert.False(Play.Main.loadingScreen.activeSelf);
	}

	[Fact]
	public void MoreOptionsLinksOpenTheirAddresses()
	{
		OpenMoreOptions();
		StringWriter opened = new StringWriter();
		TextWriter stdout = Console.Out;
		// Links print OpenURL lines to standard output, which is captured here and put back before
		// the checks.
		Console.SetOut(opened);
		foreach (string m in new[] { "OnEmailSupport", "OnGoToForums", "OnPrivacy", "OnFacebook", "OnMoreGames", "OnCredits", "OnShowNewGame" })
			Play.Do("do MoreOptionsPanel " + m);
		Play.Do("do MoreOptionsPanel OnBack");
		Play.Do("do RoomScript GoToTokens");
		// The review link is on the tokens screen, so the menu is left first.
		Play.Do("do TokenSceneScript OnLeaveReview");
		Console.SetOut(stdout);
		// Contains matches substrings, so an expected address given only in part still matches a
		// longer printed one.
		foreach (string url in new[] { "mailto:support@game-studio.example?subject=TECH%20SUPPORT", "http://forums.game-studio.example/",
			"http://game-studio.example/privacy", "https://www.facebook.com/ExampleGameStudio", "https://play.google.com/store/apps/developer?id=Example+Game+Studio",
			"http://game-studio.example/creditscotd", "market://details?id=com.gamestudio.", "market://details?id=com.examplestudio.cotd" })
			Assert.Contains("OpenURL: " + url, opened.ToString());
	}
}
