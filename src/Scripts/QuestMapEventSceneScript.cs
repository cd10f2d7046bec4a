/*
 * Runs the quest map event screen, where the player spends move tokens to walk a marker along a
 * looping map of MAX_NODES nodes. Start posts a status request; the reply sets the event ID,
 * points, cleared-node count and token balance, and an event ID below 1 closes the screen through
 * a popup. OnAdvance posts a move, and its reply overwrites those counts. MoveMarkerTo then tweens
 * the marker to the next node; when the tween finishes, the screen shows the points earned, a
 * random reward on every fifth node, or a map-cleared popup at each full lap. The state field and
 * backCounter decide what OnBack does and debounce it, and bMovingForward blocks overlapping
 * moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using SimpleJSON;


public class QuestMapEventSceneScript : MonoBehaviour 
{
	/// <summary>
	/// Screen states read by OnBack: INIT and DEFAULT leave the scene, the other two return to the
	/// main panel.
	/// </summary>
	public const int STATE_INIT 			= 0;

	public const int STATE_DEFAULT			= 1;
	public const int STATE_SHOWING_REWARDS 	= 2;
	public const int STATE_INSTRUCTIONS	 	= 3;

	public const int MAP_HEIGHT			= 2100;

	/// <summary>
	/// Nodes per lap; lookups need node1 through node71 (MAX_NODES + 1), the last used as the end
	/// node each lap walks to.
	/// </summary>
	public const int MAX_NODES			= 70;

	/// <summary>
	/// Cost step per node into the current lap, used by GetCurrentCost.
	/// </summary>
	public const int COST_PER_MOVE_INCREMENT = 5;

	/// <summary>
	/// Map nodes keyed by GameObject name, filled once in Awake.
	/// </summary>
	private Dictionary<string, GameObject> nodes = new Dictionary<string, GameObject>();

	public Text totalEventPointsText;
	public Text totalEventTokensText;
	public Text totalNodesClearedText;

	public Text timeLeftText;

	public JSONClass progressRanks;

	public QuestMapEventRewardsListScript rewardsListPanels;

	private MainThread mainThread;

	public int state;

	public int eventPoints;

	public GameObject mainPanel;
	public GameObject instructionsPanel;

	public GameObject mapMarker;
	public ScrollRect mainPanelScrollRect;

	public Text moveTokenCostText;
	
	private float elapsedCounter;
	/// <summary>
	/// Debounce for OnBack: while positive, back presses are ignored; it counts down in Update and
	/// starts at half a second, so a tap right after load does nothing.
	/// </summary>
	private float backCounter = 0.5f;

	private int nodesCleared;
	private int moveTokens;

	private TweenHandler mainPanelTweenHandler;
	private TweenHandler instructionsPanelTweenHandler;

	private TweenHandler mapMarkerTweenHandler;

	private int questMapEventID;
	/// <summary>
	/// Set while a move request is pending or the marker is tweening; cleared on completion, on a
	/// server error or on a connection error.
	/// </summary>
	private bool bMovingForward;

	/// <summary>
	/// Points from the last move, shown by OnMoveMarkerComplete.
	/// </summary>
	private int pointsEarned;
		
	void Awake()
	{
		mainPanelTweenHandler 		= new TweenHandler(mainPanel);
		instructionsPanelTweenHandler = new TweenHandler(instructionsPanel);

		mapMarkerTweenHandler = new TweenHandler(mapMarker);

		GameObject[] foundNodes = GameObject.FindGameObjectsWithTag("QuestMapNode");
		
		for (int i=0; i<foundNodes.Length; i++)
		{
			// Node names must be unique, because a duplicate name makes Dictionary.Add throw.
			nodes.Add(foundNodes[i].name, foundNodes[i]);
		}

		PvpRewardInfoItem		.InitPool();
		PvpLeaderboardItem		.InitPool();

		// mainThread must be assigned before Refresh, which reads the event time from it; Awake
		// runs before Start, so default counts show until the status reply arrives.
		mainThread = MainThread.GetInstance();
		Refresh();
	}

	void FixedUpdate() 
	{
		if(mainPanelTweenHandler != null)
		{
			mainPanelTweenHandler.FixedUpdate();
		}
		
		if(instructionsPanelTweenHandler != null)
		{
			instructionsPanelTweenHandler.FixedUpdate();
		}

		if(mapMarkerTweenHandler != null)
		{
			mapMarkerTweenHandler.FixedUpdate();
		}
	}

	void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		mainThread.ShowNowLoading();
		
		GameDataScript gameDataScript = GameDataScript.GetInstance();

		Dictionary<string, string> values = new Dictionary<string, string>();
		// The stored player ID and token authenticate the request; the reply goes to
		// OnInitializeSuccess or OnInitializeError.
		values.Add("id"								, gameDataScript.GetPData("_id"));
		values.Add("t"								, gameDataScript.GetPData("_token"));
		
		gameDataScript.POST("https://game-server.example/cotd/qme_status.php", values, OnInitializeSuccess, OnInitializeError);
	}

	private void OnInitializeSuccess(WWW www)
	{
		string dataString = www.text.Trim();
		
		// An empty body is treated like a failed request.
		if(dataString == string.Empty)
		{
			OnInitializeError(null);
			return;
		}
		
		// Fields are read with Int32.Parse and Double.Parse, so a missing or non-numeric field
		// throws and the rest of the setup is skipped.
		JSONClass data = JSON.Parse(dataString).AsObject;
		
		double t = Double.Parse(data["st"].Value);
		double timeDiff = t - MathLibrary.GetNowInSeconds();
		
		string username = data["u"].Value;
		mainThread.SetUsername(username);

		bool hasRewards = (Int32.Parse(data["ur"].Value) > 0);
		if(hasRewards)
		{
			mainThread.SetHasUnclaimedRewards(true);
		}

		questMapEventID = Int32.Parse(data["qmeid"].Value);

		// An ID below 1 means no running event; the popup is shown with OnBack as its callback.
		if(questMapEventID < 1)
		{
			mainThread.HideNowLoading();
			AssetManager.PlayClickAltSFX();
			
			AssetManager assetManager = AssetManager.GetInstance();
			NotificationData notificationData = new NotificationData(NotificationData.TYPE_ERROR, "EVENT IS OVER", 
																	 assetManager.iconMonsterPower, assetManager.failQuest2Photo, 
																	 "EVENT HAS ENDED", "This event has already ended.");
			BasicPopupScript popup = MainThread.MakeNotificationPopup(notificationData);
			popup.transform.SetParent(gameObject.transform);
			popup.gameObject.SetActive(true);
			popup.Show(OnBack, null);

			return;
		}

		// The qmepr field holds JSON text, so it is parsed a second time to get an object.
		progressRanks = JSON.Parse(data["qmepr"].Value).AsObject;

		double dateStart = Double.Parse(data["ds"].Value);
		double duration = Double.Parse(data["d"].Value);

		bool isJoined = (Int32.Parse(data["j"].Value) > 0);

		eventPoints = Int32.Parse(data["p"].Value);
		nodesCleared = Int32.Parse(data["n"].Value);
		moveTokens = Int32.Parse(data["t"].Value);
		
		rewardsListPanels.SetQuestMapEventID(questMapEventID);

		// Refresh redraws the counters, RefreshMarker snaps the marker to the current node and
		// ShowMainPanel slides the panel in.
		Refresh();
		RefreshMarker();
		ShowMainPanel();
		mainThread.SaveData();

		mainThread.HideNowLoading();
	}

	private void OnInitializeError(WWW data)
	{
		// Zeroing the debounce lets the popup's OnBack callback act at once; state is still INIT
		// here, so OnBack goes to the rooms.
		backCounter = 0;
		
		mainThread.HideNowLoading();
		AssetManager.PlayClickAltSFX();
		
		AssetManager assetManager = AssetManager.GetInstance();
		NotificationData notificationData = new NotificationData(NotificationData.TYPE_ERROR, "CONNECTION ERROR", 
																 assetManager.iconMonsterPower, assetManager.failQuest2Photo, 
																 "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
		BasicPopupScript popup = MainThread.MakeNotificationPopup(notificationData);
		popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(OnBack, null);
	}

	void Update () 
	{
		try
		{
		if(backCounter > 0)
		{
			backCounter -= Time.deltaTime;
		}
		
		elapsedCounter += Time.deltaTime;
		// Counters and time left are redrawn about once a second.
		if(elapsedCounter > 1)
		{
			elapsedCounter = 0;
			Refresh();
		}
		}
		catch(Exception e)
		{
			
		}
	}

	private int GetCurrentCost()
	{
		// Cost rises by 5 per node within a lap and resets each lap: 0 cleared costs 5, 69 costs
		// 350, and 70 costs 5 again.
		return ( (1 + nodesCleared % MAX_NODES) * COST_PER_MOVE_INCREMENT);
	}

	private void Refresh()
	{
		totalEventPointsText.text = "" + MainThread.formatLongCurrency(eventPoints);
		totalNodesClearedText.text = "" + MainThread.formatLongCurrency(nodesCleared);
		totalEventTokensText.text = "" + MainThread.formatLongCurrency(moveTokens);

		moveTokenCostText.text = "" + GetCurrentCost();

		double dateStart = mainThread.GetQuestMapEventDateStart();
		double nowSec = MathLibrary.GetNowInSeconds();

		double timeLeft = mainThread.GetQuestMapEventTimeLeft();
		// At zero or below, the label keeps its last value.
		if(timeLeft > 0)
		{
			timeLeftText.text = MainThread.formatBigTime(timeLeft);
		}
	}

	public void OnBack()
	{
		// Presses within the debounce window are dropped without a sound.
		if(backCounter > 0)
		{
			return;
		}

		switch(state)
		{
			case STATE_INIT:
			case STATE_DEFAULT:

				GoToRooms();

				break;

			case STATE_SHOWING_REWARDS:
			case STATE_INSTRUCTIONS:

				ShowMainPanel();
				rewardsListPanels.Cleanup();

				break;
		}

		AssetManager.PlayClickSFX();
	}

	public void OnGoToMainPanel()
	{
		ShowMainPanel();
		rewardsListPanels.Cleanup();
	}

	public void GoToRooms()
	{
		// Returns the pooled PvP items before the scene changes.
		Cleanup();
		MainThread.GetInstance().GoToRoom();
	}

	public void Cleanup()
	{
		PvpRewardInfoItem		.Cleanup();
		PvpLeaderboardItem		.Cleanup();
	}

	public void Reload()
	{
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToQuestMapEvent();
	}

	private void ShowMainPanel()
	{
		// Already on the main panel: nothing happens, and the debounce is not restarted.
		if(state == STATE_DEFAULT)
		{
			return;
		}

		// Restarting the debounce ignores another back press for half a second after switching
		// panels.
		backCounter = 0.5f;

		state = STATE_DEFAULT;

		instructionsPanel			.gameObject.SetActive(false);
		rewardsListPanels			.gameObject.SetActive(false);

		//	Queue the tween animations 
		mainPanelTweenHandler.transition 	= 3;
		mainPanelTweenHandler.moveDuration 	= 0.25f;
		// The panel is shifted 300 units along negative y, then tweened back to its original spot
		// over 0.25 s, so it slides into place.
		mainPanelTweenHandler.DisplacePos(0, -300);
		mainPanelTweenHandler.GoToOrigPos();
		
		mainPanel.gameObject.SetActive(true);
	}

	public void OnShowProgressionRewards()
	{
		rewardsListPanels.OnShowProgressRewards();
	}

	public void OnShowInstructions()
	{
		if(state == STATE_INSTRUCTIONS)
		{
			return;
		}

		AssetManager.PlayClickSFX();
		backCounter = 0.5f;
		
		state = STATE_INSTRUCTIONS;

		mainPanel					.gameObject.SetActive(false);
		rewardsListPanels			.gameObject.SetActive(false);
		
		//	Queue the tween animations 
		instructionsPanelTweenHandler.transition 	= 3;
		instructionsPanelTweenHandler.moveDuration 	= 0.25f;
		instructionsPanelTweenHandler.DisplacePos(0, -300);
		// Same slide-in as the main panel, applied to the instructions panel.
		instructionsPanelTweenHandler.GoToOrigPos();
		
		instructionsPanel.gameObject.SetActive(true);
	}

	public void RefreshMarker()
	{
		// The current node is the lap position plus one: 0 cleared gives node1, 69 gives node70,
		// and 70 starts over at node1.
		SetMarkerAt( (nodesCleared % MAX_NODES) + 1);
	}

	public void MoveMarkerTo(int nodeID)
	{
		// The marker is first placed on the node before the target, so the tween always covers one
		// step; for nodeID 1, SetMarkerAt clamps 0 up to node1.
		if(nodeID > 0)
		{
			SetMarkerAt(nodeID-1);
		}

		// A missing node name throws KeyNotFoundException.
		GameObject nodeAt 	= nodes["node" + nodeID];

		Vector2 nodePos 	= nodeAt.transform.localPosition;

		mapMarkerTweenHandler		.transition 	= 1;
		mapMarkerTweenHandler		.moveDuration 	= 0.5f;
		
		mapMarkerTweenHandler		.SetTargetPos(nodePos.x, nodePos.y);
		// The callback fires when the tween finishes; it handles the rewards and clears
		// bMovingForward.
		mapMarkerTweenHandler		.onCompleteCallback = OnMoveMarkerComplete;

		AssetManager.PlayWalkingSFX();
	}

	public void SetMarkerAt(int nodeID)
	{
		if(nodeID < 1)
		{
			nodeID = 1;
		}
		
		GameObject nodeAt 	= nodes["node" + nodeID];

		mapMarker.gameObject.transform.localPosition = nodeAt.transform.localPosition;

		// The scroll position follows the node's band on the map: nodes 1-20 show the top (1), and
		// nodes above 50 show the bottom (0).
		if(nodeID <= 20)
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 1);
		}
		else
		if(nodeID <= 30)
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 0.8f);
		}
		else
		if(nodeID <= 35)
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 0.6f);
		}
		else
		if(nodeID <= 45)
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 0.4f);
		}
		else
		if(nodeID <= 50)
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 0.3f);
		}
		else
		{
			mainPanelScrollRect.normalizedPosition = new Vector2(0, 0f);
		}
		
	}

	private void OnMoveMarkerComplete()
	{
		// Snaps the marker to the current node; after a full lap this moves it from the end node
		// back to node1.
		RefreshMarker();

		// A lap is complete whenever the count is a nonzero multiple of MAX_NODES, e.g. 70 or 140.
		if(nodesCleared > 0 && (nodesCleared % MAX_NODES) == 0)
		{
			//	Clear the entire map
			AssetManager.PlayAchievementAltSFX();
			
			AssetManager assetManager = AssetManager.GetInstance();
			NotificationData notificationData = new NotificationData(NotificationData.TYPE_DEFAULT, "MAP CLEARED", 
																	 assetManager.iconMonsterPower, assetManager.newRoomPhoto, 
																	 "GOT +" + pointsEarned + " EVENT POINTS", "Replay the map to keep on scoring more event points and collecting rewards!");
			BasicPopupScript popup = MainThread.MakeNotificationPopup(notificationData);
			popup.transform.SetParent(gameObject.transform);
			popup.gameObject.SetActive(true);
			popup.Show(RefreshMarker, null);
		}
		else
		{
			//	Show Item Points drop in notification form at the end node.
			ItemDropScript itemDrop = ItemDropScript.GetInstance();
			itemDrop.gameObject	.transform.SetParent(mapMarker.transform);
			itemDrop.itemText.color = Color.green;
			itemDrop.Init(-50, 0, AssetManager.GetInstance().iconEventPoints, "+" + pointsEarned,
						  100, 2, 2);

			// Every fifth cleared node gives a random item; lap ends are multiples of 5 too but
			// take the branch above, so 70 shows only the map-cleared popup.
			if(nodesCleared > 0 && (nodesCleared % 5 == 0))
			{
				AssetManager assetManager = AssetManager.GetInstance();

				//	Give a random reward
				Sprite itemPhotoWon	= assetManager.basicRadioPhoto;
				string itemMessage	= "1 Basic Radio Call";
				
				// case 0 and default share one reward, so any roll outside the listed cases still
				// grants basic radio calls.
				switch(MathLibrary.Randomize(0, 5))
				{
					case 0: 
					default:
						itemPhotoWon = assetManager.basicRadioPhoto;
						itemMessage = "5 BASIC RADIO CALLS";
						mainThread.AddItem(101, (double) 5);
		
						break;
		
					case 1: 
						itemPhotoWon = assetManager.blueRadioPhoto;
						itemMessage = "5 BLUE RADIO CALLS";
						mainThread.AddItem(102, (double) 5);
		
						break;
		
					case 2: 
						itemPhotoWon = assetManager.goldenRadioPhoto;
						itemMessage = "3 GOLDEN RADIO CALLS";
						mainThread.AddItem(103, (double) 3);
		
						break;
		
					case 3: 
						itemPhotoWon = assetManager.superRadioPhoto;
						itemMessage = "1 SUPER RADIO CALL";
						mainThread.AddItem(104, (double) 1);
		
						break;
						
					case 4: 
						itemPhotoWon = assetManager.gasPhoto;
						itemMessage = "FOUND 15 GAS";
						mainThread.AddEnergy((double) 15);
		
						break;
						
					case 5: 
						itemPhotoWon = assetManager.gasPhoto;
						itemMessage = "FOUND 30 GAS";
						mainThread.AddEnergy((double) 30);
		
						break;
				}
				AssetManager.PlayAchievementSFX();

				//	Show notification.
				NotificationData notificationData = new NotificationData(NotificationData.TYPE_REWARD, "BLUE NODE REWARD", 
																		 assetManager.iconEventPoints, itemPhotoWon, 
																		 itemMessage, "Your survivors found something valuable they could use!");
				BasicPopupScript popup = MainThread.MakeNotificationPopup(notificationData);
				popup.transform.SetParent(gameObject.transform);
				popup.gameObject.SetActive(true);
				popup.Show(RefreshMarker, null);
			}
		}

		// Cleared only after the animation, so a new advance is accepted only once the marker has
		// arrived.
		bMovingForward = false;
	}

	public void OnAdvance()
	{
		AssetManager.PlayClickSFX();
		
		// The token cost is checked locally before contacting the server, and this check runs
		// before the bMovingForward check.
		if(moveTokens < GetCurrentCost())
		{
			//	Show Notification 
			mainThread.ShowError("MOVE FAILED", "NOT ENOUGH MOVE TOKENS", 
								 "Collect more tokens from hero packs, clearing missions, and joining PVP.");
			return;
		}

		// Blocks a second request while one is pending or the marker is still moving.
		if(bMovingForward)
		{
			//	do not continue moving forward
			return;
		}
		bMovingForward = true;
		
		mainThread.ShowNowLoading();

		GameDataScript gameDataScript = GameDataScript.GetInstance();

		Dictionary<string, string> values = new Dictionary<string, string>();
		values.Add("id"								, gameDataScript.GetPData("_id"));
		values.Add("t"								, gameDataScript.GetPData("_token"));
		values.Add("qmeid"							, "" + questMapEventID);
		
		gameDataScript.POST("https://game-server.example/cotd/qme_move.php", values, OnAdvanceSuccess, OnAdvanceError);
	}

	private void OnAdvanceSuccess(WWW www)
	{
		string dataString = www.text.Trim();
		
		if(dataString == string.Empty)
		{
			OnAdvanceError(null);
			return;
		}
		
		JSONClass data = JSON.Parse(dataString).AsObject;

		string error 	= data["error"].Value;
		// A non-empty error field is a server refusal: the counts stay unchanged and moving is
		// allowed again.
		if(!error.Equals(string.Empty))
		{
			bMovingForward = false;
			mainThread.HideNowLoading();
			mainThread.ShowError("MOVE FAILED", "UNABLE TO MOVE FORWARD", error);
			return;
		}

		bool hasRewards = (Int32.Parse(data["ur"].Value) > 0);
		if(hasRewards)
		{
			mainThread.SetHasUnclaimedRewards(true);
		}
		
		// The server's counts replace the local ones entirely.
		pointsEarned = Int32.Parse(data["pe"].Value);
		eventPoints = Int32.Parse(data["p"].Value);
		nodesCleared = Int32.Parse(data["n"].Value);
		moveTokens = Int32.Parse(data["t"].Value);
		
		//	Gives a Map Cleared / New Map Notification
		if(nodesCleared > 0 && (nodesCleared % MAX_NODES) == 0)
		{
			MoveMarkerTo(MAX_NODES + 1); //	Goes to the end node
		}
		else
		{
			MoveMarkerTo( (nodesCleared % MAX_NODES) + 1);
		}
		
		mainThread.HideNowLoading();
	}

	private void OnAdvanceError(WWW data)
	{
		backCounter = 0;
		// Clearing the flag lets the player try again; the popup has no callback, so the screen
		// stays open.
		bMovingForward = false;
		
		mainThread.HideNowLoading();
		AssetManager.PlayClickAltSFX();
		
		AssetManager assetManager = AssetManager.GetInstance();
		NotificationData notificationData = new NotificationData(NotificationData.TYPE_ERROR, "CONNECTION ERROR", 
																 assetManager.iconMonsterPower, assetManager.failQuest2Photo, 
																 "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
		BasicPopupScript popup = MainThread.MakeNotificationPopup(notificationData);
		popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(null, null);
	}
}
