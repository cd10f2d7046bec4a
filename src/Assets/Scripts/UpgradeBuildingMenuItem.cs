/*
 * Shows a pooled buildings-menu row that displays one tile's building and drives its upgrade or
 * replacement. The tile holds the state: an end time of zero or less means idle, a past time means
 * finished but unclaimed, a future time means in progress, and a nonzero replacement ID means a
 * new building will take over at level 1. SetTile binds a tile and calls Refresh, which picks the
 * display for that state; Update redraws the progress bar about once a second. PurchaseUpgrade
 * claims finished work, opens ConstructPopup for passive buildings, or pays and starts a timer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBuildingMenuItem : MonoBehaviour {

	public const int POOL_SIZE = 4; // the size of the initial pool

	// static variables
	public static ArrayList	pool;		// your initial pool of objs
	public static ArrayList	actives;	// all active objs

	// outlets
	public Image portrait;
	public Text buildingNameText;
	public Text buildingDescText;
	public Text bonusText;
	public Image bonusIcon;
	public Text levelText;
	public Text costText;
	public Image costIcon;
	public Text timeLeftText;
	public Image upgradeButton;
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public Sprite upgradeButtonComplete;
	public Sprite upgradeButtonReplace;
	public GameObject progressBar;
	public Image progressFillBar;
	public GameObject noticeBadge;

	// member vars
	public UpgradeBuildingMenuPanel buildingsMenuPanel;
	private int cost;
	private MainThread mainThread;
	private Tile tile;
	/// <summary>
	/// Seconds since the last progress-bar redraw; set back to zero after each redraw.
	/// </summary>
	private float elapsedCounter;
	/// <summary>
	/// Cached by Refresh for the building shown, which is the replacement when one is pending;
	/// Update and RefreshProgressBar depend on it.
	/// </summary>
	private BuildingData buildingData;
	/// <summary>
	/// Number printed before the building name, as in "3. NAME".
	/// </summary>
	private int index;

	public UpgradeBuildingMenuItem() {
	}

	/**
	 * Called when it's first created (not when OnDestroy).
	 * Sets up initial member var values.
	 * */
	void OnCreate() {
		DontDestroyOnLoad (gameObject);

		// Caches MainThread as soon as MakeInstance creates the row, before any SetTile or Refresh
		// needs it.
		Init ();
	}

	private void Init() {
		mainThread = MainThread.GetInstance ();
	}

	/**
	 * Setup tile and display data for a new tile
	 * */
	public void SetTile(int index, Tile tile) {
		this.index = index;
		this.tile = tile;
		Refresh();
	}

	void Update() {
		try {
			// Runs only while the bar is visible, meaning work is in progress, and after a Refresh
			// has set buildingData.
			if (progressBar.activeSelf && buildingData != null) {
				elapsedCounter += Time.deltaTime;
				
				// The countdown is redrawn once a little more than a second of frames has passed,
				// not on every frame.
				if (elapsedCounter > 1.0f) {
					elapsedCounter = 0.0f;
					RefreshProgressBar ();
				}
			}
		} catch (Exception) {
			// fail gracefully
		}
	}

	private void Reset() {
	}

	public void Refresh() {

		AssetManager assetManager = AssetManager.GetInstance ();
		int buildingID = tile.GetBuildingID();
		int buildingLevel = tile.GetBuildingLevel();
		int roomID = mainThread.GetCurrentRoomID();

		// replace building?
		if (tile.GetBuildingIDReplace() != 0) {
			// A pending replacement is shown in place of the current building, always at level 1.
			buildingID = tile.GetBuildingIDReplace ();
			buildingLevel = 1;
		}

		// set display details
		buildingData = BuildingDB.GetInstance().GetBuildingData(buildingID);
		portrait.sprite = BuildingDB.GetBuildingPhoto(buildingID);
		buildingNameText.text = index + ". " + buildingData.name.ToUpper();
		levelText.text = "Lv." + buildingLevel;

		// passive building - can't upgrade this way
		if (buildingData.levelUpBonusType == BuildingData.LEVEL_UP_BONUS_TYPE_NONE) {
			bonusIcon.gameObject.SetActive(false);
			costText.text = "REPLACE";
			buildingDescText.text = buildingData.description;
			timeLeftText.gameObject.SetActive(false);
			progressBar.SetActive(false);
			upgradeButton.sprite = upgradeButtonReplace;
			return;
		}

		// set bonus
		SetBonusDetails (buildingData, buildingLevel, bonusIcon, bonusText, (tile.GetBuildingIDReplace() == 0));

		// not building, not upgrading
		if (tile.GetBuildingEndTime () <= 0.0f) {
			
			// The idle cost is for the shown level; for example, a Lv.3 building is priced by
			// GetCost(3, roomID, 1).
			double cost = buildingData.GetCost (buildingLevel, roomID, 1);
			double currentMaterials = mainThread.GetMaterials();
			bool bSufficientFunds = currentMaterials >= cost;

			buildingDescText.text = buildingData.description;
			timeLeftText.gameObject.SetActive (false);
			costIcon.sprite = assetManager.iconMaterial;
			costText.text = MainThread.formatShortCurrency (cost);
			progressBar.SetActive (false);

			if (bSufficientFunds) {
				upgradeButton.sprite = upgradeButtonOn;
			} else {
				upgradeButton.sprite = upgradeButtonOff;
			}

			noticeBadge.SetActive(false);
		}
		else if (tile.GetBuildingEndTime() < MathLibrary.GetNowInSeconds()) {
			buildingDescText.text = "<color=#FF00FF>Construction Complete.</color>";
			timeLeftText.gameObject.SetActive (false);
			costIcon.sprite = assetManager.iconMaterial;
			costText.text = "COMPLETE";
			progressBar.SetActive (false);
			upgradeButton.sprite = upgradeButtonComplete;
			noticeBadge.SetActive(true);
		} 
		else {
			// In any other case the end time is still in the future.
			RefreshProgressBar();
		}
	}

	public int GetBuildingLevel() {
		// Returns the tile's own level, even while a replacement shown as Lv.1 is pending.
		return tile.GetBuildingLevel ();
	}

	private void RefreshProgressBar() {
		AssetManager assetManager = AssetManager.GetInstance();
		int roomID = mainThread.GetCurrentRoomID();
		// Level and mode follow the same rule as Refresh: a pending replacement counts as a
		// level-1 new construction.
		int buildingLevel = (tile.GetBuildingIDReplace() != 0) ? 1 : tile.GetBuildingLevel();
		bool bConstructing = (tile.GetBuildingIDReplace() != 0);

		// set preoccupied message
		if (bConstructing) {
			buildingDescText.text = "Building in progress...";
		} else {
			buildingDescText.text = "Upgrading building...";
		}

		timeLeftText.gameObject.SetActive (true);
		// Clamped at zero so that a timer passing between redraws never shows a negative time.
		double timeLeft = Math.Max (0.0, tile.GetBuildingEndTime() - MathLibrary.GetNowInSeconds());
		
		timeLeftText.text = MainThread.formatShortTime( timeLeft );
		costText.text = "N/A";		
		// The fill is the completed fraction: with a 600-second build and 150 seconds left, 1 -
		// 150/600 = 0.75. The build time uses the same arguments that PurchaseUpgrade used to set
		// the end time.
		progressFillBar.fillAmount = Math.Min (1.0f, 1.0f - (float)(timeLeft / buildingData.GetBuildTime(buildingLevel, roomID, bConstructing)));
		progressBar.SetActive (true);
		upgradeButton.sprite = upgradeButtonOff;
		noticeBadge.SetActive(false);
	}

	public bool HasNotice() {
		// Lit only in the finished-but-unclaimed state, as of the last Refresh.
		return noticeBadge.activeSelf;
	}

	private void CheckMiniEvent(bool bNewBuilding) {
		// Rewards are given only while a builders mini event runs and is not complete: 25 of item
		// 10004 for an upgrade, or 100 for a new building.
		if ( mainThread.HasMiniEvent () && !mainThread.IsMiniEventComplete () && mainThread.GetMiniEventType() == MiniEventSceneScript.MINI_EVENT_TYPE_BUILDERS) {
			int reward = 25;
			if (bNewBuilding) {
				reward = 100;
			}
			mainThread.AddItem(10004, reward);
			NotificationData notificationData = new NotificationData (NotificationData.TYPE_REWARD, "GOT GOLD HAMMERS", AssetManager.GetInstance().iconMiniEventItem4, AssetManager.GetInstance().eventItemGoldHammerPhoto, "FOUND " + reward + " GOLD HAMMERS", "Exchange these for rewards points to claim your rewards!");
			mainThread.AddNotification (notificationData);
		}
	}

	public void PurchaseUpgrade() {
		// Price and time come from the pending replacement if there is one, otherwise from the
		// current building at its level.
		int buildingID = (tile.GetBuildingIDReplace() != 0) ? tile.GetBuildingIDReplace() : tile.GetBuildingID();
		AssetManager assetManager = AssetManager.GetInstance ();
		RoomScript currentRoom = mainThread.GetCurrentRoom();
		BuildingData buildingData = BuildingDB.GetInstance().GetBuildingData(buildingID);
		int buildingLevel = (tile.GetBuildingIDReplace() != 0) ? 1 : tile.GetBuildingLevel();

		// already under construction?
		if(tile.GetBuildingEndTime() > 0.0f && tile.GetBuildingEndTime() < MathLibrary.GetNowInSeconds()) {
			// finish construction
			tile.SetBuildingEndTime (0.0f);
			
			// determine if building upgrade or new building
			if (tile.GetBuildingIDReplace() == 0) {
				// upgrade completion
				tile.SetBuildingLevel( tile.GetBuildingLevel() + 1 );
				AssetManager.PlayAchievementAltSFX();

				CheckMiniEvent(false);
			}
			else {
				// replacement completion
				tile.SetBuildingID( tile.GetBuildingIDReplace() );
				// Clearing the replacement ID to 0 means the tile no longer counts as
				// constructing, and its next upgrade is priced from level 1.
				tile.SetBuildingIDReplace (0);
				tile.SetBuildingLevel(1);
				AssetManager.PlayAchievementSFX();

				CheckMiniEvent (true);
			}
			
			// Room totals are recalculated before the panels refresh, so the panels show the new
			// level or building.
			mainThread.RecalculateRoom (mainThread.GetCurrentRoomID());
			
			// save this room's data
			mainThread.Recalculate(true);
			
			// refresh displays
			currentRoom.upgradeBuildingPanel.Refresh();
			currentRoom.upgradeSurvivorPanel.Init ();
			currentRoom.Refresh();
		} 
		else {
			
			// When the panel reports no free slot, the else branch below posts the
			// MAX_CONSTRUCTIONS notice instead of starting work.
			if (currentRoom.upgradeBuildingPanel.IsConstructionAvailable()) {

				// is this an unreplaced Community Center
				if ( buildingData.levelUpBonusType == BuildingData.LEVEL_UP_BONUS_TYPE_NONE && tile.GetBuildingIDReplace() == 0) {
					AssetManager.PlayClickSFX();
					mainThread.GetCurrentRoom().ShowConstructPopup( tile );
				}

				// replace building or upgrade
				else if (tile.GetBuildingEndTime () <= 0.0f) {
					// Priced with the same level rule as Refresh, so the charge matches the cost
					// that was shown.
					double currentCost = buildingData.GetCost (buildingLevel, currentRoom.roomID, 1);
					double currentMaterials = mainThread.GetMaterials();
					double buildTime;
					bool bSufficientFunds = (currentMaterials >= currentCost);
					bool bConstructing = (tile.GetBuildingIDReplace() != 0);
					
					if (bSufficientFunds) {
						// start upgrade
						buildTime = buildingData.GetBuildTime(buildingLevel, currentRoom.roomID, bConstructing);
						// The timer ends at now plus the build time; the level rises only when the
						// finished job is claimed in the branch above.
						tile.SetBuildingEndTime (MathLibrary.GetNowInSeconds() + buildTime);
						
						// save changes
						mainThread.AddMaterials (-currentCost);
						
						mainThread.SaveCurrentRoomData();

						// play sfx
						AssetManager.PlayBuySFX();
					} 
					else {
						// play sfx
						AssetManager.PlayClickAltSFX();
					}
					
					// refresh displays
					currentRoom.upgradeBuildingPanel.Refresh();
					currentRoom.Refresh ();
					// This row is redrawn even when the purchase was refused for lack of
					// materials.
					Refresh();
				} 
				else {
					// play sfx
					AssetManager.PlayClickAltSFX();
				}
			} 
			else {

				// construction busy notice
				if (tile.GetBuildingEndTime () <= 0.0f) {
					mainThread.AddNotification(new NotificationData(NotificationData.TYPE_ERROR, "MAX " + UpgradeBuildingMenuPanel.MAX_CONSTRUCTIONS + " CONSTRUCTIONS", assetManager.iconMaterial, assetManager.failQuest2Photo, "TOO MANY CONSTRUCTIONS!!", "All of your survivors in this camp are preoccupied with other constructions. Try again later."));
				}

				AssetManager.PlayClickAltSFX();
			}
		}
	}

	public static UpgradeBuildingMenuItem GetInstance() {
		// Precondition: InitPool has run, otherwise pool is null. An empty pool grows by one fresh
		// instance.
		if (pool.Count < 1) { 
			pool.Add (MakeInstance ());
		}
		
		UpgradeBuildingMenuItem instance = (UpgradeBuildingMenuItem)pool[0];
		pool.Remove(instance);
		actives.Add (instance);
		
		return instance;
	}
	
	public static UpgradeBuildingMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject go = Instantiate(assetManager.upgradeBuildingMenuItemPrefab.gameObject);
		UpgradeBuildingMenuItem instance = go.GetComponent<UpgradeBuildingMenuItem>();
		instance.OnCreate();
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(assetManager.transform);
		
		return instance;
	}
	
	public static void InitPool () {
		// create the pool if it doesn't exist
		if (pool == null) {
			pool = new ArrayList ();
			actives = new ArrayList ();
		}
		
		// populate pool if empty
		if (pool.Count < POOL_SIZE) {
			// Adds a whole batch of POOL_SIZE rows whenever the pool holds fewer than four;
			// starting from empty it holds four.
			for (int i=0; i < POOL_SIZE; i++) { 
				pool.Add (MakeInstance ());
			}
		}
	}
	
	public void HideUI() {
		gameObject.SetActive (false);
		
		// move it to a home location
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
		if (actives.Contains (this)) {
			actives.Remove (this);
		}
		
		if (!pool.Contains (this)) {
			pool.Add (this);
		}
	}
	
	public static void Cleanup () {
		if (actives == null) {
			return;
		}
		while (actives.Count > 0) {
			UpgradeBuildingMenuItem instance = (UpgradeBuildingMenuItem)actives[0];
			actives.RemoveAt(0);
			
			if (instance == null || instance.gameObject == null) {
				continue;
			}
			
			instance.Reset ();
			instance.HideUI ();
		}
	}
	
	public static void DestroyPool() {
		if (pool == null) {
			return;
		}
		while (pool.Count > 0) {
			UpgradeBuildingMenuItem instance = (UpgradeBuildingMenuItem)pool[0];
			pool.RemoveAt(0);
			Destroy (instance.gameObject);
		}
	}

	/// <summary>
	/// Fills in the bonus line for the level-up bonus types handled below. Any other type,
	/// including the passive one that Refresh returns before, leaves the icon and text unchanged.
	/// With bShowNextLevel, the current value is followed by the next level's value in green after
	/// "=&gt;".
	/// </summary>
	public static void SetBonusDetails(BuildingData buildingData, int buildingLevel, Image bonusIcon, Text bonusText, bool bShowNextLevel) {

		AssetManager assetManager = AssetManager.GetInstance ();

		// different descriptions depending on bonus type
		switch (buildingData.levelUpBonusType) {
			
			// level up
		case BuildingData.LEVEL_UP_BONUS_TYPE_MAX_SURVIVOR_LEVEL:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconLevelUp;
			bonusText.color = UpgradeSurvivorMenuItem.LEVELUP_COLOR_NORMAL;
			if (bShowNextLevel) {
				bonusText.text = "Max Lv." + buildingData.GetBonusProduce (buildingLevel) + " <color=#00FF00FF>=> " + "Max Lv." + buildingData.GetBonusProduce (buildingLevel+1) + "</color>";
			} else {
				bonusText.text = "Max Lv." + buildingData.GetBonusProduce (buildingLevel);
			}
			break;
			
			// food
		case BuildingData.LEVEL_UP_BONUS_TYPE_HARVESTER_FOOD_PER_MINUTE:
		case BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_FOOD_PER_MINUTE:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconFood;
			bonusText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
			if (bShowNextLevel) {
				// Percentage bonuses are fractions and are multiplied by 100 before formatting, so
				// 0.15 is formatted from 15 and followed by "%".
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceFood(buildingLevel) * 100.0 ) + "%" + " <color=#00FF00FF>=> " + "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceFood(buildingLevel + 1) * 100.0 ) + "%</color>";
			} else {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceFood(buildingLevel) * 100.0 ) + "%";
			}
			break;
			
			// material
		case BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_MATERIAL_PER_MINUTE:
		case BuildingData.LEVEL_UP_BONUS_TYPE_BUILDER_MATERIAL_PER_MINUTE:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconMaterial;
			bonusText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
			if (bShowNextLevel) {		
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceMaterials(buildingLevel) * 100.0 ) + "%" + " <color=#00FF00FF>=> " + "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceMaterials(buildingLevel + 1) * 100.0 ) + "%</color>";
			} else {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceMaterials(buildingLevel) * 100.0 ) + "%";
			}
			break;
			
			// storage
		case BuildingData.LEVEL_UP_BONUS_TYPE_STORAGE:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconStorage;
			bonusText.color = UpgradeSurvivorMenuItem.STORAGE_COLOR_NORMAL;
			if (bShowNextLevel) {
				// Storage is an absolute amount, so it uses the long currency format with no
				// percent sign.
				bonusText.text = "+" + MainThread.formatLongCurrency( buildingData.GetBonusProduceStorage(buildingLevel) ) + " <color=#00FF00FF>=> " + "+" + MainThread.formatLongCurrency( buildingData.GetBonusProduceStorage(buildingLevel + 1) ) + "</color>";
			} else {
				bonusText.text = "+" + MainThread.formatLongCurrency( buildingData.GetBonusProduceStorage(buildingLevel) );
			}
			break;
			
			// ap
		case BuildingData.LEVEL_UP_BONUS_TYPE_AP:
		case BuildingData.LEVEL_UP_BONUS_TYPE_GUARDIAN_AP:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconAP;
			bonusText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;
			if (bShowNextLevel) {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceAttackPower(buildingLevel) * 100.0 ) + "%" + " <color=#00FF00FF>=> " + "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceAttackPower(buildingLevel + 1) * 100.0 ) + "%</color>";
			} else {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceAttackPower(buildingLevel) * 100.0 ) + "%";
			}
			break;
			
			// sp
		case BuildingData.LEVEL_UP_BONUS_TYPE_SP:
		case BuildingData.LEVEL_UP_BONUS_TYPE_SCAVENGER_SP:
			bonusIcon.gameObject.SetActive(true);
			bonusIcon.sprite = assetManager.iconSpy;
			bonusText.color = UpgradeSurvivorMenuItem.SP_COLOR_NORMAL;
			if (bShowNextLevel) {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceSpyPower(buildingLevel) * 100.0 ) + "%" + " <color=#00FF00FF>=> " + "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceSpyPower(buildingLevel + 1) * 100.0 ) + "%</color>";
			} else {
				bonusText.text = "+" + MainThread.formatShortCurrency( buildingData.GetBonusProduceSpyPower(buildingLevel) * 100.0 ) + "%";
			}
			break;
		}
	}

	public bool IsConstructing() {
		// True from the moment a timer or replacement is set until the finished job is claimed,
		// including the finished-but-unclaimed state.
		return tile.GetBuildingEndTime() > 0.0f || tile.GetBuildingIDReplace() != 0;
	}
}
