/*
 * Each test starts a game, starts an animation, lets time pass with Play.Do wait commands and then
 * reads scale, active flags and pool membership.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// TweenHandler's rules, seen through the game classes that animate with it.
public class TweenTests
{
	[Fact]
	public void TapDropChainsItsFadeOutFromItsCallbackThenReturnsToItsPool()
	{
		Play.NewGame();
		Play.Do("do RoomScript OnRoomTap");
		// Taken from pool[0] because the drop should be back in the pool once its chain ends.
		ItemDropScript drop = (ItemDropScript)ItemDropScript.pool[0];
		Assert.Empty(ItemDropScript.actives);
		Assert.False(drop.gameObject.activeSelf);
		// Y scale 0 shows that the fade-out ran to its end before the drop was turned off.
		Assert.Equal(0f, drop.transform.localScale.y);
	}

	[Fact]
	public void PopupOpensToExactlyFullSizeAndClosesIntoItsPool()
	{
		Play.NewGame();
		BasicPopupScript popup = BasicPopupScript.GetInstance();
		popup.transform.SetParent(Play.Main.GetCurrentRoom().transform);
		popup.Show();
		Play.Do("wait 0.5");
		// Exactly 1, not merely close to 1: the opening tween must land on full size.
		Assert.Equal(1f, popup.transform.localScale.x);
		Play.Do("do BasicPopupScript OnClose");
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(BasicPopupScript.pool.Contains(popup));
	}

	[Fact]
	public void LoadingScreenShownAgainWhileFadingOutStays()
	{
		Play.NewGame();
		Play.Main.ShowNowLoading();
		Play.Main.HideNowLoading();
		Play.Do("wait 1");
		Assert.False(Play.Main.loadingScreen.activeSelf);
		// Hide and then Show with no wait between them: the later Show must win over the fade-out
		// that is running.
		Play.Main.HideNowLoading();
		Play.Main.ShowNowLoading();
		Play.Do("wait 1");
		Assert.True(Play.Main.loadingScreen.activeSelf);
	}

	[Fact]
	public void BulgeButtonTapsOnceAtItsExactBulgeAndItsResetEndsAtOnce()
	{
		Play.NewGame();
		GameObject go = new GameObject("bulge");
		Button button = go.AddComponent<Button>();
		BulgeButton bulge = go.AddComponent<BulgeButton>();
		int taps = 0;
		bulge.onButtonTap = () => taps++;
		// Time passes before the first tap, before the bulge is started.
		Play.Do("wait 0.02");
		button.onClick.Invoke();
		Play.Do("wait 0.5");
		// One tap after the full bulge, with the scale back at exactly 1.
		Assert.Equal(1, taps);
		Assert.Equal(1f, go.transform.localScale.x);
		button.onClick.Invoke();
		Play.Do("wait 0.05");
		// A Reset partway through the second bulge must end it at once at scale 1 without firing a
		// second tap.
		bulge.Reset();
		Play.Do("wait 0.5");
		Assert.Equal(1, taps);
		Assert.Equal(1f, go.transform.localScale.x);
	}
}
