/*
 * Runs the missions screen, which shows five quest slots in a "current" list and up to six
 * generated offers in an "available" list, with tweens switching between the two. The offers live
 * in two static parallel lists, plus a static generation timestamp, so they survive when this
 * screen is rebuilt and are replaced only after a cooldown. Init must run before Refresh, because
 * Refresh walks the slot arrays that Init creates; Update then calls Refresh about once a second.
 * Starting a quest happens in two steps: OnShowBoostSuccessPopup stores the chosen quest in the
 * current* fields, and the start handler the player picks from the popup reads those fields
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class ExploreScript : MonoBehaviour {

	/// <summary>
	/// Seconds, compared against MathLibrary.GetNowInSeconds, that must pass after the last
	/// generation before the available offers are rolled again.
	/// </summary>
	public const int GENERATE_NEW_QUESTS_COOLDOWN = 180;
	/// <summary>
	/// Percentage points added to the success chance by a boosted start; OnShowBoostSuccessPopup
	/// also refuses any quest whose chance is below this value.
	/// </summary>
	public const int SUCCESS_RATE_BOOST = 20;

	/// <summary>
	/// STATE_INIT matches neither list, so the first ShowCurrentQuests call from Start is not
	/// skipped by its early return.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_CURRENT_QUESTS = 1;
	public const int STATE_AVAILABLE_QUESTS = 2;

	public ScrollRect currentListScrollRect;
	public ScrollRect availableQuestsScrollRect;
	public GameObject currentListInstructions;
	public GameObject currentListCanvas;
	public Text nextEnergyCounterText;
	public Text nextQuestBoosterCounterText;
	public Text energyText;
	public Text tokensText;
	public Text tokensCounterText;
	public Text totalAttackPowerText;
	public Text totalGemsText;
	public Text pvpTimeLeftText;
	public Text pvpTimeLabelText;
	public GameObject pvpTimeContainer;
	public Text totalRedPlansText;
	public Text totalBluePlansText;
	public Text totalGreenPlansText;
	public Text totalPinkPlansText;
	public Text totalTealPlansText;
	public GameObject availableQuestsInstructions;
	public GameObject availableQuestsCanvas;
	public QuestSuccessPopupScript questSuccessPopup;
	public Text monsterRespawnCounterText;

	private int state = STATE_INIT;
	private int currentQuestNumberID = 0; // The ID number of the quest spot that is being used.

	/// <summary>
	/// Parallel lists where index i in both describes the same offer; every add or remove must
	/// touch both at the same index or Refresh will pair an offer with the wrong power.
	/// </summary>
	public static List<QuestData> availableQuestData = new List<QuestData>();
	public static List<double> availableQuestAttackPower = new List<double>();
	/// <summary>
	/// Starts at 0, so the first RegenerateMissions call always finds the cooldown expired and
	/// fills the lists.
	/// </summary>
	public static double lastGeneratedAvailableQuests = 0;
	/// <summary>
	/// Set while a gas refill request is in flight so repeated confirms send only one purchase;
	/// each purchase callback clears it.
	/// </summary>
	private bool bSubmitting = false;

	public GameObject miniNarratorTalk;
	public GameObject handPointer1;
	public GameObject handPointer2;

	/// <summary>
	/// Static, so the 600 second throttle in CheckForMoveTokens applies across every visit to this
	/// screen.
	/// </summary>
	private static double LAST_MOVE_TOKENS_CHECK = 0;
	
	private MainThread mainThread;
	/// <summary>
	/// Back-button lockout in seconds, reset to 0.5 after each list switch and counted down in
	/// Update.
	/// </summary>
	private float backCounter = 0.5f;

	private AvailableQuestMenuItem[] availableQuests;
	private ActiveQuestMenuItem[] activeQuests;

	private TweenHandler currentListInstructionsObjTweenHandler;
	private TweenHandler currentListCanvasTweenHandler;
	private TweenHandler availableQuestsInstructionsTweenHandler;
	private TweenHandler availableQuestsCanvasTweenHandler;

	/// <summary>
	/// The tween handlers are built here, before Start, because FixedUpdate steps all four of them
	/// on every physics tick.
	/// </summary>
	void Awake(){
		currentListInstructionsObjTweenHandler = new TweenHandler(currentListInstructions);
		currentListCanvasTweenHandler = new TweenHandler(currentListCanvas);
		availableQuestsInstructionsTweenHandler = new TweenHandler(availableQuestsInstructions);
		availableQuestsCanvasTweenHandler = new TweenHandler(availableQuestsCanvas);
	}

	// Use this for initialization
	void Start () {
		Init();
		ShowCurrentQuests();
	}

	/// <summary>
	/// Base value for rolling enemy power, set from total attack power in Init and floored at 25.
	/// </summary>
	double currentAttackPowerIndex = 100;
	/// <summary>
	/// Order matters: the item pools must be ready before GetInstance is called, mainThread must be
	/// set before the tutorial and power checks, and both slot arrays must exist before Refresh
	/// walks them.
	/// </summary>
	public void Init () {
		ActiveQuestMenuItem.InitPool();
		AvailableQuestMenuItem.InitPool();
		QuestLootMenuItem.InitPool();
		
		mainThread = MainThread.GetInstance();
		mainThread.SetCurrentExplore(this);

		// Calculate the attack power index.
		currentAttackPowerIndex = mainThread.GetTotalAttackPower();
		// A weak roster still gets a usable scale, e.g. a total power of 10 becomes 25, so the
		// easiest tier rolls at least 25 * 35 / 100 = 8.75.
		if (currentAttackPowerIndex < 25) currentAttackPowerIndex = 25;

		// Generate the menu items in the 'CURRENT' list.
		activeQuests = new ActiveQuestMenuItem[5];
		// One item for each of the five quest slots, stacked 200 units apart: slot 0 at y = -495
		// and slot 4 at -495 - 800 = -1295.
		for (int i = 0; i < activeQuests.Length; ++i) {
			ActiveQuestMenuItem instance = ActiveQuestMenuItem.GetInstance();
			instance.SetQuestNumberID(this, i);
			instance.transform.SetParent(currentListCanvas.transform);
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = new Vector3(0, -495 + -200 * i, 0);
			instance.gameObject.SetActive(true);
			instance.Refresh();
			activeQuests[i] = instance;
		}

		// Generate some random quests to choose from.
		RegenerateMissions();

		// Generate the menu items in the 'AVAILABLE MISSIONS' list.
		availableQuests = new AvailableQuestMenuItem[6];
		// The available array starts as six null entries; Refresh takes a pooled item for each one
		// the first time it sees it.
		Refresh();

		// [OPTIONAL] If we're running the tutorial, we'll need to show some hand pointers the first time.
		if (mainThread.IsTutorialMode()) {
			miniNarratorTalk.SetActive(true);
			handPointer1.SetActive(true);
			handPointer2.SetActive(true);
		}
	}

	// Re-generate available monsters.
	private void RegenerateMissions() {
		// Regenerates only when the cooldown has passed, e.g. with last = 1000, now = 1181 gives
		// 1000 < 1001 and regenerates, but now = 1180 gives 1000 < 1000 and keeps the old offers.
		if (lastGeneratedAvailableQuests < MathLibrary.GetNowInSeconds() - GENERATE_NEW_QUESTS_COOLDOWN) {
			// Reset the timer.
			lastGeneratedAvailableQuests = MathLibrary.GetNowInSeconds();
			
			// Reset global record.
			ExploreScript.availableQuestData.Clear();
			// Both lists are cleared together so they stay index-aligned with each other.
			ExploreScript.availableQuestAttackPower.Clear();

			// Tutorial Mode = lets force a tutorial mission..
			if (mainThread.IsTutorialMode()) {
				// The tutorial always offers the quest with DB ID 1 at a fixed power of 100, as
				// the only entry.
				QuestData bossData = mainThread.GetQuestDB().GetQuestData(1);
				ExploreScript.availableQuestData.Add(bossData);
				ExploreScript.availableQuestAttackPower.Add(100);
			}
			// Otherwise, roll randomly for quests..
			else { 
				// Six rolls in three difficulty bands: two easy (35–65%), two even (75–120%) and
				// two hard (100–250%) of the power index.
				for (int i = 0; i < 6; ++i) {
					double tmpEnemyPower = 0;
					QuestData tmpData = null;
					if (i < 2){
						// Example: with an index of 200 and a roll of 50, the enemy power is 200 *
						// 50 / 100 = 100.
						tmpEnemyPower = currentAttackPowerIndex * MathLibrary.Randomize(35, 65) / 100;
						tmpData = AvailableQuestMenuItem.RollForMonster(tmpEnemyPower);
					} else if (i < 4){
						tmpEnemyPower = currentAttackPowerIndex * MathLibrary.Randomize(75, 120) / 100;
						tmpData = AvailableQuestMenuItem.RollForMonster(tmpEnemyPower);
					} else {
						tmpEnemyPower = currentAttackPowerIndex * MathLibrary.Randomize(100, 250) / 100;
						tmpData = AvailableQuestMenuItem.RollForMonster(tmpEnemyPower);
					}
					// A failed roll or a quest already offered is skipped without a retry, so
					// fewer than six offers can result.
					if (tmpData == null) continue;
					if (ExploreScript.availableQuestData.Contains(tmpData)) continue;
					ExploreScript.availableQuestData.Add(tmpData);
					ExploreScript.availableQuestAttackPower.Add(tmpEnemyPower);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when this list is already showing; otherwise it refreshes the text before
	/// revealing the list and scrolls it to the top.
	/// </summary>
	public void ShowCurrentQuests() {
		if (state == STATE_CURRENT_QUESTS) return;
		state = STATE_CURRENT_QUESTS;
		Refresh();

		currentListScrollRect.gameObject.SetActive(true);
		availableQuestsScrollRect.gameObject.SetActive(false);
		currentListScrollRect.normalizedPosition = new Vector2(0, 1);

		// The instructions are moved 400 units on y from their original spot and slide back over
		// 0.25 s.
		currentListInstructionsObjTweenHandler.transition = 1;
		currentListInstructionsObjTweenHandler.moveDuration = 0.25f;
		currentListInstructionsObjTweenHandler.SetToOrigPos();
		currentListInstructionsObjTweenHandler.DisplacePos(0, 400);
		currentListInstructionsObjTweenHandler.GoToOrigPos();

		// The list canvas starts fully transparent and 100 units off on y, then after a 0.5 s
		// delay fades in and slides back over 0.25 s.
		currentListCanvasTweenHandler.transition = 1;
		currentListCanvasTweenHandler.SetAlpha(0);
		currentListCanvasTweenHandler.SetTargetAlpha(1, 0.25f);
		currentListCanvasTweenHandler.SetDelay(0.5f);
		currentListCanvasTweenHandler.moveDuration = 0.25f;
		currentListCanvasTweenHandler.SetToOrigPos();
		currentListCanvasTweenHandler.DisplacePos(0, -100);
		currentListCanvasTweenHandler.GoToOrigPos();

		// Blocks OnBack while the transition plays, so a quick double press cannot leave the
		// screen at once.
		backCounter = 0.5f;
	}

	/// <summary>
	/// In tutorial mode only slot 0 can open the offers list.
	/// </summary>
	public void ShowAvailableQuests(int questNumberID) {
		if (state == STATE_AVAILABLE_QUESTS) return;
		if (mainThread.IsTutorialMode() && questNumberID != 0) return;
		
		// Regenerating here means an offer list opened after the cooldown shows fresh rolls even
		// though Init generated earlier ones.
		RegenerateMissions();
		
		state = STATE_AVAILABLE_QUESTS;
		// Remembered so that starting a quest later fills the slot the player tapped.
		currentQuestNumberID = questNumberID;

		currentListScrollRect.gameObject.SetActive(false);
		availableQuestsScrollRect.gameObject.SetActive(true);
		availableQuestsScrollRect.normalizedPosition = new Vector2(0, 1);

		availableQuestsInstructionsTweenHandler.transition = 1;
		availableQuestsInstructionsTweenHandler.moveDuration = 0.25f;
		availableQuestsInstructionsTweenHandler.SetToOrigPos();
		availableQuestsInstructionsTweenHandler.DisplacePos(0, 400);
		availableQuestsInstructionsTweenHandler.GoToOrigPos();

		availableQuestsCanvasTweenHandler.transition = 1;
		availableQuestsCanvasTweenHandler.SetAlpha(0);
		availableQuestsCanvasTweenHandler.SetTargetAlpha(1, 0.25f);
		availableQuestsCanvasTweenHandler.SetDelay(0.5f);
		availableQuestsCanvasTweenHandler.moveDuration = 0.25f;
		availableQuestsCanvasTweenHandler.SetToOrigPos();
		availableQuestsCanvasTweenHandler.DisplacePos(0, -100);
		availableQuestsCanvasTweenHandler.GoToOrigPos();

		backCounter = 0.5f;
	}

	// This function determines when new quests will be generated.
	// This will always return a value of 0 or greater.
	public double GetNewMonstersIn() {
		double now = MathLibrary.GetNowInSeconds();
		// Example: last = 1000 and now = 1100 gives 1000 + 180 - 1100 = 80 seconds; once the
		// cooldown has passed the result is clamped to 0.
		return Math.Max(0, ExploreScript.lastGeneratedAvailableQuests + GENERATE_NEW_QUESTS_COOLDOWN - now);
	}

	/// <summary>
	/// Called once a second from Update and after list switches and claims, so it must cope with
	/// being repeated; it rewrites every counter and re-binds both lists.
	/// </summary>
	public void Refresh() {
		energyText.text = mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();
		
		// At or above the cap no timer is shown, since no energy is pending.
		if (mainThread.GetEnergy() >= mainThread.GetMaxEnergy()) {
			nextEnergyCounterText.text = "MAXED OUT";
		} else {
			nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
		}

		// Tokens are recomputed first so the count and timer read below are current.
		mainThread.ComputeBattleTokens();
		tokensText.text = mainThread.GetBattleTokens() + "/" + MainThread.MAX_BATTLE_TOKENS;
		if (mainThread.GetBattleTokens() >= MainThread.MAX_BATTLE_TOKENS) {
			tokensCounterText.text = "MAXED OUT";
		} else {
			tokensCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextBattleTokenIn());
		}

		// Compute the PVP timer.
		double dateStart = mainThread.GetPvpDateStart();
		double nowInSeconds = MathLibrary.GetNowInSeconds();
		double pvpTimeLeft = mainThread.GetPvpTimeLeft();
		// A season starting in the future shows a countdown to the start; a running season shows
		// time until it ends; otherwise the timer is hidden.
		if (dateStart > nowInSeconds) {
			pvpTimeContainer.SetActive(true);
			pvpTimeLabelText.text = "NEW SEASON IN";
			pvpTimeLeftText.text = MainThread.formatBigTime(dateStart - nowInSeconds, true);
		} else if (pvpTimeLeft > 0) {
			pvpTimeLabelText.text = "SEASON ENDS IN";
			pvpTimeLeftText.text = MainThread.formatBigTime(pvpTimeLeft);
			pvpTimeContainer.SetActive(true);
		} else {
			pvpTimeContainer.SetActive(false);
		}
		
		double nextQuestBoosterIn = mainThread.GetNextQuestBoosterIn();
		if (nextQuestBoosterIn > 0) {
			nextQuestBoosterCounterText.text = "Available in: " + MainThread.formatShortTime(nextQuestBoosterIn);
		} else {
			nextQuestBoosterCounterText.text = "Booster Now Available";
		}
		
		// Compute respawn time of new monsters.
		double newMonstersIn = GetNewMonstersIn();
		if (newMonstersIn > 0) {
			monsterRespawnCounterText.text = "NEW MISSIONS IN " + MainThread.formatTinyTime(GetNewMonstersIn());
		} else {
			monsterRespawnCounterText.text = "NEW MISSIONS ARRIVING...";
		}
		
		// Prefixing string.Empty turns the formatted value into a string for the label.
		totalAttackPowerText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetTotalAttackPower());
		totalGemsText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetGems());
		totalRedPlansText.text = string.Empty + MainThread.formatTinyCurrency(mainThread.GetRedTechPlans());
		totalBluePlansText.text = string.Empty + MainThread.formatTinyCurrency(mainThread.GetBlueTechPlans());
		totalGreenPlansText.text = string.Empty + MainThread.formatTinyCurrency(mainThread.GetGreenTechPlans());
		totalPinkPlansText.text = string.Empty + MainThread.formatTinyCurrency(mainThread.GetPinkTechPlans());
		totalTealPlansText.text = string.Empty + MainThread.formatTinyCurrency(mainThread.GetTealTechPlans());


		// Refresh all the Active Quests.
		for (int i = 0; i < activeQuests.Length; ++i) {
			activeQuests[i].Refresh();
		}

		// Get your total attack power.
		double totalAttackPower = mainThread.GetTotalAttackPower();

		// Refresh all the Available Quests.
		for (int i = 0; i < availableQuests.Length; ++i) {
			AvailableQuestMenuItem ins = availableQuests[i];
			if (ins == null) {
				ins = AvailableQuestMenuItem.GetInstance();
				availableQuests[i] = ins;
			}
			// Slots beyond the offer count are hidden, e.g. with four offers slots 4 and 5 are
			// deactivated; shown slots use the same spacing as the current list.
			if (i < ExploreScript.availableQuestData.Count) {
				ins.exploreScript = this;
				ins.transform.SetParent(availableQuestsCanvas.transform);
				ins.transform.localScale = Vector3.one;
				ins.transform.localPosition = new Vector3(0, -495 + -200 * i, 0);
				ins.gameObject.SetActive(true);
				// The player's total power is passed with each offer so the item can compare the
				// two.
				ins.SetData(ExploreScript.availableQuestData[i], ExploreScript.availableQuestAttackPower[i], totalAttackPower);
			} else {
				ins.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Releases the active-quest items; called before every scene change away from this screen.
	/// </summary>
	public void Cleanup() {
		ActiveQuestMenuItem.Cleanup();
	}

	// Update is called once per frame.
	private float refreshCounter = 0;
	public void Update () {
		try {
			if (backCounter > 0) backCounter -= Time.deltaTime;
			
			refreshCounter += Time.deltaTime;
			// The counter resets to 0 instead of subtracting 1, so refreshes come at slightly more
			// than one-second intervals.
			if (refreshCounter > 1) {
				refreshCounter = 0;
				Refresh();
			}
		} catch (System.Exception) {
		}
	}

	/// <summary>
	/// Tweens advance on the fixed physics step, so their timing does not depend on frame rate.
	/// </summary>
	public void FixedUpdate() {
		// Tweening in fixed update..
		currentListInstructionsObjTweenHandler.FixedUpdate();
		currentListCanvasTweenHandler.FixedUpdate();
		availableQuestsInstructionsTweenHandler.FixedUpdate();
		availableQuestsCanvasTweenHandler.FixedUpdate();
	}

	public void OnBack() {
		// Presses during the 0.5 s transition lockout are dropped and play no sound.
		if (backCounter > 0) return;
		// From offers, back returns to the current list; from the current list it leaves for the
		// rooms; in STATE_INIT only the click plays.
		switch(state) {
		case STATE_AVAILABLE_QUESTS:
			ShowCurrentQuests();
			break;
		case STATE_CURRENT_QUESTS:
			GoToRooms();
			break;
		}
		AssetManager.PlayClickSFX();
	}

	public void GoToRooms() {
		Cleanup();
		MainThread.GetInstance().GoToRoom();
	}

	public void GoToPvpList() {
		// The PVP list cannot be opened during the tutorial.
		if (mainThread.IsTutorialMode()) return;
		Cleanup();
		AssetManager.PlayClickAltSFX();
		MainThread.GetInstance().GoToPvpList();
	}

	private void RemoveFromAvailableQuests(int questID) {
		// Finds the offer by the quest's DB entry and removes that index from both parallel lists;
		// the quest is expected to be among the current offers.
		int index = ExploreScript.availableQuestData.IndexOf(mainThread.GetQuestDB().GetQuestData(questID));
		ExploreScript.availableQuestData.RemoveAt(index);
		ExploreScript.availableQuestAttackPower.RemoveAt(index);
	}

	/// <summary>
	/// Uses the quest stored by OnShowBoostSuccessPopup: the end time is now plus the quest
	/// duration, the quest fills the tapped slot, and the energy cost is deducted.
	/// </summary>
	public void OnNormalStartQuest() {
		AssetManager.PlayBuySFX();
		double timeEnd = MathLibrary.GetNowInSeconds() + mainThread.GetQuestDB().GetQuestData(currentQuestID).duration;
		ActiveQuestData data = new ActiveQuestData(currentQuestID, currentMonsterPower, currentSuccessChance, timeEnd);
		mainThread.StartQuest(currentQuestNumberID, data);
		mainThread.AddEnergy(-currentEnergyCost);

		// Remove from available missions.
		RemoveFromAvailableQuests(currentQuestID);

		// Show the list of missions going on.
		ShowCurrentQuests();

		// Check if most talk is visible and data is tutorial.
		if (mainThread.IsTutorialMode() && miniNarratorTalk.activeSelf) {
			miniNarratorTalk.SetActive(false);
			handPointer1.SetActive(false);
			handPointer2.SetActive(false);
			// Display notification.
			mainThread.AddNotification(new NotificationData(NotificationData.TYPE_HELP, "MISSIONS TAKE TIME", 
				AssetManager.GetInstance().iconAP, 
				AssetManager.GetInstance().failQuestPhoto, 	
				"COME BACK HERE LATER", 
				"Missions require time to complete. Come back later when the mission is over to claim your rewards!"
			));
		}
	}

	/// <summary>
	/// Music is paused for the video; if no rewarded video is loaded, the boosted start runs at
	/// once.
	/// </summary>
	public void OnShowBoostVideo() {
		AssetManager.PlayBuySFX();
		if (BGMManager.GetInstance() != null) {
			BGMManager.GetInstance().Pause();
		}
		VideoAdHandler videoAdHandler = MainThread.GetInstance().GetVideoAdHandler();
		if (videoAdHandler.IsLoadedRewardedVideo()) {
			videoAdHandler.ShowRewardedVideo(OnBoostedStartQuest, OnAdFailed);
		} else {
			OnBoostedStartQuest();
		}
	}

	/// <summary>
	/// Restores music and resets the ad handler, then returns to the current list without starting
	/// any quest.
	/// </summary>
	private void OnAdFailed() {
		if (BGMManager.GetInstance() != null) {
			BGMManager.GetInstance().Unpause();
		}
		mainThread.GetVideoAdHandler().Clear();
		ShowCurrentQuests();
	}

	private void OnBoostedStartQuest() {
		if (BGMManager.GetInstance() != null) {
			BGMManager.GetInstance().Unpause();
		}
		// If the slot already holds a quest, nothing is done, so a repeated callback cannot start
		// a second quest or charge energy twice.
		if (mainThread.GetActiveQuest(currentQuestNumberID) != null) return;
		mainThread.UseQuestBooster();
		mainThread.GetVideoAdHandler().Clear();
		double timeEnd = MathLibrary.GetNowInSeconds() + mainThread.GetQuestDB().GetQuestData(currentQuestID).duration;
		// Example: a stored chance of 45 starts the quest at 45 + 20 = 65.
		ActiveQuestData data = new ActiveQuestData(currentQuestID, currentMonsterPower, currentSuccessChance + SUCCESS_RATE_BOOST, timeEnd);
		mainThread.StartQuest(currentQuestNumberID, data);
		mainThread.AddEnergy(-currentEnergyCost);

		// Remove from available missions.
		RemoveFromAvailableQuests(currentQuestID);

		// Show the list of missions going on.
		ShowCurrentQuests();
	}

	/// <summary>
	/// Set by OnShowBoostSuccessPopup and read by the start handlers once the player confirms.
	/// </summary>
	private int currentQuestID;
	private double currentMonsterPower;
	private int currentSuccessChance;
	private double currentEnergyCost;
	/// <summary>
	/// Checks run in order: a chance below 20 is refused; too little energy offers a 25-gem refill
	/// when affordable and shows an error otherwise; a ready booster with a loaded video (outside
	/// the tutorial) offers a boosted start; otherwise a plain confirm is shown.
	/// </summary>
	public void OnShowBoostSuccessPopup(int questID, double monsterPower, int successChance, double energyCost, string questName, double monsterLevel) {
		AssetManager assets = AssetManager.GetInstance();
		// Start the process in starting this quest.
		currentQuestID = questID;
		currentMonsterPower = monsterPower;
		currentSuccessChance = successChance;
		currentEnergyCost = energyCost;

		// Example: a chance of 19 is refused, while 20 passes.
		if (successChance < SUCCESS_RATE_BOOST) {
			AssetManager.PlayClickAltSFX();
			BasicPopupScript popup = BasicPopupScript.GetInstance();
			popup.popupIcon.sprite = assets.iconAP;
			popup.popupTitle.text = "SURVIVORS TOO WEAK";
			popup.popupPortrait.sprite = assets.failQuestPhoto;
			popup.popupSubtitle.text = "LEVEL UP YOUR SURVIVORS";
			popup.popupDesc.text = "You need at least <color=#00FF00>20% SUCCESS</color> to take on this mission!";
			popup.transform.SetParent(this.gameObject.transform);
			popup.gameObject.SetActive(true);
			popup.Show();
			return;
		}
		// Check if we do not have enough energy.
		if (mainThread.GetEnergy() < energyCost) {
			AssetManager.PlayClickAltSFX();
			// Same 25-gem price quoted in the popup text.
			if (mainThread.GetGems() >= 25) {
				BasicConfirmPopupScript basicConfirm = BasicConfirmPopupScript.GetInstance();
					basicConfirm.popupTitle.text = "OUT OF GAS";
					basicConfirm.popupIcon.sprite = assets.iconGas;
					basicConfirm.popupPortrait.sprite = assets.gasPhoto;
					basicConfirm.popupSubtitle.text = "PURCHASE A GAS REFILL?";
					basicConfirm.confirmButtonText.text = "REFILL";
					basicConfirm.declineButtonText.text = "DECLINE";
					basicConfirm.popupDesc.text =  "You are out of Gas. Would you like to spend " +
							"<color=#FF00FF>" + 25 + " GEMS</color> to refill your gas?";
					basicConfirm.cancelButton.SetActive(false);
					basicConfirm.transform.SetParent(this.gameObject.transform);
					basicConfirm.gameObject.SetActive(true);
					basicConfirm.Show(PurchaseGasRefill, null);
			} else {
				BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, "NOT ENOUGH GAS!", assets.iconGas, assets.failQuestPhoto, "YOU DON'T HAVE ENOUGH GAS", 
						"Try again later. You will replenish gas over time...");
				popup.transform.SetParent(this.gameObject.transform);
				popup.gameObject.SetActive(true);
				popup.Show();
			}
			return;
		}

		// Sound 
		AssetManager.PlayClickSFX();
		VideoAdHandler videoAdHandler = mainThread.GetVideoAdHandler();

		// If you can boost, please show that instead..
		if (!mainThread.IsTutorialMode() && mainThread.GetNextQuestBoosterIn() < 1 && videoAdHandler.IsLoadedRewardedVideo()) {
			BasicConfirmPopupScript basicConfirm = BasicConfirmPopupScript.GetInstance();
			basicConfirm.popupIcon.sprite = assets.iconGas;
			basicConfirm.popupTitle.text = "MISSION PREPARATIONS";
			basicConfirm.popupPortrait.sprite = assets.questBoosterPhoto;
			basicConfirm.popupSubtitle.text = "VIDEO BOOSTER AVAILABLE!";
			basicConfirm.confirmButtonText.text = "WATCH\nVIDEO";
			basicConfirm.declineButtonText.text = "NORMAL\nSTART";
			basicConfirm.popupDesc.text = "Watch a short video, and you'll increase your success rate!\n" + 
					  "<color=#FF0000>" + successChance + "%</color> => <color=#00FF00>" + (successChance + SUCCESS_RATE_BOOST) + "%</color>";
			basicConfirm.cancelButton.SetActive(true);
			basicConfirm.transform.SetParent(this.gameObject.transform);
			basicConfirm.gameObject.SetActive(true);
			// Confirm plays the video and decline starts the quest normally; the cancel button
			// lets the player back out of both.
			basicConfirm.Show(OnShowBoostVideo, OnNormalStartQuest);
		} else {
	        // Show confirmation box..
	        BasicConfirmPopupScript basicConfirm = BasicConfirmPopupScript.GetInstance();
			basicConfirm.popupIcon.sprite = assets.iconGas;
			basicConfirm.popupTitle.text = "MISSION PREPARATIONS";
			basicConfirm.popupPortrait.sprite = assets.startQuestPhoto;
			basicConfirm.popupSubtitle.text = (questName + " LV. " + monsterLevel).ToUpper();
			basicConfirm.confirmButtonText.text = "OKAY";
			basicConfirm.declineButtonText.text = "CANCEL";
			basicConfirm.popupDesc.text = "Spend <color=#FF00FF>" + energyCost + " GAS</color> to send some survivors to this mission?";
			basicConfirm.cancelButton.SetActive(false);
			basicConfirm.transform.SetParent(this.gameObject.transform);
			basicConfirm.gameObject.SetActive(true);
			basicConfirm.Show(OnNormalStartQuest, null);	
		}
	}

	/// <summary>
	/// The slot must hold an active quest; success or failure is rolled when the quest is claimed,
	/// and the slot is emptied in both cases.
	/// </summary>
	public void ClaimQuest(int questNumberID) {
		MainThread tmpThread = MainThread.GetInstance();
		ActiveQuestData data = tmpThread.GetActiveQuest(questNumberID);
		bool success = data.RollForSuccess();
		if (success) {
			AssetManager.PlayAchievementSFX();
			// Rewards are sorted by key from highest to lowest through the reversed comparer.
			SortedDictionary<int, double> rewards = new SortedDictionary<int, double>(new ReverseComparer<int>(Comparer<int>.Default));
			QuestData tmpQuestData = tmpThread.GetQuestDB().GetQuestData(data.questID);
			data.GenerateRewards(rewards, data.attackPower, tmpQuestData.classType);
			questSuccessPopup.Show(data.questID, rewards);
			tmpThread.AddQuestCompleted(1);
			tmpThread.RecalculateRooms();
			tmpThread.Recalculate();

			// Check if we should perform another request.
			CheckForMoveTokens();
		} else {
			AssetManager.PlayPowerDownSFX();
			AssetManager assets = AssetManager.GetInstance();
			BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, "MISSION FAILED!", assets.iconMonsterPower, assets.failQuestPhoto, "YOU FAILED THE MISSION", 
					"Level up your survivors in order to succeed in more missions!");
			popup.transform.SetParent((this.gameObject.transform));
			popup.gameObject.SetActive(true);
			popup.Show();
		}
	
		// Ending the quest before Refresh lets the slot item redraw as empty.
		tmpThread.EndQuest(questNumberID);
		Refresh();
	}

	/// <summary>
	/// True if any quest has finished or if all five slots are empty; false only when at least one
	/// quest is still running and none has finished.
	/// </summary>
	public static bool HasQuestsNotice() {
		bool hasNone = true;
		MainThread tmpThread = MainThread.GetInstance();
		for (int i = 0; i < 5; ++i) {
			ActiveQuestData data = tmpThread.GetActiveQuest(i);
			if (data == null) continue;
			if (ActiveQuestMenuItem.GetTimeLeft(data.timeEnd) <= 0) {
				return true;
			}
			hasNone = false;
		}
		return hasNone;
	}

	/// <summary>
	/// Unlike HasQuestsNotice, empty slots do not count; only a finished quest returns true.
	/// </summary>
	public static bool HasQuestsOver() {
		MainThread tmpThread = MainThread.GetInstance();
		for (int i = 0; i < 5; ++i) {
			ActiveQuestData data = tmpThread.GetActiveQuest(i);
			if (data == null) continue;
			if (ActiveQuestMenuItem.GetTimeLeft(data.timeEnd) <= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the player ID, token and SKU of shop item 1 to the shop endpoint with a loading
	/// overlay shown; the callbacks clear the flag and the overlay.
	/// </summary>
	private void PurchaseGasRefill() {
		if (bSubmitting) return;
		bSubmitting = true;
		mainThread.ShowNowLoading();
		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> listPost = new Dictionary<string, string>();
		listPost.Add("id", gameData.GetPData("_id"));
		listPost.Add("t", gameData.GetPData("_token"));
		listPost.Add("si", ShopMenuItem.GetSKU(1));
		gameData.POST("https://gameserver.example/cotd/shop.php", listPost, OnPurchaseGasRefillSuccess, OnPurchaseGasRefillFail);
	}

	private void OnPurchaseGasRefillSuccess(WWW www) {
		bSubmitting = false;
		mainThread.HideNowLoading();
		
		// Retrieve data.
		string data = www.text.Trim();
		// An empty body is reported as the server being unavailable.
		if (data == string.Empty) {
			// Error
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later."); 
			return;
		}
		JSONClass node = JSON.Parse(data).AsObject;
		// A non-empty "error" field is shown and the screen steps back through OnBack.
		if (!node["error"].Value.Equals(string.Empty)) {
			// Got an error..
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", node["error"].Value);
			OnBack();
			return;
		}
		// Set values.
		int gems = int.Parse(node["g"].Value);
		mainThread.SetGems(gems);
		ShopMenuItem.Credit(1, gameObject.gameObject);
	}

	/// <summary>
	/// Shows a generic connection error for an empty body and steps back; otherwise shows the
	/// server's "error" text.
	/// </summary>
	private void OnPurchaseGasRefillFail(WWW www) {
		bSubmitting = false;
		mainThread.HideNowLoading();
		
		// Retrieve data.
		string data = www.text.Trim();
		if (data == string.Empty) {
			// Error
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later."); 
			OnBack();
			return;
		}
		JSONClass node = JSON.Parse(data).AsObject;
		// Got an error..
		mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", node["error"].Value);
	}

	private void CheckForMoveTokens() {
		// Runs at most once every 600 seconds, and only while a quest map event exists; the
		// timestamp is set before posting, so a failed request also waits out the interval.
		if (MathLibrary.GetNowInSeconds() < LAST_MOVE_TOKENS_CHECK + 600) return;
		if (!mainThread.HasQuestMapEvent()) return;
		LAST_MOVE_TOKENS_CHECK = MathLibrary.GetNowInSeconds();
		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> listPost = new Dictionary<string, string>();
		listPost.Add("id", gameData.GetPData("_id"));
		listPost.Add("t", gameData.GetPData("_token"));
		listPost.Add("qmeid", string.Empty + MainThread.GetInstance().GetQuestMapEventID());
		gameData.POST("https://gameserver.example/cotd/qme_mission.php", listPost, OnCheckForMoveTokensSuccess, null);
	}

	/// <summary>
	/// Empty replies and replies with an error are ignored without telling the player.
	/// </summary>
	private void OnCheckForMoveTokensSuccess(WWW www) {
		bSubmitting = false;
		mainThread.HideNowLoading();
		
		// Retrieve data.
		string data = www.text.Trim();
		if (data == string.Empty) {
			return;
		}
		JSONClass node = JSON.Parse(data).AsObject;
		if (!node["error"].Value.Equals(string.Empty)) {
			return;
		}
		int moveTokensFound = int.Parse(node["mtf"].Value);
		// No notification appears unless at least one move token was found.
		if (moveTokensFound < 1) return;

		AssetManager assetManager = AssetManager.GetInstance();
		mainThread.AddNotification(new NotificationData(NotificationData.TYPE_REWARD, "GOT MOVE TOKENS", 
			assetManager.iconEventPoints, 
			assetManager.moveTokensPhoto, 	
			"FOUND " + MainThread.formatLongCurrency(moveTokensFound) + " MOVE TOKENS", 
			"Use these tokens to move around the map in the <color=#FF00FF>Biker's Revenge Event!</color>"			
		));
	}
}
