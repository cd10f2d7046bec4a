/*
 * Shows one trophy row with its level, power change and upgrade or recycle cost. Rows are pooled
 * across scene loads. InitPool must run before GetInstance, which moves a row from pool to
 * actives. HideUI or Cleanup moves it back. Button presses are handed to the owning TrophyPanel,
 * which is expected to be assigned before Refresh runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TrophyMenuItem : MonoBehaviour {

	/// <summary>
	/// Number of rows created up front. GetInstance creates more on demand when the pool is empty.
	/// </summary>
	public const int POOL_SIZE = 1;
	
	/// <summary>
	/// Idle rows, inactive and parented under the AssetManager object.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Rows currently handed out by GetInstance.
	/// </summary>
	public static ArrayList actives;
	
	public int trophyID = 1;
	
	public Text trophyNameText;
	
	public Text levelText;
	
	public Text scopeText;
	public Text description;
	
	public Text powerText;
	public Image powerIcon;

	public Text upgradeCostText;
	public Image upgradeCostIcon;
	
	public Image upgradeButton;
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public Sprite upgradeButtonRecycle;
	
	public TrophyPanel trophyPanel;
	
	private TrophyData data;
	private int trophyLevel;
	
	/// <summary>
	/// Cost cached by Refresh. OnUpgrade compares the balance against it without recomputing.
	/// </summary>
	private double upgradeCost;
	
	/// <summary>
	/// Lets pooled rows survive scene loads, since both lists are static.
	/// </summary>
	private void OnCreate() {
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void SetTrophyID(int trophyID) {
		this.trophyID = trophyID;
		
		Refresh();
	}
	
	/// <summary>
	/// Reads level, data and cost fresh each call. A reused pooled row must therefore be given its
	/// trophy ID (SetTrophyID) before it is shown.
	/// </summary>
	public void Refresh() {
		AssetManager assets = AssetManager.GetInstance();
		MainThread mainThread = MainThread.GetInstance();
	
		trophyLevel = mainThread.GetTrophyLevel(trophyID);
		
		TrophyDB trophyDB = TrophyDB.GetInstance();
		data = trophyDB.GetTrophyData(trophyID);
		
		upgradeCost = TrophyData.GetCost(trophyLevel);
		
		trophyNameText.text = data.name.ToUpper();
		levelText.text = "Lv."+trophyLevel;
		
		scopeText.text = data.GetTypeText();
		description.text = data.description;
		
		// GetPower values are fractions shown as percentages. For example, 0.05 becomes "+5%", and
		// the next level's value follows after "=>".
		double power = data.GetPower(trophyLevel) * 100.0;
		double powerNext = data.GetPower(trophyLevel + 1) * 100.0;
		if (data.subType == TrophyData.SUBTYPE_ATTACK_POWER) {
			powerIcon.sprite = assets.iconAP;
			
			powerText.text = "<color=#99D9EA>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_FOOD || data.subType == TrophyData.SUBTYPE_TAP) {
			powerIcon.sprite = assets.iconFood;
			powerText.text = "<color=#FF8400>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_MATERIALS) {
			powerIcon.sprite = assets.iconMaterial;
			powerText.text = "<color=#00A0FF>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_RED_TECH_PLANS) {
			powerIcon.sprite = assets.iconRedTechPlan;
			powerText.text = "<color=red>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_PINK_TECH_PLANS) {
			powerIcon.sprite = assets.iconPinkTechPlan;
			powerText.text = "<color=magenta>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_BLUE_TECH_PLANS) {
			powerIcon.sprite = assets.iconBlueTechPlan;
			powerText.text = "<color=#6652FF>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_GREEN_TECH_PLANS) {
			powerIcon.sprite = assets.iconGreenTechPlan;
			powerText.text = "<color=green>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_TEAL_TECH_PLANS) {
			powerIcon.sprite = assets.iconTealTechPlan;
			powerText.text = "<color=#00FFFF>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_SPY_POWER) {
			powerIcon.sprite = assets.iconSpy;
			powerText.text = "<color=#EEE246>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_STORAGE) {
			powerIcon.sprite = assets.iconStorage;
			powerText.text = "<color=#B9824C>+"+MainThread.formatTinyCurrency(power)+"%</color><color=#00FF00> => +"+MainThread.formatTinyCurrency(powerNext)+"%</color>";
		}
		else if (data.subType == TrophyData.SUBTYPE_BUILDING_TIME_REDUCE) {
			// Build-time reduction is a duration rather than a fraction, so the unscaled values
			// are formatted as time instead.
			power = data.GetPower(trophyLevel);
			powerNext = data.GetPower(trophyLevel+1);
			powerIcon.sprite = assets.iconTime;
			powerText.text = "<color=#999999>-"+MainThread.formatBigTime(power)+"</color><color=#00FF00> => -"+MainThread.formatBigTime(powerNext)+"</color>";
		}
		
		
		if (trophyPanel.bRecycleMode == false) {
			upgradeCostText.text = ""+MainThread.formatTinyCurrency(upgradeCost);
			upgradeCostIcon.sprite = assets.iconChemical;
			
			if (mainThread.GetChemicals() >= upgradeCost) {
				upgradeButton.sprite = upgradeButtonOn;
			} else {
				upgradeButton.sprite = upgradeButtonOff;
			}
		}
		else {
			upgradeCostText.text = ""+25;
			upgradeCostIcon.sprite = assets.iconGem;
			
			upgradeButton.sprite = upgradeButtonRecycle;
		}
	}
	
	
	public void OnPurchase() {
		if (trophyPanel.bRecycleMode == true) {
			OnRecycle();
		}
		else {
			OnUpgrade();
		}
	}
	
	/// <summary>
	/// A short balance shows an error popup on the panel. Otherwise the purchase is delegated to
	/// the panel, passing this row, presumably so it can be refreshed.
	/// </summary>
	private void OnUpgrade() {
		AssetManager assets = AssetManager.GetInstance();
		MainThread mainThread = MainThread.GetInstance();
	
		if (mainThread.GetChemicals() < upgradeCost) {
			AssetManager.PlayClickAltSFX();
			BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, "NOT ENOUGH CHEMICAL X", assets.iconChemical,assets.failQuestPhoto, "NEEDS "+MainThread.formatShortCurrency(upgradeCost)+" CHEMICAL X", "Start a new colony in order to gain more Chemical X.");
			popup.transform.SetParent(this.trophyPanel.gameObject.transform);
			popup.gameObject.SetActive(true);
			popup.Show(null,null);
			return;
		}
		else {
			trophyPanel.OnUpgradeTrophy(trophyID, trophyLevel, data.name, upgradeCost, this);
		}
	}
	
	private void OnRecycle() {
		trophyPanel.OnRecycleTrophy(trophyID, trophyLevel, data.name);
	}
	
	/// <summary>
	/// If the pool is empty, a new row is made first. The row taken is moved to actives but left
	/// inactive, with its parent unchanged, for the caller to set up.
	/// </summary>
	public static TrophyMenuItem GetInstance() {
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		TrophyMenuItem result = (TrophyMenuItem) pool[0];
		pool.Remove(result);
		actives.Add(result);
		
		return result;
	}
	
	/// <summary>
	/// New rows start inactive under AssetManager, the same state HideUI returns them to.
	/// </summary>
	private static TrophyMenuItem MakeInstance() {
		AssetManager assets = AssetManager.GetInstance();
		
		GameObject obj = Instantiate(assets.trophyMenuItemPrefab.gameObject);
		TrophyMenuItem result = obj.GetComponent<TrophyMenuItem>();
		result.OnCreate();
		result.gameObject.SetActive(false);
		result.gameObject.transform.SetParent(assets.transform);
		
		return result;
	}
	
	/// <summary>
	/// Creates the lists on the first call. It refills to POOL_SIZE only when the pool is empty, so
	/// repeated calls do not keep adding rows.
	/// </summary>
	public static void InitPool() {
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		if (pool.Count < 1) {
			for (int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	/// <summary>
	/// Deactivates the row and reparents it under AssetManager. The Contains checks keep it from
	/// appearing twice in pool and remove it from actives even if the call is repeated.
	/// </summary>
	public void HideUI() {
		this.gameObject.SetActive(false);
		this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
		if (actives.Contains(this))
			actives.Remove(this);
		if (!pool.Contains(this))
			pool.Add(this);
	}
	
	/// <summary>
	/// Returns every active row to the pool. Each row is removed from actives before HideUI runs.
	/// Rows whose objects were already destroyed are dropped instead of being pooled, as Unity's
	/// null comparison reports them as null.
	/// </summary>
	public static void Cleanup() {
		if (actives == null) return;
		
		while (actives.Count > 0) {
			TrophyMenuItem item = ((TrophyMenuItem)(actives[0]));
			actives.RemoveAt(0);
			if (item == null) continue;
			if (item.gameObject == null) continue;
			
			item.HideUI();
		}
	}
	
	/// <summary>
	/// Destroys only the pooled rows. Rows still in actives are untouched, so Cleanup is normally
	/// needed first to cover them.
	/// </summary>
	public static void DestroyPool() {
		if (pool == null) return;
		
		while (pool.Count > 0) {
			TrophyMenuItem item = (TrophyMenuItem) pool[0];
			pool.RemoveAt(0);
			Destroy(item.gameObject);
		}
	}
}
