/*
 * Runs the mini-event scene. On load it asks the server for the event status, stores the event ID,
 * the milestone rewards and the point total, and then sets up the panel for the event type. The
 * exchange flow sends every held event item to the server. It then removes those items locally,
 * stores the new point total and shows a popup whose close reloads the scene. A shared countdown
 * (backCounter) blocks the back action for a short time after panels appear. bSubmitting stops a
 * second exchange while one request is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class MiniEventSceneScript : MonoBehaviour {
    /// <summary>
    /// Points for the last milestone. The progress bar and the points text use MAX_REWARD_POINTS +
    /// 1000 (6000) as their full scale, so the bar is not full at this milestone.
    /// </summary>
    public const int MAX_REWARD_POINTS = 5000;
	/// <summary>
	/// Event type codes. The notice button and point markers switch on these, and GetEventItemID
	/// maps each one to its item ID.
	/// </summary>
	public const int MINI_EVENT_TYPE_GET_HEROES = 0;
	public const int MINI_EVENT_TYPE_MISSIONS = 1;
    public const int MINI_EVENT_TYPE_TOOLS = 2;
    public const int MINI_EVENT_TYPE_BUILDERS = 3;
    public const int MINI_EVENT_TYPE_RADIO_CALLS = 4;

    public Image tiledBg;
	public Text eventNameText;
	public Text totalEventPointsText;
	public Text totalEventItemsText;
	public Text exchangeListTotalItemsText;
	public Text totalGemsText;
	public Text exchangePanelTimeLeftLabel;

	/// <summary>
	/// Holds the keys r0, r1 and r2, each a reward string for one point marker, read from the
	/// status response's "mepr" field.
	/// </summary>
	public JSONClass progressRewards;
	public int eventPoints;

	public GameObject eventGetHeroesExchangePanel;
    public GameObject eventMissionsExchangePanel;
    public GameObject eventToolsExchangePanel;
    public GameObject eventBuildersExchangePanel;
    public GameObject eventRadioCallsExchangePanel;
	public MiniEventPointMarkerScript pointMarker1;
	public MiniEventPointMarkerScript pointMarker2;
	public MiniEventPointMarkerScript pointMarker3;
	public Image pointsBarProgress;
	public Image eventItemImage;
	public Image topBarPointsIcon;
	public Image topBarEventItemIcon;
    public Animator progressBarAnimator;
	public GameObject ongoingEventPanel;
	public GameObject completedEventPanel;

	private MainThread mainThread;
	private int miniEventID;
	private bool bSubmitting;
	private float elapsedCounter;
	private bool bEventComplete;
    /// <summary>
    /// OnBack does nothing while this is positive. It starts at 0.5 s, is set back to 0.5 s each
    /// time the exchange panel is shown, and is set to 0 on a load error so that the error popup
    /// can close the scene at once.
    /// </summary>
    private float backCounter = 0.5f;

	/// <summary>
	/// Refresh runs here before any server data arrives, so eventPoints is still 0 and the bar
	/// shows its minimum fill until the status reply comes in.
	/// </summary>
	void Awake(){
		mainThread = MainThread.GetInstance ();
		Refresh ();
	}

	void Start(){
		Initialize ();
	}

	/// <summary>
	/// Sends the player's id and token to the status endpoint. The reply is handled by
	/// OnInitializeSuccess, or by OnInitializeError if the request fails.
	/// </summary>
	public void Initialize(){
		mainThread.ShowNowLoading ();
		GameDataScript gs = GameDataScript.GetInstance ();
		Dictionary<string, string> formData = new Dictionary<string, string> ();
		formData.Add ("id", gs.GetPData ("_id"));
		formData.Add ("t", gs.GetPData ("_token"));
        gs.POST("https://game-server.example/cotd/me_status.php", formData, new GameDataScript.HttpCallbackDelegate(OnInitializeSuccess), new GameDataScript.HttpCallbackDelegate(OnInitializeError));
	}

	/// <summary>
	/// An empty body is treated as a connection failure. Otherwise the JSON fields are read,
	/// including st, u, ur, meid, mepr and p.
	/// </summary>
	private void OnInitializeSuccess(WWW www){
		string resultData = www.text.Trim();
		if (resultData == string.Empty) {
			OnInitializeError (null);
			return;
		}
		JSONClass returnData = JSONNode.Parse (resultData).AsObject;
		double serverTime = double.Parse (returnData["st"].Value);
		double now = MathLibrary.GetNowInSeconds ();
		string username = returnData ["u"].Value;

		mainThread.SetUsername (username);

		// Only sets the unclaimed-rewards flag to true. A zero count does not clear a flag that is
		// already set.
		bool bHasUnclaimedRewards = (int.Parse (returnData ["ur"].Value) > 0);
		if (bHasUnclaimedRewards) {
			mainThread.SetHasUnclaimedRewards (true);
		}

		this.miniEventID = int.Parse (returnData ["meid"].Value);
		// An event ID below 1 means there is no running event. The loading indicator is hidden and
		// a popup is shown whose close calls OnBack, still subject to the backCounter guard.
		if (miniEventID < 1) {
			Refresh ();
			mainThread.HideNowLoading ();
            AssetManager a = AssetManager.GetInstance ();
            NotificationData notifData = new NotificationData (NotificationData.TYPE_ERROR, "CONNECTION ERROR", a.iconMonsterPower, a.failQuest2Photo, "THIS EVENT IS OVER", "Come back later for more events and rewards!");
            BasicPopupScript popup = MainThread.MakeNotificationPopup (notifData);
            popup.transform.SetParent (this.gameObject.transform);
            popup.gameObject.SetActive (true);
            popup.Show(new BasicPopupScript.BasicPopupCallback(OnBack), null);
            return;
		}

		// "mepr" holds JSON text inside a string value, so it is parsed a second time to get the
		// reward object.
		this.progressRewards = JSONNode.Parse (returnData ["mepr"].Value).AsObject;
        double dateStarted = double.Parse(returnData["ds"].Value);
        double duration = double.Parse(returnData["d"].Value);
        this.eventPoints = int.Parse(returnData["p"].Value);
        // Decides whether ShowExchangePanel shows the ongoing panel or the completed panel.
        bEventComplete = this.eventPoints >= MAX_REWARD_POINTS;
		// eventPoints must be set before Refresh, and progressRewards must be set before
		// ShowExchangePanel, because ShowExchangePanel reads r0–r2 from it.
		Refresh ();
		ShowExchangePanel ();
		mainThread.SaveData ();
		mainThread.HideNowLoading ();
		progressBarAnimator.gameObject.SetActive (true);
		this.progressBarAnimator.Play ("progressBarIntro");
	}

	private void OnInitializeError(WWW data){
		backCounter = 0;
		mainThread.HideNowLoading ();
		AssetManager.PlayClickAltSFX ();
		AssetManager a = AssetManager.GetInstance ();
		NotificationData notifData = new NotificationData (NotificationData.TYPE_ERROR, "CONNECTION ERROR", a.iconMonsterPower, a.failQuest2Photo, "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
		BasicPopupScript popup = MainThread.MakeNotificationPopup (notifData);
		popup.transform.SetParent (this.gameObject.transform);
		popup.gameObject.SetActive (true);
		popup.Show(new BasicPopupScript.BasicPopupCallback(OnBack), null);
	}

	/// <summary>
	/// Counts the back-guard timer down toward zero. It also refreshes the expiry label roughly
	/// once a second, whether or not an event is loaded.
	/// </summary>
	void Update () {
        if (backCounter > 0)
        {
            backCounter -= UnityEngine.Time.deltaTime;
        }
        elapsedCounter += UnityEngine.Time.deltaTime;
		if(elapsedCounter > 1){
			elapsedCounter = 0;
			RefreshExpiryTime ();
		}
	}

	/// <summary>
	/// The label is written only while time remains. Once the time reaches zero, the last text
	/// shown stays on screen.
	/// </summary>
	private void RefreshExpiryTime(){
		double dateStarted = MainThread.GetInstance ().GetMiniEventDateStart ();
		double now = MathLibrary.GetNowInSeconds ();
		double secondsLeft = MainThread.GetInstance().GetMiniEventTimeLeft();
		if (secondsLeft > 0) {
			exchangePanelTimeLeftLabel.text = "ENDS IN " + MainThread.formatBigTime(secondsLeft, true);
		}
	}

	/// <summary>
	/// The event item count is rounded up before display, so 2.3 items shows as 3.
	/// </summary>
	private void Refresh(){
        int eventItemID = GetEventItemID(mainThread.GetMiniEventType());
        double eventItemQty = Math.Ceiling(mainThread.GetItemQty(eventItemID));
        // The points text is capped at 6000, so any total above that shows as 6000.
        totalEventPointsText.text = "" + MainThread.formatLongCurrency(Mathf.Min(MAX_REWARD_POINTS + 1000f, eventPoints));
        totalEventItemsText.text = "" + MainThread.formatLongCurrency(eventItemQty);
		exchangeListTotalItemsText.text = totalEventItemsText.text;
		totalGemsText.text = MainThread.formatShortCurrency(mainThread.GetGems());
        // Fill is points / 6000, clamped to the range 0.01–1. For example, 2500 points gives about
        // 0.42, and 0 points still gives 0.01, so the bar is never completely empty.
        pointsBarProgress.fillAmount = Mathf.Max(0.01f, Mathf.Min(1, eventPoints / (MAX_REWARD_POINTS + 1000f)));
        // The milestones are 1000, 2500 and MAX_REWARD_POINTS. Each marker is checked as soon as
        // the player's points reach its threshold.
        pointMarker1.SetIsRedeemed(eventPoints >= 1000);
        pointMarker2.SetIsRedeemed(eventPoints >= 2500);
        pointMarker3.SetIsRedeemed(eventPoints >= MAX_REWARD_POINTS);
        RefreshExpiryTime ();
	}

	public void OnBack(){
        if (backCounter > 0)
        {
            return;
        }
        GoToRooms ();
		AssetManager.PlayClickSFX ();
	}

	public void GoToRooms(){
		Cleanup ();
		MainThread.GetInstance ().GoToRoom ();
	}

    /// <summary>
    /// Calls the static Cleanup on both item classes. GoToRooms and Reload run this before they
    /// leave or reopen the scene.
    /// </summary>
    public void Cleanup()
    {
        PvpRewardInfoItem.Cleanup();
        PvpLeaderboardItem.Cleanup();
    }

    /// <summary>
    /// Used as the close callback of both exchange-success popups. It asks MainThread to open the
    /// mini-event scene again.
    /// </summary>
    public void Reload()
    {
        Cleanup();
        AssetManager.PlayClickSFX();
        MainThread.GetInstance().GoToMiniEvent();
    }

    /// <summary>
    /// Any unknown event type falls through to the radio-calls setup through the default label.
    /// Only the matching exchange panel is switched on; the others are not switched off here.
    /// </summary>
    private void ShowExchangePanel(){
        backCounter = 0.5f;
        AssetManager a = AssetManager.GetInstance ();
		switch (mainThread.GetMiniEventType()) {
            case MINI_EVENT_TYPE_GET_HEROES: 
			eventNameText.text = "FIND HEROES MINI-EVENT";
			eventItemImage.sprite = a.iconMiniEventItem1;
			topBarPointsIcon.sprite = a.iconMiniEventPoints1;
			topBarEventItemIcon.sprite = a.iconMiniEventItem1;
			tiledBg.color = MathLibrary.HexToColor ("58FFD6FF");
			eventGetHeroesExchangePanel.SetActive (true);
			break;
            case MINI_EVENT_TYPE_MISSIONS: 
			eventNameText.text = "MISSIONS MINI-EVENT";
			eventItemImage.sprite = a.iconMiniEventItem2;
			topBarPointsIcon.sprite = a.iconMiniEventPoints2;
			topBarEventItemIcon.sprite = a.iconMiniEventItem2;
			tiledBg.color = MathLibrary.HexToColor ("FFDB0FFF");
			eventMissionsExchangePanel.SetActive (true);
			break;
            case MINI_EVENT_TYPE_TOOLS:
                eventNameText.text = "FIND TOOLS MINI-EVENT";
                eventItemImage.sprite = a.iconMiniEventItem3;
                topBarPointsIcon.sprite = a.iconMiniEventPoints3;
                topBarEventItemIcon.sprite = a.iconMiniEventItem3;
                tiledBg.color = MathLibrary.HexToColor("FFAE00FF");
                eventToolsExchangePanel.SetActive(true);
                break;
            case MINI_EVENT_TYPE_BUILDERS:
                eventNameText.text = "REBUILD MINI-EVENT";
                eventItemImage.sprite = a.iconMiniEventItem4;
                topBarPointsIcon.sprite = a.iconMiniEventPoints4;
                topBarEventItemIcon.sprite = a.iconMiniEventItem4;
                tiledBg.color = MathLibrary.HexToColor("CCFF00FF");
                eventBuildersExchangePanel.SetActive(true);
                break;
            case MINI_EVENT_TYPE_RADIO_CALLS:
            default:
                eventNameText.text = "RADIO CALLS MINI-EVENT";
                eventItemImage.sprite = a.iconMiniEventItem5;
                topBarPointsIcon.sprite = a.iconMiniEventPoints5;
                topBarEventItemIcon.sprite = a.iconMiniEventItem5;
                tiledBg.color = MathLibrary.HexToColor("FF58E6FF");
                eventRadioCallsExchangePanel.SetActive(true);
                break;
        }
		// The ongoing and completed panels are exclusive, and bEventComplete chooses which one
		// shows.
		ongoingEventPanel.SetActive (!bEventComplete);
		completedEventPanel.SetActive (bEventComplete);
        this.pointMarker1.SetData(mainThread.GetMiniEventType(), this.progressRewards["r0"].Value);
        this.pointMarker2.SetData(mainThread.GetMiniEventType(), this.progressRewards["r1"].Value);
        this.pointMarker3.SetData(mainThread.GetMiniEventType(), this.progressRewards["r2"].Value);
    }

    /// <summary>
    /// Maps each event type to its item ID, 10001–10005. An unknown type maps to 10005, the same as
    /// radio calls, which matches ShowExchangePanel's default.
    /// </summary>
    public static int GetEventItemID(int miniEventType)
    {
        switch (miniEventType)
        {
            case MINI_EVENT_TYPE_GET_HEROES: return 10001;
            case MINI_EVENT_TYPE_MISSIONS: return 10002;
            case MINI_EVENT_TYPE_TOOLS: return 10003;
            case MINI_EVENT_TYPE_BUILDERS: return 10004;
            case MINI_EVENT_TYPE_RADIO_CALLS: 
            default:
                return 10005;
        }
    }

    /// <summary>
    /// Sends the whole held amount in one request, rounded up (2.3 becomes 3). Only an amount below
    /// 1 after rounding, meaning zero or negative, is refused.
    /// </summary>
    public void OnExchangeItems(){
		if (bSubmitting)
			return;
        int eventItemID = GetEventItemID(mainThread.GetMiniEventType());
        double eventItemQty = Math.Ceiling(mainThread.GetItemQty(eventItemID));
        if (eventItemQty < 1)
        {
            mainThread.ShowError("EXCHANGE ERROR", "NOT ENOUGH EVENT ITEMS", "You don't have enough " + ItemDB.GetInstance().GetItemData(eventItemID).name.ToUpper() + " to exchange. Collect more to redeem your rewards!");
            return;
        }
        mainThread.ShowNowLoading ();
		// The flag is set before the POST and cleared on every result path: the server-error
		// branch, a success, and OnExchangeError.
		bSubmitting = true;
		GameDataScript gs = GameDataScript.GetInstance ();
		Dictionary<string, string> formData = new Dictionary<string, string> ();
		formData.Add ("id", gs.GetPData ("_id"));
		formData.Add ("t", gs.GetPData ("_token"));
		formData.Add ("meid", "" + miniEventID);
        formData.Add("noi", "" + eventItemQty);
        gs.POST("https://game-server.example/cotd/me_exchange.php", formData, new GameDataScript.HttpCallbackDelegate(OnExchangeSuccess), new GameDataScript.HttpCallbackDelegate(OnExchangeError));
	}

	/// <summary>
	/// An empty body goes to OnExchangeError. A non-empty "error" field shows that message and
	/// keeps the item count unchanged.
	/// </summary>
	private void OnExchangeSuccess(WWW www){
		mainThread.HideNowLoading ();
		string resultData = www.text.Trim();
		if (resultData == string.Empty) {
			OnExchangeError (null);
			return;
		}
		JSONClass returnData = JSONNode.Parse (resultData).AsObject;
		if (!returnData["error"].Value.Equals(string.Empty)) {
			bSubmitting = false;
			mainThread.ShowError("EXCHANGE ERROR", "FAILED TO EXCHANGE ITEMS", returnData ["error"].Value);
			return;
		}

        int eventItemID = GetEventItemID(mainThread.GetMiniEventType());
        double eventItemQty = Math.Ceiling(mainThread.GetItemQty(eventItemID));
        // Removes the event items locally by adding the negated, rounded-up count as read at this
        // moment.
        mainThread.AddItem(eventItemID, -eventItemQty);
        // "p" is the new point total, "pe" is the points earned by this exchange, and "ur" reports
        // unclaimed milestone rewards.
        int newPoints = int.Parse (returnData ["p"].Value);
        this.eventPoints = newPoints;
		int earnedPoints = int.Parse (returnData ["pe"].Value);
		bool bHasUnclaimedRewards = (int.Parse (returnData ["ur"].Value) > 0);
		bSubmitting = false;
		AssetManager a = AssetManager.GetInstance ();
		AssetManager.PlayAchievementSFX ();
		// The two branches differ only in their popup text and image. Both reload the scene on
		// close. Refresh below updates the counts while the popup is open.
		if (bHasUnclaimedRewards) {
			mainThread.SetHasUnclaimedRewards (true);
			NotificationData notifData = new NotificationData (NotificationData.TYPE_DEFAULT, "EXCHANGE SUCCESS", a.iconSuccess, a.newRoomPhoto, "YOU HAVE UNCLAIMED REWARDS!", "You have reached a milestone! Your rewards should show up in your inbox!");
			BasicPopupScript popup = MainThread.MakeNotificationPopup (notifData);
			popup.transform.SetParent (this.gameObject.transform);
			popup.gameObject.SetActive (true);
			popup.Show(new BasicPopupScript.BasicPopupCallback(Reload), null);
		} else {
			NotificationData notifData = new NotificationData (NotificationData.TYPE_DEFAULT, "EXCHANGE SUCCESS", a.iconSuccess, a.startQuestPhoto, "EARNED " + MainThread.formatLongCurrency (earnedPoints) + " REWARD POINTS!", "Keep on collecting more items and exchange them for awesome rewards!");
			BasicPopupScript popup = MainThread.MakeNotificationPopup (notifData);
			popup.transform.SetParent (this.gameObject.transform);
			popup.gameObject.SetActive (true);
			popup.Show(new BasicPopupScript.BasicPopupCallback(Reload), null);
		}
		Refresh ();
	}

	/// <summary>
	/// Clears the submit guard so the player can try the exchange again.
	/// </summary>
	private void OnExchangeError(WWW data){
		bSubmitting = false;
		mainThread.HideNowLoading ();
		mainThread.ShowError ("EXCHANGE ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}
}
