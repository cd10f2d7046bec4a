/*
 * Drives a three-tab PvP panel of progression rewards, rank rewards and a leaderboard for the
 * event set through SetPvpEventID. Each public OnShow handler hides all three scroll panels. It
 * then either replays the tab's entry animation from rows already built, or posts a request and
 * builds the rows in the success callback, which then shows the tab. Both reward tabs arrive in
 * one response and share bHasRewardList, while the leaderboard has its own flag and request. The
 * state field records the visible tab and blocks re-showing it, and the shared bSubmitting lets
 * only one request run at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class PvpRewardsListScript : MonoBehaviour
{
	/// <summary>
	/// Rows are laid out downward from the top of the canvas: row i sits at REWARD_ITEM_START_Y + i
	/// * REWARD_ITEM_INTERVAL_Y, so row 2 lands at -205 + 2 * -140 = -485.
	/// </summary>
	public const int REWARD_ITEM_START_Y = -205;
	public const int REWARD_ITEM_INTERVAL_Y = -140;

	/// <summary>
	/// Leaderboard rows use one running index across the top and nearby lists, so nearby rows
	/// continue below the top rows instead of restarting at the start value.
	/// </summary>
	public const int LEADERBOARD_ITEM_START_Y = -122;
	public const int LEADERBOARD_ITEM_INTERVAL_Y = -140;

	/// <summary>
	/// Extra offset below the last top-list row, where the skip bar is placed between the two
	/// lists.
	/// </summary>
	public const int LEADERBOARD_SKIP_BAR_PADDING_Y = -63;

	public PvpListSceneScript pvpListScene;

	public ScrollRect progressionRewardListPanel;
	public GameObject progressionRewardListCanvas;

	public ScrollRect rankRewardListPanel;
	public GameObject rankRewardListCanvas;

	public ScrollRect leaderboardsListPanel;
	public GameObject leaderboardsListCanvas;

	public Image progressRewardsButton;
	public Image rankRewardsButton;
	public Image leaderboardButton;

	public Sprite menuButtonOn;
	public Sprite menuButtonOff;

	public GameObject topLeaderboardHighlight;
	public GameObject nearbyLeaderboardHighlight;
	public GameObject leaderboardSkipBar;

	/// <summary>
	/// Each handler is created the first time its panel is shown, and FixedUpdate ticks it only
	/// after it exists.
	/// </summary>
	private TweenHandler progressionRewardListPanelTweenHandler;
	private TweenHandler rankRewardListPanelTweenHandler;
	private TweenHandler leaderboardsListPanelTweenHandler;

	/// <summary>
	/// Set once the matching rows are built and never cleared here, so later visits reuse the rows
	/// without another request.
	/// </summary>
	private bool bHasRewardList = false;
	private bool bHasLeaderboardList = false;
	/// <summary>
	/// One guard for both the reward and leaderboard requests. It is set before posting and cleared
	/// on the success, server-error and connection-error paths.
	/// </summary>
	private bool bSubmitting = false;
	private List<PvpRewardInfoItem> rewardInfoItems = new List<PvpRewardInfoItem>();
	private List<PvpLeaderboardItem> leaderboardItems = new List<PvpLeaderboardItem>();

	private int pvpEventID = 0;
	private string[] progressionRewards;
	private string[] rankRewards;
	/// <summary>
	/// Holds one of the STATE_ constants for the tab currently shown; STATE_DEFAULT stands for the
	/// progression tab.
	/// </summary>
	private int state = STATE_INIT;
	private MainThread mainThread;
	/// <summary>
	/// Remembers which reward tab was asked for while the reward list is being fetched, so the
	/// success callback opens that tab.
	/// </summary>
	private bool bShowRankRewards = false;

	public const int STATE_INIT = 0;
	public const int STATE_DEFAULT = 1;
	public const int STATE_RANK_REWARDS = 2;
	public const int STATE_LEADERBOARDS = 3;

	/// <summary>
	/// Advances the panel tweens on the physics step; a handler is skipped until its panel has been
	/// shown once.
	/// </summary>
	void FixedUpdate()
	{
		if (progressionRewardListPanelTweenHandler != null)
			progressionRewardListPanelTweenHandler.FixedUpdate();
		if (rankRewardListPanelTweenHandler != null)
			rankRewardListPanelTweenHandler.FixedUpdate();
		if (leaderboardsListPanelTweenHandler != null)
			leaderboardsListPanelTweenHandler.FixedUpdate();
	}

	#region PROGRESSION REWARDS

	/// <summary>
	/// Entry point for the progression tab; it returns at once if that tab is already showing.
	/// </summary>
	public void OnShowProgressRewards()
	{
		if (state == STATE_DEFAULT)
			return;
		if (mainThread == null)
			mainThread = MainThread.GetInstance();

		gameObject.SetActive(true);

		// All panels are hidden first, so no tab is visible during a fetch until the callback
		// shows one.
		progressionRewardListPanel.gameObject.SetActive(false);
		rankRewardListPanel.gameObject.SetActive(false);
		leaderboardsListPanel.gameObject.SetActive(false);

		if (bHasRewardList)
		{
			ShowProgressRewards();
		}
		else
		{
			bShowRankRewards = false;
			GetRewardList();
		}
		AssetManager.PlayClickSFX();
	}

	/// <summary>
	/// Same flow as OnShowProgressRewards but for the rank tab, with bShowRankRewards set to true
	/// when a fetch is needed.
	/// </summary>
	public void OnShowRankRewards()
	{
		if (state == STATE_RANK_REWARDS)
			return;
		if (mainThread == null)
			mainThread = MainThread.GetInstance();

		gameObject.SetActive(true);

		progressionRewardListPanel.gameObject.SetActive(false);
		rankRewardListPanel.gameObject.SetActive(false);
		leaderboardsListPanel.gameObject.SetActive(false);

		if (bHasRewardList)
		{
			ShowRankRewards();
		}
		else
		{
			bShowRankRewards = true;
			GetRewardList();
		}
		AssetManager.PlayClickSFX();
	}

	/// <summary>
	/// The state is set before animating, so repeated calls while the tab is visible do nothing.
	/// </summary>
	private void ShowProgressRewards()
	{
		if (state == STATE_DEFAULT)
			return;
		state = STATE_DEFAULT;

		if (progressionRewardListPanelTweenHandler == null)
			progressionRewardListPanelTweenHandler = new TweenHandler(progressionRewardListPanel.gameObject);
		// Scrolls the list back to its top, since a normalized y of 1 is the top of a ScrollRect.
		progressionRewardListPanel.normalizedPosition = new Vector2(0, 1);
		progressionRewardListPanelTweenHandler.transition = 1;
		// The panel fades from transparent to opaque over 0.25 seconds. Over the same time it is
		// displaced by (0, -400) and sent back to its original position.
		progressionRewardListPanelTweenHandler.SetAlpha(0);
		progressionRewardListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
		progressionRewardListPanelTweenHandler.moveDuration = 0.25f;
		progressionRewardListPanelTweenHandler.SetToOrigPos();
		progressionRewardListPanelTweenHandler.DisplacePos(0, -400);
		progressionRewardListPanelTweenHandler.GoToOrigPos();
		progressionRewardListPanel.gameObject.SetActive(true);
		// Only the progression button shows the on sprite.
		progressRewardsButton.sprite = menuButtonOn;
		rankRewardsButton.sprite = menuButtonOff;
		leaderboardButton.sprite = menuButtonOff;
	}

	/// <summary>
	/// Mirror of ShowProgressRewards for the rank panel and its button.
	/// </summary>
	private void ShowRankRewards()
	{
		if (state == STATE_RANK_REWARDS)
			return;
		state = STATE_RANK_REWARDS;

		if (rankRewardListPanelTweenHandler == null)
			rankRewardListPanelTweenHandler = new TweenHandler(rankRewardListPanel.gameObject);
		rankRewardListPanel.normalizedPosition = new Vector2(0, 1);
		rankRewardListPanelTweenHandler.transition = 1;
		rankRewardListPanelTweenHandler.SetAlpha(0);
		rankRewardListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
		rankRewardListPanelTweenHandler.moveDuration = 0.25f;
		rankRewardListPanelTweenHandler.SetToOrigPos();
		rankRewardListPanelTweenHandler.DisplacePos(0, -400);
		rankRewardListPanelTweenHandler.GoToOrigPos();
		rankRewardListPanel.gameObject.SetActive(true);
		progressRewardsButton.sprite = menuButtonOff;
		rankRewardsButton.sprite = menuButtonOn;
		leaderboardButton.sprite = menuButtonOff;
	}

	/// <summary>
	/// Posts the player id, token and event id, and the reply goes to OnGetRewardListSuccess or
	/// OnGetRewardListError. It returns without posting while any request from this script is in
	/// flight.
	/// </summary>
	private void GetRewardList()
	{
		if (bSubmitting)
			return;

		mainThread.ShowNowLoading();

		bSubmitting = true;

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id", gameData.GetPData("_id"));
		data.Add("t", gameData.GetPData("_token"));
		data.Add("pvpeid", "" + pvpEventID);
		gameData.POST("https://game-server.example/api/pvp_rewards.php", data, OnGetRewardListSuccess, OnGetRewardListError);
	}

	/// <summary>
	/// The p and r fields of the reply are themselves JSON strings. Each holds an object keyed r0,
	/// r1 and so on, and one pooled PvpRewardInfoItem is built per entry.
	/// </summary>
	private void OnGetRewardListSuccess(WWW www)
	{
		mainThread.HideNowLoading();

		string str = www.text.Trim();

		// An empty body is treated as a connection failure.
		if (str == string.Empty)
		{
			OnGetRewardListError(null);
			return;
		}

		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(str).AsObject;

		// A non-empty error field means the server refused. The guard is cleared, the server
		// message is shown and no rows are built.
		if (!o["error"].Value.Equals(string.Empty))
		{
			bSubmitting = false;
			mainThread.ShowError("CONNECTION ERROR", "REWARD LIST NOT FOUND", o["error"].Value);
			return;
		}

		// Entries are read by the keys r0 up to r(Count-1), so the server must number them without
		// gaps. Each row gets the progression flag true, its index, the player's battle points and
		// the raw entry string.
		SimpleJSON.JSONClass progressionRewardList = SimpleJSON.JSONNode.Parse(o["p"].Value).AsObject;
		progressionRewards = new string[progressionRewardList.Count];
		for (int i = 0; i < progressionRewardList.Count; i++)
		{
			progressionRewards[i] = progressionRewardList["r" + i];

			PvpRewardInfoItem rewardInfoItem = PvpRewardInfoItem.GetInstance();
			rewardInfoItem.SetData(true, i, mainThread.GetBattlePoints(), progressionRewards[i]);
			rewardInfoItem.transform.SetParent(progressionRewardListCanvas.transform);
			// SetParent keeps world scale by default, so the local scale is reset to one before
			// positioning.
			rewardInfoItem.transform.localScale = Vector3.one;
			rewardInfoItem.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + i * REWARD_ITEM_INTERVAL_Y);
			rewardInfoItem.gameObject.SetActive(true);
			// Rows from both reward lists go into the same rewardInfoItems list.
			rewardInfoItems.Add(rewardInfoItem);
		}

		// Rank rewards are built the same way into the rank canvas, with the flag set to false.
		SimpleJSON.JSONClass rankRewardList = SimpleJSON.JSONNode.Parse(o["r"].Value).AsObject;
		rankRewards = new string[rankRewardList.Count];
		for (int i = 0; i < rankRewardList.Count; i++)
		{
			rankRewards[i] = rankRewardList["r" + i];

			PvpRewardInfoItem rewardInfoItem = PvpRewardInfoItem.GetInstance();
			rewardInfoItem.SetData(false, i, mainThread.GetBattlePoints(), rankRewards[i]);
			rewardInfoItem.transform.SetParent(rankRewardListCanvas.transform);
			rewardInfoItem.transform.localScale = Vector3.one;
			rewardInfoItem.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + i * REWARD_ITEM_INTERVAL_Y);
			rewardInfoItem.gameObject.SetActive(true);
			rewardInfoItems.Add(rewardInfoItem);
		}

		// The flags are set before showing, so a later OnShow call takes the cached path.
		bHasRewardList = true;
		bSubmitting = false;
		// Opens whichever reward tab the triggering handler recorded.
		if (bShowRankRewards)
		{
			ShowRankRewards();
		}
		else
		{
			ShowProgressRewards();
		}
	}

	/// <summary>
	/// Handles network failures and empty bodies, and clears the guard so the user can try again.
	/// </summary>
	private void OnGetRewardListError(WWW data)
	{
		bSubmitting = false;
		mainThread.HideNowLoading();
		mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet " +
		                     "connection, or try again later.");
	}

	/// <summary>
	/// Only resets the visible-tab state, so the next OnShow call replays the entry animation even
	/// for the same tab. Built rows and the fetched flags are kept.
	/// </summary>
	public void Cleanup()
	{
		state = STATE_INIT;
	}

	#endregion

	#region LEADERBOARDS

	/// <summary>
	/// Leaderboard counterpart of OnShowProgressRewards; it fetches through its own flag,
	/// independent of the reward list.
	/// </summary>
	public void OnShowLeaderboards()
	{
		if (state == STATE_LEADERBOARDS)
			return;
		if (mainThread == null)
			mainThread = MainThread.GetInstance();

		gameObject.SetActive(true);

		rankRewardListPanel.gameObject.SetActive(false);
		progressionRewardListPanel.gameObject.SetActive(false);
		leaderboardsListPanel.gameObject.SetActive(false);

		if (bHasLeaderboardList)
		{
			ShowLeaderboards();
		}
		else
		{
			GetLeaderboards();
		}
		AssetManager.PlayClickSFX();
	}

	/// <summary>
	/// Same request shape as GetRewardList, sent to the rank endpoint.
	/// </summary>
	private void GetLeaderboards()
	{
		if (bSubmitting)
			return;

		mainThread.ShowNowLoading();

		bSubmitting = true;

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id", gameData.GetPData("_id"));
		data.Add("t", gameData.GetPData("_token"));
		data.Add("pvpeid", "" + pvpEventID);
		gameData.POST("https://game-server.example/api/pvp_ranks.php", data, OnGetLeaderboardsSuccess, OnGetLeaderboardsError);
	}

	/// <summary>
	/// Builds the top list from tl and then the nearby list from nl. Both are JSON strings of
	/// objects keyed r0, r1 and so on, and the player's row in each list gets that list's own
	/// highlight.
	/// </summary>
	private void OnGetLeaderboardsSuccess(WWW www)
	{
		mainThread.HideNowLoading();

		string str = www.text.Trim();

		if (str == string.Empty)
		{
			OnGetLeaderboardsError(null);
			return;
		}

		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(str).AsObject;

		if (!o["error"].Value.Equals(string.Empty))
		{
			bSubmitting = false;
			mainThread.ShowError("CONNECTION ERROR", "LEADERBOARDS NOT FOUND", o["error"].Value);
			return;
		}

		GameDataScript gameData = GameDataScript.GetInstance();
		// The stored player id is compared with each row's userID to place the highlights; 2 is
		// used when GetPData returns null.
		int myUserID = 2;
		if (gameData.GetPData("_id") != null)
			myUserID = int.Parse(gameData.GetPData("_id"));

		// Each highlight starts hidden and is shown only if a row in its list matches the player.
		topLeaderboardHighlight.SetActive(false);
		SimpleJSON.JSONClass topLeaderboard = SimpleJSON.JSONNode.Parse(o["tl"].Value).AsObject;
		for (int i = 0; i < topLeaderboard.Count; i++)
		{
			PvpLeaderboardItem leaderboardItem = PvpLeaderboardItem.GetInstance();
			leaderboardItem.SetData((string)topLeaderboard["r" + i], pvpListScene.progressRanks);
			leaderboardItem.transform.SetParent(leaderboardsListCanvas.transform);
			leaderboardItem.transform.localScale = Vector3.one;
			// The position uses the count of rows already added, so three top rows land at -122,
			// -262 and -402.
			leaderboardItem.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y);
			leaderboardItem.gameObject.SetActive(true);
			leaderboardItems.Add(leaderboardItem);

			if (leaderboardItem.userID == myUserID)
			{
				topLeaderboardHighlight.SetActive(true);
				// After the Add, Count - 1 is this row's own index, so the highlight sits exactly
				// on the matched row.
				topLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y);
			}
		}

		// Placed below the last top row: with three top rows it sits at -402 + -63 = -465. With an
		// empty top list, Count - 1 is -1, which gives -122 + 140 - 63 = -45.
		leaderboardSkipBar.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y + LEADERBOARD_SKIP_BAR_PADDING_Y);

		nearbyLeaderboardHighlight.SetActive(false);
		SimpleJSON.JSONClass nearbyLeaderboard = SimpleJSON.JSONNode.Parse(o["nl"].Value).AsObject;
		// Nearby rows continue the index, so with three top rows the first nearby row sits at -122
		// + 3 * -140 = -542, below the skip bar.
		for (int i = 0; i < nearbyLeaderboard.Count; i++)
		{
			PvpLeaderboardItem leaderboardItem = PvpLeaderboardItem.GetInstance();
			leaderboardItem.SetData((string)nearbyLeaderboard["r" + i], pvpListScene.progressRanks);
			leaderboardItem.transform.SetParent(leaderboardsListCanvas.transform);
			leaderboardItem.transform.localScale = Vector3.one;
			leaderboardItem.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y);
			leaderboardItem.gameObject.SetActive(true);
			leaderboardItems.Add(leaderboardItem);

			if (leaderboardItem.userID == myUserID)
			{
				nearbyLeaderboardHighlight.SetActive(true);
				nearbyLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y);
			}
		}
		// The flags are set before showing, so later visits reuse these rows.
		bHasLeaderboardList = true;
		bSubmitting = false;
		ShowLeaderboards();
	}

	private void OnGetLeaderboardsError(WWW data)
	{
		bSubmitting = false;
		mainThread.HideNowLoading();
		mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet " +
		                     "connection, or try again later.");
	}

	/// <summary>
	/// Same entry animation as the reward panels, with only the leaderboard button lit.
	/// </summary>
	private void ShowLeaderboards()
	{
		if (state == STATE_LEADERBOARDS)
			return;
		state = STATE_LEADERBOARDS;

		if (leaderboardsListPanelTweenHandler == null)
			leaderboardsListPanelTweenHandler = new TweenHandler(leaderboardsListPanel.gameObject);
		leaderboardsListPanel.normalizedPosition = new Vector2(0, 1);
		leaderboardsListPanelTweenHandler.transition = 1;
		leaderboardsListPanelTweenHandler.SetAlpha(0);
		leaderboardsListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
		leaderboardsListPanelTweenHandler.moveDuration = 0.25f;
		leaderboardsListPanelTweenHandler.SetToOrigPos();
		leaderboardsListPanelTweenHandler.DisplacePos(0, -400);
		leaderboardsListPanelTweenHandler.GoToOrigPos();
		leaderboardsListPanel.gameObject.SetActive(true);
		progressRewardsButton.sprite = menuButtonOff;
		rankRewardsButton.sprite = menuButtonOff;
		leaderboardButton.sprite = menuButtonOn;
	}

	#endregion

	/// <summary>
	/// Every request sends this id, so it must be set before the first fetch. Lists already fetched
	/// are not fetched again when it changes.
	/// </summary>
	public void SetPvpEventID(int pvpEventID)
	{
		this.pvpEventID = pvpEventID;
	}
}
