/*
 * Drives the gather event scene: on start it asks the server for the player's event status, then
 * shows either the title panel (no event, or not yet joined) or the exchange panel (joined). A
 * state field and a back-press cooldown decide what the back action does. A once-per-second
 * refresh keeps points, items, energy and the time-left label current from MainThread. Pooled
 * reward and leaderboard items are created in Awake and are returned through Cleanup before the
 * scene is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GatherEventSceneScript : MonoBehaviour
{
	/// <summary>
	/// Values of state: OnBack leaves the scene in the first two and returns to the exchange panel
	/// in the third.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_DEFAULT = 1;
	public const int STATE_SHOWING_REWARDS = 2;

	public Text totalEventPointsText;
	public Text totalEventItemsText;
	public Text exchangeListTotalItemsText;
	public Text nextEnergyCounterText;
	public Text energyText;
	public Text titlePanelTimeLeftLabel;
	public Text exchangePanelTimeLeftLabel;

	/// <summary>
	/// Filled from the "gepr" value, which arrives as a JSON string and is parsed a second time.
	/// </summary>
	public SimpleJSON.JSONClass progressRanks; //final rankings

	public GatherEventExchangePanelScript exchangePanel;
	public GatherEventTitleScript titlePanel;
	public GatherEventRewardsListScript rewardsListPanels;

	public int state;
	public int eventPoints;

	public Image exhangePanelButton;
	public Image progressionRewardsButton;
	public Sprite enabledTopListMenuButton;
	public Sprite disabledTopListMenuButton;

	private MainThread mainThread;
	/// <summary>
	/// Seconds since the last Refresh; Update resets it once it passes one second.
	/// </summary>
	private float elapsedCounter;
	
	/// <summary>
	/// OnBack does nothing while this is positive; ShowExchangePanel sets it back to 0.5 and
	/// OnInitializeError clears it.
	/// </summary>
	private float backCounter = 0.5f; //counter to guard against spamming back

	private void Awake()
	{
		//Make pool
		PvpRewardInfoItem.InitPool();
		PvpLeaderboardItem.InitPool();

		// mainThread must be set before Refresh, which reads energy and item counts from it;
		// running Refresh here fills the labels before the server reply arrives.
		mainThread = MainThread.GetInstance();
		Refresh();
	}

	private void Start()
	{
		Initialize ();
	}

	public void Initialize()
	{
		// The loading overlay stays up until OnInitializeSuccess or OnInitializeError hides it.
		mainThread.ShowNowLoading();

		//Get leaderboards and progress data
		GameDataScript script = GameDataScript.GetInstance ();
		
		// The request carries the stored "_id" and "_token" player values; a reply goes to
		// OnInitializeSuccess and a failed request to OnInitializeError.
		Dictionary<string,string> parameters = new Dictionary<string, string> ();
		parameters.Add("id", script.GetPData("_id"));
		parameters.Add("t", script.GetPData("_token"));
		
		script.POST("https://game-server.example/cotd/ge_status.php", parameters, OnInitializeSuccess, OnInitializeError);
	}

	private void OnInitializeSuccess(WWW www)
	{
		string text = www.text.Trim();
		
		// A blank reply takes the same path as a failed request.
		if(text == string.Empty)
		{
			OnInitializeError(null);
			return;
		}

		SimpleJSON.JSONClass obj = SimpleJSON.JSONNode.Parse (text).AsObject;

		// The "st" value is only handed on to the title panel, which combines it with the local
		// clock to convert the event start.
		double serverTime = double.Parse(obj["st"].Value);
		double systemT = MathLibrary.GetNowInSeconds ();

		string username = obj["u"].Value;
		mainThread.SetUsername (username);

		int unclaimedRewardsCount = int.Parse (obj ["ur"].Value);
		bool hasUnclaimedRewards = unclaimedRewardsCount > 0;
		// The flag is only set here, never cleared, so a zero count leaves MainThread's earlier
		// value as it was.
		if( hasUnclaimedRewards )
		{
			mainThread.SetHasUnclaimedRewards(true);
		}

		int gatherEventID = int.Parse (obj ["geid"].Value);
		// An event ID below 1 shows the title panel's coming-soon view, and the rest of the reply
		// is not read.
		if( gatherEventID < 1 )
		{
			//Show in title screen.
			Refresh();
			titlePanel.SetComingSoonData();
			titlePanel.Show();
			
			mainThread.HideNowLoading();
			return;
		}

		progressRanks = SimpleJSON.JSONNode.Parse (obj ["gepr"].Value).AsObject;
		
		double dateStart = double.Parse(obj["ds"].Value);
		double duration = double.Parse (obj ["d"].Value);
		
		// Any "j" value above 0 counts as joined.
		bool joined = int.Parse (obj ["j"].Value) > 0;
		eventPoints = int.Parse (obj ["p"].Value);

		// SetData also stores the converted start on MainThread before either branch below calls
		// Refresh.
		titlePanel.SetData(username, gatherEventID, serverTime, dateStart, duration);
		rewardsListPanels.SetGatherEventID(gatherEventID);
		
		exchangePanel.SetGatherEventID(gatherEventID);

		// Not joined shows the title panel, whose join button sends the join request; joined shows
		// the exchange panel and then saves MainThread's data.
		if( !joined )
		{
			//Show in title screen.
			Refresh();
			titlePanel.Show();
		}
		else
		{
			Refresh();
			ShowExchangePanel();
			mainThread.SaveData();
		}

		mainThread.HideNowLoading();
	}


	/// <summary>
	/// Clears the back cooldown so that OnBack, which the popup calls on close, is not blocked.
	/// </summary>
	private void OnInitializeError(WWW data)
	{
		//Go back to lobby
		backCounter = 0;

		mainThread.HideNowLoading();
		AssetManager.PlayClickAltSFX();
		
		AssetManager assetManager = AssetManager.GetInstance();
		NotificationData notifData = new NotificationData(NotificationData.TYPE_ERROR, "CONNECTION ERROR", assetManager.iconMonsterPower, assetManager.failQuest2Photo, "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
		BasicPopupScript popup = MainThread.MakeNotificationPopup(notifData);
		// The popup is parented to this scene's object.
		popup.transform.SetParent(this.gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(OnBack, null);
	}

	private void Update()
	{
		// Any exception from the counters or Refresh is caught and dropped, so later frames keep
		// running.
		try
		{
			//disable back button for a bit
			if (backCounter > 0)
			{
				backCounter -= Time.deltaTime;
			}

			elapsedCounter += Time.deltaTime;

			// Refresh runs about once per second, not every frame.
			if (elapsedCounter > 1.0f)
			{
				elapsedCounter = 0;
				Refresh();
			}
		}
		catch(Exception)
		{
		}
	}

	private void Refresh()
	{
		totalEventPointsText.text = "" + MainThread.formatLongCurrency(eventPoints);
		totalEventItemsText.text = "" + MainThread.formatLongCurrency(mainThread.GetItemQty(10000));
		// The exchange list copies the already formatted text instead of formatting it again.
		exchangeListTotalItemsText.text = totalEventItemsText.text;

		energyText.text = "" + mainThread.GetEnergy() +"/"+ mainThread.GetMaxEnergy();

		// Example: 3 of 5 energy shows "3/5" with a countdown to the next point; 5 of 5 shows
		// "MAXED OUT".
		if (mainThread.GetEnergy() >= mainThread.GetMaxEnergy())
		{
			nextEnergyCounterText.text = "MAXED OUT";
		}
		else
		{
			nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
		}

		//Gather event time left
		double localDateStart = mainThread.GetGatherEventDateStart();
		double localCurrentTime = MathLibrary.GetNowInSeconds();
		
		double gatherEventTimeLeft = mainThread.GetGatherEventTimeLeft();
		// With no time left the label is not updated and keeps its last text.
		if( gatherEventTimeLeft > 0 )
		{
			exchangePanelTimeLeftLabel.text = "ENDS IN " + MainThread.formatBigTime(gatherEventTimeLeft, true);
		}
	}

	public void OnBack()
	{
		// Presses during the cooldown are dropped, so a burst of presses right after a panel
		// change does nothing.
		if (backCounter > 0)
		{
			return;
		}

		switch( state )
		{
		case STATE_INIT:
		case STATE_DEFAULT:
			GoToRooms();
			break;
		
		case STATE_SHOWING_REWARDS:
			ShowExchangePanel();

			rewardsListPanels.Cleanup();	//save space			
			break;
		}

		AssetManager.PlayClickSFX();
	}

	public void OnGoToExchangePanel()
	{
		ShowExchangePanel();
		rewardsListPanels.Cleanup(); //save space
	}

    public void GoToRooms()
	{
        // Pooled items are returned before the room change.
        Cleanup();

        MainThread.GetInstance().GoToRoom();
    }

	public void Cleanup()
	{
		//Return pooled items to pool
		PvpRewardInfoItem.Cleanup();
		PvpLeaderboardItem.Cleanup();
	}

	public void Reload()
	{
		// Pooled items are returned before MainThread is asked for the gather event again; the
		// title panel calls this after a successful join.
		Cleanup();
		
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToGatherEvent ();
	}

	private void ShowExchangePanel()
	{
		// Already showing: returns early, so the cooldown and the panel's Show are not restarted.
		if (this.state == STATE_DEFAULT)
		{
			return;
		}

		//update buttons
		exhangePanelButton.sprite = enabledTopListMenuButton;
		progressionRewardsButton.sprite = disabledTopListMenuButton;

		// Starts a new back cooldown after the switch.
		backCounter = 0.5f;
		state = STATE_DEFAULT;
		exchangePanel.gameObject.SetActive(true);
		titlePanel.gameObject.SetActive(false);
		rewardsListPanels.gameObject.SetActive(false);
		exchangePanel.Show();
	}

	public void OnShowProgressionRewards()
	{	
		// Only the tab sprites are swapped here; state is left unchanged.
		rewardsListPanels.OnShowProgressRewards();

		exhangePanelButton.sprite = disabledTopListMenuButton;
		progressionRewardsButton.sprite = enabledTopListMenuButton;
	}
}
