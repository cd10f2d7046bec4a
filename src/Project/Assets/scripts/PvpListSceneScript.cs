/*
 * Runs the PvP list screen. Awake sets up item pools and draws the header. Start posts the player
 * id and token for PvP status. The success callback parses the JSON reply, pushes tokens, gems,
 * name and battle points into MainThread, and then picks a title-only view or the target list. The
 * error callback opens a popup whose close runs OnBack. Update redraws the header about once a
 * second, state switches between the target list and rewards panels, and every navigation method
 * calls Cleanup first to return pooled rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class PvpListSceneScript : MonoBehaviour
{
    /// <summary>
    /// STATE_INIT lasts until a panel is shown; OnBack treats it like the target list and leaves
    /// for rooms.
    /// </summary>
    public const int STATE_INIT = 0;
    public const int STATE_DEFAULT = 1;
    public const int STATE_SHOWING_REWARDS = 2;

    public GameObject tiledBg;

    public PvpTitleScript titlePanel;

    public PvpTargetListScript currentListPanel;
    public PvpRewardsListScript rewardsListPanels;

    public Text totalBattlePointsText;
    public Text totalGemsText;
    public Text nextEnergyCounterText;
    public Text energyText;
    public Text tokensCounterText;
    public Text totalTokensText;
    public Text pvpTimeLeftText;
    public Text pvpTimeLabelText;

    public GameObject pvpTimeContainer;

    /// <summary>
    /// Rank progression table from the last status reply, handed on to the target list panel.
    /// </summary>
    public JSONClass progressRanks;

    public Image playerPortraitImage;
    public Text playerPortraitHeroLevel;
    public Image playerPortraitFrame;
    public Image playerPortraitLevelBg;

    /// <summary>
    /// Frame time accumulated since the last header refresh.
    /// </summary>
    private float elapsedCounter;

    private MainThread mainThread;

    private int state;

    /// <summary>
    /// Seconds during which OnBack is ignored. Each panel switch resets it to 0.5, and the error
    /// path zeroes it so the popup's close is not swallowed.
    /// </summary>
    float backCounter = 0.5f;

    /// <summary>
    /// Pools are created here, before Start sends the request, so any panel drawing rows later
    /// finds them ready; Refresh fills the header from cached MainThread data before the reply
    /// arrives.
    /// </summary>
    void Awake()
    {
        // initialize the pools
        BasicPopupScript.InitPool();
        PvpTargetItem.InitPool();
        PvpRewardInfoItem.InitPool();
        PvpLeaderboardItem.InitPool();

        mainThread = MainThread.GetInstance();

        Refresh();
    }

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        // now loading
        mainThread.ShowNowLoading();

        // now perform http post for pvp status
        GameDataScript gds = GameDataScript.GetInstance();

        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("id", gds.GetPData("_id"));
        parms.Add("t", gds.GetPData("_token"));

        // One of the two callbacks follows; both hide the loading overlay shown above.
        gds.POST("https://game-server.example/cotd/pvp_status.php", parms,
            new GameDataScript.HttpCallbackDelegate(OnInitializeSuccess),
            new GameDataScript.HttpCallbackDelegate(OnInitializeError));
    }

    void OnInitializeSuccess(WWW www)
    {
        string strResponse = www.text.Trim();

        // An empty body is handled exactly like a failed request.
        if (strResponse == string.Empty)
        {
            OnInitializeError(null);
            return;
        }

        mainThread.HideNowLoading();

        // parse the data and update the battle tokens
        JSONClass data = JSONNode.Parse(strResponse).AsObject;

        double serverTime = double.Parse(data["st"].Value);
        int _battleTokens = int.Parse(data["bt"].Value);
        double lastTime = double.Parse(data["lt"].Value);
        int nextTokenTimeout = int.Parse(data["tt"].Value);

        double currentTime = MathLibrary.GetNowInSeconds();

        // Local now, server time and the last token time are combined into the base that
        // SetBattleTokens uses for token regeneration.
        double localTime = MathLibrary.AdjustToLocalTime(currentTime, serverTime, lastTime);
        mainThread.SetBattleTokens(_battleTokens, localTime, nextTokenTimeout);


        double _lastRefresh = double.Parse(data["lr"].Value);

        string _nickname = data["u"].Value;
        mainThread.SetUsername(_nickname);

        int _refreshCost = int.Parse(data["rc"].Value);
        double _refreshTimeout = double.Parse(data["rt"].Value);

        int _gems = int.Parse(data["g"].Value);
        mainThread.SetGems(_gems);

        // Any positive value sets the flag; nothing here ever clears it.
        bool _bHasUnclaimedRewards = (int.Parse(data["ur"].Value) > 0) ? (true) : (false);
        if (_bHasUnclaimedRewards)
        {
            mainThread.SetHasUnclaimedRewards(true);
        }
        
        int _currentEventID = int.Parse(data["pvpeid"].Value);
        // Without an event only the coming-soon title shows, and the method returns before reading
        // any event fields.
        if (_currentEventID < 1)
        {
            // no event yet, or event has finished will need to pick another one
            Refresh();
            titlePanel.SetComingSoonData();
            titlePanel.Show();
            return;
        }

        // pvpepr holds JSON encoded as a string inside the reply, so it needs a second parse; the
        // "t" targets below work the same way.
        progressRanks = JSONNode.Parse(data["pvpepr"].Value).AsObject;

        double pvpDateStart = double.Parse(data["ds"].Value);

        double pvpTimeLeft = double.Parse(data["d"].Value);
        bool _bJoined = (int.Parse(data["j"].Value) > 0) ? (true) : (false); 

        int _currentBattlePoints = int.Parse(data["bp"].Value);
        mainThread.SetBattlePoints(_currentBattlePoints);

        titlePanel.SetData(_nickname, _currentEventID, serverTime,
            pvpDateStart, pvpTimeLeft);
        rewardsListPanels.SetPvpEventID(_currentEventID);

        // A player who has not joined sees only the title panel; state keeps its value, which is
        // INIT on first load, so Back leaves for rooms.
        if (!_bJoined)
        {
            // no scores yet, submit our score
            Refresh();
            titlePanel.Show();
            return;
        }
        else
        {
            // parse the targets to fetch data
            JSONClass targets = JSONNode.Parse(data["t"].Value).AsObject;

            Refresh();

            currentListPanel.SetTargets(_nickname, _currentEventID, _currentBattlePoints, targets, progressRanks,
                serverTime, _lastRefresh, _refreshTimeout, _refreshCost);

            // Switches state to DEFAULT, after which the data is saved.
            ShowTargetList();

            mainThread.SaveData();
        }
    }

    void OnInitializeError(WWW data)
    {
        // Lets the popup's OnBack callback act at once, without waiting out the half-second guard.
        backCounter = 0f;

        mainThread.HideNowLoading();

        AssetManager.PlayClickAltSFX();
        AssetManager am = AssetManager.GetInstance();

        NotificationData nData = new NotificationData(
            NotificationData.TYPE_ERROR,
            "CONNECTION ERROR",
            am.iconMonsterPower,
            am.failQuest2Photo,
            "SERVER IS UNAVAILABLE",
            "This feature requires a stable internet connection. Please check your internet, or try again later.");

        BasicPopupScript popup = MainThread.MakeNotificationPopup(nData);

        popup.transform.SetParent(this.gameObject.transform);
        popup.gameObject.SetActive(true);

        // Closing the popup calls OnBack, which in INIT or DEFAULT leaves for rooms.
        popup.Show(new BasicPopupScript.BasicPopupCallback(OnBack), null);

    }

    void Update()
    {
        // Any exception from the countdown or Refresh is caught and ignored, so the next frame
        // runs as usual.
        try
        {
            if (backCounter > 0f)
                backCounter -= Time.deltaTime;

            elapsedCounter += Time.deltaTime;
            // At 60 fps the counter passes 1.0 on the 61st frame and resets to zero, dropping the
            // leftover fraction.
            if (elapsedCounter > 1.0f)
            {
                elapsedCounter = 0f;

                Refresh();
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Redraws header values only from MainThread; it sends no request.
    /// </summary>
    void Refresh()
    {
        HeroDB hDB = HeroDB.GetInstance();
        TeamData tData = mainThread.GetTeamData();

        if (tData.heroID1 < 1)
            tData.heroID1 = 1; // fix error for corrupt team data

        HeroData heroData1 = hDB.GetHeroData(tData.heroID1);

        playerPortraitFrame.sprite = HeroDB.GetHeroFrame(heroData1.rarity);
        playerPortraitLevelBg.sprite = HeroDB.GetHeroLevelBg(heroData1.rarity);
        playerPortraitImage.sprite = HeroDB.GetHeroPortrait(tData.heroID1);
        // XP is raised to at least 1 before the level lookup.
        playerPortraitHeroLevel.text = "" + HeroData.GetHeroLevel(Math.Max(1d, mainThread.GetHeroXp(tData.heroID1)));

        totalBattlePointsText.text = "" + MainThread.formatLongCurrency(mainThread.GetBattlePoints());
        totalGemsText.text = "" + MainThread.formatLongCurrency(mainThread.GetGems());

        energyText.text = "" + mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();
        if (mainThread.GetEnergy() >= mainThread.GetMaxEnergy())
        {
            nextEnergyCounterText.text = "MAXED OUT";
        }
        else
        {
            nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
        }

        // Token count is recomputed first so the count and the next-token timer agree.
        mainThread.ComputeBattleTokens();
        totalTokensText.text = "" + mainThread.GetBattleTokens() + "/" + MainThread.MAX_BATTLE_TOKENS;

        if (mainThread.GetBattleTokens() >= MainThread.MAX_BATTLE_TOKENS)
        {
            tokensCounterText.text = "MAXED OUT";
        }
        else
        {
            tokensCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextBattleTokenIn());
        }


        double dateStart = mainThread.GetPvpDateStart();
        double now = MathLibrary.GetNowInSeconds();

        double timeLeft = mainThread.GetPvpTimeLeft();

        // A start time in the future shows a countdown to the new season, a running season shows
        // its time left, and anything else hides the timer.
        if (dateStart > now)
        {
            pvpTimeContainer.SetActive(true);
            pvpTimeLabelText.text = "NEW SEASON IN";
            pvpTimeLeftText.text = MainThread.formatBigTime(dateStart - now, true);
        }
        else if (timeLeft > 0)
        {
            pvpTimeLabelText.text = "SEASON ENDS IN";
            pvpTimeLeftText.text = MainThread.formatBigTime(timeLeft);
            pvpTimeContainer.SetActive(true);
        }
        else
        {
            pvpTimeContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Returns pooled rows from the target list, reward rows and leaderboard rows; popup instances
    /// are left alone.
    /// </summary>
    public void Cleanup()
    {
        currentListPanel.Cleanup();
        PvpRewardInfoItem.Cleanup();
        PvpLeaderboardItem.Cleanup();
    }

    public void Reload()
    {
        Cleanup();

        AssetManager.PlayClickSFX();

        MainThread mThread = MainThread.GetInstance();
        mThread.GoToPvpList();
    }

    public void OnShowRanksAndRewards()
    {
        ShowRewardsListPanels();
    }

    /// <summary>
    /// Does nothing if already showing, so the back guard is only reset on a real switch.
    /// </summary>
    void ShowTargetList()
    {
        if (state == STATE_DEFAULT)
            return;

        backCounter = 0.5f;
        state = STATE_DEFAULT;
        currentListPanel.gameObject.SetActive(true);
        rewardsListPanels.gameObject.SetActive(false);
        currentListPanel.Show();
    }

    void ShowRewardsListPanels()
    {
        if (state == STATE_SHOWING_REWARDS)
            return;

        backCounter = 0.5f;
        state = STATE_SHOWING_REWARDS;
        currentListPanel.gameObject.SetActive(false);
        rewardsListPanels.gameObject.SetActive(true);
        rewardsListPanels.OnShowProgressRewards();
    }

    /// <summary>
    /// Inside the guard window the call returns silently with no sound. Otherwise DEFAULT and INIT
    /// leave for rooms, while the rewards panel returns to the target list.
    /// </summary>
    public void OnBack()
    {
        if (backCounter > 0f)
            return;

        switch (state)
        {
            case STATE_DEFAULT:
            case STATE_INIT:
                GoToRooms();
                break;
            case STATE_SHOWING_REWARDS:
                ShowTargetList();
                // Reward rows are returned only after the target list is shown again.
                rewardsListPanels.Cleanup();
                break;
        }

        AssetManager.PlayClickSFX();
    }

    public void GoToRooms()
    {
        Cleanup();

        MainThread mThread = MainThread.GetInstance();
        mThread.GoToRoom();
    }

    public void GoToQuests()
    {
        // Pooled rows go back before the scene change so they are not left active.
        Cleanup();

        MainThread mThread = MainThread.GetInstance();
        mThread.GoToQuests();

        AssetManager.PlayClickAltSFX();
    }

    public void GoToPvpDuel()
    {
        Cleanup();
        MainThread mThread = MainThread.GetInstance();

        mThread.GoToPvpDuel();
        AssetManager.PlayClickSFX();
    }
}
