/*
 * Drives three tabs of the gather event screen: progression milestones, rank rewards and a
 * leaderboard. Each public OnShow method hides all three scroll panels, then either shows its tab
 * at once or, the first time, fetches its data from the server. The two reward tabs share one
 * request that fills both lists, and bShowRankRewards remembers which of them to open when it
 * returns. The state field names the open tab so repeat taps do nothing, and Cleanup sets it back
 * to STATE_INIT while keeping the built rows and the bHas flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class GatherEventRewardsListScript : MonoBehaviour
{

    /// <summary>
    /// Reward rows sit 140 units apart from −205: row 0 at −205, row 1 at −345, row 2 at −485.
    /// </summary>
    public const int REWARD_ITEM_START_Y = -205;
    public const int REWARD_ITEM_INTERVAL_Y = -140;

    /// <summary>
    /// Leaderboard rows use the same spacing from −122, and the skip bar sits 63 below the last
    /// top-list row.
    /// </summary>
    public const int LEADERBOARD_ITEM_START_Y = -122;
    public const int LEADERBOARD_ITEM_INTERVAL_Y = -140;
    public const int LEADERBOARD_SKIP_BAR_PADDING_Y = -63;

    /// <summary>
    /// STATE_DEFAULT marks the progression tab; STATE_INIT means no tab has been shown since
    /// creation or Cleanup.
    /// </summary>
    public const int STATE_INIT = 0;
    public const int STATE_DEFAULT = 1;
    public const int STATE_RANK_REWARDS = 2;
    public const int STATE_LEADERBOARDS = 3;

    public GatherEventSceneScript gatherEventScene;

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

    private List<PvpRewardInfoItem> rewardInfoItems = new List<PvpRewardInfoItem>();
    private List<PvpLeaderboardItem> leaderboardItems = new List<PvpLeaderboardItem>();

    /// <summary>
    /// Set when a fetch succeeds and never cleared in this class, so later tab switches reuse the
    /// rows already built.
    /// </summary>
    private bool bHasRewardList;
    private bool bHasLeaderboardList;
    /// <summary>
    /// Shared by the reward and leaderboard requests, so a tap while either is pending starts no
    /// new request.
    /// </summary>
    private bool bSubmitting;
    private int gatherEventID;
    private string[] progressionRewards;
    private string[] rankRewards;
    private int state;

    private MainThread mainThread;

    /// <summary>
    /// Records which reward tab asked for the shared fetch; OnGetRewardListSuccess reads it to pick
    /// the tab to open.
    /// </summary>
    private bool bShowRankRewards;

    void FixedUpdate()
    {
        if (this.progressionRewardListPanelTweenHandler != null) {
            this.progressionRewardListPanelTweenHandler.FixedUpdate();
        }

        if (this.rankRewardListPanelTweenHandler != null) {
            this.rankRewardListPanelTweenHandler.FixedUpdate();
        }

        if (this.leaderboardsListPanelTweenHandler != null) {
            this.leaderboardsListPanelTweenHandler.FixedUpdate();
        }
    }

    public void OnShowProgressRewards()
    {
        // Already on this tab: no reload and no click sound.
        if (this.state == STATE_DEFAULT) {
            return;
        }

        // Created lazily here because the fetches and their callbacks use mainThread and are
        // reached only through the OnShow methods.
        if (this.mainThread == null) {
            this.mainThread = MainThread.GetInstance();
        }

        this.gameObject.SetActive(true);
        this.progressionRewardListPanel.gameObject.SetActive(false);
        this.rankRewardListPanel.gameObject.SetActive(false);
        this.leaderboardsListPanel.gameObject.SetActive(false);

        // One fetch fills both reward lists, so after it succeeds the other reward tab opens
        // without another request.
        if (this.bHasRewardList) {
            this.ShowProgressRewards();
        } else {
            this.bShowRankRewards = false;
            this.GetRewardList();
        }

        AssetManager.PlayClickSFX();
    }

    public void OnShowRankRewards()
    {
        if (this.state == STATE_RANK_REWARDS) {
            return;
        }

        if (this.mainThread == null) {
            this.mainThread = MainThread.GetInstance();
        }

        this.gameObject.SetActive(true);
        this.progressionRewardListPanel.gameObject.SetActive(false);
        this.rankRewardListPanel.gameObject.SetActive(false);
        this.leaderboardsListPanel.gameObject.SetActive(false);

        if (this.bHasRewardList) {
            this.ShowRankRewards();
        } else {
            this.bShowRankRewards = true;
            this.GetRewardList();
        }

        AssetManager.PlayClickSFX();
    }

    private void ShowProgressRewards()
    {
        if (this.state == STATE_DEFAULT) {
            return;
        }

        // The guard is repeated because OnGetRewardListSuccess calls this directly, bypassing the
        // OnShow check.
        this.gatherEventScene.state = GatherEventSceneScript.STATE_SHOWING_REWARDS;

        this.state = STATE_DEFAULT;

        if (progressionRewardListPanelTweenHandler == null) {
            progressionRewardListPanelTweenHandler = new TweenHandler(progressionRewardListPanel.gameObject);
        }

        // Every show resets scroll to the top and replays a 0.25 s fade in from alpha 0 while the
        // panel slides back from 400 below.
        this.progressionRewardListPanel.normalizedPosition = new Vector2(0, 1);
        this.progressionRewardListPanelTweenHandler.transition = 1;
        this.progressionRewardListPanelTweenHandler.SetAlpha(0);
        this.progressionRewardListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
        this.progressionRewardListPanelTweenHandler.moveDuration = 0.25f;
        this.progressionRewardListPanelTweenHandler.SetToOrigPos();
        this.progressionRewardListPanelTweenHandler.DisplacePos(0, -400);
        this.progressionRewardListPanelTweenHandler.GoToOrigPos();

        this.progressionRewardListPanel.gameObject.SetActive(true);

        // Only the open tab's button gets the on sprite.
        this.progressRewardsButton.sprite = this.menuButtonOn;
        this.rankRewardsButton.sprite = this.menuButtonOff;
        this.leaderboardButton.sprite = this.menuButtonOff;
    }

    private void ShowRankRewards()
    {
        if (this.state == STATE_RANK_REWARDS) {
            return;
        }

        this.gatherEventScene.state = GatherEventSceneScript.STATE_SHOWING_REWARDS;

        this.state = STATE_RANK_REWARDS;

        if (rankRewardListPanelTweenHandler == null) {
            rankRewardListPanelTweenHandler = new TweenHandler(rankRewardListPanel.gameObject);
        }

        this.rankRewardListPanel.normalizedPosition = new Vector2(0, 1);
        this.rankRewardListPanelTweenHandler.transition = 1;
        this.rankRewardListPanelTweenHandler.SetAlpha(0);
        this.rankRewardListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
        this.rankRewardListPanelTweenHandler.moveDuration = 0.25f;
        this.rankRewardListPanelTweenHandler.SetToOrigPos();
        this.rankRewardListPanelTweenHandler.DisplacePos(0, -400);
        this.rankRewardListPanelTweenHandler.GoToOrigPos();

        this.rankRewardListPanel.gameObject.SetActive(true);

        this.progressRewardsButton.sprite = this.menuButtonOff;
        this.rankRewardsButton.sprite = this.menuButtonOn;
        this.leaderboardButton.sprite = this.menuButtonOff;
    }

    private void GetRewardList()
    {
        if (bSubmitting)
        {
            return;
        }

        mainThread.ShowNowLoading();
        bSubmitting = true;

        var gameDataScript = GameDataScript.GetInstance();
        
        var postData = new Dictionary<string, string>();
        postData.Add("id", gameDataScript.GetPData("_id"));
        postData.Add("t", gameDataScript.GetPData("_token"));
        postData.Add("geid", "" + this.gatherEventID);

        gameDataScript.POST("https://game-server.example/cotd/ge_rewards.php", postData, OnGetRewardListSuccess, OnGetRewardListError);
    }

    private void OnGetRewardListSuccess(WWW www)
    {
        mainThread.HideNowLoading();

        string data = www.text.Trim();

        if (data == string.Empty) {
            this.OnGetRewardListError(null);
            return;
        }

        var N = JSON.Parse(data).AsObject;

        if (!N["error"].Value.Equals(string.Empty)) {
            bSubmitting = false;
            mainThread.ShowError("CONNECTION ERROR", "REWARD LIST NOT FOUND", N["error"].Value);
            return;
        }

        // "p" and "r" hold JSON text inside a string value, so each is parsed a second time;
        // entries are read by keys r0, r1 and so on up to Count − 1.
        var progression = JSON.Parse(N["p"].Value).AsObject;

        this.progressionRewards = new string[progression.Count];

        for (int i = 0; i < progression.Count; i++)
        {
            this.progressionRewards[i] = progression["r" + i];

            var item = PvpRewardInfoItem.GetInstance();

            // SetData receives true for progression rows and false for rank rows; both get the
            // scene's current event points.
            item.SetData(true, i, this.gatherEventScene.eventPoints, this.progressionRewards[i]);
            // Overrides the row title with a 1-based number, so index 0 reads EVENT MILESTONE #1.
            item.rankNameText.text = "EVENT MILESTONE #" + (i+1);

            item.transform.SetParent(this.progressionRewardListCanvas.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + (i * REWARD_ITEM_INTERVAL_Y));
            item.gameObject.SetActive(true);

            this.rewardInfoItems.Add(item);
        }

        var ranks = JSON.Parse(N["r"].Value).AsObject;

        this.rankRewards = new string[ranks.Count];

        for (int i = 0; i < ranks.Count; i++)
        {
            this.rankRewards[i] = ranks["r" + i];

            var item = PvpRewardInfoItem.GetInstance();

            item.SetData(false, i, this.gatherEventScene.eventPoints, this.rankRewards[i]);

            item.transform.SetParent(this.rankRewardListCanvas.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector2(0, REWARD_ITEM_START_Y + (i * REWARD_ITEM_INTERVAL_Y));
            item.gameObject.SetActive(true);

            this.rewardInfoItems.Add(item);
        }

        // Set only after both lists are built; the tab recorded in bShowRankRewards then opens.
        bHasRewardList = true;
        bSubmitting = false;

        if (this.bShowRankRewards) {
            this.ShowRankRewards();
        } else {
            this.ShowProgressRewards();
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
        // Going back to STATE_INIT lets the next OnShow call pass its guard and replay the tab's
        // animation.
        this.state = STATE_INIT;

        this.progressRewardsButton.sprite = this.menuButtonOff;
        this.rankRewardsButton.sprite = this.menuButtonOff;
        this.leaderboardButton.sprite = this.menuButtonOff;
    }

    public void OnShowLeaderboards()
    {
        if (this.state == STATE_LEADERBOARDS) {
            return;
        }

        if (this.mainThread == null) {
            this.mainThread = MainThread.GetInstance();
        }

        this.gameObject.SetActive(true);
        this.rankRewardListPanel.gameObject.SetActive(false);
        this.progressionRewardListPanel.gameObject.SetActive(false);
        this.leaderboardsListPanel.gameObject.SetActive(false);

        if (this.bHasLeaderboardList) {
            this.ShowLeaderboards();
        } else {
            this.GetLeaderboards();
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

        var gameDataScript = GameDataScript.GetInstance();
        
        var postData = new Dictionary<string, string>();
        postData.Add("id", gameDataScript.GetPData("_id"));
        postData.Add("t", gameDataScript.GetPData("_token"));
        postData.Add("geid", "" + this.gatherEventID);

        gameDataScript.POST("https://game-server.example/cotd/ge_ranks.php", postData, OnGetLeaderboardsSuccess, OnGetLeaderboardsError);
    }

    private void OnGetLeaderboardsSuccess(WWW www)
    {
        mainThread.HideNowLoading();

        string data = www.text.Trim();

        if (data == string.Empty) {
            this.OnGetLeaderboardsError(null);
            return;
        }

        var N = JSON.Parse(data).AsObject;

        if (!N["error"].Value.Equals(string.Empty)) {
            bSubmitting = false;
            mainThread.ShowError("CONNECTION ERROR", "LEADERBOARDS NOT FOUND", N["error"].Value);
            return;
        }

        var gameDataScript = GameDataScript.GetInstance();

        // Used only to spot the player's own row; with no stored id, the value 2 is compared
        // instead.
        int userID = 2;

        if (gameDataScript.GetPData("_id") != null) {
            userID = int.Parse(gameDataScript.GetPData("_id"));
        }
        
        // Hidden first and switched on only when the player's row turns up in the top list.
        this.topLeaderboardHighlight.SetActive(false);
        var topRanks = JSON.Parse(N["tl"].Value).AsObject;

        if (topRanks != null) {
            for (int i = 0; i < topRanks.Count; i++) {
                var item = PvpLeaderboardItem.GetInstance();

                item.SetData(topRanks["r" + i], this.gatherEventScene.progressRanks);

                item.transform.SetParent(this.leaderboardsListCanvas.transform);
                item.transform.localScale = Vector3.one;
                // The running row count, not i, sets the position, so the nearby list continues
                // below the top list in the same canvas. With three top rows they sit at −122,
                // −262 and −402, and the first nearby row at −542.
                item.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (this.leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y));
                item.gameObject.SetActive(true);

                this.leaderboardItems.Add(item);

                if (item.userID == userID) {
                    this.topLeaderboardHighlight.SetActive(true);
                    // Count − 1 is the index of the row just added, which puts the highlight over
                    // the player's row.
                    this.topLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((this.leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y));
                }
            }

            // In the three-row example the bar lands at −402 − 63 = −465, between the top and
            // nearby rows.
            this.leaderboardSkipBar.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((this.leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y) + LEADERBOARD_SKIP_BAR_PADDING_Y);
        } else {
            this.leaderboardSkipBar.SetActive(false);
        }
        
        var nearbyRanks = JSON.Parse(N["nl"].Value).AsObject;

        if (nearbyRanks != null) {
            for (int i = 0; i < nearbyRanks.Count; i++) {
                var item = PvpLeaderboardItem.GetInstance();

                item.SetData(nearbyRanks["r" + i], this.gatherEventScene.progressRanks);

                item.transform.SetParent(this.leaderboardsListCanvas.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + (this.leaderboardItems.Count * LEADERBOARD_ITEM_INTERVAL_Y));
                item.gameObject.SetActive(true);

                this.leaderboardItems.Add(item);

                if (item.userID == userID) {
                    this.nearbyLeaderboardHighlight.SetActive(true);
                    this.nearbyLeaderboardHighlight.transform.localPosition = new Vector2(0, LEADERBOARD_ITEM_START_Y + ((this.leaderboardItems.Count - 1) * LEADERBOARD_ITEM_INTERVAL_Y));
                }
            }
        } else {
            this.nearbyLeaderboardHighlight.SetActive(false);   //Hide highlight for Nearby PVP Rankins if there are no data from the server
        }

        // Later visits reuse these rows without another request.
        bHasLeaderboardList = true;
        bSubmitting = false;

        this.ShowLeaderboards();
    }

    private void OnGetLeaderboardsError(WWW data)
    {
        bSubmitting = false;

        mainThread.HideNowLoading();

        mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
    }

    private void ShowLeaderboards()
    {
        if (this.state == STATE_LEADERBOARDS) {
            return;
        }

        this.gatherEventScene.state = GatherEventSceneScript.STATE_SHOWING_REWARDS;

        this.state = STATE_LEADERBOARDS;

        if (leaderboardsListPanelTweenHandler == null) {
            leaderboardsListPanelTweenHandler = new TweenHandler(leaderboardsListPanel.gameObject);
        }

        this.leaderboardsListPanel.normalizedPosition = new Vector2(0, 1);
        this.leaderboardsListPanelTweenHandler.transition = 1;
        this.leaderboardsListPanelTweenHandler.SetAlpha(0);
        this.leaderboardsListPanelTweenHandler.SetTargetAlpha(1, 0.25f);
        this.leaderboardsListPanelTweenHandler.moveDuration = 0.25f;
        this.leaderboardsListPanelTweenHandler.SetToOrigPos();
        this.leaderboardsListPanelTweenHandler.DisplacePos(0, -400);
        this.leaderboardsListPanelTweenHandler.GoToOrigPos();

        this.leaderboardsListPanel.gameObject.SetActive(true);

        this.progressRewardsButton.sprite = this.menuButtonOff;
        this.rankRewardsButton.sprite = this.menuButtonOff;
        this.leaderboardButton.sprite = this.menuButtonOn;
    }

    /// <summary>
    /// Only changes the id sent by later requests; cached rows and flags stay as they are.
    /// </summary>
    public void SetGatherEventID(int gatherEventID)
    {
        this.gatherEventID = gatherEventID;
    }

}
