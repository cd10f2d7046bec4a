/*
 * Runs an event panel with three tabs: progression rewards, rank rewards and leaderboards. Each
 * OnShow handler hides all three panels, then either shows content already built or posts a
 * request. One reward request fills both reward lists, and bShowRankRewards records which of the
 * two tabs to open when the reply arrives. A successful reply builds pooled rows at fixed vertical
 * steps, sets the matching has-list flag and calls the Show method. That method records the tab in
 * state, updates the scene state and button sprites, and animates the panel in. bSubmitting blocks
 * a second request of either kind until the first one ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class QuestMapEventRewardsListScript: MonoBehaviour
{
	public const int REWARD_ITEM_START_Y = -205; // if you change this, update code that references it
	/// <summary>
	/// A row's y is REWARD_ITEM_START_Y plus index times this step, so the row at index 2 sits at
	/// -205 + 2 × -140 = -485.
	/// </summary>
	public const int REWARD_ITEM_INTERVAL_Y = -140;
	public const int LEADERBOARD_ITEM_START_Y = -122;
	public const int LEADERBOARD_ITEM_INTERVAL_Y = -140;
	/// <summary>
	/// Extra offset below the last top-rank row, where the skip bar is placed before the
	/// nearby-rank rows.
	/// </summary>
	public const int LEADERBOARD_SKIP_BAR_PADDING_Y = -63;

	/// <summary>
	/// Each Show method returns early when its own state is already set. Cleanup resets to
	/// STATE_INIT so any tab can open again.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_DEFAULT = 1;
	public const int STATE_RANK_REWARDS = 2;
	public const int STATE_LEADERBOARDS = 3;

	public QuestMapEventSceneScript questMapEventScene;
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

	private TweenHandler progressionRewardListPanelTweenHandler;
	private TweenHandler rankRewardListPanelTweenHandler;
	private TweenHandler leaderboardsListPanelTweenHandler;

    /// <summary>
    /// Built rows stay in these lists and under their canvases, and nothing in this class removes
    /// them. Each list is therefore built only once per instance.
    /// </summary>
    private List<PvpRewardInfoItem> rewardInfoItems = new List<PvpRewardInfoItem>();
    private List<PvpLeaderboardItem> leaderboardItems = new List<PvpLeaderboardItem>();

	private bool bHasRewardList;
	private bool bHasLeaderboardList;
    private bool bSubmitting;
    private int questMapEventID;
    
    private string[] progressionRewards;
    private string[] rankRewards;

    private int state;
    private MainThread mainThread; // save to prevent usage of GetInstance()
    /// <summary>
    /// Remembers which reward tab was asked for when a fetch starts, so OnGetRewardListSuccess
    /// opens that tab.
    /// </summary>
    private bool bShowRankRewards;

	void FixedUpdate()
	{
		if (progressionRewardListPanelTweenHandler != null)
		{
			progressionRewardListPanelTweenHandler.FixedUpdate();
		}

		if (rankRewardListPanelTweenHandler != null)
		{
			rankRewardListPanelTweenHandler.FixedUpdate();
		}

		if (leaderboardsListPanelTweenHandler != null)
		{
			leaderboardsListPanelTweenHandler.FixedUpdate();
		}
	}

	public void OnShowProgressRewards()
	{
		// STATE_DEFAULT marks the progression tab, so pressing it while it is open does nothing.
		if (state == STATE_DEFAULT)
		{
			return ;
		}

		// mainThread is fetched lazily here. GetRewardList and its callbacks use the field, so
		// they depend on an OnShow handler having run first.
		if (mainThread == null)
		{
			mainThread = MainThread.GetInstance ();
		}

		gameObject.SetActive(true);
		progressionRewardListPanel.gameObject.SetActive(false);
		rankRewardListPanel.gameObject.SetActive(false);
		leaderboardsListPanel.gameObject.SetActive(false);

		if (bHasRewardList)
		{
			ShowProgressRewards();
		}
		else
		{
			// Both reward lists come from one request; only the tab choice differs from
			// OnShowRankRewards.
			bShowRankRewards = false;
			GetRewardList();
		}

		AssetManager.PlayClickSFX();
	}

	public void OnShowRankRewards()
	{
		if (state == STATE_RANK_REWARDS)
		{
			return ;
		}

		if (mainThread == null)
		{
			mainThread = MainThread.GetInstance ();
		}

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

	private void ShowProgressRewards()
	{
		if (state == STATE_DEFAULT)
		{
			return ;
		}

		questMapEventScene.state = QuestMapEventSceneScript.STATE_SHOWING_REWARDS;
		state = STATE_DEFAULT;
		if (progressionRewardListPanelTweenHandler == null)
		{
			progressionRewardListPanelTweenHandler = new TweenHandler(progressionRewardListPanel.gameObject);
		}	
		// Scrolls back to the top, then fades from alpha 0 to 1 while the panel is displaced by
		// (0, -400) and sent back to its original position over 0.25 s.
		progressionRewardListPanel.normalizedPosition = new Vector2(0, 1);
		progressionRewardListPanelTweenHandler.transition = 1;
		progressionRewardListPanelTweenHandler.SetAlpha(0);
		progressionRewardListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
		progressionRewardListPanelTweenHandler.moveDuration = 0.25f;
		progressionRewardListPanelTweenHandler.SetToOrigPos();
		progressionRewardListPanelTweenHandler.DisplacePos(0, -400);
		progressionRewardListPanelTweenHandler.GoToOrigPos();
		progressionRewardListPanel.gameObject.SetActive(true);

		progressRewardsButton.sprite = menuButtonOn;
		rankRewardsButton.sprite = menuButtonOff;
		leaderboardButton.sprite = menuButtonOff;
	}

	private void ShowRankRewards()
	{
		if (state == STATE_RANK_REWARDS)
		{
			return ;
		}

		questMapEventScene.state = QuestMapEventSceneScript.STATE_SHOWING_REWARDS;
		state = STATE_RANK_REWARDS;
		if (rankRewardListPanelTweenHandler == null)
		{
			rankRewardListPanelTweenHandler = new TweenHandler(rankRewardListPanel.gameObject);
		}	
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

    private void GetRewardList()
	{
		if (bSubmitting)
		{
			return;
		}

		mainThread.ShowNowLoading();
        bSubmitting = true;
        GameDataScript game = GameDataScript.GetInstance();
		Dictionary<string, string> post = new Dictionary<string, string> ();
		post.Add("id", game.GetPData("_id"));
		post.Add("t", game.GetPData("_token"));
		// The id comes from SetQuestMapEventID, so that call must come before the first fetch for
		// the right id to be sent.
		post.Add("qmeid", string.Empty + questMapEventID);
		game.POST("https://api.example/cotd/qme_rewards.php", post, OnGetRewardListSuccess, OnGetRewardListError);
	}

	private void OnGetRewardListSuccess(WWW www)
	{
		mainThread.HideNowLoading();

        string response = www.text.Trim();
		if (response == string.Empty)
		{
			// An empty body reuses the error path, which clears bSubmitting and shows the
			// connection error.
			OnGetRewardListError(null);
			return;
		}

		JSONClass jsonObject = JSON.Parse(response).AsObject;
		if (!jsonObject["error"].Value.Equals(string.Empty))
		{
			bSubmitting = false;
			mainThread.ShowError("CONNECTION ERROR", "REWARD LIST NOT FOUND", jsonObject["error"].Value);
			return;
		}
		// parse progression rewards
		JSONClass jsonPRewards = JSON.Parse(jsonObject["p"].Value).AsObject;
		// The "p" field holds JSON text that is parsed a second time. Its entries are read by the
		// keys r0, r1 and so on, up to the object's count.
		progressionRewards = new string[jsonPRewards.Count];
		for(int ctr = 0; ctr < jsonPRewards.Count; ++ctr)
		{
			progressionRewards[ctr] = (string)jsonPRewards["r"+ctr];
			PvpRewardInfoItem item = PvpRewardInfoItem.GetInstance();
			item.SetData(true, ctr, questMapEventScene.eventPoints, progressionRewards[ctr]);
			// Milestones are numbered from 1, so index 0 shows #1.
			item.rankNameText.text = "EVENT MILESTONE #"+(ctr+1);
			item.transform.SetParent(progressionRewardListCanvas.transform);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + (ctr * REWARD_ITEM_INTERVAL_Y));
			item.gameObject.SetActive(true);
			rewardInfoItems.Add(item);
		}

        // parse rank rewards
		JSONClass jsonRRewards = JSON.Parse(jsonObject["r"].Value).AsObject;
		// Rank rewards are parsed the same way from "r" and use the same vertical layout. They
		// keep the title set by SetData and go under the rank canvas. Both kinds share
		// rewardInfoItems.
		rankRewards = new string[jsonRRewards.Count];
		for(int ctr = 0; ctr < jsonRRewards.Count; ++ctr)
		{
			rankRewards[ctr] = (string)jsonRRewards["r"+ctr];
			PvpRewardInfoItem item = PvpRewardInfoItem.GetInstance();
			item.SetData(false, ctr, questMapEventScene.eventPoints, rankRewards[ctr]);
			item.transform.SetParent(rankRewardListCanvas.transform);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + (ctr * REWARD_ITEM_INTERVAL_Y));
			item.gameObject.SetActive(true);
			rewardInfoItems.Add(item);
		}

		// These flags are set only after both lists are built. An early return above leaves
		// bHasRewardList false, so the next tab press fetches again.
		bHasRewardList = true;
		bSubmitting = false;

		if (bShowRankRewards)
		{
			ShowRankRewards();
		}
		else
		{
			ShowProgressRewards();
		}
	}

	private void OnGetRewardListError(WWW data)
	{
		bSubmitting = false;

		mainThread.HideNowLoading();
        mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}

	public void Cleanup()
	{
		// Only the tab state and sprites are reset. The built rows and has-list flags stay, so
		// reopening a tab shows the existing rows without a new request.
		state = STATE_INIT;

		progressRewardsButton.sprite = menuButtonOff;
		rankRewardsButton.sprite = menuButtonOff;
		leaderboardButton.sprite = menuButtonOff;
	}

	public void OnShowLeaderboards()
	{
		if (state == STATE_LEADERBOARDS)
		{
			return ;
		}

		if (mainThread == null)
		{
			mainThread = MainThread.GetInstance ();
		}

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

	private void GetLeaderboards()
	{
		if (bSubmitting)
		{
			return;
		}

		mainThread.ShowNowLoading();
		bSubmitting = true;
		GameDataScript game = GameDataScript.GetInstance();
		Dictionary<string, string> post = new Dictionary<string, string> ();
		post.Add("id", game.GetPData("_id"));
		post.Add("t", game.GetPData("_token"));
		post.Add("qmeid", string.Empty + questMapEventID);
		game.POST("https://api.example/cotd/qme_ranks.php", post, OnGetLeaderboardsSuccess, OnGetLeaderboardsError);
	}

	private void OnGetLeaderboardsSuccess(WWW www)
	{
		mainThread.HideNowLoading();

		string response = www.text.Trim();
		if (response == string.Empty)
		{
			OnGetLeaderboardsError(null);
			return;
		}

		JSONClass jsonObject = JSON.Parse(response).AsObject;
		if (!jsonObject["error"].Value.Equals(string.Empty))
		{
			bSubmitting = false;
			mainThread.ShowError("CONNECTION ERROR", "LEADERBOARDS NOT FOUND", jsonObject["error"].Value);
			return;
		}

		GameDataScript game = GameDataScript.GetInstance();
		// Uses the fixed value 2 when no "_id" is stored. A row is highlighted only when its
		// userID equals this value.
		int myUserId = 2;
		if (game.GetPData("_id") != null)
		{
			myUserId = int.Parse(game.GetPData("_id"));
		}

		// The top highlight starts hidden and turns on only if the player appears among the top
		// ranks.
		topLeaderboardHighlight.SetActive(false);

		// parse top ranks
		JSONClass jsonTopRanks = JSON.Parse(jsonObject["tl"].Value).AsObject;
		if (jsonTopRanks != null)
		{
			for(int ctr = 0; ctr < jsonTopRanks.Count; ++ctr)
			{
				PvpLeaderboardItem item = PvpLeaderboardItem.GetInstance();
				item.SetData((string)jsonTopRanks["r"+ctr], questMapEventScene.progressRanks);
				item.transform.SetParent(leaderboardsListCanvas.transform);
				item.transform.localScale = Vector3.one;
				// Rows are placed by leaderboardItems.Count rather than by ctr, so nearby rows
				// continue directly under the top rows.
				item.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y));
				item.gameObject.SetActive(true);
				leaderboardItems.Add(item);
				if (item.userID == myUserId)
				{
					topLeaderboardHighlight.SetActive(true);
					// Count minus one is the row just added; for the second row that gives -122 +
					// 1 × -140 = -262.
					topLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y));
				}
			}

			// With three top rows, the skip bar sits at -122 + 2 × -140 + -63 = -465, just below
			// the last top row.
			leaderboardSkipBar.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y) + LEADERBOARD_SKIP_BAR_PADDING_Y);
		}
		else
		{
			// When "tl" does not parse to an object, no top rows are built and the skip bar is
			// hidden.
			leaderboardSkipBar.SetActive(false);
		}

		// parse nearby ranks
		JSONClass jsonNearbyRanks = JSON.Parse(jsonObject["nl"].Value).AsObject;
		if (jsonNearbyRanks != null)
		{
			for(int ctr = 0; ctr < jsonNearbyRanks.Count; ++ctr)
			{
				PvpLeaderboardItem item = PvpLeaderboardItem.GetInstance();
				item.SetData((string)jsonNearbyRanks["r"+ctr], questMapEventScene.progressRanks);
				item.transform.SetParent(leaderboardsListCanvas.transform);
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y));
				item.gameObject.SetActive(true);
				leaderboardItems.Add(item);
				if (item.userID == myUserId)
				{
					nearbyLeaderboardHighlight.SetActive(true);
					nearbyLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y));
				}
			}
		}
		else
		{
			nearbyLeaderboardHighlight.SetActive(false);
		}

		// Like the reward lists, the leaderboard is fetched once and then shown from the rows
		// already built.
		bHasLeaderboardList = true;
		bSubmitting = false;

		ShowLeaderboards();
	}

	private void OnGetLeaderboardsError(WWW data)
	{
		bSubmitting = false;

		mainThread.HideNowLoading();
        mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}

	private void ShowLeaderboards()
	{
		if (state == STATE_LEADERBOARDS)
		{
			return ;
		}

		questMapEventScene.state = QuestMapEventSceneScript.STATE_SHOWING_REWARDS;
		state = STATE_LEADERBOARDS;
		if (leaderboardsListPanelTweenHandler == null)
		{
			leaderboardsListPanelTweenHandler = new TweenHandler(leaderboardsListPanel.gameObject);
		}	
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

	/// <summary>
	/// Sets the id that both fetches post as "qmeid".
	/// </summary>
	public void SetQuestMapEventID(int questMapEventID)
	{
		this.questMapEventID = questMapEventID;
	}
}
