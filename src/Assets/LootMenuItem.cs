/*
 * Shows one loot entry in a collection grid and recycles these entries through a static pool.
 * InitPool must run before GetInstance, because it creates the shared lists. GetInstance moves an
 * item from the pool to the active list, and the caller then parents it, fills it with SetLootID
 * and shows it. HideUI or Cleanup sends items back to the pool, and DestroyPool frees the pooled
 * objects. Tapping an item with at least one copy sends its details, including the formatted power
 * text, to the owning LootPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class LootMenuItem : MonoBehaviour
{
	public const int POOL_SIZE = 48;
	/// <summary>
	/// Items that are free to hand out. Items here are inactive and parented under the AssetManager
	/// object.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Items that GetInstance has handed out and that are not yet hidden. Cleanup empties this
	/// list.
	/// </summary>
	public static ArrayList actives;
	public static Color COLOR_DISABLED = new Color(0.2f, 0.2f, 0.2f, 1);
	public static Color COLOR_ENABLED = Color.white;

	// PUBLIC PROPERTIES
	public GameObject noticeBadge;
	public Text lootNameText;
	public Text classNameText;
	public Image lootBg;
	public Image lootIcon;
	public Image powerIcon;
	public Text powerText;
	public Text qtyText;
	public LootPanel lootPanel;

	// PRIVATE PROPERTIES
	int lootID;
	/// <summary>
	/// Held count. It gates OnTap, and 0 selects the locked "?????" look in SetLootID.
	/// </summary>
	double qty;
	LootData data;

	//********************************
	// NATIVE METHODS
	//********************************
	/// <summary>
	/// Raises the create event.
	/// </summary>
	void OnCreate()
	{
		// Keeps pooled items alive across scene loads, since the pool is static and outlives any
		// one scene.
		DontDestroyOnLoad(gameObject);
	}

	//********************************
	// PUBLIC METHODS
	//********************************
	/// <summary>
	/// Sets the loot I.
	/// </summary>
	/// <param name="lootID">Loot I.</param>
	public void SetLootID(int lootID, double qty)
	{
		this.lootID = lootID;
		this.lootID = lootID;
		this.qty = qty;

		AssetManager		assets = AssetManager.GetInstance();
		MainThread          mainThread = MainThread.GetInstance();
		LootDB              lootDB = mainThread.GetLootDB();
		data = lootDB.GetLootData(lootID);

		// A count of zero shows a dimmed placeholder with the rarity-0 icon. It hides the loot's
		// real name, class and power.
		if (qty == 0) {
			lootIcon.sprite = LootDB.GetTypeIcon(0, data.lootType);
			lootIcon.color = COLOR_DISABLED;
			lootBg.color = COLOR_DISABLED;
			lootNameText.text = "?????";
			qtyText.text = string.Empty;
			classNameText.text = string.Empty;
			SetRarity(LootData.NAME_COLOR_COMMON, LootData.RARITY_COLOR_COMMON, "UNKNOWN");

			powerIcon.gameObject.SetActive(false);
			noticeBadge.SetActive(false);
		}
		else {
			lootIcon.sprite = LootDB.GetTypeIcon(data.lootRarity, data.lootType);
			lootIcon.color = COLOR_ENABLED;
			lootBg.color = COLOR_ENABLED;
			lootNameText.text = data.name.ToUpper();
			qtyText.text = "x" + qty;
			classNameText.text = SurvivorData.GetClassName(data.classID) + " Tool";
			classNameText.color = SurvivorData.GetClassColor(data.classID);

			// Any rarity not listed below, including common, gets the common name colour.
			switch (data.lootRarity)
			{
			default:
				SetRarity(LootData.NAME_COLOR_COMMON, LootData.RARITY_COLOR_COMMON, LootDB.GetLootRarityName(data.lootRarity).ToUpper());	
				break;
			case LootData.RARITY_UNCOMMON:
				SetRarity(LootData.NAME_COLOR_UNCOMMON, LootData.RARITY_COLOR_UNCOMMON, LootDB.GetLootRarityName(data.lootRarity).ToUpper());
				break;
			case LootData.RARITY_RARE:
				SetRarity(LootData.NAME_COLOR_RARE, LootData.RARITY_COLOR_RARE, LootDB.GetLootRarityName(data.lootRarity).ToUpper());
				break;
			case LootData.RARITY_SPECIAL:
				SetRarity(LootData.NAME_COLOR_SPECIAL, LootData.RARITY_COLOR_SPECIAL, LootDB.GetLootRarityName(data.lootRarity).ToUpper());
				break;
			}

			// Flat and percent variants share an icon and colour and differ only in text. Percent
			// bonuses are stored as fractions, so a baseBonus of 0.05 is formatted from 5 and
			// shown as "+5% each". Flat food and materials show a per-minute rate.
			if (data.lootPower == LootData.POWER_FOOD_FLAT || data.lootPower == LootData.POWER_FOOD_PERCENT) {
				powerIcon.sprite = assets.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				if (data.lootPower == LootData.POWER_FOOD_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + "/min each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency(data.baseBonus * 100) + "% each";
				}
			}
			else if (data.lootPower == LootData.POWER_MATERIALS_FLAT || data.lootPower == LootData.POWER_MATERIALS_PERCENT) {
				powerIcon.sprite = assets.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
				if (data.lootPower == LootData.POWER_MATERIALS_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + "/min each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency(data.baseBonus * 100) + "% each";
				}
			}
			else if (data.lootPower == LootData.POWER_SPY_POWER_FLAT || data.lootPower == LootData.POWER_SPY_POWER_PERCENT) {
				powerIcon.sprite = assets.iconSpy;
				powerText.color = UpgradeSurvivorMenuItem.SP_COLOR_NORMAL;
				if (data.lootPower == LootData.POWER_SPY_POWER_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + " each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency(data.baseBonus * 100) + "% each";
				}
			}
			else {
				// Covers the attack-power variants, plus any power value that the branches above
				// do not match.
				powerIcon.sprite = assets.iconAP;
				powerText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;
				if (data.lootPower == LootData.POWER_ATTACK_POWER_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + " each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency(data.baseBonus * 100) + "% each";
				}
			}

			// The badge shows only when exactly one copy is held.
			noticeBadge.SetActive(qty == 1);
		}
	}

	/// <summary>
	/// Check this instance.
	/// </summary>
	public void Check()
	{
		// Reads the current quantity from MainThread and redraws, so the item reflects changes
		// made since it was last set.
		SetLootID(lootID, MainThread.GetInstance().GetLootQuantity(lootID));
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static LootMenuItem GetInstance()
	{
		// GetInstance needs InitPool to have run first, or pool is null. An empty pool grows by
		// one freshly made item instead of failing.
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		LootMenuItem instance = (LootMenuItem) pool[0];
		pool.Remove(instance);
		actives.Add(instance);
		
		return instance;
	}
	
	/// <summary>
	/// Makes the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	private static LootMenuItem MakeInstance()
	{
		AssetManager assets = AssetManager.GetInstance();
		// New items start inactive and sit under the AssetManager object, the same state HideUI
		// returns them to.
		GameObject newItemObj = Instantiate(assets.lootMenuItemPrefab.gameObject);
		LootMenuItem newItem = newItemObj.GetComponent<LootMenuItem>();
		newItem.OnCreate();
		newItem.gameObject.SetActive(false);
		newItem.gameObject.transform.SetParent(assets.transform);
		
		return newItem;
	}
	
	public static void InitPool()
	{
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		// A pool below POOL_SIZE gets a full POOL_SIZE more items, not a top-up. For example, 10
		// pooled items become 58.
		if (pool.Count < POOL_SIZE) {
			for (int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	/// <summary>
	/// Hides the UI.
	/// </summary>
	public void HideUI()
	{
		gameObject.SetActive(false);
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
		// remove from actives
		if (actives.Contains(this)) {
			actives.Remove(this);
		}
		
		// add into pool
		if (!pool.Contains(this)) {
			pool.Add(this);
		}
	}
	
	/// <summary>
	/// Cleanup this instance.
	/// </summary>
	public static void Cleanup()
	{
		if (actives == null) return;
		
		// Each entry is removed before HideUI runs, so the loop always shrinks the list. Unity's
		// overloaded null check skips entries whose objects were already destroyed.
		while (actives.Count > 0) {
			LootMenuItem itemUI = (LootMenuItem) actives[0];
			actives.RemoveAt(0);
			
			if (itemUI == null || itemUI.gameObject == null) continue;
			
			itemUI.HideUI();
		}
	}
	
	public static void DestroyPool()
	{
		// Only pooled items are destroyed. Active items stay listed, and the lists remain
		// non-null, so InitPool can refill afterwards.
		if (pool == null)
			return;
		
		while (pool.Count > 0) {
			LootMenuItem instance = (LootMenuItem) pool[0];
			pool.RemoveAt(0);
			
			Destroy(instance.gameObject);
		}
	}

	//********************************
	// PRIVATE METHODS
	//********************************
	/// <summary>
	/// Sets the rarity.
	/// </summary>
	void SetRarity(Color nameColor, Color rarityColor, string rarity)
	{
		lootNameText.color = nameColor;
	}

	//********************************
	// UNITY METHODS
	//********************************
	/// <summary>
	/// Raises the tap event.
	/// </summary>
	public void OnTap()
	{
		AssetManager.PlayClickAltSFX();

		// Locked entries still play the click sound but open no details.
		if (qty < 1) return;

		// Passes the already formatted power text, so the detail view shows the same wording as
		// this item.
		lootPanel.SetLootDetail(LootDB.GetTypeIcon(data.lootRarity, data.lootType), data.classID, data.name, data.description, "x" + qty, LootDB.GetLootRarityName(data.lootRarity).ToUpper() + " " + LootDB.GetLootTypeName(data.lootType), data.lootPower, powerText.text);
	}
}
