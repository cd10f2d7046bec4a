/*
 * Drives the tech upgrade screen. Init runs once from the first ShowUI. It wires the tagged menu
 * items and the class dropdown. The dropdown callback feeds SetClassType, which calls Refresh and
 * then ShowTechDetails to redraw totals, items, background and the detail pane. The cost cached by
 * ShowTechDetails is what OnUpgrade charges, so the detail pane must be drawn for currentTechID
 * before an upgrade. After a purchase, Refresh runs again so every figure shows the new level and
 * balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechMenuPanelScript : MonoBehaviour {

	public static Color TILED_BG_COLOR_GUARDIAN = MathLibrary.HexToColor("E20000FF");
	public static Color TILED_BG_COLOR_BUILDER = MathLibrary.HexToColor("81A2C8FF");
	public static Color TILED_BG_COLOR_SCAVENGER = MathLibrary.HexToColor("BE81C8FF");
	public static Color TILED_BG_COLOR_HARVESTER = MathLibrary.HexToColor("358532FF");
	public static Color TILED_BG_COLOR_LEADER = MathLibrary.HexToColor("00DDDDFF");

	/// <summary>
	/// Selected tech; -1 means nothing is selected and the empty placeholder is shown.
	/// </summary>
	private int currentTechID = -1;
	
	public GameObject scrollCanvas;
	public GameObject descriptionObj;

	private MainThread mainThread;
	private AssetManager assets;
	private TechMenuItemScript[] techTreeItems;
	
	public CustomDropdown classTypeDropdown;
	private int currentClassType;
	
	public Text totalRedPlansText;
	public Text totalPinkPlansText;
	public Text totalBluePlansText;
	public Text totalGreenPlansText;
	public Text totalTealPlansText;
	public Image tiledBg;
	
	public GameObject emptyDetailsObj;
	
	public GameObject showDetailsObj;
	
	public Text detailsTechNameText;
	public Text detailsLevelText;
	public Text detailsScopeText;
	
	public Text detailsPowerText;
	public Image detailsPowerIcon;
	
	public Text detailsCostText;
	public Image detailsCostIcon;
	
	public Text detailsDescription;
	
	public GameObject detailsNoticeBadge;
	
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public Image detailsUpgradeButton;

	private bool bInitialized = false;
	
	/// <summary>
	/// Cost of the next level of the selected tech, cached by ShowTechDetails and deducted by
	/// OnUpgrade without being recomputed.
	/// </summary>
	private double detailsUpgradeCost;
	
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;
	
	void Start () {
		ShowUI();
	}
	/// <summary>
	/// Steps both tweens each physics tick. Checking one handler is enough because Init always
	/// creates the two together.
	/// </summary>
	void FixedUpdate () {
		if (scrollCanvasTweenHandler != null) {
			scrollCanvasTweenHandler.FixedUpdate();
			descriptionObjTweenHandler.FixedUpdate();
		}
	}
	
	/// <summary>
	/// Guarded by bInitialized, so repeated ShowUI calls neither rescan items nor add duplicate
	/// dropdown entries.
	/// </summary>
	private void Init() {
		if (bInitialized == true) {
			return;
		}
		
		if (scrollCanvasTweenHandler == null) {
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);
		}
	
		mainThread = MainThread.GetInstance();
		assets = AssetManager.GetInstance();
		
		bInitialized = true;
		
		// Only objects already active in the scene with this tag are found. The lookup runs once,
		// so items created later never get a back-reference to this panel.
		GameObject[] techTreeItemObjs = GameObject.FindGameObjectsWithTag("TechMenuItem");
		techTreeItems = new TechMenuItemScript[techTreeItemObjs.Length];
		
		for (int i = 0; i < techTreeItemObjs.Length; i++) {
			techTreeItems[i] = techTreeItemObjs[i].GetComponent<TechMenuItemScript>();
			// Each item gets this panel as its back-reference, presumably so it can call
			// ShowTechDetails when picked.
			techTreeItems[i].techMenuPanel = this;
		}
		
		
		//Init dropdown
		classTypeDropdown.AddItem(0, "View <color=cyan>Camp Leader Upgrades</color>", true);
		classTypeDropdown.AddItem(1, "View <color=green>Harvester Upgrades</color>", true);
		classTypeDropdown.AddItem(2, "View <color=#6652FF>Builder Upgrades</color>", true);
		classTypeDropdown.AddItem(3, "View <color=red>Guardian Upgrades</color>", true);
		classTypeDropdown.AddItem(4, "View <color=magenta>Scavenger Upgrades</color>", true);
		classTypeDropdown.SetSelectedItemData(0, "View <color=cyan>Camp Leader Upgrades</color>");
		
		// Set after the items are added and the first entry is selected. The dropdown's own
		// SelectItem calls, used by the SetClassType* buttons, then route through SetClassType.
		classTypeDropdown.dropdownCallback = SetClassType;
	}
	/// <summary>
	/// Opening always resets to dropdown entry 0 and clears the selection. It then slides the
	/// description panel back to its original position from an offset of (0,200) over 0.25 seconds.
	/// </summary>
	public void ShowUI () {
		Init();
		
		SetClassType(0);
		
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.SetToOrigPos();
		descriptionObjTweenHandler.DisplacePos(0,200);
		descriptionObjTweenHandler.GoToOrigPos();
	}

	public void SetClassTypeLeader() {
		classTypeDropdown.SelectItem(0);
	}
	public void SetClassTypeHarvester() {
		classTypeDropdown.SelectItem(1);
	}
	public void SetClassTypeBuilder() {
		classTypeDropdown.SelectItem(2);
	}
	public void SetClassTypeGuardian() {
		classTypeDropdown.SelectItem(3);
	}
	public void SetClassTypeScavenger() {
		classTypeDropdown.SelectItem(4);
	}

	/// <summary>
	/// Switching class drops the selection to -1, so the detail pane falls back to its placeholder
	/// during Refresh.
	/// </summary>
	public void SetClassType(int classType) {
		currentClassType = classType;
		currentTechID = -1;
	
		Refresh();

		// The scroll tween restarts from scratch. After a 0.15 second delay, the canvas fades in
		// from alpha 0 to 1 over 0.25 seconds. It also slides back from a 100-unit x offset over
		// 0.5 seconds.
		scrollCanvasTweenHandler.Stop();
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0.0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1.0f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100,0);
		scrollCanvasTweenHandler.GoToOrigPos();
	}
	
	/// <summary>
	/// Redraws the panel from current game state and is safe to call after any balance or level
	/// change. All five plan totals are shown whatever the class, while the items and background
	/// follow currentClassType.
	/// </summary>
	public void Refresh() {
		totalTealPlansText.text = ""+MainThread.formatShortCurrency(mainThread.GetTealTechPlans());
		totalRedPlansText.text = ""+MainThread.formatShortCurrency(mainThread.GetRedTechPlans());
		totalPinkPlansText.text = ""+MainThread.formatShortCurrency(mainThread.GetPinkTechPlans());
		totalBluePlansText.text = ""+MainThread.formatShortCurrency(mainThread.GetBlueTechPlans());
		totalGreenPlansText.text = ""+MainThread.formatShortCurrency(mainThread.GetGreenTechPlans());
		
		//Init menu items
		for (int i = 0; i < techTreeItems.Length; i++) {
			techTreeItems[i].SetClassType(currentClassType);
		}
		
		// A class value matching none of these cases leaves the background at its previous colour.
		switch (currentClassType) {
			case Utilities.CLASS_LEADER: {
				tiledBg.color = TILED_BG_COLOR_LEADER;
				break;
			}
			case Utilities.CLASS_GUARDIAN: {
				tiledBg.color = TILED_BG_COLOR_GUARDIAN;
				break;
			}
			case Utilities.CLASS_SCAVENGER: {
				tiledBg.color = TILED_BG_COLOR_SCAVENGER;
				break;
			}
			case Utilities.CLASS_HARVESTER: {
				tiledBg.color = TILED_BG_COLOR_HARVESTER;
				break;
			}
			case Utilities.CLASS_BUILDER: {
				tiledBg.color = TILED_BG_COLOR_BUILDER;
				break;
			}
		}
		
		// Passing the kept selection redraws the detail pane. After an upgrade this shows the new
		// level and next cost.
		ShowTechDetails(currentTechID);
	}
	
	public void GoToMoreOptions() {
		AssetManager.PlayClickSFX();
		MainThread mainThread = MainThread.GetInstance();
		mainThread.GoToMoreOptions();
	}
	
	
	
	/// <summary>
	/// Fills the detail pane for one tech and stores it as the selection. It also caches
	/// detailsUpgradeCost, which OnUpgrade later charges.
	/// </summary>
	public void ShowTechDetails(int techID) {
		currentTechID = techID;
		if (techID == -1) {
			emptyDetailsObj.SetActive(true);
			showDetailsObj.SetActive(false);
			
			return;
		}
		emptyDetailsObj.SetActive(false);
		showDetailsObj.SetActive(true);
	
		TechDB techDB = TechDB.GetInstance();
		TechData data = techDB.GetTechData(techID);
		
		int techLevel = mainThread.GetTechLevel(techID);
		// Defaults to the teal pool. The switch then picks the plan pool matching the tech's
		// class.
		double techPlans = mainThread.GetTealTechPlans();
		
		switch (data.classType) {
			case Utilities.CLASS_LEADER: {
				techPlans = mainThread.GetTealTechPlans();
				break;
			}
			case Utilities.CLASS_GUARDIAN: {
				techPlans = mainThread.GetRedTechPlans();
				break;
			}
			case Utilities.CLASS_SCAVENGER: {
				techPlans = mainThread.GetPinkTechPlans();
				break;
			}
			case Utilities.CLASS_HARVESTER: {
				techPlans = mainThread.GetGreenTechPlans();
				break;
			}
			case Utilities.CLASS_BUILDER: {
				techPlans = mainThread.GetBlueTechPlans();
				break;
			}
		}
		
		// A techReqID of 0 or less means there is no prerequisite. Otherwise the required tech
		// must have reached techReqLevel.
		bool bIsUnlocked = true;
		if (data.techReqID > 0) {
			if (mainThread.GetTechLevel(data.techReqID) < data.techReqLevel) {
				bIsUnlocked = false;
			}
		}
		
		// The cost is based on the current level, so it is the price of the next level.
		detailsUpgradeCost = data.GetCost(techLevel);
		
		
		detailsTechNameText.text = data.name.ToUpper();
		// The lock message takes priority over level display. A level below 1 shows nothing. A
		// maxLevel of 0 or less is treated as uncapped, e.g. level 3 with maxLevel 5 shows
		// "Lv.3/5", and with maxLevel 0 shows "Lv.3".
		if (!bIsUnlocked) {
			detailsLevelText.text = "<color=#FF00FF>Needs Lv."+data.techReqLevel+" "+techDB.GetTechData(data.techReqID).name.ToUpper()+"</color>";
		}
		else if (techLevel < 1) {
			detailsLevelText.text = "";
		}
		else if (data.maxLevel > 0) {
			detailsLevelText.text = "Lv."+techLevel+"/"+data.maxLevel;
		}
		else {
			detailsLevelText.text = "Lv."+techLevel;
		}
		
		detailsDescription.text = data.description;
		
		detailsScopeText.text = data.GetTypeText();
		
		
		
		detailsCostText.gameObject.SetActive(true);
		// Capped techs at or above maxLevel show "MAX" instead of a cost. For example, level 5
		// with maxLevel 5 shows "MAX".
		if (data.maxLevel > 0 && techLevel >= data.maxLevel) {
			detailsCostText.text = "MAX";
		} else {
			detailsCostText.text = ""+MainThread.formatTinyCurrency(detailsUpgradeCost);
		}
		
		switch (data.classType) {
			case Utilities.CLASS_LEADER: {
				detailsCostIcon.sprite = assets.iconTealTechPlan;
				break;
			}
			case Utilities.CLASS_GUARDIAN: {
				detailsCostIcon.sprite = assets.iconRedTechPlan;
				break;
			}
			case Utilities.CLASS_SCAVENGER: {
				detailsCostIcon.sprite = assets.iconPinkTechPlan;
				break;
			}
			case Utilities.CLASS_HARVESTER: {
				detailsCostIcon.sprite = assets.iconGreenTechPlan;
				break;
			}
			case Utilities.CLASS_BUILDER: {
				detailsCostIcon.sprite = assets.iconBlueTechPlan;
				break;
			}
		}
		
		detailsPowerIcon.gameObject.SetActive(true);
		
		// The flag passed here is true only for an owned tech that can still level. For example,
		// level 0 gives false, level 2 of 5 gives true, and level 5 of 5 gives false.
		TechData.SetPowerIconAndText(data, detailsPowerIcon, detailsPowerText, techLevel, (techLevel > 0 && (data.maxLevel < 1 || techLevel < data.maxLevel)), data.classType);
		
		// The button is lit only when the tech is unlocked, below its cap, and affordable from its
		// own class pool.
		if (!bIsUnlocked || (data.maxLevel > 0 && techLevel >= data.maxLevel)) {
			detailsUpgradeButton.sprite = upgradeButtonOff;
			detailsNoticeBadge.SetActive(false);
		}
		else {
			if (techPlans >= detailsUpgradeCost) {
				detailsUpgradeButton.sprite = upgradeButtonOn;
			} else {
				detailsUpgradeButton.sprite = upgradeButtonOff;
			}
			
			// The badge marks a tech that is not yet owned but can be bought now.
			if (techLevel == 0 && techPlans >= detailsUpgradeCost) {
				detailsNoticeBadge.SetActive(true);
			}
			else {
				detailsNoticeBadge.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Buys the next level of currentTechID. It re-checks the cap, the lock and the balance against
	/// live state, but charges the cost cached by the last ShowTechDetails.
	/// </summary>
	public void OnUpgrade() {
		TechDB techDB = TechDB.GetInstance();
		TechData data = techDB.GetTechData(currentTechID);
		
		int techLevel = mainThread.GetTechLevel(currentTechID);
		double techPlans = mainThread.GetTealTechPlans();
		
		switch (data.classType) {
			case Utilities.CLASS_LEADER: {
				techPlans = mainThread.GetTealTechPlans();
				break;
			}
			case Utilities.CLASS_GUARDIAN: {
				techPlans = mainThread.GetRedTechPlans();
				break;
			}
			case Utilities.CLASS_SCAVENGER: {
				techPlans = mainThread.GetPinkTechPlans();
				break;
			}
			case Utilities.CLASS_HARVESTER: {
				techPlans = mainThread.GetGreenTechPlans();
				break;
			}
			case Utilities.CLASS_BUILDER: {
				techPlans = mainThread.GetBlueTechPlans();
				break;
			}
		}
		
		bool bIsUnlocked = true;
		if (data.techReqID > 0) {
			if (mainThread.GetTechLevel(data.techReqID) < data.techReqLevel) {
				bIsUnlocked = false;
			}
		}
		
		// The cap check comes first, so a maxed tech only plays a sound and shows no popup.
		if (data.maxLevel > 0 && techLevel >= data.maxLevel) {
			//Maxed out level. Do nothing.
			AssetManager.PlayClickAltSFX();
			return;
		}
		
		if (bIsUnlocked && techPlans >= detailsUpgradeCost) {
			switch (data.classType) {
				case Utilities.CLASS_LEADER: {
					mainThread.AddTealTechPlans(-detailsUpgradeCost);
					break;
				}
				case Utilities.CLASS_GUARDIAN: {
					mainThread.AddRedTechPlans(-detailsUpgradeCost);
					break;
				}
				case Utilities.CLASS_SCAVENGER: {
					mainThread.AddPinkTechPlans(-detailsUpgradeCost);
					break;
				}
				case Utilities.CLASS_HARVESTER: {
					mainThread.AddGreenTechPlans(-detailsUpgradeCost);
					break;
				}
				case Utilities.CLASS_BUILDER: {
					mainThread.AddBlueTechPlans(-detailsUpgradeCost);
					break;
				}
			}
			// The upgrade is applied after the plans are deducted. Rooms and derived stats are
			// then recalculated before Refresh redraws with the new values.
			mainThread.UpgradeTech(currentTechID);
			mainThread.RecalculateRooms();
			mainThread.Recalculate(false);
			Refresh();
			
			
			// techLevel was read before UpgradeTech, so a value below 1 means this purchase was
			// the first level. That case gets the unlock popup instead of the plain sound.
			if (techLevel < 1) {
				AssetManager.PlayAchievementAltSFX();
				BasicPopupScript popup = BasicPopupScript.GetInstance();
				popup.popupIcon.sprite = assets.iconSuccess;
				popup.popupTitle.text = "NEW TECH UNLOCKED!";
				
				switch (data.classType) {
					case Utilities.CLASS_LEADER: {
						popup.popupPortrait.sprite = assets.tealPlanPhoto;
						break;
					}
					case Utilities.CLASS_GUARDIAN: {
						popup.popupPortrait.sprite = assets.redPlanPhoto;
						break;
					}
					case Utilities.CLASS_SCAVENGER: {
						popup.popupPortrait.sprite = assets.pinkPlanPhoto;
						break;
					}
					case Utilities.CLASS_HARVESTER: {
						popup.popupPortrait.sprite = assets.greenPlanPhoto;
						break;
					}
					case Utilities.CLASS_BUILDER: {
						popup.popupPortrait.sprite = assets.bluePlanPhoto;
						break;
					}
				}
				
				popup.popupSubtitle.text = data.name.ToUpper();
				popup.popupDesc.text = data.description;
				popup.transform.SetParent(this.gameObject.transform);
				popup.gameObject.SetActive(true);
				popup.Show(null, null);
			}
			else {
				AssetManager.PlayAchievementSFX();
			}
		}
		else {
			AssetManager.PlayClickAltSFX();
			
			// Teal assets are the fallback. The switch overrides them for the other classes, so
			// the Leader class needs no case.
			Sprite planSprite = assets.iconTealTechPlan;
			Sprite planPhoto = assets.tealPlanPhoto;
			switch (data.classType) {
				case Utilities.CLASS_GUARDIAN: {
					planSprite = assets.iconRedTechPlan;
					planPhoto = assets.redPlanPhoto;
					break;
				}
				case Utilities.CLASS_BUILDER: {
					planSprite = assets.iconBlueTechPlan;
					planPhoto = assets.bluePlanPhoto;
					break;
				}
				case Utilities.CLASS_HARVESTER: {
					planSprite = assets.iconGreenTechPlan;
					planPhoto = assets.greenPlanPhoto;
					break;
				}
				case Utilities.CLASS_SCAVENGER: {
					planSprite = assets.iconPinkTechPlan;
					planPhoto = assets.pinkPlanPhoto;
					break;
				}
			}
			
			// A locked tech gets the prerequisite message even when plans are also short, because
			// the balance is only mentioned when the tech is unlocked.
			if (bIsUnlocked) {
				BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, "NEED MORE TECH PLANS", planSprite, planPhoto, "NOT ENOUGH TECH PLANS", "Complete missions to obtain more TECH PLANS!");
				popup.transform.SetParent(this.gameObject.transform);
				popup.gameObject.SetActive(true);
				popup.Show(null,null);
			}
			else {
				BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, "TECH UPGRADE LOCKED!", planSprite, planPhoto, "REQUIRES A PREVIOUS TECH", "You need to reach Lv."+data.techReqLevel+" "+techDB.GetTechData(data.techReqID).name.ToUpper()+" to research this technology.");
				popup.transform.SetParent(this.gameObject.transform);
				popup.gameObject.SetActive(true);
				popup.Show(null,null);
			}
		}
	}
}
