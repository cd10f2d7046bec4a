/*
 * Drives the main room screen of the game. Start wires in the current room's data from the
 * MainThread singleton, builds its tiles, sets the zoom and optional event bosses, then fills
 * every label once through Refresh. Update then counts down local timers and, about once a second,
 * rewrites the boost, event-notice, energy and battle-token displays. Taps, zoom buttons and
 * navigation buttons call the public methods. Every navigation method runs Cleanup before asking
 * MainThread to switch scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomScript : MonoBehaviour {
	public GameObject mainStage;
	public int roomID;
	public Text roomNameText;
	public Text totalFoodText;
	public Text totalFoodPerTap;
	public Text totalFoodPerMinute;
	public Text totalMaterialsText;
	public Text totalMaterialPerMinute;
	public Text totalStorageText;
	public Text totalPopulationText;
	public Text foodMaxText;
	public Image foodMaxBar;
	public Image foodTickBar;
	public Text materialMaxText;
	public Image materialMaxBar;
	public Image materialTickBar;
	public Text boostedTimeLeftText;
	public Image boostedTimeLeftBar;
	public Text nextEnergyCounterText;
	public Text energyText;
	public Text tokensCounterText;
	public Text tokensText;
	public GameObject topBar;
	public Canvas tapButtonCanvas;
	public UpgradeSurvivorMenuPanel upgradeSurvivorPanel;
	public UpgradeBuildingMenuPanel upgradeBuildingPanel;
	public Canvas scrollCanvas;
	public ScrollRect scrollRect;
	public ParticleResizerParent parentResizer;
	public GameObject prevRoomButton;
	public GameObject nextRoomButton;
	public GameObject buyGemsButtonBadge;
	public GameObject questsButtonBadge;
	public GameObject tokensButtonBadge;
	public GameObject moreOptionsButtonBadge;
	public Image leaderPortrait;
	public Text distanceText;
	public TutorialScript tutorial;

	public GameObject eventNotice;
	public Text eventNoticeText;
	public GameObject eventNoticeButton;
	public SaleNoticeButtonScript saleEventButton;
	public PvpEventNoticeButtonScript pvpEventButton;
	public RandomEventNoticeButtonScript randomEventButton;
	public MiniEventNoticeButtonScript miniEventButton;

	/// <summary>
	/// Cached MainThread singleton; every display value and every scene change goes through it.
	/// </summary>
	private MainThread mainThread;
	/// <summary>
	/// Seconds left before another room tap is accepted; OnRoomTap sets it to 0.05 and Update
	/// counts it down.
	/// </summary>
	private float tapCounter;
	private RoomData roomData;
	private TweenHandler scrollCanvasTweenHandler;
	/// <summary>
	/// Local copy of the boost time in seconds, reloaded by Refresh and decreased by about one
	/// second each pass of Update's once-a-second block.
	/// </summary>
	private float boostedTimeLeft;
	/// <summary>
	/// Starts at 1 so the once-a-second block in Update fires on the very first frame instead of
	/// waiting a full second.
	/// </summary>
	private float elapseCounter = 1;
	/// <summary>
	/// After the scene starts, GoToHeroes and the event navigation methods are ignored until 1.5
	/// seconds have passed.
	/// </summary>
	private float backCounter = 1.5f;

	private GatherEventBoss gatherEventBoss;
	private QuestMapEventBoss questMapEventBoss;

	private Dictionary<int, Tile> tiles = new Dictionary<int, Tile>();

	// Use this for initialization
	void Start() {
		// The tween handler must exist before SetZoomLevel runs a few lines below, because
		// SetZoomLevel tweens this canvas.
		scrollCanvasTweenHandler = new TweenHandler(scrollCanvas.gameObject);
		mainThread = MainThread.GetInstance();
		// The room ID comes from MainThread, so any value set on the inspector field is replaced
		// here.
		roomID = mainThread.GetCurrentRoomID();
		roomData = mainThread.GetRoomData(roomID);
		// Registers this screen as the current room before the tiles are built.
		mainThread.SetCurrentRoom(this);
		roomData.InitTiles();
		roomData.AddTiles(mainStage);
		roomData.CheckExpansions();
		// Recalculate runs before the panels' Init calls and the final Refresh, so those read
		// values already computed for this room.
		roomData.Recalculate();
		upgradeSurvivorPanel.Init();
		upgradeBuildingPanel.Init();
		// Room 0 has no previous room, and the next button appears only if MainThread reports the
		// following room as unlocked.
		prevRoomButton.SetActive(roomID > 0);
		nextRoomButton.SetActive(mainThread.IsRoomUnlocked(roomID + 1));
		SetZoomLevel(mainThread.GetZoomLevel());

		// The leader portrait follows the first hero slot of the team; a heroID of 0 or less hides
		// it.
		int heroID = mainThread.GetTeamData().heroID1;
		if (heroID > 0) {
			leaderPortrait.sprite = HeroDB.GetHeroPortraitInvade(heroID);
			leaderPortrait.SetNativeSize();
			leaderPortrait.gameObject.SetActive(true);
		} else {
			leaderPortrait.gameObject.SetActive(false);
		}

		if (roomID > 0) {
			// The distance grows by 250 per room, so room 2 shows the formatted value of 500
			// followed by " MILES AWAY".
			distanceText.text = MainThread.formatLongCurrency(250 * roomID) + " MILES AWAY";
			distanceText.gameObject.SetActive(true);
		} else {
			distanceText.gameObject.SetActive(false);
		}

		// In tutorial mode the event banner is always hidden; otherwise it shows only while PvP
		// time remains. Once hidden, RefreshEventNotice stops updating it.
		if (mainThread.IsTutorialMode()) {
			tutorial.gameObject.SetActive(true);
			eventNotice.gameObject.SetActive(false);
		} else {
			eventNotice.gameObject.SetActive(mainThread.GetPvpTimeLeft() > 0);
		}

		mainThread.SaveCurrentRoomData();

		InitGatherEventBoss();
		InitQuestMapEventBoss();

		// Refresh runs last so every label reflects the data loaded and recalculated above.
		Refresh();
	}

	/// <summary>
	/// If a gather event is running, takes the pooled boss instance, parents it to the scrolling
	/// canvas and places it at local position (-345, 300) at unit scale.
	/// </summary>
	void InitGatherEventBoss()
	{
		if (mainThread.HasGatherEvent())
		{
			GatherEventBoss.InitPool();
            gatherEventBoss = GatherEventBoss.GetInstance();
			gatherEventBoss.transform.SetParent(scrollCanvas.transform);
			gatherEventBoss.transform.localScale = Vector3.one;
			gatherEventBoss.transform.localPosition = new Vector2(-345, 300);
			gatherEventBoss.gameObject.SetActive(true); 
		}
	}

	/// <summary>
	/// Same placement as InitGatherEventBoss, used for the quest-map event boss. If both events are
	/// active, both bosses sit at the same point.
	/// </summary>
	void InitQuestMapEventBoss()
	{
		if (mainThread.HasQuestMapEvent())
		{
			QuestMapEventBoss.InitPool();
            questMapEventBoss = QuestMapEventBoss.GetInstance();
			questMapEventBoss.transform.SetParent(scrollCanvas.transform);
			questMapEventBoss.transform.localScale = Vector3.one;
			questMapEventBoss.transform.localPosition = new Vector2(-345, 300);
			questMapEventBoss.gameObject.SetActive(true); 
		}
	}

	// Update is called once per frame
	void Update () {
		// Any exception thrown in this body is caught and discarded, which skips the rest of that
		// frame's updates.
		try{
			if (backCounter > 0) backCounter -= Time.deltaTime;

			if (tapCounter > 0) {
				tapCounter -= Time.deltaTime;
			}

			// Time builds up until it passes one second. The whole amount is then taken off the
			// boost timer and the counter resets to 0, so the slow labels refresh about once a
			// second.
			elapseCounter += Time.deltaTime;
			if (elapseCounter > 1) {
				boostedTimeLeft -= elapseCounter;
				elapseCounter = 0;
				if (boostedTimeLeft > 0) {
					boostedTimeLeftText.text = MainThread.formatBigTime(boostedTimeLeft);
					// The fill is the remaining boost over 10800 seconds, clamped to 0–1. For
					// example, 5400 seconds left gives a half bar. When the boost reaches 0 the
					// label is no longer updated here; Refresh sets "No Bonus".
					boostedTimeLeftBar.fillAmount = Mathf.Max(0, Mathf.Min(1, boostedTimeLeft / 10800));	
				}

				RefreshEventNotice();

				energyText.text = mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();
				if (mainThread.GetEnergy() >= mainThread.GetMaxEnergy()) {
					nextEnergyCounterText.text = "MAXED OUT";
				} else {
					nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
				}

				// Battle tokens are computed before the token label is written, so the count and
				// the countdown match this tick.
				mainThread.ComputeBattleTokens();

				tokensText.text = mainThread.GetBattleTokens() + "/" + MainThread.MAX_BATTLE_TOKENS;
				if (mainThread.GetBattleTokens() >= MainThread.MAX_BATTLE_TOKENS)
				{
					tokensCounterText.text = "MAXED OUT";
				}
				else
				{
					tokensCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextBattleTokenIn());
				}
			}
		}
		catch (System.Exception exc)
		{

		}
	}

	void FixedUpdate()
	{
		scrollCanvasTweenHandler.FixedUpdate();
	}

	/// <summary>
	/// Converts grid coordinates (x, y) into a skewed screen position. For example, (1, 0) gives x
	/// = 72 - 25 = 47 and y = -36 + 200 = 164.
	/// </summary>
	int GetPosX(int x, int y) {
		return 72 * x - 64 * y - 25;
	}

	int GetPosY(int x, int y) {
		return -36 * x - 64 * y + 200;
	}

	/// <summary>
	/// Does nothing unless the displayed food string has changed. Otherwise the percentage is
	/// truncated to a whole number: food 499 of storage 1000 gives 49, a 0.49 bar and "49% FULL".
	/// At 100 or more the label shows "MAXED OUT".
	/// </summary>
	public void RefreshFood() {
		if (totalFoodText.text.CompareTo(mainThread.GetCurrentFoodDisplay()) != 0) {
			totalFoodText.text = mainThread.GetCurrentFoodDisplay();
			int foodMaxProgress = (int)(100 * mainThread.GetFood() / mainThread.GetTotalFoodStorage());
			foodMaxBar.fillAmount = (float)foodMaxProgress / 100;
			if (foodMaxProgress < 100) {
				foodMaxText.text = foodMaxProgress + "% FULL";
			} else {
				foodMaxText.text = "MAXED OUT";
			}
		}
	}

	/// <summary>
	/// Asks each event button to check its own state, then picks one banner message in a fixed
	/// priority. The quest-map event comes first, then the gather event. If no PvP time is left, a
	/// mini event is shown or the banner is hidden. Otherwise the PvP start countdown shows, with
	/// the join button hidden, or else the PvP end countdown.
	/// </summary>
	public void RefreshEventNotice()
	{
		saleEventButton.Check();
		pvpEventButton.Check();
		randomEventButton.Check();
		miniEventButton.Check();
		if (eventNotice.activeSelf)
		{
			if (mainThread.HasQuestMapEvent())
			{
				eventNoticeText.text = "    Biker's Revenge Event ending in <color=#25C254>" + MainThread.formatBigTime(mainThread.GetQuestMapEventTimeLeft()) + "</color>. Join now!";
				eventNoticeButton.SetActive(true);
			}
			else if (mainThread.HasGatherEvent())
			{
				eventNoticeText.text = "    Queen of the Undead Event ending in <color=#25C254>" + MainThread.formatBigTime(mainThread.GetGatherEventTimeLeft()) + "</color>!";
				eventNoticeButton.SetActive(true);
			}
			else if (mainThread.GetPvpTimeLeft() < 1)//during mini events
			{
				if (mainThread.HasMiniEvent())
				{
					// The mini event's display name is the name of the item tied to the current
					// mini-event type.
					string itemName = ItemDB.GetInstance().GetItemData(MiniEventSceneScript.GetEventItemID(mainThread.GetMiniEventType())).name;
					eventNoticeText.text = "    Collect " + itemName + " Mini-Event ending in <color=#25C254>" + MainThread.formatBigTime(mainThread.GetMiniEventTimeLeft()) + "</color>!";
					eventNoticeButton.SetActive(true);
				}
				else
				{
					eventNotice.gameObject.SetActive(false);
				}
			}
			else if (mainThread.GetPvpDateStart() > MathLibrary.GetNowInSeconds())
			{
				eventNoticeText.text = "      PVP Tournament starting in <color=#25C254>" + MainThread.formatBigTime(mainThread.GetPvpDateStart() - MathLibrary.GetNowInSeconds()) + "</color>. Get your teams ready!";
				eventNoticeButton.SetActive(false);
			}
			else
			{
				eventNoticeText.text = "    PVP Tournament ending in <color=#25C254>" + MainThread.formatBigTime(mainThread.GetPvpTimeLeft()) + "</color>. Join now & earn rewards!";
				eventNoticeButton.SetActive(true);
			}
		}
		
	}

	public void RefreshUpgradeSurvivorPanel() {
		upgradeSurvivorPanel.Refresh();
	}

	/// <summary>
	/// Rewrites every resource, storage, population, boost, capacity and badge display from
	/// MainThread, then refreshes both upgrade panels and the event banner. Start calls it once,
	/// and public callers can call it again after a state change.
	/// </summary>
	public void Refresh() {
		totalFoodText.text = mainThread.GetCurrentFoodDisplay();
		totalFoodPerTap.text = mainThread.GetFoodPerTapDisplay();
		totalFoodPerMinute.text = mainThread.GetFoodPerMinuteDisplay();
		totalMaterialsText.text = mainThread.GetCurrentMaterialsDisplay();
		totalMaterialPerMinute.text = mainThread.GetMaterialsPerMinuteDisplay();
		totalStorageText.text = MainThread.formatLongCurrency(mainThread.GetTotalStorage());
		totalPopulationText.text = mainThread.GetPopulation(roomID) + "/" + mainThread.GetMaxPopulation(roomID);

		// Reloading here resets the countdown that Update decreases. It also sets the per-tap and
		// per-minute texts green while a boost is active and white otherwise.
		boostedTimeLeft = mainThread.GetBoostedTimeLeftInSeconds();
		if (boostedTimeLeft > 0) {
			boostedTimeLeftText.text = MainThread.formatBigTime(boostedTimeLeft);
			boostedTimeLeftBar.fillAmount = Mathf.Max(0, Mathf.Min(1, boostedTimeLeft / 10800));
			totalFoodPerTap.color = Color.green;
			totalFoodPerMinute.color = Color.green;
			totalMaterialPerMinute.color = Color.green;
		} else {
			boostedTimeLeftText.text = "No Bonus";
			boostedTimeLeftBar.fillAmount = 0;
			totalFoodPerTap.color = Color.white;
			totalFoodPerMinute.color = Color.white;
			totalMaterialPerMinute.color = Color.white;
		}

		int foodMaxProgress = (int)(100 * mainThread.GetFood() / mainThread.GetTotalFoodStorage());
		foodMaxBar.fillAmount = (float) foodMaxProgress / 100;
		if (foodMaxProgress < 100) {
			foodMaxText.text = foodMaxProgress + "% FULL";
		} else {
			foodMaxText.text = "MAXED OUT";
		}

		// Material capacity uses the same truncated-percentage rule as food.
		int materialMaxProgress = (int)(100 * mainThread.GetMaterials() / mainThread.GetTotalMaterialStorage());
		materialMaxBar.fillAmount = (float) materialMaxProgress / 100;
		if (materialMaxProgress < 100) {
			materialMaxText.text = materialMaxProgress + "% FULL";
		} else {
			materialMaxText.text = "MAXED OUT";
		}

		upgradeSurvivorPanel.Refresh();
		upgradeBuildingPanel.Refresh();

		roomNameText.text = mainThread.GetRoomData(roomID).GetRoomName();

		questsButtonBadge.SetActive(ExploreScript.HasQuestsNotice());
		buyGemsButtonBadge.SetActive(BuyGemsPanel.HasSpecialDeal() || BuyGemsPanel.HasRandomDeal());
		tokensButtonBadge.SetActive(TokenSceneScript.HasNotice());
		moreOptionsButtonBadge.SetActive(MoreOptionsPanel.HasNotice());

		RefreshEventNotice();
	}

	/// <summary>
	/// Follows the same priority order as RefreshEventNotice, so the banner's button opens the
	/// event the banner describes. When neither event runs and PvP time is under 1, it falls back
	/// to the PvP list unless a mini event is active.
	/// </summary>
	public void OnGoToEvent()
	{
		if (mainThread.HasQuestMapEvent())
		{
			GoToQuestMapEvent();
		}
		else if (mainThread.HasGatherEvent())
		{
			GoToGatherEvent();
		}
		else if (mainThread.GetPvpTimeLeft() < 1 && mainThread.HasMiniEvent())
		{
			GoToMiniEvent();
		}
		else
		{
			GoToPvpList();
		}
	}

	/// <summary>
	/// The food bar shows progress through one game tick. The material bar spans five ticks. For
	/// example, 2 completed material ticks plus half a tick elapsed gives 0.4 + 0.1 = 0.5. Both
	/// bars stay at 0 when the matching production rate is zero, and both are capped at 1.
	/// </summary>
	public void UpdateFillBarLength(float elapsed, int materialTicks) {
	    float foodFillAmount = 0;
		if (mainThread.GetFoodPerTick() > 0) {
			foodFillAmount = Mathf.Min(1, elapsed / MainThread.GAME_TICK);
		}
		foodTickBar.fillAmount = foodFillAmount;

		float materialFillAmount = 0;
		if (mainThread.GetMaterialPerMinute() > 0) {
			materialFillAmount = Mathf.Min(1, materialTicks / 5f + (elapsed / MainThread.GAME_TICK) / 5);
		}
		materialTickBar.fillAmount = materialFillAmount;
	}

	public void AddFoodTextDrop(double food) {
		TextDropScript dropScript = TextDropScript.GetInstance();
		dropScript.gameObject.transform.SetParent(topBar.gameObject.transform);
		dropScript.itemText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
		dropScript.Init(-170, 0, AssetManager.GetInstance().iconFood, "+" + MainThread.formatShortCurrency(food));
	}

	public void AddMaterialTextDrop(double material) {
		TextDropScript dropScript = TextDropScript.GetInstance();
		dropScript.gameObject.transform.SetParent(topBar.gameObject.transform);
		dropScript.itemText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
		dropScript.Init(-30, 0, AssetManager.GetInstance().iconMaterial, "+" + MainThread.formatShortCurrency(material));
	}

	public void OnRoomTap() {
		// Debounce: taps arriving within 0.05 seconds of an accepted one are dropped.
		if (tapCounter > 0) {
			return;
		}
		tapCounter = 0.05f;

		Vector2 localPos;
		// Taps that do not map into the tap canvas rectangle are ignored before any food is
		// granted.
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(tapButtonCanvas.GetComponent<RectTransform>(), Input.mousePosition, tapButtonCanvas.worldCamera, out localPos)) {
			return;
		}

		// The tap is counted before the effect pool is queried, so a null tap-circle instance
		// still grants the tap but skips the visuals.
		mainThread.Tap();
		TapCircleScript tapScript = TapCircleScript.GetInstance();
		if (tapScript == null) {
			return;
		}
		tapScript.gameObject.transform.SetParent(tapButtonCanvas.transform.parent.transform);
		tapScript.Init(localPos.x, localPos.y);
		ItemDropScript gainScript = ItemDropScript.GetInstance();
		gainScript.gameObject.transform.SetParent(mainStage.transform.parent.transform);
		gainScript.itemText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
		// The food popup starts at the tap circle's position, shifted by a random -50 to 50
		// horizontally and 0 to 50 upward.
		gainScript.Init(tapScript.transform.localPosition.x + MathLibrary.Randomize(-50, 50),
			tapScript.transform.localPosition.y + MathLibrary.Randomize(0, 50), AssetManager.GetInstance().iconFood,
			"+" + mainThread.GetFoodPerTapDisplay());
		AssetManager.PlayTapSFX();
	}

	public void ShowSummonPopup() {
		SummonSurvivorPopup popupObj = SummonSurvivorPopup.GetInstance();
		popupObj.transform.SetParent(this.gameObject.transform);
		popupObj.transform.localPosition = Vector2.zero;
		popupObj.transform.localScale = Vector2.one;
		popupObj.Show();
		popupObj.gameObject.SetActive(true);
	}

	public void ShowConstructPopup(Tile tile) {
		ConstructPopup popupObj = ConstructPopup.GetInstance();
		popupObj.SetData(upgradeBuildingPanel, tile);
		popupObj.transform.SetParent(this.gameObject.transform);
		popupObj.transform.localPosition = Vector2.zero;
		popupObj.transform.localScale = Vector2.one;
		popupObj.Show();
		popupObj.gameObject.SetActive(true);
	}

	/// <summary>
	/// Zoom levels run from 0 to 6; presses past either end only play the click sound.
	/// </summary>
	public void ZoomIn() {
		AssetManager.PlayClickSFX();
		int zoomLevel = mainThread.GetZoomLevel();
		if (zoomLevel < 6) {
			SetZoomLevel(zoomLevel + 1);
		}
	}

	public void ZoomOut() {
		AssetManager.PlayClickSFX();
		int zoomLevel = mainThread.GetZoomLevel();
		if (zoomLevel > 0) {
			SetZoomLevel(zoomLevel - 1);
		}
	}

	/// <summary>
	/// Stores the level, then maps it to a scale: level 0, or any value not listed, gives 0.75, and
	/// levels 1 to 6 give 1, 1.25, 1.5, 2, 2.5 and 3. The canvas tweens from its current scale, and
	/// when the tween finishes the particle resizer is called.
	/// </summary>
	private void SetZoomLevel(int zoomLevel) {
		mainThread.SetZoomLevel(zoomLevel);
		float zoomValue = 0.75f;
		switch (zoomLevel) {
			case 1:
			zoomValue = 1;
			break;
			case 2:
			zoomValue = 1.25f;
			break;
			case 3:
			zoomValue = 1.5f;
			break;
			case 4:
			zoomValue = 2;
			break;
			case 5:
			zoomValue = 2.5f;
			break;
			case 6:
			zoomValue = 3;
			break;
		}

		scrollCanvasTweenHandler.scaleSpeed = 0.25f;
		scrollCanvasTweenHandler.SetScale(scrollCanvas.gameObject.transform.localScale.x,
			scrollCanvas.gameObject.transform.localScale.y,
			scrollCanvas.gameObject.transform.localScale.z);
		scrollCanvasTweenHandler.SetTargetScale(zoomValue, zoomValue, zoomValue);
		scrollCanvasTweenHandler.onCompleteCallback = OnScrollCanvasResize;
	}

	private void OnScrollCanvasResize() {
		parentResizer.Resize();
	}

	/// <summary>
	/// Spawns a pooled item popup at the source object's local position, using the food text
	/// colour.
	/// </summary>
	private void DropItem(GameObject source, Sprite icon, string text) {
		ItemDropScript gainScript = ItemDropScript.GetInstance();
		gainScript.gameObject.transform.SetParent(mainStage.transform.parent.transform);
		gainScript.itemText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
		gainScript.Init(source.transform.localPosition.x, source.transform.localPosition.y, icon, text);
	}

	/// <summary>
	/// The click sound plays even when there is no previous room to go to.
	/// </summary>
	public void GoToPreviousRoom() {
		AssetManager.PlayClickSFX();
		if (roomID > 0) {
			Cleanup();
			mainThread.GoToRoom(roomID - 1);
		}
	}

	public void GoToNextRoom() {
		AssetManager.PlayClickSFX();
		if (mainThread.IsRoomUnlocked(roomID + 1)) {
			Cleanup();
			mainThread.GoToRoom(roomID + 1);
		}
	}

	public void GoToMoreOptions() {
		Cleanup();
		AssetManager.PlayClickSFX();
		mainThread.GoToMoreOptions();
	}

	/// <summary>
	/// Hides the gather boss UI, if one exists, and tells the room data to clean up. Every
	/// navigation method below calls this before leaving the scene.
	/// </summary>
	public void Cleanup()
	{
		if (gatherEventBoss != null)
		{
			gatherEventBoss.HideUI();
		}
		roomData.Cleanup();
	}

	public void GoToPvpList() {
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToPvpList();
	}

	public void GoToQuests() {
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToQuests();
	}

	public void GoToTokens() {
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToTokens();
	}

	/// <summary>
	/// Besides the start-up delay, tutorial mode blocks this until the tutorial state reaches the
	/// go-to-teams step.
	/// </summary>
	public void GoToHeroes() {
		if (backCounter > 0) return;
		if (mainThread.IsTutorialMode() && mainThread.GetTutorialState() < TutorialScript.STATE_GO_TO_TEAMS) {
			return;
		}
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToHeroes();
	}

	/// <summary>
	/// Shows the loading indicator before cleaning up and switching scenes. GoToMiniEvent and
	/// GoToQuestMapEvent follow the same order.
	/// </summary>
	public void GoToGatherEvent()
	{
		if (backCounter > 0) return;
		mainThread.ShowNowLoading();
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToGatherEvent();
	}

	public void GoToMiniEvent()
	{
		if (backCounter > 0) return;
		mainThread.ShowNowLoading();
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToMiniEvent();
	}

	public void GoToQuestMapEvent()
	{
		if (backCounter > 0) return;
		mainThread.ShowNowLoading();
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToQuestMapEvent();
	}

	public void GoToShop() {
		Cleanup();
		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToShop();
	}

	/// <summary>
	/// Fills the pooled survivor popup with the given data before attaching it to this screen at
	/// unit scale and centre, then activates and shows it.
	/// </summary>
	public void ShowSurvivorDetails(SurvivorData data) {
		SurvivorDataPopup dataPopup = SurvivorDataPopup.GetInstance();
		dataPopup.SetData(data);
		dataPopup.gameObject.transform.SetParent(this.gameObject.transform);
		dataPopup.gameObject.transform.localScale = Vector2.one;
		dataPopup.gameObject.transform.localPosition = Vector2.zero;
		dataPopup.gameObject.SetActive(true);
		dataPopup.Show();
	}

	public RoomData GetRoomData() {
		return roomData;
	}
}
